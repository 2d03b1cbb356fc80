// Stand-in for the Unity engine (UnityEngine): a desktop player's Application, Screen, Input, Cursor, Debug (to standard output), LayerMask.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32, PS5 = 44
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        // The host may say which platform the player runs on.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
        // The player's data folder is "Data" under the working folder.
        public static string streamingAssetsPath => Path.Combine(Environment.CurrentDirectory, "Data", "StreamingAssets");
        /// <summary>
        /// Only prints the URL in this stub, unlike Unity, which opens it with the system's
        /// handler.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        static Resolution[] modes;
        static Resolution desktop;
        static FullScreenMode mode;
        static int w, h;

        static Screen() => Reset();

        static Resolution Res(int width, int height) => new Resolution { width = width, height = height };

        internal static void Reset()
        {
            SetMonitor(new[] { Res(800, 600), Res(1024, 768), Res(1280, 720), Res(1366, 768), Res(1600, 900), Res(1920, 1080) }, Res(1920, 1080));
            mode = FullScreenMode.FullScreenWindow;
            w = 1920; h = 1080;
        }

        // Host call: the monitor's modes (smallest first) and the desktop mode.
        public static void SetMonitor(Resolution[] modes, Resolution desktop)
        {
            Screen.modes = (Resolution[])modes.Clone();
            Screen.desktop = desktop;
        }

        public static Resolution[] resolutions => (Resolution[])modes.Clone();
        // The desktop mode unless in exclusive fullscreen, where the display takes the game's size.
        public static Resolution currentResolution => mode == FullScreenMode.ExclusiveFullScreen ? Res(w, h) : desktop;
        public static int width => w;
        public static int height => h;
        /// <summary>
        /// Always 96 in this stub, unlike Unity, which reports the display's DPI (0 when unknown).
        /// </summary>
        public static float dpi => 96f;

        public static bool fullScreen
        {
            get => mode != FullScreenMode.Windowed;
            set { if (value != fullScreen) fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        }
        public static FullScreenMode fullScreenMode { get => mode; set { mode = value; Show(); } }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The new size shows in width and height at once in this stub, unlike Unity, where the
            // change takes effect when the current frame ends.
            w = width; h = height; mode = fullscreenMode;
            Show();
        }
        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        static void Show() => Console.WriteLine("Screen: " + w + "x" + h + " " + mode);
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

        // Host call: the key is down during the next frame.
        public static void Press(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame() { down.UnionWith(pressed); pressed.Clear(); }
        internal static void EndFrame() => down.Clear();
        internal static void Clear() { pressed.Clear(); down.Clear(); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
        // Lines show only in the editor's scene view, so a player draws nothing.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public struct LayerMask
    {
        int mask;
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int v) => new LayerMask { mask = v };
        /// <summary>
        /// Only the built-in names are known in this stub, so layers 6 and up give an empty string,
        /// unlike Unity, which returns the names set in the project.
        /// </summary>
        public static string LayerToName(int layer) => layer >= 0 && layer < builtIn.Length ? builtIn[layer] : "";
    }
}
