// Stand-in for the Unity player's GUI events: the host's side of UnityEngine.GUI and GUILayout.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static string _pendingPress;
        private static string _activePress;
        private static Dictionary<int, string> _pendingFields = new Dictionary<int, string>();
        private static Dictionary<int, string> _activeFields = new Dictionary<int, string>();
        private static int _fieldIndex;

        /// <summary>Labels shown by OnGUI this frame (buttons as "[text]"); after a frame, that frame's.</summary>
        public static List<string> GUILabels { get; private set; } = new List<string>();

        /// <summary>Presses the GUI button with this text during the next frame's OnGUI.</summary>
        public static void PressGUIButton(string label)
        {
            _pendingPress = label;
        }

        /// <summary>Types text into the index-th GUILayout.TextField (from 0, in call order) on the next frame.</summary>
        public static void SetGUITextField(int index, string text)
        {
            _pendingFields[index] = text;
        }

        internal static bool TakeGUIPress(string text)
        {
            if (_activePress == null || _activePress != text)
            {
                return false;
            }
            _activePress = null;
            return true;
        }

        internal static string NextGUITextField(string text)
        {
            string typed;
            return _activeFields.TryGetValue(_fieldIndex++, out typed) ? typed : text;
        }

        /// <summary>Frame start for the GUI (called by AdvanceInput): new label list, queued press and text.</summary>
        private static void AdvanceGUI()
        {
            GUILabels = new List<string>();
            _activePress = _pendingPress;
            _pendingPress = null;
            _activeFields = _pendingFields;
            _pendingFields = new Dictionary<int, string>();
            _fieldIndex = 0;
            GUILayout.Depth = 0;
        }
    }
}
