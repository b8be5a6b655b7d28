using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Net.Streaming
{
    /// <summary>The path of a fusion stream URI: mode, collection, elementary stream and media type.</summary>
    public interface IFusionUriPath
    {
        StreamingMode StreamingMode { get; }
        Guid CollectionId { get; }
        Guid ElementaryId { get; }
        Guid MediaType { get; }
        int UriVersion { get; }
        Version Version { get; }
        string AbsolutePath { get; }
        bool IsCollectionIdValid { get; }
        bool IsMediaTypeValid { get; }
        string Uri();
    }
}
