using System;
using Lantedor.Net.Streaming;

namespace Lantedor.StreamManagement
{
    /// <summary>The stream is known but the owner asked for (or any owner) does not serve it.</summary>
    public class StreamOwnerNotFoundException : Exception
    {
        public StreamOwnerNotFoundException(IFusionUriPath source, Guid streamOwner)
            : base("No owner " + (streamOwner == Guid.Empty ? string.Empty : streamOwner + " ") + "serves the stream " + (source == null ? "(none)" : source.Uri()) + ".")
        {
            StreamSource = source;
            StreamOwner = streamOwner;
        }

        public IFusionUriPath StreamSource { get; private set; }

        public Guid StreamOwner { get; private set; }
    }
}
