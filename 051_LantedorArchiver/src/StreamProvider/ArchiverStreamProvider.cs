// The archiver agent's stream provider (missing from the first commit; written from the agent's
// calls and IArchiverStreamProvider): it keeps the cameras it offers and the streams consumers
// hold, and raises the agent's start and stop of a camera's stream for the first consumer in
// and the last one out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Lantedor.Archiver.StreamProvider
{
    /// <summary>
    /// One lock, taken on m_announced, guards both the announced set and the consumer map. Events
    /// are raised after the lock is released, so handlers can call back into the provider without
    /// blocking on it.
    /// </summary>
    public sealed class ArchiverStreamProvider : IArchiverStreamProvider
    {
        /// <summary>
        /// Cameras currently offered; RequestStream counts consumers only for members of this set.
        /// </summary>
        private readonly HashSet<Guid> m_announced = new HashSet<Guid>();
        /// <summary>
        /// For each camera, the contexts that hold its stream. ReleaseStream removes a set once it
        /// empties, so an entry exists only while some context holds the stream.
        /// </summary>
        private readonly Dictionary<Guid, HashSet<Guid>> m_consumers = new Dictionary<Guid, HashSet<Guid>>();

        public Guid ArchiverAgentGuid { get; set; }

        public IReadOnlyCollection<Guid> AnnouncedStreams
        {
            // Returns a copy taken under the lock, so callers can enumerate it while streams are
            // added or removed.
            get { lock (m_announced) return m_announced.ToList(); }
        }

        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, string>>> OnControlPtz;
        public event EventHandler<StreamRequestEventArgs> OnGrantEncryptedStream;
        public event EventHandler<StreamRequestEventArgs> OnKeyFrameRequested;
        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, IPEndPoint>>> OnMulticastAssigned;
        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, string>>> OnSetCameraName;
        public event EventHandler<StreamRequestEventArgs> OnStartStream;
        public event EventHandler<StreamRequestEventArgs> OnStopStream;
        public event EventHandler<Lantedor.EventArgs<Tuple<Guid, bool>>> StreamStatus;
        public event EventHandler MediaRouterConnectionLost;
        public event EventHandler MediaRouterConnectionRecovered;
        public event EventHandler<StreamRequestEventArgs> StreamRequestFailed;
        public event EventHandler<Lantedor.EventArgs<List<Guid>>> EncryptionList;

        public void ReAnnounceStream(Guid entityId)
        {
            // Announcing a camera that is already announced leaves the set as it is, but
            // StreamStatus true is raised again.
            lock (m_announced)
                m_announced.Add(entityId);
            StreamStatus?.Invoke(this, new Lantedor.EventArgs<Tuple<Guid, bool>>(Tuple.Create(entityId, true)));
        }

        public void RemoveStream(Guid entityId)
        {
            bool removed;
            lock (m_announced)
            {
                removed = m_announced.Remove(entityId);
                // The removed camera's consumers are dropped without OnStopStream being raised.
                m_consumers.Remove(entityId);
            }
            if (removed)
                StreamStatus?.Invoke(this, new Lantedor.EventArgs<Tuple<Guid, bool>>(Tuple.Create(entityId, false)));
        }

        public void RequestStream(Guid entityId, Guid mediaType, Guid context)
        {
            var args = new StreamRequestEventArgs(entityId, mediaType, context);
            bool first;
            lock (m_announced)
            {
                if (!m_announced.Contains(entityId))
                {
                    // first is set only so that it is definitely assigned; the null args is what
                    // marks the failure.
                    first = false;
                    args = null;
                }
                else
                {
                    HashSet<Guid> consumers;
                    if (!m_consumers.TryGetValue(entityId, out consumers))
                        m_consumers.Add(entityId, consumers = new HashSet<Guid>());
                    // Only the first context starts the camera. For example, contexts A then B see
                    // Count 0 then 1, so only A raises OnStartStream. A context requested twice is
                    // stored once, so one release frees it.
                    first = consumers.Count == 0;
                    consumers.Add(context);
                }
            }
            if (args == null)
                StreamRequestFailed?.Invoke(this, new StreamRequestEventArgs(entityId, mediaType, context));
            else if (first)
                OnStartStream?.Invoke(this, args);
        }

        public void ReleaseStream(Guid entityId, Guid mediaType, Guid context)
        {
            bool last = false;
            lock (m_announced)
            {
                HashSet<Guid> consumers;
                // The stream stops only when the context was present and removing it emptied the
                // set; unknown cameras and contexts are ignored.
                if (m_consumers.TryGetValue(entityId, out consumers) && consumers.Remove(context) && consumers.Count == 0)
                {
                    m_consumers.Remove(entityId);
                    last = true;
                }
            }
            // The stop carries the media type and context of the release that emptied the set.
            if (last)
                OnStopStream?.Invoke(this, new StreamRequestEventArgs(entityId, mediaType, context));
        }

        public void Dispose()
        {
            lock (m_announced)
            {
                // Clears all state without raising OnStopStream or StreamStatus for streams that
                // are still held.
                m_announced.Clear();
                m_consumers.Clear();
            }
        }
    }
}
