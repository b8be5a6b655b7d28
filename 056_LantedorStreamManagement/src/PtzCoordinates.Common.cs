using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;


namespace Lantedor.StreamManagement
{
    /// <summary>
    ///     A specific interleaved data stream to receive the PTZ position of the source camera.
    ///     <para/>
    ///     <para/>
    ///     This type holds the PTZ position and handles its serialization to and from an XML snippet.
    /// </summary>
    [DataContract]
    public partial class PtzCoordinates
    {
        /// <summary>
        ///     An interleaved stream Id is a fixed 32 bits value.
        /// </summary>
        public const int InterleavedId = 1;

        /// <summary>
        /// Attribute names form the wire format shared by Serialize and TryParse; renaming one
        /// breaks parsing of snippets written by the other side.
        /// </summary>
        private const string PanAttribute = "Pan";
        private const string PositionElement = "PtzCoordinates";
        private const string PositionTypeAttribute = "CoordinatesType";
        private const string EncoderIdAttribute = "EncoderId";
        private const string TiltAttribute = "Tilt";
        private const string UserGuidAttribute = "UserGuid";
        private const string UserAppGuidAttribute = "UserAppGuid";
        private const string ZoomAttribute = "Zoom";
        private const string XmlNormalizedPositionAttribute = "XmlNormalizedPosition";
        /// <summary>
        /// Cached once so TryParse can validate and parse the enum name without repeating typeof on
        /// every call.
        /// </summary>
        private static readonly Type s_ptzPositionType = typeof(PtzCoordinatesType);

        /// <summary>
        ///     The normalized pan from -1 to 1
        /// </summary>
        [DataMember]
        public Double Pan { get; private set; }

        /// <summary>
        ///     The specific type of PTZ coordinates: absolute or relative
        /// </summary>
        [DataMember]
        public PtzCoordinatesType CoordinatesType { get; private set; }

        /// <summary>
        ///     The GUID of the device to which the PTZ position information refers.
        /// </summary>
        public Guid EncoderId { get; private set; }

        /// <summary>
        ///     The normalized tilt from -1 to 1
        /// </summary>
        [DataMember]
        public Double Tilt { get; private set; }

        /// <summary>
        ///     The user who initiated the PTZ movement.
        /// </summary>
        [DataMember]
        public Guid UserGuid { get; private set; }

        /// <summary>
        ///     Represents the plugin (or software module) responsible for the PTZ operation.
        /// </summary>
        [DataMember]
        public Guid UserAppGuid { get; private set; }

        /// <summary>
        ///     The normalized zoom from -1 to 1
        /// </summary>
        [DataMember]
        public Double Zoom { get; private set; }

        /// <summary>
        ///     XML snippet containing PTZ normalized values. This is driver-specific, used along with Pan/Tilt/Zoom
        /// </summary>
        [DataMember]
        public String XmlNormalizedPosition { get; private set; }

        /// <summary>
        /// No range checks are made here; Pan, Tilt and Zoom are stored exactly as given, and a
        /// null XmlNormalizedPosition is kept as null.
        /// </summary>
        public PtzCoordinates(PtzCoordinatesType type, Double pan, Double tilt, Double zoom, Guid userGuid, Guid userAppGuid,
            String xmlNormalizedPosition, Guid encoderId = default(Guid))
        {
            CoordinatesType = type;
            Pan = pan;
            Tilt = tilt;
            Zoom = zoom;
            UserGuid = userGuid;
            UserAppGuid = userAppGuid;
            XmlNormalizedPosition = xmlNormalizedPosition;
            EncoderId = encoderId;
        }

        /// <summary>
        ///     Parses the elements from a byte array containing PTZ data with the following XML snippet ("Pan",
        ///     "Tilt", "Zoom", "UserGuid" and "UserAppGuid" elements).
        /// </summary>
        /// <param name="xmlPtzPositionData">The raw XML data. Reading needs to be done with Encoding.Unicode</param>
        /// <param name="index">The starting index in the byte array. A StreamInterleaved.Payload never starts at 0</param>
        /// <param name="size">Total number of bytes to read</param>
        /// <param name="ptzCoordinates">The parsed PTZ coordinates</param>
        /// <returns>True if parsed successfully, false otherwise</returns>
        public static Boolean TryParse(Byte[] xmlPtzPositionData, Int32 index, Int32 size, out PtzCoordinates ptzCoordinates)
        {
            // The bytes must be UTF-16 little-endian, matching ToByteArray; index and size select
            // the payload inside a larger buffer, so reading from 0 would include foreign bytes.
            return TryParse(Encoding.Unicode.GetString(xmlPtzPositionData, index, size), out ptzCoordinates);
        }

