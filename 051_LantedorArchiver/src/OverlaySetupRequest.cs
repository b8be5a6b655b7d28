/*
 * Holds the parameters of one stream setup request, such as target address, entity, media type,
 * context and streaming info, and lets holders announce edits through an event. Identity rests
 * only on the address and the entity.
 */
using System;
using System.Collections.Generic;
using Lantedor.Archiver.AnalogMonitorController.Common;
using Lantedor.Archiver.AnalogMonitorController.Interface;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.StreamManagement.Security;

namespace Lantedor.Archiver
{
    internal class OverlaySetupRequest : ISetupRequest
    {
        public Guid Context { get; private set; }
        public Guid EntityId { get; private set; }
        public Guid ElementaryId { get; private set; }
        public bool IsReady { get; private set; }
        public bool IsValid { get; set; }

        public List<RtspHeaderField> HeadersToInclude { get; set; }
        public ITokenRenewalStrategyFactory RenewalStrategy { get; set; }

        public Guid MediaType { get; set; }
        public StreamingInfo StreamingInfo { get; set; }
        public Uri Uri { get; set; }
        public string ServerCertificate { get; set; }
        public string ClientCertificate { get; set; }

        public event EventHandler RequestModified;

        public OverlaySetupRequest(Uri uri, Guid entity, Guid elementaryId, Guid streamType, Guid context, StreamingInfo streamingInfo)
        {
            Uri = uri;
            EntityId = entity;
            ElementaryId = elementaryId;
            // IsReady has a private setter and nothing else here writes it, so it stays true from
            // construction.
            IsReady = true;
            IsValid = true;
            StreamingInfo = streamingInfo;
            MediaType = streamType;
            Context = context;
            // Starts as an empty list so callers can add headers without checking for null.
            HeadersToInclude = new List<RtspHeaderField>();
        }

        public void Dispose()
        {
        }

        public bool Equals(ISetupRequest other)
        {
            // Two requests with the same Uri and EntityId count as equal even when ElementaryId,
            // MediaType or Context differ.
            return Uri.Equals(other.Uri) && EntityId.Equals(other.EntityId);
        }

        public void InvokeRequestModified()
        {
            // With no subscribers the null-conditional call does nothing, so this is harmless to
            // call at any time.
            RequestModified?.Invoke(this, EventArgs.Empty);
        }
    }
}
