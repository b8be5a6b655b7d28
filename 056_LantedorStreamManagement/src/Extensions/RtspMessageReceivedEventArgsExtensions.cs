/*
 * Gets the debug context of the RTSP message carried by received-message event args, and returns
 * an empty string when the args or their message are null.
 */
using Lantedor.Net.Streaming.Rtsp;

namespace Lantedor.StreamManagement.Extensions
{
    public static class RtspMessageReceivedEventArgsExtensions
    {
        public static string GetDebugContext(this RtspMessageReceivedEventArgs self)
        {
            if (self == null)
            {
                return string.Empty;
            }

            RtspMessage message = self.Message;
            if (message == null)
            {
                return string.Empty;
            }

            return message.GetDebugContext();
        }
    }
}
