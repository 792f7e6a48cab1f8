// Stands in for the engine services Time, Random, Input, Screen, Application and Debug, with the
// engine's enums and attributes. Input and the frame timing are fed by EngineLoop and the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float timeScale
        {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        // Fixed for the whole frame; never 0 while timeScale > 0.
        internal static void BeginFrame(float seconds)
        {
            unscaledDeltaTime = Math.Max(1e-5f, Math.Min(seconds, maximumDeltaTime));
            deltaTime = unscaledDeltaTime * scale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            scale = 1f;
            deltaTime = unscaledDeltaTime = time = 0f;
            frameCount = 0;
            maximumDeltaTime = 1f / 3f;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random(DefaultSeed());

        // RANDOM_SEED when set, else a random seed.
        internal static int DefaultSeed()
        {
            string seed = Environment.GetEnvironmentVariable("RANDOM_SEED");
            return string.IsNullOrEmpty(seed) ? Environment.TickCount : int.Parse(seed);
        }

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        public static float value
        {
            // Ranges over [0, 1) here, while Unity's Random.value can also return 1.
            get { return (float)rng.NextDouble(); }
        }

        public static int Range(int min, int max)
        {
            return min >= max ? min : rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }

    // Fed by the host: TapKey/TapMouseButton hold a key or button for exactly the next frame, so
    // it is also pressed down in that frame. A joystick stays plugged in until the engine resets;
    // its buttons are the JoystickButton keys and its stick the "Horizontal" and "Vertical" axes,
    // held like taps.
    public static class Input
    {
        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
        static readonly bool[] mouseTapped = new bool[3];
        static readonly List<string> joysticks = new List<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void TapKey(KeyCode key)
        {
            tapped.Add(key);
        }

        public static void TapMouseButton(int button)
        {
            mouseTapped[button] = true;
        }

        public static void AttachJoystick(string name)
        {
            joysticks.Add(name);
        }

        public static void MoveAxis(string axis, float value)
        {
            axes[axis] = value;
        }

        public static string[] GetJoystickNames()
        {
            return joysticks.ToArray();
        }

        public static float GetAxisRaw(string axis)
        {
            float value;
            return axes.TryGetValue(axis, out value) ? value : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return tapped.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return tapped.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return mouseTapped[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseTapped[button];
        }

        public static bool anyKeyDown
        {
            get { return tapped.Count > 0 || Array.IndexOf(mouseTapped, true) >= 0; }
        }

        // Taps end with the frame.
        internal static void EndFrame()
        {
            tapped.Clear();
            Array.Clear(mouseTapped, 0, 3);
            axes.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            joysticks.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // Takes effect at once and ignores the fullscreen flag here. Unity applies the new
            // size after the current frame and also switches the fullscreen mode.
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset()
        {
            SetResolution(1280, 720, true);
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application
    {
        // Every URL the game asked to open, in order.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool isPlaying
        {
            // Always true here, while in Unity it is false in the editor outside play mode.
            get { return true; }
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Prints to standard output only, with no log type or stack trace, unlike Unity's
            // console log.
            Console.WriteLine(message);
        }
    }

    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        DontSaveInEditor = 4,
        NotEditable = 8
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Depth = 3
    }

    public enum AnimationCullingType
    {
        AlwaysAnimate = 0
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored here, so adding a component does not also add the one it
        /// requires, unlike Unity.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
        }
    }
}