        /// <summary>
        ///     Parses the elements from an XML snippet with following elements: "Pan", "Tilt", "Zoom",
        ///     "UserGuid" and "UserAppGuid".
        /// </summary>
        /// <param name="xmlPtzPosition">The raw XML containing the PTZ position</param>
        /// <param name="ptzCoordinates">The parsed PTZ coordinates</param>
        /// <returns>True if parsed successfully, false otherwise</returns>
        public static Boolean TryParse(String xmlPtzPosition, out PtzCoordinates ptzCoordinates)
        {
            // Set first so every false return leaves the out value null.
            ptzCoordinates = null;

            // Malformed, empty or null XML returns false.
            XDocument xmlDoc;
            try
            {
                xmlDoc = XDocument.Parse(xmlPtzPosition);
            }
            catch (XmlException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            var positionElement = xmlDoc.Element(PositionElement);
            if (positionElement == null)
            {
                return false;
            }

            var typeAttribute = positionElement.Attribute(PositionTypeAttribute);
            if (typeAttribute == null)
            {
                return false;
            }

            var positionTypeString = typeAttribute.Value.Trim();
            PtzCoordinatesType positionType;
            // IsDefined accepts the member name as written, case-sensitive, so "absolute" is
            // rejected, while an undefined number like "5" also fails and never reaches the cast
            // below.
            if (positionTypeString.Length == 0 || !Enum.IsDefined(s_ptzPositionType, positionTypeString))
            {
                return false;
            }

            // Enum.Parse cannot fail here because IsDefined already accepted the same trimmed
            // string.
            positionType = (PtzCoordinatesType)Enum.Parse(s_ptzPositionType, positionTypeString);

            var panAttr = positionElement.Attribute(PanAttribute);
            var tiltAttr = positionElement.Attribute(TiltAttribute);
            var zoomAttr = positionElement.Attribute(ZoomAttribute);
            Double pan;
            Double zoom;
            // Pan, Zoom and Tilt are all mandatory; a missing, empty or non-numeric value makes
            // the whole parse fail.
            if (panAttr != null && panAttr.Value.Length > 0)
            {
                try
                {
                    // Invariant culture matches Serialize, so "0.5" round-trips even where the
                    // local decimal separator is a comma.
                    pan = Double.Parse(panAttr.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            if (zoomAttr != null && zoomAttr.Value.Length > 0)
            {
                try
                {
                    zoom = Double.Parse(zoomAttr.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            Double tilt;
            if (tiltAttr != null && tiltAttr.Value.Length > 0)
            {
                try
                {
                    tilt = Double.Parse(tiltAttr.Value, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            // The identifier attributes are optional and default to Guid.Empty when absent or
            // empty.
            Guid userGuid = Guid.Empty;
            Guid userAppGuid = Guid.Empty;
            Guid encoderId = Guid.Empty;

            var userGuidAttr = positionElement.Attribute(UserGuidAttribute);
            if (userGuidAttr != null && userGuidAttr.Value.Length > 0)
            {
                // User GUIDs travel as Base64 of their UTF-8 text form, for example
                // "00000000-0000-0000-0000-000000000000" becomes 48 Base64 characters; bad Base64
                // or bad GUID text throws rather than returning false.
                byte[] rawData = Convert.FromBase64String(userGuidAttr.Value);
                string guid = Encoding.UTF8.GetString(rawData);
                userGuid = new Guid(guid);
            }

            var userAppGuidAttr = positionElement.Attribute(UserAppGuidAttribute);
            if (userAppGuidAttr != null && userAppGuidAttr.Value.Length > 0)
            {
                byte[] rawData = Convert.FromBase64String(userAppGuidAttr.Value);
                string guid = Encoding.UTF8.GetString(rawData);
                userAppGuid = new Guid(guid);
            }

            var encoderIdAttr = positionElement.Attribute(EncoderIdAttribute);
            if (encoderIdAttr != null && encoderIdAttr.Value.Length > 0)
            {
                // Unlike the user GUIDs, the encoder id is written as plain GUID text, so it is
                // parsed directly.
                encoderId = Guid.Parse(encoderIdAttr.Value);
            }

            string positionXml = null;
            var normalizedPositionAttr = positionElement.Attribute(XmlNormalizedPositionAttribute);
            if (normalizedPositionAttr != null && normalizedPositionAttr.Value.Length > 0)
            {
                // The driver XML is Base64-wrapped so its own markup can sit inside an attribute
                // value without escaping issues.
                byte[] rawData = Convert.FromBase64String(normalizedPositionAttr.Value);
                positionXml = Encoding.UTF8.GetString(rawData);
            }

            ptzCoordinates = new PtzCoordinates(positionType, pan, tilt, zoom, userGuid, userAppGuid, positionXml, encoderId);
            return true;
        }

        /// <summary>
        /// see <see cref="object.Equals(object)"/>
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(PtzCoordinates other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // UserAppGuid is not compared, so two instances differing only in it are equal;
            // GetHashCode leaves it out too, which keeps the two consistent.
            return other.Pan.Equals(Pan) && other.Tilt.Equals(Tilt) && other.Zoom.Equals(Zoom) &&
                   Equals(other.CoordinatesType, CoordinatesType) && other.UserGuid.Equals(UserGuid) && 
                   Equals(other.XmlNormalizedPosition, XmlNormalizedPosition)
                   && other.EncoderId.Equals(EncoderId);
        }

        /// <summary>
        /// see <see cref="object.Equals(object)"/>
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type check means a derived type never equals a base instance, keeping
            // equality symmetric.
            if (obj.GetType() != typeof(PtzCoordinates))
            {
                return false;
            }

            return Equals((PtzCoordinates)obj);
        }

        /// <summary>
        /// see <see cref="object.GetHashCode"/>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // 397 is an odd multiplier that spreads each field before XOR; a null
            // XmlNormalizedPosition contributes 0, matching Equals treating two nulls as equal.
            return (((((((Pan.GetHashCode() * 397) ^ Tilt.GetHashCode()) * 397) ^ Zoom.GetHashCode()) * 397 ^
                     CoordinatesType.GetHashCode()) * 397 ^ UserGuid.GetHashCode()) * 397 ^
                     (XmlNormalizedPosition?.GetHashCode() ?? 0)) * 397 ^ EncoderId.GetHashCode();
        }

        /// <summary>
        /// see <see cref="object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // Uses the current culture for the numbers, so this text is for display only and is
            // not the parse format.
            return String.Format("{0} - Pan={1} Tilt={2} Zoom={3} {4}",
                CoordinatesType, Pan, Tilt, Zoom, EncoderId);
        }

        /// <summary>
        ///     Writes the element to an XML snippet
        /// </summary>
        public String Serialize()
        {
            // The enum is written by name, for example CoordinatesType="Absolute", which is the
            // form TryParse accepts.
            var xmlPos = new XElement(PositionElement,
                new XAttribute(PositionTypeAttribute, CoordinatesType));

            xmlPos.Add(new XAttribute(PanAttribute, Pan.ToString(CultureInfo.InvariantCulture)));
            xmlPos.Add(new XAttribute(TiltAttribute, Tilt.ToString(CultureInfo.InvariantCulture)));
            xmlPos.Add(new XAttribute(ZoomAttribute, Zoom.ToString(CultureInfo.InvariantCulture)));

            var userIdString = UserGuid.ToString();
            xmlPos.Add(new XAttribute(UserGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userIdString))));

            var userAppGuid = UserAppGuid.ToString();
            xmlPos.Add(new XAttribute(UserAppGuidAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(userAppGuid))));

            // EncoderId is always written, as the all-zero GUID when unset, so a round trip yields
            // Guid.Empty rather than a missing value.
            xmlPos.Add(new XAttribute(EncoderIdAttribute, EncoderId.ToString()));

            // The attribute is omitted for null; TryParse then gives back null, so null survives a
            // round trip while an empty string also comes back as null.
            if (XmlNormalizedPosition != null)
            {
                xmlPos.Add(new XAttribute(XmlNormalizedPositionAttribute, Convert.ToBase64String(Encoding.UTF8.GetBytes(XmlNormalizedPosition))));
            }

            return xmlPos.ToString();
        }

        /// <summary>
        ///     Writes the element to a byte array with the following XML snippet ("Pan", "Tilt", "Zoom", "UserGuid"
        ///     and "UserAppGuid" elements).
        /// </summary>
        /// <returns>The byte array containing the XML blob</returns>
        public Byte[] ToByteArray()
        {
            // UTF-16 little-endian, the encoding the byte-array TryParse expects.
            return Encoding.Unicode.GetBytes(Serialize());
        }
    }
}
