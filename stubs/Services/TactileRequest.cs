// Stand-in for the HTTP request layer: no request is made; the configuration is kept as given.
using System;

public static class TactileRequest {
    /// <summary>
    /// Tells whether requests should wait (the game passes "a run is being played").
    /// </summary>
    public static Func<bool> IsBusy { get; private set; }
    public static float TimeoutSeconds { get; private set; }
    public static int Retries { get; private set; }

    public static void Configure(Func<bool> isBusy, float timeoutSeconds, int retries) {
        IsBusy = isBusy;
        TimeoutSeconds = timeoutSeconds;
        Retries = retries;
    }
}
