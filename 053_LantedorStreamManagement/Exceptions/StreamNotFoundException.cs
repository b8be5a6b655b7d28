using System;
using Lantedor.Net.Streaming;

namespace Lantedor.StreamManagement
{
    /// <summary>No stream source is known at the path asked for.</summary>
    public class StreamNotFoundException : Exception
    {
        public StreamNotFoundException(IFusionUriPath source)
            : base("The stream " + (source == null ? "(none)" : source.Uri()) + " is not known.")
        {
            StreamSource = source;
        }

        public IFusionUriPath StreamSource { get; private set; }
    }
}
