// Written from its callers in 054 (commands started by one key with no modifier, which KeyGesture refuses).
using System.Windows.Input;

namespace Lantedor.Windows.Data.Input
{
    /// <summary>A gesture of one key pressed with no modifier.</summary>
    public class SingleKeyGesture : InputGesture
    {
        public SingleKeyGesture(Key key)
        {
            Key = key;
        }

        public Key Key { get; private set; }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            var keyArgs = inputEventArgs as KeyEventArgs;
            if (keyArgs == null)
                return false;
            Key key = keyArgs.Key == Key.System ? keyArgs.SystemKey : keyArgs.Key;
            return key == Key && Keyboard.Modifiers == ModifierKeys.None;
        }
    }
}
