// Stand-in for UnityEngine (Unity immediate-mode GUI): OnGUI labels and buttons are recorded for the host, which presses buttons and fills text fields through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Text alignment.</summary>
    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    /// <summary>Look of a GUI element (kept only).</summary>
    public sealed class GUIStyle
    {
        public string name { get; set; } = string.Empty;
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }

        /// <summary>The style of that name ("box", "button"...).</summary>
        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle { name = str };
        }
    }

    /// <summary>Set of GUI styles.</summary>
    public sealed class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
    }

    /// <summary>Layout option (width only is used).</summary>
    public sealed class GUILayoutOption
    {
        internal float width;
    }

    /// <summary>Immediate-mode GUI with explicit positions.</summary>
    public class GUI
    {
        private static GUISkin _skin;

        public static GUISkin skin
        {
            get { return _skin ?? (_skin = new GUISkin()); }
        }

        /// <summary>Shows text; recorded in EngineHost.GUILabels.</summary>
        public static void Label(Rect position, string text)
        {
            EngineHost.GUILabels.Add(text);
        }
    }

    /// <summary>Immediate-mode GUI laid out automatically in horizontal and vertical groups.</summary>
    public class GUILayout
    {
        internal static int Depth;

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption { width = width };
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { Depth++; }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { Depth++; }
        public static void BeginVertical(params GUILayoutOption[] options) { Depth++; }

        public static void EndHorizontal() { End("EndHorizontal"); }
        public static void EndVertical() { End("EndVertical"); }

        private static void End(string call)
        {
            if (Depth == 0)
            {
                Debug.LogError("GUILayout." + call + " was called without a matching Begin.");
                return;
            }
            Depth--;
        }

        /// <summary>Shows text; recorded in EngineHost.GUILabels.</summary>
        public static void Label(string text, params GUILayoutOption[] options)
        {
            EngineHost.GUILabels.Add(text);
        }

        /// <summary>Recorded as "[text]"; true once, on the frame the host pressed a button with this text.</summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            EngineHost.GUILabels.Add("[" + text + "]");
            return EngineHost.TakeGUIPress(text);
        }

        /// <summary>The text the host typed into this field (fields are counted from 0 in call order each
        /// frame), else the text passed in.</summary>
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return EngineHost.NextGUITextField(text);
        }
    }
}
