/*
 * Converts between the Guid stream IDs of the HTTP API and StringId<SessionId> session IDs by
 * going through the text form; ToGuid throws if that text does not parse as a Guid.
 */
namespace Lantedor.Media.Gateway.Controllers
{
    using Lantedor;
    using Lantedor.Media.Gateway.Controllers.Api;
    using Lantedor.Media.Gateway.Utility;
    using Lantedor.VideoSurveillance.Common;
    using System;

    public static class HelperExtensions
    {
        public static StringId<SessionId> ToSessionId(this Guid streamId)
        {
            return new StringId<SessionId>(streamId.ToString());
        }

        public static Guid ToGuid(this StringId<SessionId> sessionId)
        {
            return new Guid(sessionId.ToString());
        }
    }
}
