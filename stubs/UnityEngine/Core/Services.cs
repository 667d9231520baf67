// Stand-in for the Unity engine: Time, Input (with Touch), Screen, Application and Debug.
using System;

namespace UnityEngine
{
    /// <summary>Simulated time: every frame is DeltaTime (1/30 s) long; nothing reads the wall clock.</summary>
    public static class Time
    {
        public static float deltaTime
        {
            get { return Runtime.DeltaTime; }
        }

        /// <summary>Game time at the start of the current frame.</summary>
        public static float time
        {
            get { return (float)Runtime.s_Time; }
        }

        /// <summary>The same simulated clock as <see cref="time"/>.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)Runtime.s_Time; }
        }

        public static int frameCount
        {
            get { return Runtime.s_FrameIndex; }
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    /// <summary>The pointer, set by Runtime.SetPointer: mouse button 0 and one touch (a phone).</summary>
    public static class Input
    {
        private static Vector2 s_Position;
        private static bool s_Down;
        private static bool s_PressEdge;
        private static bool s_ReleaseEdge;
        private static Vector2 s_LastFramePosition;
        private static int s_TouchCount;
        private static Touch s_Touch;

        /// <summary>The pointer went down (up) since the frame before: true for this one frame.</summary>
        internal static bool s_FrameDown;
        internal static bool s_FrameUp;

        public static Vector3 mousePosition
        {
            get { return new Vector3(s_Position.x, s_Position.y, 0f); }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Down;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_FrameDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_FrameUp;
        }

        /// <summary>1 while pressed and in the frame of the release (phase Ended), else 0.</summary>
        public static int touchCount
        {
            get { return s_TouchCount; }
        }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_TouchCount) throw new ArgumentException("Index out of bounds.");
            return s_Touch;
        }

        public static Touch[] touches
        {
            get { return s_TouchCount == 0 ? new Touch[0] : new[] { s_Touch }; }
        }

        public static bool touchPressureSupported
        {
            get { return false; }
        }

        internal static void SetPointer(Vector2 position, bool down)
        {
            s_Position = position;
            if (down && !s_Down) s_PressEdge = true;
            if (!down && s_Down) s_ReleaseEdge = true;
            s_Down = down;
        }

        /// <summary>Takes the edges since the last frame and computes the touch of this frame.</summary>
        internal static void BeginFrame()
        {
            s_FrameDown = s_PressEdge;
            s_FrameUp = s_ReleaseEdge;
            s_PressEdge = false;
            s_ReleaseEdge = false;
            TouchPhase phase;
            if (s_FrameUp) phase = TouchPhase.Ended;
            else if (s_FrameDown) phase = TouchPhase.Began;
            else phase = s_Position != s_LastFramePosition ? TouchPhase.Moved : TouchPhase.Stationary;
            s_TouchCount = s_Down || s_FrameDown || s_FrameUp ? 1 : 0;
            s_Touch = new Touch
            {
                fingerId = 0,
                position = s_Position,
                deltaPosition = s_FrameDown ? Vector2.zero : s_Position - s_LastFramePosition,
                phase = phase,
                pressure = 1f
            };
            s_LastFramePosition = s_Position;
        }

        internal static void Reset()
        {
            s_Position = Vector2.zero;
            s_LastFramePosition = Vector2.zero;
            s_Down = s_PressEdge = s_ReleaseEdge = s_FrameDown = s_FrameUp = false;
            s_TouchCount = 0;
            s_Touch = new Touch();
        }
    }

    /// <summary>The screen size in pixels (a phone in portrait by default); settable.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    /// <summary>Application services: the data folder and opening URLs (printed).</summary>
    public static class Application
    {
        /// <summary>Runtime.DataPath, created if missing.</summary>
        public static string persistentDataPath
        {
            get { return Runtime.DataPath; }
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
        }
    }

    /// <summary>Logging to standard output.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.Out.WriteLine(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Out.WriteLine("Exception: " + exception);
        }
    }
}
