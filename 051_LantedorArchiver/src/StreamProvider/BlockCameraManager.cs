// The archiver agent's camera blocking (missing from the first commit; written from the agent's
// calls): it keeps, per camera, the periods whose video is blocked below a user level, and tells
// the agent of each change.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.StreamManagement.Provider.BlockCamera
{
    public sealed class BlockCameraManager : IDisposable
    {
        private readonly Dictionary<Guid, List<BlockCameraEventArgs>> m_blocks = new Dictionary<Guid, List<BlockCameraEventArgs>>();

        public BlockCameraManager(Guid agentId, IDatabaseConfiguration databaseConfiguration)
        {
            AgentId = agentId;
            DatabaseConfiguration = databaseConfiguration;
        }

        public Guid AgentId { get; }
        public IDatabaseConfiguration DatabaseConfiguration { get; }

        public event EventHandler<BlockCameraEventArgs> BlockCameraUpdated;
        public event EventHandler<BlockingStateChangedArgs> BlockingStateChanged;

        /// <summary>
        /// Blocks the camera's video between the times for users below the level, or lifts the
        /// blocks that period overlaps. The camera's blocking state is told when it changes.
        /// </summary>
        public void BlockCamera(BlockCameraEventArgs block)
        {
            bool wasBlocked, isBlocked;
            lock (m_blocks)
            {
                List<BlockCameraEventArgs> blocks;
                if (!m_blocks.TryGetValue(block.CameraId, out blocks))
                    m_blocks.Add(block.CameraId, blocks = new List<BlockCameraEventArgs>());
                wasBlocked = blocks.Count > 0;
                if (block.IsBlocking)
                    blocks.Add(block);
                else
                    blocks.RemoveAll(b => b.StartTime < block.EndTime && block.StartTime < b.EndTime);
                isBlocked = blocks.Count > 0;
            }
            BlockCameraUpdated?.Invoke(this, block);
            if (wasBlocked != isBlocked)
                BlockingStateChanged?.Invoke(this, new BlockingStateChangedArgs(AgentId, block.CameraId, isBlocked, (byte)block.UserLevel));
        }

        /// <summary>Whether the camera's video at that time is blocked for a user of that level.</summary>
        public bool IsBlocked(Guid cameraId, DateTime time, int userLevel)
        {
            lock (m_blocks)
            {
                List<BlockCameraEventArgs> blocks;
                return m_blocks.TryGetValue(cameraId, out blocks)
                       && blocks.Any(b => b.StartTime <= time && time < b.EndTime && userLevel < b.BlockLevel);
            }
        }

        public void Dispose()
        {
            BlockCameraUpdated = null;
            BlockingStateChanged = null;
        }
    }
}
