// Written from its callers in 054 (PtzControlPresenter and PtzVideoContentController queue these to PtzCommandsThrottler).
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    /// <summary>One PTZ command for the camera of a video content, waiting to be sent.</summary>
    public sealed class PtzCommandItem
    {
        public PtzCommandItem(IVideoContent content, VideoPTZCommand command, int arg1, int arg2)
        {
            Content = content;
            Command = command;
            Arg1 = arg1;
            Arg2 = arg2;
        }

        public IVideoContent Content { get; private set; }

        public VideoPTZCommand Command { get; private set; }

        public int Arg1 { get; private set; }

        public int Arg2 { get; private set; }

        /// <summary>
        /// Whether the command only updates a motion already asked for (a speed or a direction): a newer one of
        /// the same kind for the same content makes it useless, unlike a stop, a preset or a menu command.
        /// </summary>
        public bool IsMotionUpdate
        {
            get
            {
                switch (Command)
                {
                    case VideoPTZCommand.PanTilt:
                    case VideoPTZCommand.StartRelativePanTilt:
                    case VideoPTZCommand.Zoom:
                    case VideoPTZCommand.StartRelativeZoom:
                    case VideoPTZCommand.Focus:
                    case VideoPTZCommand.Iris:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>Whether this command makes the other one useless (a newer motion update of the same kind for the same content).</summary>
        public bool Supersedes(PtzCommandItem other)
        {
            return other != null && IsMotionUpdate && other.IsMotionUpdate && ReferenceEquals(Content, other.Content) && Command == other.Command;
        }

        /// <summary>Sends the command to the content's camera.</summary>
        public void Send()
        {
            if (Content != null)
                Content.ControlPTZ(Command, Arg1, Arg2);
        }
    }
}
