// Written from their callers (IArchiverAgent, ArchiverAgentBridge, ArchiveTransferManager): what
// the agent tells its role.
using System;
using Lantedor.Archiver.Common.HeathMonitoring;

namespace Lantedor.Archiver.Common.EventArgs
{
    /// <summary>A multicast address given to a camera's stream.</summary>
    public class MulticastAssignationEventArgs : System.EventArgs
    {
        public MulticastAssignationEventArgs(Guid streamId, string address, int port)
        {
            StreamId = streamId;
            Address = address;
            Port = port;
        }

        public Guid StreamId { get; private set; }
        public string Address { get; private set; }
        public int Port { get; private set; }
    }

    /// <summary>A stream the agent asked for and did not get.</summary>
    public class StreamRequestFailedEventArgs : System.EventArgs
    {
        public StreamRequestFailedEventArgs(Guid cameraId, Guid streamId, string reason)
        {
            CameraId = cameraId;
            StreamId = streamId;
            Reason = reason;
        }

        public Guid CameraId { get; private set; }
        public Guid StreamId { get; private set; }
        public string Reason { get; private set; }
    }

    /// <summary>A camera blocked or unblocked for a user level.</summary>
    public class BlockingStateChangedArgs : System.EventArgs
    {
        public BlockingStateChangedArgs(Guid cameraId, bool isBlocked, byte userLevel)
        {
            CameraId = cameraId;
            IsBlocked = isBlocked;
            UserLevel = userLevel;
        }

        public Guid CameraId { get; private set; }
        public bool IsBlocked { get; private set; }
        public byte UserLevel { get; private set; }
    }
}
