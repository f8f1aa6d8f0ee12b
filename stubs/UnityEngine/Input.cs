// Stand-in for UnityEngine (Unity engine input): keyboard, mouse and touch state fed by the host through EngineHost.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Keys and mouse buttons (Unity's values).</summary>
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Alpha1 = 49,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    /// <summary>
    /// Input state for the current frame. The host queues presses and releases (EngineHost.SetKey,
    /// SetMouseButton); EngineHost.AdvanceInput at each frame start applies them, so a key is "down"
    /// or "up" only during the frame after its change.
    /// </summary>
    public sealed class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();

        /// <summary>Pointer position in pixels, origin at the bottom left of the screen.</summary>
        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return Up.Contains(KeyCode.Mouse0 + button); }
    }

    /// <summary>Kinds of on-screen keyboard.</summary>
    public enum TouchScreenKeyboardType
    {
        Default = 0
    }

    /// <summary>On-screen keyboard: it opens with the text given, and from the next frame the user
    /// is done and its text is what the host typed (EngineHost.SetKeyboardText), else that text.</summary>
    public class TouchScreenKeyboard
    {
        private string _text;
        private string _typed;
        private double _openedAt;

        public string text
        {
            get { return done ? _typed : _text; }
            set { _text = _typed = value; }
        }

        public bool done { get { return Time.s_Unscaled > _openedAt; } }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            string typed = EngineHost.TakeKeyboardText();
            return new TouchScreenKeyboard { _text = text, _typed = typed ?? text, _openedAt = Time.s_Unscaled };
        }
    }

    /// <summary>Phone features; a vibration is counted in EngineHost.VibrateCount.</summary>
    public class Handheld
    {
        public static void Vibrate()
        {
            EngineHost.VibrateCount++;
        }
    }
}
