/*
 * Holds one SDP media section and round-trips it between text and objects. FromMediaLine reads the
 * m= line, and AddLine files each following line as the title, an attribute or an other line.
 * Write emits them again in the order m=, i=, other lines, attributes. Lines other than i= and a=
 * are kept as raw text so they survive unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Lantedor.Net.Streaming.Sdp.Media;

namespace Lantedor.Net.Streaming.Sdp
{
    /// <summary>One media description of an SDP: its "m=" line, title, other lines and attributes.</summary>
    public class MediaDescriptor
    {
        private readonly List<string> m_otherLines;

        public MediaDescriptor()
        {
            Media = MediaType.Application;
            Protocol = "RTP/AVP";
            PayloadFormats = new List<int>();
            Attributes = new SdpAttributes();
            m_otherLines = new List<string>();
        }

        /// <summary>
        /// Lists and attributes are copied, so editing the copy leaves the original untouched.
        /// </summary>
        public MediaDescriptor(MediaDescriptor other)
        {
            Media = other.Media;
            Port = other.Port;
            Protocol = other.Protocol;
            Title = other.Title;
            PayloadFormats = new List<int>(other.PayloadFormats);
            Attributes = new SdpAttributes(other.Attributes);
            m_otherLines = new List<string>(other.m_otherLines);
        }

        public MediaType Media { get; set; }
        public int Port { get; set; }
        public string Protocol { get; set; }
        public List<int> PayloadFormats { get; private set; }

        /// <summary>The "i=" line.</summary>
        public string Title { get; set; }

        public SdpAttributes Attributes { get; private set; }

        /// <summary>Reads the text after "m=": "video 0 RTP/AVP 96 97".</summary>
        internal static MediaDescriptor FromMediaLine(string text)
        {
            var media = new MediaDescriptor();
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            MediaType type;
            // The media word matches a MediaType name ignoring case, else Unknown. "video 5004/2
            // RTP/AVP 96 x 97" gives port 5004 and formats 96 and 97, dropping the port count and
            // the non-numeric token.
            media.Media = parts.Length > 0 && Enum.TryParse(parts[0], true, out type) ? type : MediaType.Unknown;
            int value;
            if (parts.Length > 1 && int.TryParse(parts[1].Split('/')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) media.Port = value;
            if (parts.Length > 2) media.Protocol = parts[2];
            foreach (var format in parts.Skip(3))
                if (int.TryParse(format, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) media.PayloadFormats.Add(value);
            return media;
        }

        internal void AddLine(char type, string text)
        {
            if (type == 'i') Title = text;
            else if (type == 'a') Attributes.AddLine(text);
            else m_otherLines.Add(type + "=" + text);
        }

        internal void Write(StringBuilder text)
        {
            // The media name is written in lower case, and a port count read from the m= line is
            // not written back.
            text.Append("m=").Append(Media.ToString().ToLowerInvariant()).Append(' ').Append(Port.ToString(CultureInfo.InvariantCulture)).Append(' ').Append(Protocol);
            foreach (var format in PayloadFormats) text.Append(' ').Append(format.ToString(CultureInfo.InvariantCulture));
            text.Append("\r\n");
            if (Title != null) text.Append("i=").Append(Title).Append("\r\n");
            foreach (var line in m_otherLines) text.Append(line).Append("\r\n");
            Attributes.Write(text);
        }
    }
}
