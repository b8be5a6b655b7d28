// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.Video
{
    public class MotionMaskChangedEventArgs : System.EventArgs
    {
        public MotionMaskChangedEventArgs()
        {
        }

        /// <summary>A change of the motion mask the viewer draws, with its count of set blocks (054's video motion).</summary>
        public MotionMaskChangedEventArgs(int blockCount)
        {
            BlockCount = blockCount;
        }

        /// <summary>The count of set blocks of the mask.</summary>
        public int BlockCount { get; }
    }
}
