/*
 * Turns an XML status document into an indented plain-text report. Each /status/lantedorServer
 * element yields a header with its id and ip. Under it come, for every streamFilterAgent, its
 * network inputs (source, transport, bit rate and byte count), each followed by its multicast, UDP
 * and TCP outputs. Errors inside one server or one agent are caught and written into the text as
 * an error line after whatever text was already built. Malformed XML is not caught and propagates
 * from ParseRedirectionStatus.
 */
using System;
using System.Text;
using System.Xml;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// XmlStatusParser.
    /// </summary>
    public class XmlStatusParser
    {
        //============================================================
        // PUBLIC METHODS
        //============================================================
        

        /// <summary>
        /// Parse the redirection status.
        /// </summary>
        /// <param name="xmlValue">The got redirection status value.</param>
        /// <returns>
        /// Status description.
        /// </returns>
        public static string ParseRedirectionStatus(string xmlValue)
        {
            var sb = new StringBuilder();
            var dom = new XmlDocument();
            // LoadXml throws XmlException on text that is not well-formed XML, and this method
            // does not catch it.
            dom.LoadXml(xmlValue);
            XmlNodeList lantedorServersNodeList = dom.SelectNodes("/status/lantedorServer");
            if (lantedorServersNodeList != null)
                foreach (XmlNode lantedorServerNode in lantedorServersNodeList)
                {
                    string parsedLantedorServer = ParseLantedorServer(lantedorServerNode);
                    // Each server's block, already ending in a line break, gets one more line
                    // break here.
                    sb.AppendLine(parsedLantedorServer);
                }
            else
                sb.AppendLine("No Geneter Server");
            return sb.ToString();
        }

        private static string ParseLantedorServer(XmlNode lantedorServerNode)
        {
            var sb = new StringBuilder();
            try
            {
                if (lantedorServerNode.Attributes != null)
                {
                    // The attribute indexer returns null for a missing id or ip attribute, so
                    // .Value throws; the catch then appends an error line instead of this server's
                    // details.
                    sb.AppendFormat("Server: {0} ({1})\r\n", lantedorServerNode.Attributes["id"].Value, lantedorServerNode.Attributes["ip"].Value);
                    // The relative XPath selects only direct streamFilterAgent children of this
                    // server element.
                    XmlNodeList redirectionNodeList =lantedorServerNode.SelectNodes("streamFilterAgent");

                    if (redirectionNodeList == null || redirectionNodeList.Count == 0)
                        sb.AppendLine("  No redirection");
                    else
                    {
                        foreach (XmlNode redirectionNode in redirectionNodeList)
                        {
                            string parsedRedector = ParseRedirector(redirectionNode);
                            sb.Append(parsedRedector);
                        }
                    }
                }
                else
                {
                    sb.AppendFormat(" Invalid server \r\n");
                }

            }
            catch (Exception ex)
            {
                // Text appended before the failure stays in the result, and the error line follows
                // it.
                sb.AppendLine("Error in ParseLantedorServer: " + ex.Message);
            }
            return sb.ToString();
        }

        private static void ParseRedirectionInput(XmlNode networkInputNode, out string inputTransport, out string sourceIp)
        {
            inputTransport = networkInputNode.Attributes["transport"].Value;
            sourceIp = "??";

            if (inputTransport== "multicast")
            {
                sourceIp = networkInputNode.Attributes["ip"].Value;
            }
            else if (inputTransport == "udp")
            {
                string receivePort = networkInputNode.Attributes["receivePort"].Value;
                // A missing streamInput child or uri attribute throws a NullReferenceException,
                // and new Uri throws for a relative uri; both are caught in ParseRedirector.
                string uri= networkInputNode.SelectSingleNode("streamInput").Attributes["uri"].Value;
                var u = new Uri(uri);
                sourceIp = u.Host + ":" + receivePort;
                inputTransport = "udp";
            }
            else if (inputTransport == "tcp")
            {
                var u = new Uri(networkInputNode.SelectSingleNode("streamInput").Attributes["uri"].Value);
                sourceIp = u.Host;
            }
        }

        private static string ParseRedirector(XmlNode redirectorNode)
        {
            var sb = new StringBuilder();
            try
            {


                XmlNodeList networkInputNodeList = redirectorNode.SelectNodes("streamFilterAgentStatus/streamingStatus/networkInput");
                if (networkInputNodeList == null)
                {
                    sb.AppendLine("  Invalid input ");
                }
                else
                {
                    foreach (XmlNode networkInputNode in networkInputNodeList)
                    {
                        string inputTransport, sourceIp;
                        double inputBitRate, totalByteCount;
                        // Both values are parsed with the current culture; unparsable text throws
                        // and ends this agent's remaining inputs, although lines already appended
                        // are kept.
                        ParseStatistics(networkInputNode, out inputBitRate, out totalByteCount);
                        ParseRedirectionInput(networkInputNode, out inputTransport, out sourceIp);
                        // F2 prints the bit rate with two decimals, so a bitRate of 1234.5 shows
                        // as 1234.50kbps.
                        sb.AppendFormat("  {0} ({1}) [{2:F2}kbps  {3}bytes] \r\n", sourceIp, inputTransport, inputBitRate, totalByteCount);

                        // The outputs are listed under their input in a fixed order: multicast,
                        // then UDP, then TCP.
                        ParseMulticastOutputs(sb, "streamInput/streamOutput/multicastOutputs", networkInputNode);
                        ParseOutputs(sb, "streamInput/streamOutput/udpOutputs/output", networkInputNode, "udp");
                        ParseOutputs(sb, "streamInput/streamOutput/tcpOutputs/output", networkInputNode, "tcp");
                    }
                }
            }
            catch (Exception ex)
            {
                sb.AppendLine("Error in ParseRedirector: " + ex.Message);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one line per matching output element, each tagged with the transport name passed
        /// in.
        /// </summary>
        private static void ParseOutputs(StringBuilder output, string outputQuery, XmlNode networkInputNode, string outputTransport)
        {
            XmlNodeList nodeList = networkInputNode.SelectNodes(outputQuery);
            if (nodeList == null)
                return;

            foreach (XmlNode outputNode in nodeList)
            {
                string destinationIp, totalByteCount, status;
                GetDestinationIp(outputNode, out destinationIp, out totalByteCount, out status);

                output.AppendFormat("\t\t\t\t--> {0} ({1})  [{2}bytes status={3}] \r\n",
                                    destinationIp, outputTransport, totalByteCount, status);

            }
        }

        /// <summary>
        /// Only the first multicastOutputs element is read, and it reports a single destination
        /// together with its connection count.
        /// </summary>
        private static void ParseMulticastOutputs(StringBuilder output, string outputQuery, XmlNode networkInputNode)
        {
            XmlNode outputNode = networkInputNode.SelectSingleNode(outputQuery);
            if (outputNode == null)
                return;
            string destinationIp = outputNode.Attributes["ip"].Value;
            string totalByteCount = outputNode.Attributes["totalByteCount"].Value;
            string connectionCount = outputNode.Attributes["count"].Value;
            output.AppendFormat("\t\t\t\t--> {0} (multicast - {1} connections)  [{2}bytes] \r\n", destinationIp, connectionCount,
                                totalByteCount);
        }
        private static void GetDestinationIp(XmlNode networkOutputNode, out string destinationIp, out string totalByteCount, out string status)
        {
            destinationIp = networkOutputNode.Attributes["ip"].Value;
            totalByteCount = networkOutputNode.Attributes["totalByteCount"].Value;
            // An output with no status attribute is reported as running.
            status = "running";
            if (networkOutputNode.Attributes["status"] != null)
                status = networkOutputNode.Attributes["status"].Value;
        }

        private static void ParseStatistics(XmlNode networkInputNode, out double inputBitRate, out double totalByteCount)
        {
            // Attributes is null only for nodes that are not elements; the statistics then become
            // NaN and print as NaN.
            if (networkInputNode.Attributes != null)
            {
                inputBitRate = Double.Parse(networkInputNode.Attributes["bitRate"].Value);
                totalByteCount = Double.Parse(networkInputNode.Attributes["totalByteCount"].Value);
            }
            else
            {
                inputBitRate = double.NaN;
                totalByteCount = double.NaN;
            }
        }
    }
}
