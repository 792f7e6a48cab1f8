// Stand-in for the Android activity's lifecycle events; the host and tests raise them.
using System;

public static class ActivityManager
{
    public static event Action onResumeEvent;
    public static event Action onNewIntentEvent;
    public static event Action<string> onOpenUrlEvent;

    /// <summary>
    /// Forgets every listener, as a new start of the app does.
    /// </summary>
    public static void Reset()
    {
        onResumeEvent = null;
        onNewIntentEvent = null;
        onOpenUrlEvent = null;
    }

    public static void RaiseResume()
    {
        if (onResumeEvent != null)
        {
            onResumeEvent();
        }
    }

    /// <summary>
    /// A URL opens the running app through a new intent that carries it.
    /// </summary>
    public static void RaiseOpenUrl(string url)
    {
        if (onNewIntentEvent != null)
        {
            onNewIntentEvent();
        }
        if (onOpenUrlEvent != null)
        {
            onOpenUrlEvent(url);
        }
    }
}
