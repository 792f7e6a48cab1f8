using System;
using UnityEngine;

/// <summary>
/// A way to implement custom debug features. For now, it just wraps the debug commands
/// </summary>
public class Debug
{
    #region Public methods

    public static void Break()
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.Break();
#endif
    }

    public static void DrawLine(Vector3 start, Vector3 end)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.DrawLine(start, end);
#endif
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.DrawLine(start, end, color);
#endif
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.DrawLine(start, end, color, duration);
#endif
    }

    public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.DrawLine(start, end, color, duration, depthTest);
#endif
    }

    public static void DrawRay(Vector3 start, Vector3 dir)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.DrawRay(start, dir);
#endif
    }

    public static void Log(object log)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.Log(log);
#endif
    }

    public static void Log(object log, UnityEngine.Object context)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.Log(log, context);
#endif
    }

    public static void LogError(object log)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.LogError(log);
#endif
    }

    public static void LogError(object log, UnityEngine.Object context)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.LogError(log, context);
#endif
    }

    public static void LogException(Exception e)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.LogException(e);
#endif
    }

    public static void LogWarning(object log)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.LogWarning(log);
#endif
    }

    public static void LogWarning(object log, UnityEngine.Object context)
    {
#if INCLUDE_DEBUG_COMMANDS
        UnityEngine.Debug.LogWarning(log, context);
#endif
    }

    #endregion

    #region Properties

    public static bool isDebugBuild
    {
        get
        {
#if INCLUDE_DEBUG_COMMANDS
            return UnityEngine.Debug.isDebugBuild;
#else
            return false;
#endif
        }
    }


    #endregion
}
