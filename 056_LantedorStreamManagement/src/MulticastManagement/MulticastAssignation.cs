using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Lantedor.Net;

namespace Lantedor.StreamManagement.MulticastManagement
{
    /// <summary>
    /// Defines the couple sourceId, streamId and multicast endpoint.
    /// </summary>
    public class MulticastAssignation
    {
        #region Static Properties

        /// <summary>
        /// The element names are shared by FromXml and ToXml, so renaming one changes the stored
        /// format and stops previously saved XML from loading.
        /// </summary>
        private const string AssignationElementName = "MulticastAssignation";
        private const string MulticastEndPointElementName = "MulticastEndPoint";
        private const string RootElementName = "MulticastAssignations";
        private const string SourceIdElementName = "SourceId";
        private const string StreamIdElementName = "StreamId";
        private const string MediatypeIdElementName = "MediaTypeId";

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets or sets the end point to use for this multicast group.
        /// </summary>
        public IPEndPoint MulticastEndPoint { get; set; }

        /// <summary>
        /// Gets or sets the source unique identifier.
        /// </summary>
        public Guid SourceId { get; set; }

        /// <summary>
        /// Gets or sets the stream unique identifier.
        /// </summary>
        public Guid StreamId { get; set; }

        /// <summary>
        /// Gets or sets the Media type unique identifier.
        /// </summary>
        public Guid MediaTypeId { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MulticastAssignation"/> class.
        /// </summary>
        public MulticastAssignation()
            : this(Guid.Empty, Guid.Empty, Guid.Empty) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MulticastAssignation"/> class initialized
        /// with the specified values.
        /// </summary>
        public MulticastAssignation(Guid sourceId, Guid streamId, Guid mediaTypeId, IPEndPoint multicastEndPoint)
        {
            SourceId = sourceId;
            StreamId = streamId;
            MediaTypeId = mediaTypeId;
            MulticastEndPoint = multicastEndPoint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MulticastAssignation"/> class initialized
        /// with the specified values and no multicast end point.
        /// </summary>
        public MulticastAssignation(Guid sourceId, Guid streamId, Guid mediaTypeId)
            : this(sourceId, streamId, mediaTypeId, new IPEndPoint(IPAddress.Any, 0)) { }

        #endregion

        #region Static Methods

        /// <summary>
        /// Extracts the multicast assignation from its XML representation.
        /// </summary>
        public static IList<MulticastAssignation> FromXml(string xml)
        {
            // A null or empty input yields an empty list rather than an exception, so a missing
            // store reads as "no assignations".
            List<MulticastAssignation> multicastAssignations = new List<MulticastAssignation>();
            if (string.IsNullOrEmpty(xml))
            {
                return multicastAssignations;
            }

            // Descendants matches assignation elements at any depth, so the root element name is
            // not checked on load.
            XDocument doc = XDocument.Parse(xml);
            foreach (XElement multicastAssignationElement in doc.Descendants(AssignationElementName)
                                                                .Select(multicastAssignation => multicastAssignation))
            {
                // Every child element is mandatory; one incomplete assignation fails the whole
                // load with a FormatException, and no partial list is returned.
                XElement sourceIdElt = multicastAssignationElement.Element(SourceIdElementName);
                if (sourceIdElt == null)
                {
                    throw new FormatException("Multicast assignation does not contain an SourceId");
                }
                XElement streamIdElt = multicastAssignationElement.Element(StreamIdElementName);
                if (streamIdElt == null)
                {
                    throw new FormatException("Multicast assignation does not contain an StreamId");
                }
                XElement mediaTypeIdElt = multicastAssignationElement.Element(MediatypeIdElementName);
                if (mediaTypeIdElt == null)
                {
                    throw new FormatException("Multicast assignation does not contain an MediaTypeId");
                }
                XElement multicastEndPoint = multicastAssignationElement.Element(MulticastEndPointElementName);
                if (multicastEndPoint == null)
                {
                    throw new FormatException("Multicast assignation does not contain an MulticastEndPoint");
                }

                // The Guid constructor also throws FormatException on malformed text, so bad
                // values fail the same way as missing elements.
                var multicastAssignation = new MulticastAssignation
                {
                    SourceId = new Guid(sourceIdElt.Value),
                    StreamId = new Guid(streamIdElt.Value),
                    MediaTypeId = new Guid(mediaTypeIdElt.Value),
                    MulticastEndPoint = IpEndPointHelpers.Parse(multicastEndPoint.Value)
                };
                multicastAssignations.Add(multicastAssignation);
            }

            return multicastAssignations;
        }

        /// <summary>
        /// Serializes a list of <see cref="MulticastAssignation"/> into its XML representation.
        /// </summary>
        public static string ToXml(IEnumerable<MulticastAssignation> multicastAssignations)
        {
            // An empty sequence still produces a root element with no children, which FromXml
            // reads back as an empty list.
            var root = new XElement(RootElementName);
            foreach (MulticastAssignation multicastAssignation in multicastAssignations)
            {
                root.Add(
                    new XElement(AssignationElementName,
                        new XElement(SourceIdElementName,
                            multicastAssignation.SourceId),
                        new XElement(StreamIdElementName,
                            multicastAssignation.StreamId),
                        new XElement(MediatypeIdElementName,
                            multicastAssignation.MediaTypeId),
                        new XElement(MulticastEndPointElementName,
                            multicastAssignation.MulticastEndPoint)));
            }

            var doc = new XDocument(root);

            return doc.ToString();
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Returns a <see cref="string"/> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents this instance.</returns>
        public override string ToString()
        {
            // For logs only, in the form source/stream/media (end point).
            return $"{SourceId}/{StreamId}/{MediaTypeId} ({MulticastEndPoint})";
        }

        #endregion
    }
}
