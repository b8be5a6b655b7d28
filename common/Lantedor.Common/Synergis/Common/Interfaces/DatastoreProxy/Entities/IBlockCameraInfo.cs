// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>How a camera's video is blocked: whether it is, and at which level (users under it see none).</summary>
    public interface IBlockCameraInfo
    {
        bool IsBlocked { get; }
        int BlockLevel { get; }
        /// <summary>The level of the user who blocked the video.</summary>
        int UserLevel { get; }
    }
}
