/*
 * Converts the message objects of this assembly to and from XML text, and maps codec names to
 * CodecType values. SerializeObject writes any object as indented UTF-8 XML with no declaration or
 * namespace attributes, and Output prints that text. XMLDeSerializeObject either takes a target
 * type or finds one through GetTypeFromString, which reads the root element name and looks up the
 * class of that name in UnitDriverCommon. The string constants give fixed value spellings, and the
 * video codec ones are what the two codec converters map to and from CodecType.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Cameras.Common;

namespace UnitDriverCommon
{
    public class XmlInterfaceHelpers
    {
        /// <summary>
        /// Some spellings repeat across groups: "open" and "close" serve both pin states and iris,
        /// and "tcp" and "http" both controller and connection types, so a value alone does not
        /// show which constant produced it.
        /// </summary>
        public const string PinStateActive = "active";
        public const string PinStateNormal = "normal";
        public const string PinStateOpen = "open";
        public const string PinStateClose = "close";
        public const string PinIdleStateOpen = "normally_open";
        public const string PinIdleStateClose = "normally_closed";
        public const string MotionOn = "on";
        public const string MotionOff = "off";
        public const string SignalPresent = "present";
        public const string SignalLost = "lost";
        public const string AnalogFormatNTSC = "ntsc";
        public const string AnalogFormatPAL = "pal";
        public const string VideoStreamCodecMjpeg = "mjpeg";
        public const string VideoStreamCodecMpeg4 = "mpeg4";
        public const string VideoStreamCodecH264 = "h264";
        public const string VideoStreamCodecHevc = "hevc";
        public const string VideoStreamCodecWavelet = "wavelet";
        public const string VideoStreamCodecJPEG2000 = "jpeg2000";
        public const string VideoStreamCodecMpeg2 = "mpeg2";
        public const string VideoStreamCodecMpeg2Impath = "mpeg2_impath";
        public const string VideoStreamCodecMxpeg = "mxpeg";
        public const string AudioStreamCodecG711 = "g711";
        public const string AudioStreamCodecG726 = "g726";
        public const string AudioStreamCodecAAC = "aac";
        public const string PtzMotor_ZoomDirection_Tele = "tele";
        public const string PtzMotor_ZoomDirection_Wide = "wide";
        public const string PtzMotor_Focus_Near = "near";
        public const string PtzMotor_Focus_Far = "far";
        public const string PtzMotor_Iris_Open = "open";
        public const string PtzMotor_Iris_Close = "close";
        public const string ControllerType_Rtsp = "rtsp";
        public const string ControllerType_Http = "http";
        public const string ControllerType_Driver = "driver";
        public const string ControllerType_Tcp = "tcp";
        public const string ConnectionType_MulticastUdp = "multicast_udp";
        public const string ConnectionType_UnicastUdp = "unicast_udp";
        public const string ConnectionType_UnicastTcp = "tcp";
        public const string ConnectionType_Http = "http";
        public const string ConnectionType_RtspHttp = "rtsp_http";
        public const string ConnectionType_RtspTcp = "rtsp_tcp";
        public const string SerialPortMode_rs232 = "rs232";
        public const string SerialPortMode_rs422 = "rs422";
        public const string SerialPortMode_rs422_485 = "rs422/485";
        public const string SerialPortMode_rs485_4 = "rs485-4";
        public const string SerialPortMode_rs485_2 = "rs485-2";
        public const string UnitHardwareType_DVR = "DVR";

        /// <summary>
        /// The serializer's writer and both string/byte conversions use this UTF-8 encoding, so
        /// serialized text never starts with a byte order mark character.
        /// </summary>
        private static Encoding m_Encoding = new UTF8Encoding(false); /* (Encoding without BOM)*/

        /// <summary>
        /// Returns a new one-element array holding obj; a null obj gives an array with one null
        /// entry.
        /// </summary>
        public static T[] NewArrayOfOne<T>(T obj)
        {
            return new T[] { obj };
        }

        private static String EncodingByteArrayToString(Byte[] characters)
        {
            return m_Encoding.GetString(characters);
        }

        private static Byte[] StringToEncodingByteArray(String pXmlString)
        {
            return m_Encoding.GetBytes(pXmlString);
        }



        /// <summary>
        /// Returns the XML text of pObject, or null when anything fails, including a null pObject,
        /// whose GetType call throws inside the try.
        /// </summary>
        public static String SerializeObject(Object pObject)
        {
            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    var xs = new XmlSerializer(pObject.GetType());
                    // CheckCharacters makes the writer throw on characters not allowed in XML,
                    // which the catch turns into a null result.
                    var xws = new XmlWriterSettings()
                    {
                        OmitXmlDeclaration = true,
                        Encoding = m_Encoding,
                        Indent = true,
                        CheckCharacters = true
                    };
                    using (var writer = XmlWriter.Create(memoryStream, xws))
                    {
                        // Mapping the empty prefix to the empty namespace keeps the serializer
                        // from adding its default xsi and xsd declarations to the root element.
                        var xsn = new XmlSerializerNamespaces();
                        xsn.Add("", "");
                        xs.Serialize(writer, pObject, xsn);
                        return EncodingByteArrayToString(memoryStream.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception only goes to the console; callers see just the null.
                Console.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// Finds the class named by the first element: text starting "&lt;OnCommand&gt;" gives
        /// UnitDriverCommon.OnCommand; the lookup ignores case and throws if this assembly has no
        /// such type.
        /// </summary>
        protected static Type GetTypeFromString(String xmlStr)
        {
            using (var memoryStream = new MemoryStream(StringToEncodingByteArray(xmlStr)))
            {
                var reader = new XmlTextReader(memoryStream);
                // With no resolver, the reader fetches no external DTDs or entities that the text
                // refers to.
                reader.XmlResolver = null;
                // Skips the declaration, comments and whitespace; the loop stops on the first
                // element node, whose Name is the root tag.
                while (reader.Read() && reader.NodeType != XmlNodeType.Element)
                {
                }
                return Assembly.GetExecutingAssembly().GetType("UnitDriverCommon." + reader.Name, true, true);
            }
        }

        /// <summary>
        /// The type comes from the root tag, so this works only for UnitDriverCommon classes whose
        /// name matches it; any other root makes GetTypeFromString throw.
        /// </summary>
        public static Object XMLDeSerializeObject(String xmlStr)
        {
            var type = GetTypeFromString(xmlStr);
            return XMLDeSerializeObject(xmlStr, type);
        }

        /// <summary>
        /// Unlike SerializeObject, nothing is caught here: malformed XML or a root that does not
        /// match the type reaches the caller as an exception from Deserialize.
        /// </summary>
        public static Object XMLDeSerializeObject(String xmlStr, Type type)
        {
            var xs = new XmlSerializer(type);
            // All four handlers have empty bodies, so unknown elements, attributes, nodes and
            // unreferenced objects are passed over with no action; they are detached after a
            // successful read.
            xs.UnknownElement += new XmlElementEventHandler(xmlserializer_UnknownElement);
            xs.UnknownAttribute += new XmlAttributeEventHandler(xmlserializer_UnknownAttribute);
            xs.UnknownNode += new XmlNodeEventHandler(xmlserializer_UnknownNode);
            xs.UnreferencedObject += new UnreferencedObjectEventHandler(xmlserializer_UnreferencedObject);
            using (var memoryStream = new MemoryStream(StringToEncodingByteArray(xmlStr)))
            {
                var result = xs.Deserialize(memoryStream);
                xs.UnreferencedObject -= new UnreferencedObjectEventHandler(xmlserializer_UnreferencedObject);
                xs.UnknownNode -= new XmlNodeEventHandler(xmlserializer_UnknownNode);
                xs.UnknownAttribute -= new XmlAttributeEventHandler(xmlserializer_UnknownAttribute);
                xs.UnknownElement -= new XmlElementEventHandler(xmlserializer_UnknownElement);
                return result;
            }
        }

        private static void xmlserializer_UnknownNode(object sender, XmlNodeEventArgs e)
        {
        }

        private static void xmlserializer_UnknownAttribute(object sender, XmlAttributeEventArgs e)
        {
        }

        private static void xmlserializer_UnknownElement(object sender, XmlElementEventArgs e)
        {
        }

        private static void xmlserializer_UnreferencedObject(object sender, UnreferencedObjectEventArgs e)
        {
        }

        /// <summary>
        /// Prints the serialized text and a blank line; a null object prints nothing, while a
        /// failed serialization prints only empty lines because SerializeObject returns null.
        /// </summary>
        public static void Output(Object o)
        {
            if (o != null)
            {
                Console.WriteLine(SerializeObject(o));
                Console.WriteLine("");
            }
        }

        /// <summary>
        /// Matches exactly and case-sensitively against the video codec constants: "h264" gives
        /// H264, but "H264", null or an audio name such as "g711" gives Undefined.
        /// </summary>
        public static CodecType ConvertXmlCodecToCodecType(string xmlCodec)
        {
            switch (xmlCodec)
            {
                case VideoStreamCodecH264:
                    return CodecType.H264;

                case VideoStreamCodecHevc:
                    return CodecType.HEVC;

                case VideoStreamCodecMpeg4:
                    return CodecType.MPEG4;
                case VideoStreamCodecMjpeg:
                    return CodecType.MJPEG;
                case VideoStreamCodecWavelet:
                    return CodecType.Wavelet;
                case VideoStreamCodecJPEG2000:
                    return CodecType.JPEG2000;
                case VideoStreamCodecMpeg2:
                    return CodecType.MPEG2;
                case VideoStreamCodecMpeg2Impath:
                    return CodecType.MPEG2_Impath;
                case VideoStreamCodecMxpeg:
                    return CodecType.MXPEG;
            }
            return CodecType.Undefined;
        }

        /// <summary>
        /// The inverse of ConvertXmlCodecToCodecType for the nine mapped codecs; Undefined and
        /// Mpeg2Multiplex have no string and return null.
        /// </summary>
        public static String ConvertCodecTypeToXmlCodec(CodecType codec)
        {
            switch (codec)
            {
                case CodecType.H264:
                    return VideoStreamCodecH264;

                case CodecType.HEVC:
                    return VideoStreamCodecHevc;

                case CodecType.MPEG4:
                    return VideoStreamCodecMpeg4;
                case CodecType.MJPEG:
                    return VideoStreamCodecMjpeg;
                case CodecType.Wavelet:
                    return VideoStreamCodecWavelet;
                case CodecType.JPEG2000:
                    return VideoStreamCodecJPEG2000;
                case CodecType.MPEG2:
                    return VideoStreamCodecMpeg2;
                case CodecType.MPEG2_Impath:
                    return VideoStreamCodecMpeg2Impath;
                case CodecType.MXPEG:
                    return VideoStreamCodecMxpeg;
            }
            return null;
        }
    }


}
