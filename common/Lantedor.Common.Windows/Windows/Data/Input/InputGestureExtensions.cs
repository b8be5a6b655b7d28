// Written from its callers in 054 (the PTZ keyboard command groups compare a key pressed with their gestures' keys).
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    public static class InputGestureExtensions
    {
        /// <summary>The key of a key gesture (a KeyGesture or a SingleKeyGesture); Key.None for other gestures.</summary>
        public static Key ExtractKey(this InputGesture gesture)
        {
            var keyGesture = gesture as KeyGesture;
            if (keyGesture != null)
                return keyGesture.Key;
            var singleKeyGesture = gesture as SingleKeyGesture;
            return singleKeyGesture != null ? singleKeyGesture.Key : Key.None;
        }

        /// <summary>The modifiers a key gesture needs held (none for a SingleKeyGesture and other gestures).</summary>
        public static ModifierKeys ExtractModifierKey(this InputGesture gesture)
        {
            var keyGesture = gesture as KeyGesture;
            return keyGesture != null ? keyGesture.Modifiers : ModifierKeys.None;
        }
    }
}
