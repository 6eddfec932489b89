// Stand-in for Unity's Input, SystemInfo and the device sensors. Input comes only from the host's
// script: a mouse press, move or release, the wheel, a key, an axis value, touches and the gyroscope's
// attitude. Presses, releases, the wheel and keys last one frame; held buttons, touches and axes stay.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Home = 278
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public sealed class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; internal set; } = Quaternion.identity;
        public Vector3 userAcceleration { get; internal set; }
    }

    public static class SystemInfo
    {
        /// <summary>Set by the host: a mobile device has both sensors.</summary>
        public static bool supportsGyroscope { get; set; }
        public static bool supportsAccelerometer { get; set; }
    }

    public static class Input
    {
        private const float TapTime = 0.3f;
        private const float TapRadius = 40f;

        private static bool s_Held, s_Down, s_Up;
        private static Vector2 s_ScrollDelta;
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        private static readonly List<Touch> s_Touches = new List<Touch>();
        private static float s_LastTapTime = -1f;
        private static Vector2 s_LastTapPosition;

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get { return s_ScrollDelta; } }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static int touchCount { get { return s_Touches.Count; } }

        public static bool GetMouseButtonDown(int button) { return button == 0 && s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_Up; }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        /// <summary>The host's script: the left button goes down at a screen point.</summary>
        public static void PressMouse(Vector2 position)
        {
            mousePosition = position;
            s_Held = s_Down = true;
        }

        /// <summary>The host's script: the mouse moves to a screen point.</summary>
        public static void MoveMouse(Vector2 position) { mousePosition = position; }

        /// <summary>The host's script: the left button comes up at a screen point.</summary>
        public static void ReleaseMouse(Vector2 position)
        {
            mousePosition = position;
            s_Held = false;
            s_Up = true;
        }

        /// <summary>The host's script: the wheel turns by this many notches.</summary>
        public static void Scroll(float delta) { s_ScrollDelta = new Vector2(0f, delta); }

        /// <summary>The host's script: a key is down for one frame.</summary>
        public static void PressKey(KeyCode key) { s_Keys.Add(key); }

        /// <summary>The host's script: an axis holds this value until set again.</summary>
        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        /// <summary>The host's script: a finger touches, moves or lifts at a screen point.</summary>
        public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
        {
            int index = s_Touches.FindIndex(t => t.fingerId == fingerId);
            Touch touch = index >= 0 ? s_Touches[index] : new Touch { fingerId = fingerId, position = position, tapCount = 1 };
            touch.deltaPosition = phase == TouchPhase.Began ? Vector2.zero : position - touch.position;
            touch.position = position;
            touch.phase = phase;
            if (phase == TouchPhase.Began)
            {
                bool again = Time.time - s_LastTapTime <= TapTime && Vector2.Distance(s_LastTapPosition, position) <= TapRadius;
                touch.tapCount = again ? 2 : 1;
            }
            if (phase == TouchPhase.Ended)
            {
                s_LastTapTime = Time.time;
                s_LastTapPosition = position;
            }
            if (index >= 0) s_Touches[index] = touch;
            else s_Touches.Add(touch);
        }

        /// <summary>The host's script: the device's attitude, as pitch, yaw and roll in degrees.</summary>
        public static void SetGyro(Vector3 pitchYawRoll) { gyro.attitude = Quaternion.Euler(pitchYawRoll); }

        /// <summary>Ends the frame's one-frame input: presses, releases, the wheel, keys, lifted fingers.</summary>
        internal static void EndFrame()
        {
            s_Down = s_Up = false;
            s_ScrollDelta = Vector2.zero;
            s_Keys.Clear();
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
        }

        internal static void Reset()
        {
            EndFrame();
            s_Held = false;
            s_Axes.Clear();
            s_Touches.Clear();
            s_LastTapTime = -1f;
            mousePosition = Vector3.zero;
            gyro.enabled = false;
            gyro.attitude = Quaternion.identity;
        }
    }
}
