// Stand-in for the Unity player's input handling: the host's side of UnityEngine.Input and TouchScreenKeyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static readonly List<KeyValuePair<KeyCode, bool>> _inputQueue = new List<KeyValuePair<KeyCode, bool>>();
        private static string _keyboardText;

        /// <summary>Number of Handheld.Vibrate calls.</summary>
        public static int VibrateCount { get; internal set; }

        /// <summary>Queues a key press (down = true) or release for the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            _inputQueue.Add(new KeyValuePair<KeyCode, bool>(key, down));
        }

        /// <summary>Queues a mouse button (0 = left) press or release for the next frame.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            SetKey(KeyCode.Mouse0 + button, down);
        }

        /// <summary>Moves the pointer (pixels, origin bottom left) at once.</summary>
        public static void SetMouse(Vector3 position)
        {
            Input.mousePosition = position;
        }

        /// <summary>Sets the number of fingers on the screen at once.</summary>
        public static void SetTouchCount(int count)
        {
            Input.touchCount = count;
        }

        /// <summary>Text the next TouchScreenKeyboard.Open holds when the user is done, as if the user typed it.</summary>
        public static void SetKeyboardText(string text)
        {
            _keyboardText = text;
        }

        internal static string TakeKeyboardText()
        {
            string text = _keyboardText;
            _keyboardText = null;
            return text;
        }

        /// <summary>
        /// Starts input over for a new run or test: no keys held or queued, pointer at the origin, no
        /// touches, no typed text, GUI press or vibrations, and Random back at its start seed.
        /// </summary>
        public static void ResetInput()
        {
            _inputQueue.Clear();
            Input.Held.Clear();
            Input.Down.Clear();
            Input.Up.Clear();
            Input.mousePosition = Vector3.zero;
            Input.touchCount = 0;
            _keyboardText = null;
            VibrateCount = 0;
            _pendingPress = null;
            _pendingFields.Clear();
            AdvanceGUI();
            Random.Restart();
        }

        /// <summary>
        /// Called at the start of every frame: clears last frame's down/up flags and applies the
        /// queued changes, the oldest change of each key this frame (a press and release queued
        /// together give "down" this frame and "up" the next).
        /// </summary>
        public static void AdvanceInput()
        {
            Input.Down.Clear();
            Input.Up.Clear();
            var changed = new HashSet<KeyCode>();
            _inputQueue.RemoveAll(change =>
            {
                if (!changed.Add(change.Key))
                {
                    return false;
                }
                if (change.Value && Input.Held.Add(change.Key))
                {
                    Input.Down.Add(change.Key);
                }
                else if (!change.Value && Input.Held.Remove(change.Key))
                {
                    Input.Up.Add(change.Key);
                }
                return true;
            });
            AdvanceGUI();
        }
    }
}
