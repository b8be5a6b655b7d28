using System;
using Lantedor.Net.Streaming;

namespace Lantedor.StreamManagement
{
    /// <summary>No valid access token could be had for the stream; Error says why (null when no answer came).</summary>
    public class InvalidTokenException : Exception
    {
        public InvalidTokenException(IFusionUriPath source, string error)
            : base("No valid token for the stream " + (source == null ? "(none)" : source.Uri()) + ": " + error)
        {
            StreamSource = source;
            Error = error;
        }

        public IFusionUriPath StreamSource { get; private set; }

        public string Error { get; private set; }
    }
}
