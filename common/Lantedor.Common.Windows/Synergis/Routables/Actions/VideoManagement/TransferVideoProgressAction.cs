// Written from its callers in 054 (the camera swapper follows the video transfers it asked the archivers for).
using System;

namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    /// <summary>An archiver's report on a video transfer between two cameras, sent back under the transfer's context.</summary>
    public class TransferVideoProgressAction : Action
    {
        /// <summary>The progress of one transfer.</summary>
        public enum Progress
        {
            Success,
            Failed,
            Cancelled,
            Abnormal_Termination
        }

        /// <summary>The context of the <see cref="TransferVideoAction"/> reported on.</summary>
        public Guid Context { get; set; }

        public Progress ProgressInfo { get; set; }
    }
}
