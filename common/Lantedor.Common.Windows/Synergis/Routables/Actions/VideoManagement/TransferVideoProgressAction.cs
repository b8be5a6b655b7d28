// Written from its callers in 054.
namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    public class TransferVideoProgressAction
    {
        /// <summary>The progress of one transfer.</summary>
        public class Progress
        {
        }
    }
}
