/*
 * Parses an agent's status XML into RedirectorStatus objects and writes them back out in the same
 * element and attribute names, so Deserialize and ToString round-trip. Combine merges the lists of
 * several agents, so that the session queries below can follow chains that cross agents. Every
 * query scans the shared Redirectors list and matches redirectors by comparing session strings. As
 * a result, the answers reflect whatever was deserialized or combined before the call.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.StreamingStatus
{
    /// <summary>
    /// The redirectors of one or more agents as their status XML reports them, and how they chain:
    /// a redirector whose input session is another's output session reads from it; the input
    /// sessions no redirector sends are the archivers' (the chains' roots).
    /// </summary>
    public class AgentStatus
    {
        public AgentStatus()
        {
            Redirectors = new List<RedirectorStatus>();
        }

        public List<RedirectorStatus> Redirectors { get; private set; }

        /// <summary>
        /// The other list's items are appended as they are, with no duplicate check, so combining
        /// the same status twice lists its redirectors twice.
        /// </summary>
        public void Combine(AgentStatus other)
        {
            Redirectors.AddRange(other.Redirectors);
        }

        public IEnumerable<string> GetArchiverSessions()
        {
            // Input sessions that are also some redirector's output are dropped, and null sessions
            // are ignored. For example, with A reading S1 and sending S2, and B reading S2 and
            // sending S3, the outputs are {S2, S3} and the inputs are S1 and S2, so only S1 is
            // returned. ToList fixes the result at call time.
            var outputSessions = new HashSet<string>(Redirectors.SelectMany(r => r.StreamOutputStatus.NetworkOutptuts).Select(o => o.Session).Where(s => s != null));
            return Redirectors.Select(r => r.StreamInputStatus.NetworkInputStatus.Session)
                .Where(s => s != null && !outputSessions.Contains(s)).Distinct().ToList();
        }

        public RedirectorStatus GetRedirectorFromInputSession(string session)
        {
            // Returns the first match in list order, or null when no redirector reads the session.
            return Redirectors.FirstOrDefault(r => r.StreamInputStatus.NetworkInputStatus.Session == session);
        }

        /// <summary>The redirector reading the session, with the chain of redirectors reading from it.</summary>
        public RedirectorStatusNode GetRedirectorChainFromOutputSession(string session)
        {
            // The root is the redirector whose input is the given session. One visited set is
            // shared by the whole recursion.
            return BuildNode(GetRedirectorFromInputSession(session), new HashSet<RedirectorStatus>());
        }

        private RedirectorStatusNode BuildNode(RedirectorStatus status, HashSet<RedirectorStatus> visited)
        {
            // visited.Add fails for a redirector that is already in the tree. This ends cycles,
            // for example A feeding B and B feeding A, and places each redirector at most once
            // even when two outputs reach it.
            if (status == null || !visited.Add(status))
                return null;
            var node = new RedirectorStatusNode(status);
            foreach (var output in status.StreamOutputStatus.NetworkOutptuts)
            {
                // Only the first redirector reading each output session becomes a child. An output
                // that no redirector reads yields null and is skipped.
                var child = BuildNode(Redirectors.FirstOrDefault(r => r.StreamInputStatus.NetworkInputStatus.Session == output.Session), visited);
                if (child != null)
                    node.Children.Add(child);
            }
            return node;
        }

        public static AgentStatus Deserialize(string xml)
        {
            var status = new AgentStatus();
            // Empty or whitespace XML gives an empty status. Malformed XML still throws from
            // XDocument.Parse.
            if (string.IsNullOrWhiteSpace(xml))
                return status;
            foreach (var r in XDocument.Parse(xml).Root.Elements("Redirector"))
            {
                // Missing attributes fall back to an RtspPort of -1, an RtpPort of 0 and a
                // ThreadStatus of "Not tested". The int? casts yield null on a missing attribute
                // but throw on non-numeric text.
                var redirector = new RedirectorStatus
                {
                    LantedorServiceId = (string)r.Attribute("ServiceId"),
                    MachineName = (string)r.Attribute("MachineName"),
                    RtspPort = (int?)r.Attribute("RtspPort") ?? -1,
                    RtpPort = (int?)r.Attribute("RtpPort") ?? 0,
                    ThreadStatus = (string)r.Attribute("ThreadStatus") ?? "Not tested",
                };
                var input = r.Element("Input");
                if (input != null)
                {
                    redirector.StreamInputStatus.Uri = (string)input.Attribute("Uri");
                    redirector.StreamInputStatus.NetworkInputStatus = new NetworkInputStatus
                    {
                        NetworkTransport = ParseTransport((string)input.Attribute("Transport")),
                        Session = (string)input.Attribute("Session"),
                        LocalIpEndPoint = ParseEndPoint((string)input.Attribute("Local")),
                        LocalRtpIpEndPoint = ParseEndPoint((string)input.Attribute("LocalRtp")),
                    };
                }
                foreach (var output in r.Elements("Output"))
                {
                    redirector.StreamOutputStatus.NetworkOutptuts.Add(new NetworkOutputStatus
                    {
                        NetworkTransport = ParseTransport((string)output.Attribute("Transport")),
                        Session = (string)output.Attribute("Session"),
                        RemoteEndPoint = ParseEndPoint((string)output.Attribute("Remote")),
                        RemoteRtpEndPoint = ParseEndPoint((string)output.Attribute("RemoteRtp")),
                    });
                }
                // StreamCount is not read from the XML. It always equals the number of Output
                // elements that were parsed.
                redirector.StreamOutputStatus.StreamCount = redirector.StreamOutputStatus.NetworkOutptuts.Count;
                status.Redirectors.Add(redirector);
            }
            return status;
        }

        /// <summary>The status XML, indented for a reader or on one line.</summary>
        public string ToString(bool indented)
        {
            // Builds the compact form and then re-parses it only to choose the formatting.
            // SaveOptions.None indents the output.
            return XElement.Parse(ToString()).ToString(indented ? SaveOptions.None : SaveOptions.DisableFormatting);
        }

        public override string ToString()
        {
            var root = new XElement("AgentStatus");
            foreach (var r in Redirectors)
            {
                var input = r.StreamInputStatus.NetworkInputStatus;
                var element = new XElement("Redirector",
                    Attribute("ServiceId", r.LantedorServiceId), Attribute("MachineName", r.MachineName),
                    Attribute("RtspPort", r.RtspPort), Attribute("RtpPort", r.RtpPort), Attribute("ThreadStatus", r.ThreadStatus),
                    new XElement("Input", Attribute("Uri", r.StreamInputStatus.Uri), Attribute("Transport", input.NetworkTransport),
                        Attribute("Session", input.Session), Attribute("Local", input.LocalIpEndPoint), Attribute("LocalRtp", input.LocalRtpIpEndPoint)));
                foreach (var output in r.StreamOutputStatus.NetworkOutptuts)
                {
                    element.Add(new XElement("Output", Attribute("Transport", output.NetworkTransport), Attribute("Session", output.Session),
                        Attribute("Remote", output.RemoteEndPoint), Attribute("RemoteRtp", output.RemoteRtpEndPoint)));
                }
                root.Add(element);
            }
            return root.ToString();
        }

        private static XAttribute Attribute(string name, object value)
        {
            return value == null ? null : new XAttribute(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        private static NetworkTransports ParseTransport(string value)
        {
            NetworkTransports transport;
            // The parse is case-insensitive. Missing or unknown text gives NetworkTransports.None.
            return Enum.TryParse(value, true, out transport) ? transport : NetworkTransports.None;
        }

        private static IPEndPoint ParseEndPoint(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            // LastIndexOf keeps IPv6 colons inside the address, and the brackets are then trimmed.
            // For "[::1]:554" the colon index is 5, the address is ::1 and the port is 554. No
            // colon, a leading colon, or an unparsable part gives null.
            int colon = value.LastIndexOf(':');
            IPAddress address;
            int port;
            return colon > 0 && IPAddress.TryParse(value.Substring(0, colon).Trim('[', ']'), out address) && int.TryParse(value.Substring(colon + 1), out port)
                ? new IPEndPoint(address, port) : null;
        }
    }
}
