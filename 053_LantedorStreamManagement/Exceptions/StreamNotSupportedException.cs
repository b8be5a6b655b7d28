using System;
using Lantedor.Net.Streaming;

namespace Lantedor.StreamManagement
{
    /// <summary>The stream exists but cannot be served the way it was asked for.</summary>
    public class StreamNotSupportedException : Exception
    {
        public StreamNotSupportedException(IFusionUriPath source)
            : base("The stream " + (source == null ? "(none)" : source.Uri()) + " is not supported.")
        {
            StreamSource = source;
        }

        public IFusionUriPath StreamSource { get; private set; }
    }
}
