/*
 * Turns a resolved stream route into an XML tree by walking from the target endpoint back toward
 * the sources. Each node element holds one subRoute element per input, and each subRoute nests the
 * node at its root end, so nesting runs from consumer down to source. Two events let callers
 * decorate each node or subRoute element as it is created. A list of unavailable servers is
 * appended as a separate child of the route element. Any failure during serialization is rethrown
 * wrapped in a single generic exception.
 */
using System;
using System.Xml;
using System.Linq;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Role.RouteResolving.StreamRouting
{
    class StreamRouteSerializer
    {
        /// <summary>
        /// Both events fire after an element's own attributes are set but before its children are
        /// appended, so handlers can add attributes or children to it.
        /// </summary>
        public event EventHandler<StreamRouteXmlSerializerEventArgs<StreamRouteNode>> OnStreamRouteNodeAdded;
        public event EventHandler<StreamRouteXmlSerializerEventArgs<StreamSubRoute>> OnStreamSubRouteNodeAdded;

        /// <summary>
        /// Traverses a stream route and turns it into a valid Xml description
        /// </summary>
        /// <param name="streamRoute">The route to serialize</param>
        /// <returns>XmlNode</returns>
        public XmlNode SerializeStreamRouteToXml(IStreamRoute streamRoute)
        {
            try
            {
                // The document serves only as a factory for elements and attributes; the returned
                // route element is never appended to it.
                var xmlDoc = new XmlDocument();
                var routeNode = xmlDoc.CreateElement("route");

                // Serialize the end point
                var endPoint = streamRoute.TargetEndPoint;
                // A route without a target endpoint yields a route element with no node child.
                if (endPoint != null)
                    routeNode.AppendChild(StreamRouteNodeToXml(xmlDoc, endPoint));

                var gsDownNode = UnavaibleLantedorServersToXml(xmlDoc, streamRoute);
                if (gsDownNode != null)
                {
                    // Append <UnavailableLantedorServers> node to the resulting xml
                    routeNode.AppendChild(gsDownNode);
                }

                return routeNode;
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to serialize stream route to xml", ex);
            }
        }

        private XmlNode StreamRouteNodeToXml(XmlDocument xmlDoc, StreamRouteNode streamRouteNode)
        {
            var xmlNode = xmlDoc.CreateElement("node");
            var nodeType = "consumer";
            // Redirector is tested before filter because StreamRedirectorNode derives from
            // StreamFilterNode. Any node that is neither a filter nor a source is labelled
            // consumer.
            if (streamRouteNode is StreamRedirectorNode)
                nodeType = "redirector";
            else if (streamRouteNode is StreamFilterNode)
                nodeType = "filter";
            else if (streamRouteNode is StreamSourceNode)
                nodeType = "source";

            var nodeTypeAttr = xmlDoc.CreateAttribute("type");
            nodeTypeAttr.Value = nodeType;
            xmlNode.Attributes.Append(nodeTypeAttr);

            var nodeIdAttr = xmlDoc.CreateAttribute("id");
            nodeIdAttr.Value = streamRouteNode.Id.ToString();
            xmlNode.Attributes.Append(nodeIdAttr);

            // This branch keys on the Type value rather than the class. A node typed StreamSource
            // must therefore be a StreamSourceNode, or the cast throws and the outer catch wraps
            // the error.
            if (streamRouteNode.Type == StreamRouteNodeType.StreamSource)
            {
                var nodesourceId = xmlDoc.CreateAttribute("sourceId");
                nodesourceId.Value = ((StreamSourceNode) streamRouteNode).Source.CollectionId.ToString();
                xmlNode.Attributes.Append(nodesourceId);
            }

            // Add node subnet
            var nodeSubnetAttr = xmlDoc.CreateAttribute("subnet");
            nodeSubnetAttr.Value = streamRouteNode.Subnet.ToString();
            xmlNode.Attributes.Append(nodeSubnetAttr);

            // Add node version
            var nodeVersionAttr = xmlDoc.CreateAttribute("version");
            nodeVersionAttr.Value = streamRouteNode.Version.ToString();
            xmlNode.Attributes.Append(nodeVersionAttr);

            // Add transport for source nodes 
            if (streamRouteNode is StreamSourceNode)
            {
                var transport = xmlDoc.CreateAttribute("transport");
                transport.Value = ((StreamSourceNode)streamRouteNode).OutputTransport.ToString(EnumToStringStyle.LowerCase);
                xmlNode.Attributes.Append(transport);
            }

            // Add proxy server for filter nodes with proxy servers 
            if (streamRouteNode is StreamFilterNode && ((StreamFilterNode)streamRouteNode).ProxyServers.Any())
            {
                var proxyServers = xmlDoc.CreateAttribute("proxyServers");
                proxyServers.Value = string.Join(", ", ((StreamFilterNode)streamRouteNode).ProxyServers);
                xmlNode.Attributes.Append(proxyServers);
            }

            if (OnStreamRouteNodeAdded != null)
            {
                OnStreamRouteNodeAdded(this, new StreamRouteXmlSerializerEventArgs<StreamRouteNode>(streamRouteNode, xmlNode));
            }

            // Recursion runs through inputs only. A root node shared by two subroutes is therefore
            // serialized once under each of them.
            foreach (var input in streamRouteNode.Inputs.Values)
            {
                xmlNode.AppendChild(StreamSubRouteToXml(xmlDoc, input));
            }

            return xmlNode;
        }

        private XmlNode StreamSubRouteToXml(XmlDocument xmlDoc, StreamSubRoute subRoute)
        {
            var xmlNode = xmlDoc.CreateElement("subRoute");

            // inputId holds the port number at the target end and outputId the port number at the
            // root end.
            var inputId = xmlDoc.CreateAttribute("inputId");
            inputId.Value = subRoute.Target.Id.ToString();
            xmlNode.Attributes.Append(inputId);

            var outputId = xmlDoc.CreateAttribute("outputId");
            outputId.Value = subRoute.Root.Id.ToString();
            xmlNode.Attributes.Append(outputId);

            var transport = xmlDoc.CreateAttribute("transport");
            transport.Value = subRoute.ComputedTransport.ToString(EnumToStringStyle.LowerCase);
            xmlNode.Attributes.Append(transport);

            // The attribute is omitted when false, so when present its value is always "True".
            if (subRoute.IsDefault)
            {
                var isDefaultRoute = xmlDoc.CreateAttribute("defaultRoute");
                isDefaultRoute.Value = subRoute.IsDefault.ToString();
                xmlNode.Attributes.Append(isDefaultRoute);
            }

            if (OnStreamSubRouteNodeAdded != null)
                OnStreamSubRouteNodeAdded(this, new StreamRouteXmlSerializerEventArgs<StreamSubRoute>(subRoute, xmlNode));

            // Add upstream galaxy
            xmlNode.AppendChild(StreamRouteNodeToXml(xmlDoc, subRoute.Root.Node));

            return xmlNode;
        }
        
        private XmlNode UnavaibleLantedorServersToXml(XmlDocument xmlDoc, IStreamRoute streamRoute)
        {
            // Returns null when there is nothing to report, and the caller then skips the element.
            if (streamRoute.UnavailableLantedorServers.Count == 0)
                return null;

            var unavailableLantedorServersNode = xmlDoc.CreateElement("UnavailableLantedorServers");

            foreach (var gs in streamRoute.UnavailableLantedorServers)
            {
                var gsNode = xmlDoc.CreateElement("LantedorServer");
                var gsIdAttr = xmlDoc.CreateAttribute("Id");
                gsIdAttr.Value = gs.Id.ToString();
                gsNode.Attributes.Append(gsIdAttr);

                unavailableLantedorServersNode.AppendChild(gsNode);
            }
            return unavailableLantedorServersNode;
        }
    }

    /// <summary>
    /// Carries the route item together with the XML element just created for it, so event handlers
    /// can edit that element.
    /// </summary>
    internal class StreamRouteXmlSerializerEventArgs<T> : System.EventArgs
    {
        public T StreamRouteItem { get; set; }
        public XmlNode XmlNode { get; set; }

        public StreamRouteXmlSerializerEventArgs(T streamRouteItem, XmlNode xmlNode)
        {
            StreamRouteItem = streamRouteItem;
            XmlNode = xmlNode;
        }
    }
}
