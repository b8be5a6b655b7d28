// The stream setup request the archiver's stream connections hand their accessor
// (OverlaySetupRequest implements it). Written from that implementation and its callers.
using System;
using System.Collections.Generic;
using Lantedor.Archiver.AnalogMonitorController.Common;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.StreamManagement.Security;

namespace Lantedor.Archiver.AnalogMonitorController.Interface
{
    public interface ISetupRequest : IEquatable<ISetupRequest>, IDisposable
    {
        Guid Context { get; }
        Guid EntityId { get; }
        Guid ElementaryId { get; }
        bool IsReady { get; }
        bool IsValid { get; set; }
        List<RtspHeaderField> HeadersToInclude { get; set; }
        ITokenRenewalStrategyFactory RenewalStrategy { get; set; }
        Guid MediaType { get; set; }
        StreamingInfo StreamingInfo { get; set; }
        Uri Uri { get; set; }
        string ServerCertificate { get; set; }
        string ClientCertificate { get; set; }
        event EventHandler RequestModified;
    }
}
