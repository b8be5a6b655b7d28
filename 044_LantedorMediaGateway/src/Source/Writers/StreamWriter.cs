/*
 * Base for all writers: it tracks the set of sessions sharing one writer, gives each instance a
 * fresh GUID as its identity, holds the transport header, formats status text and exposes the
 * channel-dropped event. AddRef and Release change the session set under a lock and return the
 * count that remains, leaving any action at zero to the caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Lantedor.Diagnostics.Logging;
using Lantedor.Extensions;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Rtsp.Header;

namespace Lantedor.Media.Gateway.Source.Writers
{
    internal abstract class StreamWriter : Loggable, IStreamWriter
    {
        /// <summary>
        /// Starts with the creating session, so the count begins at 1.
        /// </summary>
        private readonly HashSet<StringId<SessionId>> m_sessions = new HashSet<StringId<SessionId>>();

        public bool Started { get; set; }

        public event EventHandler OnChannelDropped;

        public RtspHeaderTransport Transport { get; protected set; }
        public GuidId<IStreamWriter> UniqueId { get; }

        public abstract void Enqueue(StreamableContent streamable);

        protected StreamWriter(StringId<SessionId> sessionId) : base(sessionId.ToString())
        {
            Guard.ArgumentNotNullOrEmptyString(sessionId, "sessionId");

            m_sessions.Add(sessionId);
            UniqueId = new GuidId<IStreamWriter>(Guid.NewGuid());
        }

        public override bool Equals(object obj)
        {
            // Equality and hashing use only the GUID made in the constructor, so two separately
            // built writers are never equal.
            return obj is StreamWriter && ((StreamWriter)obj).UniqueId.Equals(UniqueId);
        }

        public override int GetHashCode()
        {
            return UniqueId.GetHashCode();
        }

        public uint AddRef(StringId<SessionId> sessionId)
        {
            Guard.ArgumentNotNullOrEmptyString(sessionId, "sessionId");

            lock (m_sessions)
            {
                // Created with session A the count is 1; AddRef(B) returns 2, and AddRef(B) again
                // throws.
                if (!m_sessions.Add(sessionId))
                    throw new ArgumentException($"Session {sessionId} is already registered for this streamer.");

                return (uint)m_sessions.Count;
            }
        }

        public uint Release(StringId<SessionId> sessionId)
        {
            Guard.ArgumentNotNullOrEmptyString(sessionId, "sessionId");

            lock (m_sessions)
            {
                // Continuing that example, Release(B) returns 1 and Release(A) returns 0;
                // releasing an unknown session throws.
                if (!m_sessions.Remove(sessionId))
                    throw new ArgumentException($"Session {sessionId} is not registered for this streamer.");

                return (uint)m_sessions.Count;
            }
        }

        public virtual string GetStatus(int tabCount)
        {
            var sw = new StringBuilder();

            lock (m_sessions)
            {
                sw.AppendLine(tabCount, "Output ({0})", GetType().Name);

                if (Transport != null)
                {
                    // Line breaks are removed so the transport prints on one status line.
                    sw.AppendLine(tabCount + 1, "Transport: {0}", Transport.ToString().Replace("\r\n", ""));
                }
                sw.AppendLine(tabCount + 1, "{0} Session(s): {1}", m_sessions.Count, m_sessions.StringJoin(", "));
            }

            return sw.ToString();
        }

        protected void RaiseOnChannelDropped()
        {
            // Called from the queue loop and from the thread pool, so handlers may run on either.
            OnChannelDropped.Raise(this);
        }
    }
}
