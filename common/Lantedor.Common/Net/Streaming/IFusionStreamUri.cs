using System;
using System.Collections.Generic;

namespace Lantedor.Net.Streaming
{
    /// <summary>A fusion stream URI read into its end points, path and query.</summary>
    public interface IFusionStreamUri
    {
        Uri Uri { get; }
        IFusionUriPath Path { get; }
        Guid StreamOwner { get; }
        bool HasStreamOwner { get; }
        Guid Cookie { get; }
        Guid ConsumerSubnet { get; }
        StreamSourceType SourceType { get; }
        IEnumerable<Guid> StreamLocators { get; }
        bool IsFederatedStream { get; }
        bool IsSecure { get; }
        IEnumerable<string> AllEndPoints { get; }
    }
}
