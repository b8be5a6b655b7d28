using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using OnvifServicesLatest;
using OnvifServiceReferencesSoap = OnvifServicesSoap.OnvifServiceReferencesSoap;

namespace ONVIFUnitDriver.Events
{
    public static partial class OnvifEventHelpers
    {
        /// <summary>
        /// The <see cref="NotificationMessageHolderType"/> returned from the camera
        /// contains simple qualified names in the attributes values. This function looks for
        /// any type attribute values that have the prefix <para></para>
        /// {namespace}:
        /// and removes it.
        /// </summary>
        public static void NormalizeMessageDefinition(XElement messageDefinition)
        {
            // Collects every descendant's "Type" attribute into a list before rewriting, so
            // changing values does not disturb the enumeration. The root element's own attributes
            // are not touched, because Descendants() excludes it.
            foreach (XAttribute typeAttr in (from element in messageDefinition.Descendants()
                                             select new { element = element, typeAttr = element.Attribute("Type") }
                                             into a
                                             where a.typeAttr != null
                                             select a.typeAttr))
            {
                // Keeps only the text after the last colon. For example "tt:boolean" becomes
                // "boolean", and "a:b:c" becomes "c". A value with no colon stays as it is, and an
                // empty value stays empty.
                typeAttr.Value = typeAttr.Value.Split(':').Last<string>();
            }
        }

        public const string PullPointEventMechanism = "PullPoint";
        public const string BaseNotificationEventMechanism = "BaseNotification";

        public static string CreateRelativeTimeSpanFromSeconds(uint seconds)
        {
            // Builds an xs:duration of whole seconds. For example 120 gives "PT120S" and 0 gives
            // "PT0S". The value is not split into minutes or hours.
            return string.Format("PT{0}S", seconds);
        }

        #region WorkArounds
        public class XmlNormalizer
        {
            static class Xsi
            {
                static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

                public static readonly XName schemaLocation = xsi + "schemaLocation";
                public static readonly XName noNamespaceSchemaLocation = xsi + "noNamespaceSchemaLocation";
            }

            /// <summary>
            /// Normalize the specified document.  If a schema is passed in, use the PSVI
            /// data to normalize values such as boolean and dateTime.
            /// 
            /// Rules for Normalization:
            /// 1) Remove comments and processing instructions
            /// 2) Remove all whitespace text nodes
            /// 3) Encode text according to rules (outside of the scope of this sample)
            /// 4) Sort attributes by lexicographic order, first by namespace,
            /// then by localname
            /// 5) Remove attributes that have a default value whose values aren't specified
            /// 6) Remove xmlns:xsi and xsi:schemaLocation - these are instance attributes
            /// and don't reflect schema information.  NOTE: this is an instance of a
            /// more general rule that we want to remove instance attributes from the document.
            /// Other instance attributes may cause validation to fail if we don't
            /// remove them.
            /// 7) If a schema is present, normalize primitive datatypes
            /// </summary>
            public static XDocument Normalize(XDocument source, XmlSchemaSet schema)
            {
                // If a schema is present, then have the validator normalize based on the PSVI
                bool havePSVI = false;
                // Validation with addSchemaInfo set to true attaches PSVI to every node.
                // NormalizeAttributes and NormalizeElement read that PSVI through GetSchemaInfo,
                // so without it they keep the raw text.
                if (schema != null)
                {
                    // Re-validate the document - throwing away any type information
                    // from validation that has already taken place
                    source.Validate(schema, null, true);
                    // This is set only after Validate returns. A validation failure throws out of
                    // Normalize, because no handler is passed.
                    havePSVI = true;
                }

                // Top-level comments, processing instructions and text become null, and XDocument
                // drops null content. Any other node, such as a document type, is kept unchanged.
                return new XDocument(
                    source.Declaration,
                    from n in source.Nodes()
                    select (n is XComment || n is XProcessingInstruction || n is XText) ? null :
                             (n is XElement) ? NormalizeElement((XElement)n, havePSVI) : n);
            }

            /// <summary>
            /// Both documents are normalized with the same schema set before comparison. As a
            /// result, formatting, comments, attribute order and typed-value spelling (for example
            /// "1" against "true") do not count as differences.
            /// </summary>
            public static bool DeepEqualsWithNormalization(XDocument doc1,
                                                           XDocument doc2, XmlSchemaSet schemaSet)
            {
                return XNode.DeepEquals(Normalize(doc1, schemaSet), Normalize(doc2, schemaSet));
            }

