// Stand-in for the HTTP request layer: no request is made, so there is nothing to configure.
using System;

public static class TactileRequest
{
    public static void Configure(Func<bool> isBusy, float timeoutSeconds, int retries)
    {
    }
}
