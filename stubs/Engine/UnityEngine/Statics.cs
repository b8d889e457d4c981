// Stand-in for UnityEngine's Debug, Input, KeyCode, Time and SystemInfo (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
    }

    public enum KeyCode
    {
        None = 0, Return = 13, A = 97, B = 98, D = 100, F = 102, G = 103, J = 106, K = 107, M = 109, N = 110,
        R = 114, S = 115, W = 119, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304,
    }

    // Input state is set by the host; "down this frame" flags are cleared at the end of each frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static void PressKey(KeyCode key) => down.Add(key);
        public static void SetKey(KeyCode key, bool held)
        {
            if (held && Input.held.Add(key)) down.Add(key);
            if (!held) Input.held.Remove(key);
        }
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void SetMouseButton(int button, bool held)
        {
            if (held && !buttons[button]) buttonsDown[button] = true;
            buttons[button] = held;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key) || down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button] || buttonsDown[button];
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        /// <summary>
        /// Gives the raw value with no smoothing, so keyboard axes jump straight between -1, 0 and
        /// 1, whereas Unity's GetAxis eases them in and out.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            if (axes.TryGetValue(axisName, out float v)) return v;
            if (axisName == "Horizontal") return Held(KeyCode.D, KeyCode.RightArrow) - Held(KeyCode.A, KeyCode.LeftArrow);
            if (axisName == "Vertical") return Held(KeyCode.W, KeyCode.UpArrow) - Held(KeyCode.S, KeyCode.DownArrow);
            return 0;
        }

        static float Held(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;

        internal static void EndFrame()
        {
            down.Clear();
            Array.Clear(buttonsDown);
        }
    }

    public static class Time
    {
        internal static double now;
        /// <summary>
        /// Fixed at 1/60 s on every frame, unlike Unity, which gives the measured duration of the
        /// last frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
        public static float fixedDeltaTime => 0.02f;
        public static float time => (float)now;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Null only when the command line has both -batchmode and -nographics, otherwise
        /// OpenGLCore whatever the machine has; Unity reports the device actually in use.
        /// </summary>
        public static Rendering.GraphicsDeviceType graphicsDeviceType
        {
            get
            {
                string[] args = Environment.GetCommandLineArgs();
                bool headless = Array.IndexOf(args, "-batchmode") >= 0 && Array.IndexOf(args, "-nographics") >= 0;
                return headless ? Rendering.GraphicsDeviceType.Null : Rendering.GraphicsDeviceType.OpenGLCore;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4, OpenGLCore = 17 }
}
