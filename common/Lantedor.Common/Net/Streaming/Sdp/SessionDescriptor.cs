using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;

namespace Lantedor.Net.Streaming.Sdp
{
    /// <summary>
    /// A session description (RFC 4566): origin, name, the other session lines, attributes, and
    /// its media descriptions. Lines it does not interpret are kept in order and written back.
    /// </summary>
    public class SessionDescriptor
    {
        private readonly List<string> m_otherLines = new List<string>();

        public SessionDescriptor()
        {
            Owner = "- 0 0 IN IP4 0.0.0.0";
            SessionName = "-";
            Attributes = new SdpAttributes();
            Media = new List<MediaDescriptor>();
        }

        /// <summary>The "o=" line.</summary>
        public string Owner { get; set; }

        /// <summary>The "s=" line.</summary>
        public string SessionName { get; set; }

        public SdpAttributes Attributes { get; private set; }
        public List<MediaDescriptor> Media { get; private set; }

        /// <summary>An SDP with no media yet, from the given origin address.</summary>
        public static SessionDescriptor Build(string sessionName, IPAddress origin)
        {
            var family = origin.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? "IP6" : "IP4";
            var sdp = new SessionDescriptor { Owner = "- 0 0 IN " + family + " " + origin, SessionName = sessionName };
            sdp.m_otherLines.Add("c=IN " + family + " " + origin);
            sdp.m_otherLines.Add("t=0 0");
            return sdp;
        }

        /// <exception cref="InvalidDataException">A line is not "x=value".</exception>
        public static SessionDescriptor Parse(string text)
        {
            var sdp = new SessionDescriptor();
            MediaDescriptor media = null;
            foreach (var rawLine in (text ?? string.Empty).Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                if (line.Trim().Length == 0) continue;
                if (line.Length < 2 || line[1] != '=') throw new InvalidDataException("Not an SDP line: " + line);
                char type = line[0];
                var value = line.Substring(2);
                if (type == 'm')
                {
                    sdp.Media.Add(media = MediaDescriptor.FromMediaLine(value));
                }
                else if (media != null)
                {
                    media.AddLine(type, value);
                }
                else if (type == 'o') sdp.Owner = value;
                else if (type == 's') sdp.SessionName = value;
                else if (type == 'a') sdp.Attributes.AddLine(value);
                else if (type != 'v') sdp.m_otherLines.Add(line);
            }
            return sdp;
        }

        /// <summary>
        /// The description as a server hands it to a client of the given URL: without the transport
        /// and control attributes it was announced with, each media controlled as "trackID=N" of that URL.
        /// </summary>
        /// <summary>
        /// The rtpmap of the first media of that type (051's file importer); null when it has none,
        /// or an exception when told to throw.
        /// </summary>
        public object GetRtpmap(Lantedor.Net.Streaming.Sdp.Media.MediaType media, bool throwIfMissing)
        {
            var descriptor = Media.FirstOrDefault(m => m.Media == media);
            string value = null;
            if (descriptor != null)
                descriptor.Attributes.TryGetValue("rtpmap", out value);
            var rtpmap = Lantedor.Net.Streaming.Sdp.Media.Rtpmap.Parse(value);
            if (rtpmap == null && throwIfMissing)
                throw new InvalidOperationException("The SDP has no rtpmap for " + media + ".");
            return rtpmap;
        }

        public string SanitizeTransportAndControl(string url)
        {
            var sanitized = Parse(ToString());
            sanitized.Attributes.Remove("Transport");
            sanitized.Attributes["control"] = url;
            for (int i = 0; i < sanitized.Media.Count; i++)
            {
                sanitized.Media[i].Attributes.Remove("Transport");
                sanitized.Media[i].Attributes["control"] = "trackID=" + i;
            }
            return sanitized.ToString();
        }

        /// <summary>The description with only the media at that index.</summary>
        public string ToString(int mediaIndex)
        {
            var text = new StringBuilder("v=0\r\n");
            text.Append("o=").Append(Owner).Append("\r\n");
            text.Append("s=").Append(SessionName).Append("\r\n");
            foreach (var line in m_otherLines) text.Append(line).Append("\r\n");
            Attributes.Write(text);
            Media[mediaIndex].Write(text);
            return text.ToString();
        }

        public override string ToString()
        {
            var text = new StringBuilder("v=0\r\n");
            text.Append("o=").Append(Owner).Append("\r\n");
            text.Append("s=").Append(SessionName).Append("\r\n");
            foreach (var line in m_otherLines) text.Append(line).Append("\r\n");
            Attributes.Write(text);
            foreach (var media in Media) media.Write(text);
            return text.ToString();
        }
    }
}
