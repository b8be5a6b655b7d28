// Written from its callers in 054.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A metadata stream of a camera (an overlay, analytics).</summary>
    public class MetadataStreamInfo
    {
        public Guid StreamId { get; set; }
        public string Name { get; set; }
        /// <summary>The stream's media type (a <see cref="Lantedor.Sentinel.Common.Config.Enumerations.StreamingType"/> id).</summary>
        public Guid MediaType { get; set; }
    }
}
