// Stands in for the engine services Time, Random, Input, Screen, Application and Debug, with the
// engine's enums and attributes. Input and the frame timing are fed by EngineLoop and the host.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Time {
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static float timeScale {
            get { return scale; }
            set { scale = Math.Max(0f, value); }
        }

        // Fixed for the whole frame; never 0 while timeScale > 0.
        internal static void BeginFrame(float seconds) {
            unscaledDeltaTime = Math.Max(1e-5f, Math.Min(seconds, maximumDeltaTime));
            deltaTime = unscaledDeltaTime * scale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset() {
            scale = 1f;
            deltaTime = unscaledDeltaTime = time = 0f;
            frameCount = 0;
            maximumDeltaTime = 1f / 3f;
        }
    }

    public static class Random {
        static System.Random rng = new System.Random(DefaultSeed());

        // RANDOM_SEED when set, else a random seed.
        internal static int DefaultSeed() {
            string seed = Environment.GetEnvironmentVariable("RANDOM_SEED");
            return string.IsNullOrEmpty(seed) ? Environment.TickCount : int.Parse(seed);
        }

        public static void InitState(int seed) {
            rng = new System.Random(seed);
        }

        public static float value {
            get { return (float)rng.NextDouble(); }
        }

        public static int Range(int min, int max) {
            return min >= max ? min : rng.Next(min, max);
        }

        public static float Range(float min, float max) {
            return min + (max - min) * value;
        }
    }

    // Fed by the host: SetKey/SetMouseButton hold or release; TapKey/TapMouseButton hold for
    // exactly the next frame. GetKeyDown/GetMouseButtonDown are true in the first frame held.
    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
        static readonly bool[] mouse = new bool[3];
        static readonly bool[] mouseLastFrame = new bool[3];
        static readonly bool[] mouseTapped = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static void SetKey(KeyCode key, bool down) {
            if (down) {
                held.Add(key);
            } else {
                held.Remove(key);
            }
        }

        public static void TapKey(KeyCode key) {
            held.Add(key);
            tapped.Add(key);
        }

        public static void SetMouseButton(int button, bool down) {
            mouse[button] = down;
        }

        public static void TapMouseButton(int button) {
            mouse[button] = true;
            mouseTapped[button] = true;
        }

        public static bool GetKey(KeyCode key) {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key) {
            return held.Contains(key) && !heldLastFrame.Contains(key);
        }

        public static bool GetMouseButton(int button) {
            return mouse[button];
        }

        public static bool GetMouseButtonDown(int button) {
            return mouse[button] && !mouseLastFrame[button];
        }

        public static bool anyKeyDown {
            get {
                foreach (KeyCode k in held) {
                    if (!heldLastFrame.Contains(k)) {
                        return true;
                    }
                }
                return GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2);
            }
        }

        // Taps end with the frame; what is held now is "last frame" for the next one.
        internal static void EndFrame() {
            held.ExceptWith(tapped);
            tapped.Clear();
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
            for (int i = 0; i < 3; i++) {
                mouse[i] = mouse[i] && !mouseTapped[i];
                mouseTapped[i] = false;
                mouseLastFrame[i] = mouse[i];
            }
        }

        internal static void Reset() {
            held.Clear();
            tapped.Clear();
            heldLastFrame.Clear();
            Array.Clear(mouse, 0, 3);
            Array.Clear(mouseLastFrame, 0, 3);
            Array.Clear(mouseTapped, 0, 3);
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }

        internal static void Reset() {
            SetResolution(1280, 720, true);
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Application {
        // Every URL the game asked to open, in order.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool isPlaying {
            get { return true; }
        }

        public static void OpenURL(string url) {
            OpenedUrls.Add(url);
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }
    }

    [Flags]
    public enum HideFlags {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8
    }

    public enum SendMessageOptions {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum Space {
        World = 0,
        Self = 1
    }

    public enum ScreenOrientation {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public enum CameraClearFlags {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public enum AnimationCullingType {
        AlwaysAnimate = 0,
        BasedOnRenderers = 1
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public RequireComponent(Type requiredComponent) {
        }
    }
}
