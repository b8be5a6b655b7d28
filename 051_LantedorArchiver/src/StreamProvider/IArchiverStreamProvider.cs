// The archiver agent's stream provider contract (missing from the first commit; written from
// the agent's calls): the provider offers the agent's cameras to the Media Router and tells the
// agent what the router asks of them.
using System;
using System.Collections.Generic;
using System.Net;

namespace Lantedor.Archiver.StreamProvider
{
    /// <summary>A request about one stream of a camera.</summary>
    public class StreamRequestEventArgs : System.EventArgs
    {
        public StreamRequestEventArgs(Guid entityId, Guid mediaType, Guid context)
        {
            EntityId = entityId;
            MediaType = mediaType;
            Context = context;
        }

        public Guid EntityId { get; private set; }
        public Guid MediaType { get; private set; }
        public Guid Context { get; private set; }
    }

    public interface IArchiverStreamProvider : IDisposable
    {
        Guid ArchiverAgentGuid { get; set; }

        /// <summary>The cameras offered to the router.</summary>
        IReadOnlyCollection<Guid> AnnouncedStreams { get; }

        /// <summary>Offers the camera's streams to the router (again).</summary>
        void ReAnnounceStream(Guid entityId);

        /// <summary>Withdraws the camera's streams.</summary>
        void RemoveStream(Guid entityId);

        /// <summary>A consumer asks for a camera's stream: started when the camera is offered, else failed.</summary>
        void RequestStream(Guid entityId, Guid mediaType, Guid context);

        /// <summary>The consumer of the context is done with the camera's stream.</summary>
        void ReleaseStream(Guid entityId, Guid mediaType, Guid context);

        event EventHandler<Lantedor.EventArgs<Tuple<Guid, string>>> OnControlPtz;
        event EventHandler<StreamRequestEventArgs> OnGrantEncryptedStream;
        event EventHandler<StreamRequestEventArgs> OnKeyFrameRequested;
        event EventHandler<Lantedor.EventArgs<Tuple<Guid, IPEndPoint>>> OnMulticastAssigned;
        event EventHandler<Lantedor.EventArgs<Tuple<Guid, string>>> OnSetCameraName;
        event EventHandler<StreamRequestEventArgs> OnStartStream;
        event EventHandler<StreamRequestEventArgs> OnStopStream;
        event EventHandler<Lantedor.EventArgs<Tuple<Guid, bool>>> StreamStatus;
        event EventHandler MediaRouterConnectionLost;
        event EventHandler MediaRouterConnectionRecovered;
        event EventHandler<StreamRequestEventArgs> StreamRequestFailed;
        event EventHandler<Lantedor.EventArgs<List<Guid>>> EncryptionList;
    }
}
