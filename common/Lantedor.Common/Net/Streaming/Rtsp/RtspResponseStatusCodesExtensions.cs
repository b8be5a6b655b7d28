/*
 * Turns an RTSP status into the reason phrase of a status line, using fixed phrases for some codes
 * and otherwise spelling the enum name out as words.
 */
using System.Text;

namespace Lantedor.Net.Streaming.Rtsp
{
    public static class RtspResponseStatusCodesExtensions
    {
        /// <summary>The reason phrase of the status line: RFC 2326's, else the status name in words.</summary>
        public static string GetReasonPhrase(RtspResponseStatusCodes status)
        {
            switch (status)
            {
                case RtspResponseStatusCodes.OK: return "OK";
                case RtspResponseStatusCodes.SeeOther: return "See Other";
                case RtspResponseStatusCodes.NotFound: return "Not Found";
                case RtspResponseStatusCodes.NotImplemented: return "Not Implemented";
                case RtspResponseStatusCodes.SessionNotFound: return "Session Not Found";
                case RtspResponseStatusCodes.UnsupportedTransport: return "Unsupported transport";
            }
            // An undefined value prints as its number.
            var name = status.ToString();
            var words = new StringBuilder();
            foreach (var c in name)
            {
                // A space goes before each capital not already after one, and '_' becomes a space:
                // "Bad_Request" and "BadRequest" both give "Bad Request".
                if (char.IsUpper(c) && words.Length > 0 && words[words.Length - 1] != ' ')
                    words.Append(' ');
                words.Append(c == '_' ? ' ' : c);
            }
            return words.ToString();
        }
    }
}
