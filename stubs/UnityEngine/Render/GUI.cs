// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (labels print to standard output) and GUIStyle.
using System;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text) => Console.WriteLine("GUI.Label: " + text);
        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
    }
}
