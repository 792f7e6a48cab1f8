// Stand-in for the OneSignal push SDK: created with the app id; no push is sent.
public class OneSignalManager
{
    public OneSignalManager(string appId)
    {
    }
}
