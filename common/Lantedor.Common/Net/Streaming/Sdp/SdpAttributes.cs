using System;
using System.Collections.Generic;
using System.Text;

namespace Lantedor.Net.Streaming.Sdp
{
    /// <summary>
    /// The "a=" lines of a session or media description, by name (without case), in their order.
    /// A property attribute ("a=recvonly") has a null value; a name given again is kept apart, its first value by name.
    /// </summary>
    public class SdpAttributes : Dictionary<string, string>
    {
        /// <summary>The lines of a name given again ("a=rtpmap" of each payload format), written back after the others.</summary>
        private readonly List<string> m_repeatedLines = new List<string>();

        public SdpAttributes()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public SdpAttributes(SdpAttributes other)
            : base(other, StringComparer.OrdinalIgnoreCase)
        {
            m_repeatedLines.AddRange(other.m_repeatedLines);
        }

        /// <summary>Reads the text after "a=": "name:value" (the platform writes "name: value") or "name".</summary>
        internal void AddLine(string text)
        {
            int colon = text.IndexOf(':');
            var name = (colon < 0 ? text : text.Substring(0, colon)).Trim();
            if (!ContainsKey(name))
                Add(name, colon < 0 ? null : text.Substring(colon + 1).Trim());
            else
                m_repeatedLines.Add(text);
        }

        internal void Write(StringBuilder text)
        {
            foreach (var attribute in this)
            {
                text.Append("a=").Append(attribute.Key);
                if (attribute.Value != null) text.Append(':').Append(attribute.Value);
                text.Append("\r\n");
            }
            foreach (var line in m_repeatedLines)
                text.Append("a=").Append(line).Append("\r\n");
        }
    }
}
