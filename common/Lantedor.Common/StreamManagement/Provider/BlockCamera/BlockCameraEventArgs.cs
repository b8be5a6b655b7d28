// Written from its callers in 051 (archive importers, transfer manager, archiver manager).
using System;

namespace Lantedor.StreamManagement.Provider.BlockCamera
{
    /// <summary>A camera's video blocked (or unblocked) between two times, below a user level.</summary>
    public class BlockCameraEventArgs : EventArgs
    {
        public BlockCameraEventArgs(Guid cameraId, bool isBlocking, DateTime startTime, DateTime endTime, int blockLevel, int userLevel)
        {
            CameraId = cameraId;
            IsBlocking = isBlocking;
            StartTime = startTime;
            EndTime = endTime;
            BlockLevel = blockLevel;
            UserLevel = userLevel;
        }

        public Guid CameraId { get; private set; }
        public bool IsBlocking { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }
        public int BlockLevel { get; private set; }
        public int UserLevel { get; private set; }
    }
}
