// Written from its callers in 048 (PlaybackControlStatesHelper) and the playback controls that show it.
using System.Windows;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Synergis.Tiles.Helpers
{
    /// <summary>The state of one playback button: enabled, shown, checked, its images and tooltip.</summary>
    public class ButtonState
    {
        public bool Enabled { get; set; } = true;

        public bool Checked { get; set; }

        public Visibility Visibility { get; set; } = Visibility.Visible;

        public string Tooltip { get; set; }

        public Images.SmallImage SmallImage { get; set; }

        public Images.MediumImage MediumImage { get; set; }
    }

    /// <summary>The layout of the playback buttons in one playback situation, named after it.</summary>
    public class ControlStates
    {
        public ControlStates(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ButtonState ButtonPlay { get; } = new ButtonState();

        public ButtonState ButtonReverse { get; } = new ButtonState();

        public ButtonState ButtonFastForward { get; } = new ButtonState();

        public ButtonState ButtonSlowMotion { get; } = new ButtonState();

        public ButtonState ButtonJumpBack { get; } = new ButtonState();

        public ButtonState ButtonJumpForward { get; } = new ButtonState();

        public ButtonState ButtonLooping { get; } = new ButtonState();

        public ButtonState ButtonGoLive { get; } = new ButtonState();

        public ButtonState ButtonRecord { get; } = new ButtonState();

        public override string ToString()
        {
            return Name;
        }
    }
}
