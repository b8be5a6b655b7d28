/*
 * Value key that names an input stream by camera, requested usage, target video format and
 * reserving user. The short constructor fills in no user (Guid.Empty) and the Rtp format.
 */
using System;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Identifies an input stream by its camera, usage, conversion format and the user it is reserved for.
    /// </summary>
    internal struct InputStreamIdentifier
    {
        private readonly Guid m_camera;
        private readonly Guid m_reservedForUser;
        private readonly RequestedStreamUsage m_streamUsage;
        private readonly SupportedVideoFormat? m_conversionFormat;

        public InputStreamIdentifier(Guid camera, RequestedStreamUsage streamUsage)
             : this(camera, streamUsage, Guid.Empty, SupportedVideoFormat.Rtp)
        {
        }

        public InputStreamIdentifier(Guid camera, RequestedStreamUsage streamUsage, Guid reservedForUser, SupportedVideoFormat conversionFormat)
        {
            m_camera = camera;
            m_reservedForUser = reservedForUser;
            m_conversionFormat = conversionFormat;
            m_streamUsage = streamUsage;
        }

        public override string ToString()
        {
            // A default-constructed struct leaves the format null, which prints as "rtsp". An
            // empty user Guid leaves out the suffix, giving "{camera}/{format}/{usage}"; a
            // reserved stream appends " for user {id}".
            var type = m_conversionFormat?.ToString() ?? "rtsp";
            return m_reservedForUser == Guid.Empty ? string.Format("{0}/{1}/{2}", m_camera, type, m_streamUsage) : string.Format("{0}/{1}/{2} for user {3}", m_camera, type, m_streamUsage, m_reservedForUser);
        }
    }
}
