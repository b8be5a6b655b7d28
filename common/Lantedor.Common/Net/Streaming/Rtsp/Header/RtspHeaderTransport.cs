/*
 * Models the Transport field of an RTSP SETUP exchange as typed properties. Parse reads the first
 * transport a client offers into a new instance. It sets the port pairs, destination and mode it
 * recognises and keeps any other parameter text as given. Value is rebuilt from the current
 * properties on every read, so changes made after parsing appear in the written field. IsValid
 * checks whether the properties describe a transport the code accepts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace Lantedor.Net.Streaming.Rtsp.Header
{
    /// <summary>
    /// The Transport field of SETUP (RFC 2326, 12.39): RTP over UDP (unicast or multicast, with
    /// the client's and server's port pairs) or interleaved on the RTSP connection (TCP). Its value
    /// is written from the properties, so a server edits a request's field to answer with it.
    /// </summary>
    public class RtspHeaderTransport : RtspHeaderField
    {
        public const string HeaderName = "Transport";

        /// <summary>
        /// Unrecognised parameters in the order Parse met them; Value appends each one verbatim
        /// after the known ones.
        /// </summary>
        private readonly List<string> m_otherParameters = new List<string>();

        /// <summary>
        /// A new field describes plain UDP unicast over RTP/AVP with no ports, which IsValid
        /// rejects until ClientPortRtp is set above zero.
        /// </summary>
        public RtspHeaderTransport()
            : base(HeaderName, string.Empty)
        {
            Protocol = "RTP/AVP";
            Transport = "UDP";
            TransportMode = "unicast";
        }

        /// <summary>RTP/AVP (the profile, without the lower transport).</summary>
        public string Protocol { get; set; }

        /// <summary>"UDP" or "TCP".</summary>
        public string Transport { get; set; }

        /// <summary>"unicast" or "multicast".</summary>
        public string TransportMode { get; set; }

        public IPAddress Destination { get; set; }
        public int ClientPortRtp { get; set; }
        public int ClientPortRtcp { get; set; }

        /// <summary>The multicast port pair's first port ("port=").</summary>
        public int PortRtp { get; set; }
        public int PortRtcp { get; set; }
        public int ServerPortRtp { get; set; }
        public int ServerPortRtcp { get; set; }
        public int InterleavedFirst { get; set; }
        public int InterleavedLast { get; set; }

        /// <summary>A transport the server can serve: RTP over TCP, UDP multicast, or UDP unicast to the client's ports.</summary>
        public bool IsValid
        {
            get
            {
                if (Protocol != "RTP/AVP") return false;
                // TCP needs no ports, because interleaved channels carry the data, so it passes
                // whatever the mode.
                if (Transport == "TCP") return true;
                if (Transport != "UDP") return false;
                // Example: UDP with mode "multicast" passes without any ports, while UDP unicast
                // with ClientPortRtp 0 fails.
                return TransportMode == "multicast" || (TransportMode == "unicast" && ClientPortRtp > 0);
            }
        }

        /// <summary>
        /// Only TCP adds a lower transport to the profile; UDP is implied. Example: UDP unicast
        /// with ClientPortRtp 5000 and ClientPortRtcp 5001 writes
        /// "RTP/AVP;unicast;client_port=5000-5001".
        /// </summary>
        public override string Value
        {
            get
            {
                var text = new StringBuilder(Protocol);
                if (Transport == "TCP") text.Append("/TCP");
                text.Append(';').Append(TransportMode);
                if (Destination != null) text.Append(";destination=").Append(Destination);
                AppendPair(text, "client_port", ClientPortRtp, ClientPortRtcp);
                AppendPair(text, "server_port", ServerPortRtp, ServerPortRtcp);
                AppendPair(text, "port", PortRtp, PortRtcp);
                // Written for every TCP transport, so unset channels appear as "interleaved=0-0".
                if (Transport == "TCP") text.Append(";interleaved=").Append(InterleavedFirst).Append('-').Append(InterleavedLast);
                foreach (var parameter in m_otherParameters) text.Append(';').Append(parameter);
                return text.ToString();
            }
        }

        private static void AppendPair(StringBuilder text, string name, int first, int second)
        {
            // A pair whose first port is zero or less is left out entirely, and a second port of
            // zero or less writes the first port alone.
            if (first <= 0) return;
            text.Append(';').Append(name).Append('=').Append(first.ToString(CultureInfo.InvariantCulture));
            if (second > 0) text.Append('-').Append(second.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Reads the field's value (the first transport the client offers); parameters it does not know are kept and written back.</summary>
        public static RtspHeaderTransport Parse(string value)
        {
            // Protocol starts empty so that a value without a profile/lower-protocol spec ends up
            // failing IsValid.
            var transport = new RtspHeaderTransport { Protocol = string.Empty };
            // Only the text before the first comma is read, so later alternatives the client
            // offers are dropped.
            var parameters = (value ?? string.Empty).Split(',')[0].Split(';');
            var spec = parameters[0].Trim().Split('/');
            if (spec.Length >= 2) transport.Protocol = spec[0] + "/" + spec[1];
            // Example: "RTP/AVP/tcp" gives Protocol "RTP/AVP" and Transport "TCP", while "RTP/AVP"
            // alone gives UDP.
            transport.Transport = spec.Length >= 3 ? spec[2].ToUpperInvariant() : "UDP";
            for (int i = 1; i < parameters.Length; i++)
            {
                var parameter = parameters[i].Trim();
                int equal = parameter.IndexOf('=');
                // Names match case-insensitively, while arguments keep their case.
                var name = (equal < 0 ? parameter : parameter.Substring(0, equal)).ToLowerInvariant();
                var argument = equal < 0 ? string.Empty : parameter.Substring(equal + 1);
                int first, second;
                IPAddress address;
                switch (name)
                {
                    case "unicast":
                    case "multicast":
                        transport.TransportMode = name;
                        break;
                    case "destination":
                        // An unreadable address is ignored, leaving Destination null so that Value
                        // omits it.
                        if (IPAddress.TryParse(argument, out address)) transport.Destination = address;
                        break;
                    case "client_port":
                        ParsePair(argument, out first, out second);
                        transport.ClientPortRtp = first;
                        transport.ClientPortRtcp = second;
                        break;
                    case "server_port":
                        ParsePair(argument, out first, out second);
                        transport.ServerPortRtp = first;
                        transport.ServerPortRtcp = second;
                        break;
                    case "port":
                        ParsePair(argument, out first, out second);
                        transport.PortRtp = first;
                        transport.PortRtcp = second;
                        break;
                    case "interleaved":
                        ParsePair(argument, out first, out second);
                        transport.InterleavedFirst = first;
                        transport.InterleavedLast = second;
                        break;
                    default:
                        // Empty pieces, such as one left by a trailing ';', are not kept.
                        if (parameter.Length > 0) transport.m_otherParameters.Add(parameter);
                        break;
                }
            }
            return transport;
        }

        private static void ParsePair(string text, out int first, out int second)
        {
            var parts = text.Split('-');
            // An unreadable first port becomes 0. For example, "abc" gives 0 and 1, and AppendPair
            // then omits the pair.
            if (!int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out first)) first = 0;
            // A single port names the RTP one; RTCP takes the next (RFC 2326, 12.39).
            if (parts.Length < 2 || !int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out second)) second = first + 1;
        }
    }
}