            static IEnumerable<XAttribute> NormalizeAttributes(
                                         XElement element, bool havePSVI)
            {
                // Sorting by namespace first and then local name gives a fixed order, because
                // XNode.DeepEquals compares attributes by position. Namespace declarations and the
                // xsi schema-location attributes are dropped, so differences in prefixes and
                // schema hints are ignored.
                return from a in element.Attributes()
                       where !a.IsNamespaceDeclaration && a.Name !=
                           Xsi.schemaLocation && a.Name != Xsi.noNamespaceSchemaLocation
                       orderby a.Name.NamespaceName, a.Name.LocalName
                       select
                       !havePSVI ? a :
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.Boolean ?
                         new XAttribute(a.Name, (bool)a) :
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.DateTime ?
                         new XAttribute(a.Name, (DateTime)a) :
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.Decimal ?
                         new XAttribute(a.Name, (decimal)a) :
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.Double ?
                         new XAttribute(a.Name, (double)a) :
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.Float ?
                         new XAttribute(a.Name, (float)a) :
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.HexBinary ||
                       a.GetSchemaInfo().SchemaType.TypeCode == XmlTypeCode.Language ?
                         new XAttribute(a.Name, ((string)a).ToLower()) :
                       (a);
            }

            /// <summary>
            /// Returning null removes the node. The caller's XElement constructor skips null
            /// content.
            /// </summary>
            public static XNode NormalizeNode(XNode node, bool havePSVI)
            {
                // trim comments and processing instructions from normalized tree
                if (node is XComment || node is XProcessingInstruction)
                    return null;

                // Elements are rebuilt recursively. Text and CDATA nodes are returned as-is, so
                // whitespace-only text inside elements is kept here.
                if (node is XElement)
                    return NormalizeElement((XElement)node, havePSVI);

                // Only thing left is XCData and XText, so clone them
                return node;
            }

            public static XElement NormalizeElement(XElement element, bool havePSVI)
            {
                // GetSchemaInfo returns null when the document was never validated, so the null
                // checks below also cover the no-schema path.
                IXmlSchemaInfo schemaInfo = element.GetSchemaInfo();
                // If this element has specific XSD simple type information, then
                // normalize the content based on the typed value
                if (havePSVI && schemaInfo != null && schemaInfo.SchemaType != null)
                {
                    // For a simple-typed element, the content is replaced by a single canonical
                    // value. Any child nodes are folded into that one value by the cast.
                    if (schemaInfo.SchemaType.TypeCode == XmlTypeCode.Boolean)
                        return new XElement(element.Name,
                               NormalizeAttributes(element, havePSVI), (bool)element);
                    if (schemaInfo.SchemaType.TypeCode == XmlTypeCode.DateTime)
                        return new XElement(element.Name,
                               NormalizeAttributes(element, havePSVI), (DateTime)element);
                    if (schemaInfo.SchemaType.TypeCode == XmlTypeCode.Decimal)
                        return new XElement(element.Name,
                               NormalizeAttributes(element, havePSVI), (decimal)element);
                    if (schemaInfo.SchemaType.TypeCode == XmlTypeCode.Double)
                        return new XElement(element.Name,
                               NormalizeAttributes(element, havePSVI), (double)element);
                    if (schemaInfo.SchemaType.TypeCode == XmlTypeCode.Float)
                        return new XElement(element.Name,
                               NormalizeAttributes(element, havePSVI), (float)element);
                    if (schemaInfo.SchemaType.TypeCode == XmlTypeCode.HexBinary ||
                        schemaInfo.SchemaType.TypeCode == XmlTypeCode.Language)
                        return new XElement(element.Name,
                               NormalizeAttributes(element, havePSVI), ((string)element).ToLower());
                    else
                        // Otherwise, fall through to the default processing below
                        return new XElement(element.Name,
                                NormalizeAttributes(element, havePSVI),
                                from n in element.Nodes() select
                                NormalizeNode(n, havePSVI));
                }

                // There is no schema information, so just recurse and normalize all of the
                // child XObjects
                return new XElement(element.Name,
                    NormalizeAttributes(element, havePSVI),
                    from n in element.Nodes() select NormalizeNode(n, havePSVI));
            }
        }
        #endregion


