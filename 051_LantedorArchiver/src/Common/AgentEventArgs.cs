// Written from their callers (IArchiverAgent, ArchiverAgentBridge, ArchiveTransferManager): what
// the agent tells its role.
using System;
using Lantedor.Archiver.Common.HeathMonitoring;

namespace Lantedor.Archiver.Common.EventArgs
{
    /// <summary>A multicast address given to a camera's stream.</summary>
    public class MulticastAssignationEventArgs : System.EventArgs
    {
        public MulticastAssignationEventArgs(Guid encoderId, Guid streamId, Guid mediaType, System.Net.IPEndPoint multicastEndPoint)
        {
            EncoderId = encoderId;
            StreamId = streamId;
            MediaType = mediaType;
            MulticastEndPoint = multicastEndPoint;
        }

        public Guid EncoderId { get; private set; }
        public Guid StreamId { get; private set; }
        public Guid MediaType { get; private set; }
        public System.Net.IPEndPoint MulticastEndPoint { get; private set; }
    }

    /// <summary>A stream the agent asked for and did not get.</summary>
    public class StreamRequestFailedEventArgs : System.EventArgs
    {
        public StreamRequestFailedEventArgs(Guid entityGuid, string url, string reason)
        {
            EntityGuid = entityGuid;
            Url = url;
            Reason = reason;
        }

        public Guid EntityGuid { get; private set; }
        public string Url { get; private set; }
        public string Reason { get; private set; }
    }

    /// <summary>A camera blocked or unblocked for a user level.</summary>
    public class BlockingStateChangedArgs : System.EventArgs
    {
        public BlockingStateChangedArgs(Guid agentId, Guid cameraId, bool isBlocked, byte userLevel)
        {
            AgentId = agentId;
            CameraId = cameraId;
            IsBlocked = isBlocked;
            UserLevel = userLevel;
        }

        public Guid AgentId { get; private set; }
        public Guid CameraId { get; private set; }
        public bool IsBlocked { get; private set; }
        public byte UserLevel { get; private set; }
    }
}
