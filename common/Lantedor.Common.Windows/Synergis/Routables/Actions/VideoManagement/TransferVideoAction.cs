// Written from its callers in 054 (the camera swapper asks each archiver recording a camera to move its video to
// the camera replacing it).
using System;

namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    /// <summary>Asks an archiver to move the video of one camera to another; its progress comes back under its context.</summary>
    public class TransferVideoAction : Action
    {
        public Guid SourceCamera { get; set; }
        public Guid DestinationCamera { get; set; }

        /// <summary>Told apart from every other transfer: the progress actions name it.</summary>
        public Guid Context { get; set; } = Guid.NewGuid();
    }
}