        #region Conversion Helpers
        //The Custom SOAP binds the notification message using the OASIS SOAP binding. 
        //Two things need to be done to the returned types in order to make them usable with the ONVIF SOAP binding. 
        //1. EndpointReferenceType<ns1:AttributedURIType> needs to be converted to OnvifServicesLatest.EndpointReferenceType
        //2. Topics are parsed from a namespace which combines both the BaseNotificationService notification namespace and the Custom references one

        public static Uri ConvertEndpointReferenceTypeToUri(EndpointReferenceType endpointReferenceType)
        {
            Uri uri = null;
            // Any missing link in the chain (the reference, its Address, or the Address value)
            // yields null instead of throwing.
            if (endpointReferenceType != null && endpointReferenceType.Address != null && endpointReferenceType.Address.Value != null)
            {
                // new Uri throws UriFormatException on text it cannot parse. Only well-formed
                // values are turned into null by the check below.
                uri = new Uri(endpointReferenceType.Address.Value);
                // Only plain http addresses are accepted. An https reference returns null, and the
                // caller then treats the subscription as failed.
                if (!uri.IsWellFormedOriginalString() || uri.Scheme != Uri.UriSchemeHttp)
                    uri = null;
            }

            return uri;
        }

        /// <summary>
        /// The notification argument must not be null, because its Topic is read directly. The
        /// Message and the Any collections are shared with the source, not copied.
        /// </summary>
        public static NotificationMessageHolderType ConvertNotification(OnvifServiceReferencesSoap.NotificationMessageHolderType oasisNotification)
        {
            NotificationMessageHolderType onvifNotification = new NotificationMessageHolderType();

            // A missing topic leaves Topic null instead of creating an empty expression.
            if (oasisNotification.Topic != null)
            {
                onvifNotification.Topic = new TopicExpressionType { Any = oasisNotification.Topic.Any, AnyAttr = oasisNotification.Topic.AnyAttr, Dialect = oasisNotification.Topic.Dialect };
            }

            onvifNotification.ProducerReference = ConvertEndpointReferenceType(oasisNotification.ProducerReference);
            onvifNotification.SubscriptionReference = ConvertEndpointReferenceType(oasisNotification.SubscriptionReference);
            onvifNotification.Message = oasisNotification.Message;

            return onvifNotification;
        }

        /// <summary>
        /// Each of these converters maps null to null, so the optional parts of an endpoint
        /// reference can be absent.
        /// </summary>
        public static AttributedURIType ConvertAttributedURIType(OnvifServiceReferencesSoap.AttributedURIType oasisUri)
        {
            AttributedURIType onvifUri = null;

            if (oasisUri != null)
            {
                onvifUri = new AttributedURIType { AnyAttr = oasisUri.AnyAttr, Value = oasisUri.Value };
            }

            return onvifUri;
        }

        public static MetadataType ConvertMetadataType(OnvifServiceReferencesSoap.MetadataType oasisMetadata)
        {
            MetadataType onvifMetadata = null;

            if (oasisMetadata != null)
            {
                onvifMetadata = new MetadataType { Any = oasisMetadata.Any, AnyAttr = oasisMetadata.AnyAttr };
            }

            return onvifMetadata;
        }

        public static ReferenceParametersType ConvertReferenceParametersType(OnvifServiceReferencesSoap.ReferenceParametersType oasisReferenceParameters)
        {
            ReferenceParametersType onvifReferenceParameters = null;

            if (oasisReferenceParameters != null)
            {
                onvifReferenceParameters = new ReferenceParametersType { Any = oasisReferenceParameters.Any, AnyAttr = oasisReferenceParameters.AnyAttr };
            }

            return onvifReferenceParameters;
        }

        /// <summary>
        /// Rebuilds an endpoint reference field by field between the two generated type sets. A
        /// null input gives null.
        /// </summary>
        public static EndpointReferenceType ConvertEndpointReferenceType(OnvifServiceReferencesSoap.EndpointReferenceType oasisEndpoint)
        {
            EndpointReferenceType onvifEndpoint = null;

            if (oasisEndpoint != null)
            {
                onvifEndpoint = new EndpointReferenceType
                {
                    Address = ConvertAttributedURIType(oasisEndpoint.Address),
                    Any = oasisEndpoint.Any,
                    AnyAttr = oasisEndpoint.AnyAttr,
                    Metadata = ConvertMetadataType(oasisEndpoint.Metadata),
                    ReferenceParameters = ConvertReferenceParametersType(oasisEndpoint.ReferenceParameters)
                };
            }

            return onvifEndpoint;
        }
        #endregion
    }
}
