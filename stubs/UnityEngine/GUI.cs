// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout). Nothing is drawn: each frame's calls are
// collected and, when they differ from the last frame printed, printed as one line
// `[GUI frame N] Button "Start" | Label "HP: 90/100"`. Presses and typed text come from the host's script.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class GUI
    {
        private static readonly List<string> s_Frame = new List<string>();
        private static string s_LastPrinted;
        private static string s_PendingPress;
        private static string s_PendingText;
        private static float? s_PendingSlide;

        internal static void Reset()
        {
            s_Frame.Clear();
            s_LastPrinted = null;
            s_PendingPress = null;
            s_PendingText = null;
            s_PendingSlide = null;
        }

        /// <summary>The host's script: the next button or toggle with this caption reports a click.</summary>
        internal static void Press(string caption) { s_PendingPress = caption; }

        /// <summary>The host's script: the next text field reports this text.</summary>
        internal static void Type(string text) { s_PendingText = text; }

        /// <summary>The host's script: the next slider reports this value.</summary>
        internal static void Slide(float value) { s_PendingSlide = value; }

        internal static bool HasPendingInput { get { return s_PendingPress != null || s_PendingText != null || s_PendingSlide != null; } }

        internal static string PendingDescription
        {
            get
            {
                if (s_PendingPress != null) return "press \"" + s_PendingPress + "\"";
                return s_PendingText != null ? "type \"" + s_PendingText + "\"" : "slide " + s_PendingSlide;
            }
        }

        internal static float Slid(float current, float min, float max)
        {
            if (s_PendingSlide == null) return current;
            float value = Mathf.Clamp(s_PendingSlide.Value, min, max);
            s_PendingSlide = null;
            return value;
        }

        internal static void BeginFrame() { s_Frame.Clear(); }

        internal static void EndFrame()
        {
            string line = s_Frame.Count == 0 ? "(nothing)" : string.Join(" | ", s_Frame);
            if (line == s_LastPrinted || s_LastPrinted == null && s_Frame.Count == 0) return;
            s_LastPrinted = line;
            Debug.Write("[GUI frame " + Time.frameCount + "] " + line);
        }

        internal static void Record(string kind, string text)
        {
            s_Frame.Add(text == null ? kind : kind + " \"" + text.Replace("\n", "\\n") + "\"");
        }

        internal static bool Pressed(string caption)
        {
            if (s_PendingPress == null || s_PendingPress != caption) return false;
            s_PendingPress = null;
            return true;
        }

        internal static string Typed(string current)
        {
            if (s_PendingText == null) return current;
            string text = s_PendingText;
            s_PendingText = null;
            return text;
        }

        /// <summary>
        /// Here and in Box the rectangle is ignored and only the text is recorded, whereas Unity
        /// draws the label or box inside that rectangle.
        /// </summary>
        public static void Label(Rect position, string text) { Record("Label", text); }
        public static void Box(Rect position, string text) { Record("Box", text); }

        public static bool Button(Rect position, string text)
        {
            Record("Button", text);
            return Pressed(text);
        }
    }

    public sealed class GUILayoutOption
    {
        internal readonly float m_Width;
        internal GUILayoutOption(float width) { m_Width = width; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }

        /// <summary>
        /// Both bodies are empty in this stub, so no group is opened or closed and unbalanced Begin
        /// and End calls pass silently, unlike Unity's layout, which reports them as errors.
        /// </summary>
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }

        /// <summary>
        /// Layout options such as Width are ignored by every GUILayout call in this stub, whereas
        /// Unity sizes the control by them.
        /// </summary>
        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text); }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.Record("Button", text);
            return GUI.Pressed(text);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            if (GUI.Pressed(text)) value = !value;
            GUI.Record("Toggle", (value ? "[x] " : "[ ] ") + text);
            return value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            value = GUI.Slid(value, leftValue, rightValue);
            GUI.Record("Slider", value.ToString("0.###", CultureInfo.InvariantCulture));
            return value;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            text = GUI.Typed(text);
            GUI.Record("TextField", text);
            return text;
        }
    }
}
