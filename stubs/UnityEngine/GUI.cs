// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUISkin, GUIStyle), written for this project: what OnGUI lays out is kept as lines of text.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class GUIStyle
    {
        public float fixedWidth { get; set; }
    }

    public class GUISkin
    {
        public GUIStyle verticalScrollbar { get; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; } = new GUISkin();
    }

    public static class GUILayout
    {
        static readonly List<string> shown = new List<string>();
        static readonly Regex richTextTag = new Regex("</?(b|i|size|color|material)(=[^>]*)?>");
        static string pendingTap;

        static GUILayout()
        {
            Engine.BeforeGUI += () => shown.Clear();
            Engine.FrameEnded += () => pendingTap = null;
        }

        /// What the last OnGUI calls laid out, in order: "label: TEXT" and "button: TEXT", rich-text tags removed.
        public static IReadOnlyList<string> Shown => shown;

        /// Host side: the next Button showing text (tags removed) returns true once; dropped at the end of the frame if none did.
        public static void Tap(string text)
        {
            pendingTap = text;
        }

        static string Plain(string text) => richTextTag.Replace(text ?? "", "");

        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;
        public static void EndScrollView() { }

        public static void Label(string text)
        {
            shown.Add("label: " + Plain(text));
        }

        public static bool Button(string text)
        {
            string plain = Plain(text);
            shown.Add("button: " + plain);
            if (pendingTap == null || pendingTap != plain)
                return false;
            pendingTap = null;
            return true;
        }
    }
}
