using System;
using System.Xml.Serialization;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A class used to search for sources archived in FileManager database
    /// </summary>
    [XmlRoot("SourceSearchCriteria2")]
    public class SourceSearchCriteria : QueryCriteria
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SourceSearchCriteria"/> class.
        /// </summary>
        /// <param name="sourceColl">Video source(s) to include in the search.</param>
        /// <param name="filter">Filter to apply to the video sources included in <paramref name="sourceColl"/>.</param>
        public SourceSearchCriteria(Guid sourceColl, StreamSourceFilter filter = null)
            : base(sourceColl, filter)
        {
        }

        /// <summary>
        /// The Guid.Empty source collection is a placeholder until the deserializer sets the real
        /// values.
        /// </summary>
        public SourceSearchCriteria()
            : base(Guid.Empty, null)
        {
        }
    }
}
