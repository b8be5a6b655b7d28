using System;
using System.Linq;
using UnitDriverCommon;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Globalization;

namespace UnitDriverBase
{
    /// <summary>
    /// This class provides a set of static methods to generate guids from different parameters provided by the device.
    /// The generated root Guid are of the form 00000000-0000-0000-&lt;DriverDisambiguator&gt;-&lt;Identifier&gt;
    /// where
    /// DriverDisambiguator : unsigned integer used to dissociate two instances of the same device.
    /// Identifier : mac address without the separators, serial number, or ip address and port.
    /// </summary>
    public class CommonGuidHelpers
    {
        /// <summary>
        /// The regular expression declaration to validate a mac address.
        /// </summary>
        private static readonly Regex MacValidationRegex = new Regex("^([0-9A-Fa-f]{2}[: -]*){5}([0-9A-Fa-f]{2})$");

        /// <summary>
        /// Child numbers in the default scheme are packed into the first 32-bit field of the guid,
        /// one block per entity type. A block of 16 holds numbers 1 to 16 and a block of 32 holds 1
        /// to 32; MaxNumberOfEntitiesForDefaultGuidScheme must agree with these widths.
        /// </summary>
        private const short GENERICPLUS_VIDEO_ENCODER_START = 1;
        private const short GENERICPLUS_VIDEO_ENCODER_STOP = 32;
        private const short GENERICPLUS_VIDEO_DECODER_START = 33;
        private const short GENERICPLUS_VIDEO_DECODER_STOP = 48;
        private const short GENERICPLUS_AUDIO_ENCODER_START = 49;
        private const short GENERICPLUS_AUDIO_ENCODER_STOP = 80;
        private const short GENERICPLUS_AUDIO_DECODER_START = 81;
        private const short GENERICPLUS_AUDIO_DECODER_STOP = 96;
        private const short GENERICPLUS_SERIAL_START = 97;
        private const short GENERICPLUS_SERIAL_STOP = 112;
        private const short GENERICPLUS_INPUT_START = 113;
        private const short GENERICPLUS_INPUT_STOP = 128;
        private const short GENERICPLUS_OUTPUT_START = 129;
        private const short GENERICPLUS_OUTPUT_STOP = 144;
        private const short GENERICPLUS_PTZMOTOR_START = 145;
        private const short GENERICPLUS_PTZMOTOR_STOP = 160;

        
        /// <summary>
        /// Check if the given mac string is well formed.
        /// </summary>
        /// <param name="strMac">Mac representing the mac address.</param>
        /// <returns>true if valid mac string, false else.</returns>
        public static bool IsValidMac(string strMac)
        {
            // Throws when strMac is null. The pattern allows any run of ':', ' ' or '-' between
            // pairs, including none, so "00112233AABB" is also accepted.
            return MacValidationRegex.Match(strMac).Success;
        }
        /// <summary>
        /// Generate a guid with the disambiguator default to 0.
        /// </summary>
        /// <param name="strMac">The mac from witch we generate the guid.</param>
        /// <returns>A guid composed with the given mac.</returns>
        public static Guid GenerateGuidFromMacAddr(string strMac)
        {
            return GenerateGuidFromMacAddr(0, strMac);
        }

        /// <summary>
        /// Generate a guid from a mac address.
        /// </summary>
        /// <param name="nDriverDisambiguator">Disambiguator used by the driver to dissociate two instance of the same device.</param>
        /// <param name="strMac">The mac from witch we generate the guid.</param>
        /// <returns>A guid composed with the given mac.</returns>
        public static Guid GenerateGuidFromMacAddr(uint nDriverDisambiguator, string strMac)
        {
            // Separators are stripped so that the 12 hex digits form the last guid group. An input
            // that does not give exactly 12 hex digits makes the Guid constructor throw a
            // FormatException.
            strMac = Regex.Replace(strMac, "[-: ]", string.Empty);

            // The disambiguator fills four hex digits. Values above 0xFFFF print more digits and
            // the Guid parse then fails.
            return new Guid(string.Format("00000000-0000-0000-{0:X4}-{1}", nDriverDisambiguator, strMac));
        }


        /// <summary>
        /// The serial number is written in decimal with 12 digits, so serial 1234 becomes
        /// 000000001234 in the last group. uint never needs more than 10 digits.
        /// </summary>
        public static Guid GenerateGuidFromSerialNumber(uint nDriverDisambiguator, uint nSerialNumber)
        {
            return new Guid(string.Format("00000000-0000-0000-{0:X4}-{1:000000000000}",
                                          nDriverDisambiguator, nSerialNumber));
        }


        /// <summary>
        /// Generate a guid from an ip address and port with the disambiguator default to 0.
        /// </summary>
        /// <param name="ip">IP address to pick from.</param>
        /// <param name="nPort">Port to pick from.</param>
        /// <returns>A guid composed with the given custom representation of an ip.port.</returns>
        public static Guid GenerateGuidFromIpAddrAndPort(System.Net.IPAddress ip, uint nPort)
        {
            return GenerateGuidFromIpAddrAndPort(0, ip, nPort);
        }

        /// <summary>
        /// Generate a guid from an ip address and port.
        /// </summary>
        /// <param name="nDriverDisambiguator">Disambiguator used by the driver to dissociate two instance of the same device.</param>
        /// <param name="ip">IP address to pick from.</param>
        /// <param name="nPort">Port to pick from.</param>
        /// <returns>A guid composed with the given ip address and port.</returns>
        public static Guid GenerateGuidFromIpAddrAndPort(uint nDriverDisambiguator, System.Net.IPAddress ip, uint nPort)
        {
            // The node group needs exactly 12 hex digits: 8 from the four IPv4 bytes and 4 from
            // the port. An IPv6 address gives 32 digits, so the Guid parse throws.
            StringBuilder strGuidFromIpAndPort = new StringBuilder(38);
            strGuidFromIpAndPort.Append("00000000-0000-0000-");
            strGuidFromIpAndPort.AppendFormat("{0:X4}-", nDriverDisambiguator);
            byte[] bIp = ip.GetAddressBytes();
            foreach (var b in bIp)
            {
                strGuidFromIpAndPort.AppendFormat("{0:X2}", b);
            }
            strGuidFromIpAndPort.AppendFormat("{0:X4}", nPort);
            return new Guid(strGuidFromIpAndPort.ToString());
        }



        /// <summary>
        /// Generate a guid for a child from a parent guid.
        /// At this point, the distinction between different root types (ParentGuidA and ParentGuidB are both parent guid)
        /// is not made. The default behavior will use the EntityType.Unit version of the parents.
        /// </summary>
        /// <param name="parentGuid">The guid of the parent.</param>
        /// <param name="entityType">The type of the target guid.</param>
        /// <param name="nNumDesc">Usually the index of the target guid on its type.</param>
        /// <returns>The guid of the target.</returns>
        public static Guid GenerateGuidFromType(Guid parentGuid, EntityType entityType, int nNumDesc)
        {
            // ToByteArray stores the first three fields little-endian. Bytes 0-3 are read back as
            // the int field, 4-5 as the first short and 6-7 as the second short, so the round trip
            // through the constructor keeps every untouched field unchanged.
            byte[] pattern = parentGuid.ToByteArray();
            
            int nNumberOfEntities = BitConverter.ToInt32(pattern, 0);
            short nEntityType = BitConverter.ToInt16(pattern, 4);
            short nNumDisc = BitConverter.ToInt16(pattern, 6);

            byte[] bSubParentGuid = new byte[8];
            Array.Copy(pattern, 8, bSubParentGuid, 0, 8);

            switch (entityType)
            {
                
                    case EntityType.VideoEncoder: 
                        // Numbers are 1-based. Video encoder 3 becomes 1 + 3 - 1 = 3, and input
                        // pin 1 becomes 113. A number past the block size runs into the next
                        // type's block.
                        nNumberOfEntities = GENERICPLUS_VIDEO_ENCODER_START + nNumDesc - 1;
                        break;
                    case EntityType.SerialPort:
                        nNumberOfEntities = GENERICPLUS_SERIAL_START + nNumDesc - 1;
                        break;
                    case EntityType.InputPin:
                        nNumberOfEntities = GENERICPLUS_INPUT_START + nNumDesc - 1;
                        break;
                    case EntityType.OutputPin:
                        nNumberOfEntities = GENERICPLUS_OUTPUT_START + nNumDesc - 1;
                        break;
                    case EntityType.VideoStream:
                        // Streams keep the parent's first field, which is the encoder's block
                        // number, and put their own number in the last short field. The cast
                        // truncates above 32767.
                        nNumDisc = (short)nNumDesc;
                        break;
                    case EntityType.PtzMotor:
                        nNumberOfEntities = GENERICPLUS_PTZMOTOR_START + nNumDesc - 1;
                        break;
                    case EntityType.AudioEncoder:
                        nNumberOfEntities = GENERICPLUS_AUDIO_ENCODER_START + nNumDesc - 1;
                        break;
                    case EntityType.AudioDecoder:
                        nNumberOfEntities = GENERICPLUS_AUDIO_DECODER_START + nNumDesc - 1;
                        break;
                    case EntityType.VideoDecoder:
                        nNumberOfEntities = GENERICPLUS_VIDEO_DECODER_START + nNumDesc - 1;
                        break;
                 
                    // Types without a block, such as Unit and MetadataStream, get
                    // Guid.Empty. Callers have to handle this.
                    default:
                        return Guid.Empty;
            }

            return new Guid(nNumberOfEntities, nEntityType, nNumDisc, bSubParentGuid);
        }

        /// <summary>
        /// Generate a guid for a child from a parent guid.
        /// At this point, the distinction between different root types (ParentGuidA and ParentGuidB are both parent guid)
        /// is not made. The default behavior will use the UnitDriverCommon.EntityType.Unit version of the parents.
        /// </summary>
        /// <param name="parentGuid">The guid of the parent.</param>
        /// <param name="entityType">The type of the target guid.</param>
        /// <param name="nNumDesc">Usually the index of the target guid on its type.</param>
        /// <returns>The guid of the target.</returns>
        public static Guid GenerateGuidFromTypeEx(Guid parentGuid, EntityType entityType, int nNumDesc)
        {
            byte[] pattern = parentGuid.ToByteArray();
            short nEntityType = 0;

            switch (entityType)
            {
                
                case EntityType.VideoEncoder:
                    nEntityType = 1;
                    break;
                case EntityType.SerialPort:
                    nEntityType = 6;
                    break;
                case EntityType.InputPin:
                    nEntityType = 7;
                    break;
                case EntityType.OutputPin:
                    nEntityType = 8;
                    break;
                case EntityType.VideoStream:
                    // by exchange, Because I don't have space as the byte 6 and7 are used, and that I needed byte 4 and 5 To 
                    // handle the channel ID.
                    nEntityType = pattern[1];
                    // Byte 0 takes the stream number, and its low byte only. The parent's channel
                    // number from bytes 4-5 is kept by moving it into nNumDesc, which is written
                    // back below.
                    pattern[0] = (byte)nNumDesc;
                    // This is the little-endian short at bytes 4-5, the same value
                    // GetChannelIdFromExGuid reads.
                    nNumDesc = pattern[5] * 256 + pattern[4];
                    break;
                case EntityType.PtzMotor:
                    nEntityType = 9;
                    break;
                // A recorder's camera input (003, Divar 700), the channel its VideoStream keeps.
                case EntityType.VideoInput:
                    nEntityType = 10;
                    break;
                case EntityType.AudioEncoder:
                    nEntityType = 3;
                    break;
                case EntityType.AudioDecoder:
                    nEntityType = 5;
                    break;
               

                default:
                    return Guid.Empty;
            }

            // For the other types, byte 1 holds the type code and bytes 4-5 the entity number as a
            // big-endian pair split by hand, e.g. 300 gives byte 5 = 1 and byte 4 = 44.
            pattern[1] = (byte)nEntityType;
            pattern[5] = (byte)(nNumDesc / 256);
            pattern[4] = (byte)(nNumDesc & 0xFF);

            return new Guid(pattern);
        }

        /// <summary>
        /// Different data types in the CommonGuid 'plus' scheme
        /// NOTE: Do NOT add values to this enum or that would break backwards compatibility
        /// with previously assigned GUIDs.
        /// </summary>
        private enum EntityTypeGuidValue : byte
        {
            /// <summary>
            /// These byte values are stored in existing guids. Changing a value or reusing one
            /// would give already assigned entities different guids.
            /// </summary>
            Unit = 0,
            VideoEncoder = 1,
            VideoDecoder = 2,
            AudioEncoder = 3,
            AudioDecoder = 4,
            SerialPort = 5,
            InputPin = 6,
            OutputPin = 7,
            PtzMotor = 8,
            VideoStream = 9,
            MetadataStream = 10,
            Unknown = 255
        }

        /// <summary>
        /// Different codec values in the CommonGuid 'plus' scheme
        /// NOTE: Do NOT add values to this enum or that would break backwards compatibility
        /// with previously assigned GUIDs. 
        /// </summary>
        private enum CodecTypeGuidValue : byte
        {
            /// <summary>
            /// These values are written into byte 2 of plus-scheme guids, so they must stay fixed.
            /// </summary>
            None = 0,
            H264 = 1,
            MJPEG = 2,
            MPEG4 = 3,
            Wavelet = 4,
            JPEG2000 = 5,
            MPEG2 = 6,
        }

        /// <summary>
        /// Generates a guid for a child from a parent guid with the 'plus' scheme.
        /// Video encoders and video streams, as well as entities whose number exceeds the
        /// default scheme's maximum, get a guid that encodes the entity type, the codec and
        /// the entity number. All other entities use the default scheme.
        /// </summary>
        public static Guid GenerateGuidFromTypePlus(Guid parentGuid, EntityType entityType, uint numDesc, CodecType codecType = CodecType.Undefined)
        {
            // Types other than encoders and streams keep their default-scheme guid while the
            // number fits. Existing guids stay the same, and only numbers past the block size
            // switch to the plus layout.
            if (entityType != EntityType.VideoEncoder && entityType != EntityType.VideoStream)
                if (numDesc <= MaxNumberOfEntitiesForDefaultGuidScheme(entityType))
                    return GenerateGuidFromType(parentGuid, entityType, (int)numDesc);

            // Bytes 6-15 are copied unchanged from the parent, so the disambiguator and the
            // identifier are kept.
            byte[] pattern = parentGuid.ToByteArray();

            // Entity type
            var entityTypeGuid = EntityTypeGuidValue.Unit;
            // A type not listed keeps Unit (0).
            switch (entityType)
            {
                case EntityType.AudioDecoder:
                    entityTypeGuid = EntityTypeGuidValue.AudioDecoder;
                    break;
                case EntityType.AudioEncoder:
                    entityTypeGuid = EntityTypeGuidValue.AudioEncoder;
                    break;
                case EntityType.InputPin:
                    entityTypeGuid = EntityTypeGuidValue.InputPin;
                    break;
                case EntityType.OutputPin:
                    entityTypeGuid = EntityTypeGuidValue.OutputPin;
                    break;
                case EntityType.PtzMotor:
                    entityTypeGuid = EntityTypeGuidValue.PtzMotor;
                    break;
                case EntityType.SerialPort:
                    entityTypeGuid = EntityTypeGuidValue.SerialPort;
                    break;
                case EntityType.Unit:
                    entityTypeGuid = EntityTypeGuidValue.Unit;
                    break;
                case EntityType.Unknown:
                    entityTypeGuid = EntityTypeGuidValue.Unknown;
                    break;
                case EntityType.VideoDecoder:
                    entityTypeGuid = EntityTypeGuidValue.VideoDecoder;
                    break;
                case EntityType.VideoEncoder:
                    entityTypeGuid = EntityTypeGuidValue.VideoEncoder;
                    break;
                case EntityType.VideoStream:
                    entityTypeGuid = EntityTypeGuidValue.VideoStream;
                    break;
                case EntityType.MetadataStream:
                    entityTypeGuid = EntityTypeGuidValue.MetadataStream;
                    break;
            }
            pattern[3] = (byte)entityTypeGuid;

            // Codec type
            var codecTypeGuid = CodecTypeGuidValue.None;
            // Codecs not listed are stored as None (0).
            switch (codecType)
            {
                case CodecType.H264:
                    codecTypeGuid = CodecTypeGuidValue.H264;
                    break;
                case CodecType.JPEG2000:
                    codecTypeGuid = CodecTypeGuidValue.JPEG2000;
                    break;
                case CodecType.MJPEG:
                    codecTypeGuid = CodecTypeGuidValue.MJPEG;
                    break;
                case CodecType.MPEG4:
                    codecTypeGuid = CodecTypeGuidValue.MPEG4;
                    break;
                case CodecType.Undefined:
                    codecTypeGuid = CodecTypeGuidValue.None;
                    break;
                case CodecType.Wavelet:
                    codecTypeGuid = CodecTypeGuidValue.Wavelet;
                    break;
                case CodecType.MPEG2:
                case CodecType.Mpeg2Multiplex:
                    codecTypeGuid = CodecTypeGuidValue.MPEG2;
                    break;
            }
            pattern[2] = (byte)codecTypeGuid;

            // Device Type.
            var parentBytes = parentGuid.ToByteArray();
            // Bytes 4-5 of the parent are moved to bytes 0-1. The entity number then overwrites
            // bytes 4-5 below.
            pattern[1] = parentBytes[5];
            pattern[0] = parentBytes[4];

            // EntityNumber
            pattern[5] = (byte)(numDesc >> 8);
            pattern[4] = (byte)(numDesc & 0xff);

            return new Guid(pattern);
        }

        /// <summary>
        /// Get channel id from a entityguid.
        /// </summary>
        /// <param name="entityGuid">the guid of the entity.</param>
        /// <returns>the channel id the entity is.</returns>
        public static int GetChannelIdFromExGuid(Guid entityGuid)
        {
            byte[] pattern = entityGuid.ToByteArray();
            // This reads bytes 4-5 as a little-endian 16-bit value. These are the bytes where the
            // Ex and Plus schemes put the entity number.
            return (pattern[5] * 256 + pattern[4]);
        }

        public static string GetMacFromGuid(Guid entityGuid)
        {
            // Guid.ToString() is in the "D" format, where index 24 starts the last 12 hex digits.
            // For a guid made from a MAC this gives back the address, such as 00-11-22-33-AA-BB.
            return string.Join("-", System.Net.NetworkInformation.PhysicalAddress.Parse(entityGuid.ToString().Substring(24).ToUpper()).GetAddressBytes().Select(z => z.ToString("X2")).ToArray());
        }

        /// <summary>
        /// Returns the maximum number of entities of a given type as part of the "Default" guid scheme.
        /// </summary>
        /// <param name="entityType">The type of the entity.</param>
        /// <returns>Zero if the entity type is not supported by this driver.  Otherwise returns the maximum.</returns>
        public static short MaxNumberOfEntitiesForDefaultGuidScheme(EntityType entityType)
        {
            // These values are the block widths of the GENERICPLUS_* ranges. Zero marks types that
            // GenerateGuidFromType maps to Guid.Empty.
            switch (entityType)
            {
                case EntityType.AudioDecoder:
                    return 16;
                case EntityType.AudioEncoder:
                    return 32;
                case EntityType.Unit:
                    return 1;
                case EntityType.InputPin:
                    return 16;
                case EntityType.OutputPin:
                    return 16;
                case EntityType.SerialPort:
                    return 16;
                case EntityType.VideoDecoder:
                    return 16;
                case EntityType.VideoEncoder:
                    return 32;
                case EntityType.VideoStream:
                    // Streams are numbered in a signed 16-bit field, so 32767 is the largest value
                    // that stays positive.
                    return 32767;
                case EntityType.PtzMotor:
                    return 16;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Generates a GUID from a string of arbitrary length.  Perfect for situations where the driver wants
        /// to ensure that certain child GUIDs are stable, even over restarts.
        /// </summary>
        /// <param name="guidSource">The string that the GUID will be derived from</param>
        /// <param name="guidDisambiguator">The disambiguator written in the GUID.</param>
        /// <returns>The GUID derived from the string.</returns>
        public static System.Guid GenerateGuidFromString(string guidSource, uint guidDisambiguator)
        {
            // The UTF-16 code units are hashed directly, two bytes per char in machine byte order.
            // The same string always gives the same guid.
            byte[] stringBytes = new byte[guidSource.Length * sizeof(char)];
            Buffer.BlockCopy(guidSource.ToCharArray(), 0, stringBytes, 0, stringBytes.Length);
            byte[] hash;
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(stringBytes);

            int firstPart = 0;              // starts 0000-0000
            short secondPart = 0;            // 0000-0000
            short thirdPart = 0;            // 0000-0000
            byte[] lastBytes = new byte[8]; // 0000000000000000

            Buffer.BlockCopy(hash, 10, lastBytes, 2, 6); // copy bytes 10 through 15 (of 0-15) to the last 6 bytes of 16 bytes of the guid
            // The cast keeps only the low 16 bits. The bytes are swapped so the guid string shows
            // the value in normal hex order, matching the XXXX group of the other generators.
            var disambiguatorBytes = BitConverter.GetBytes((Int16)guidDisambiguator);
            lastBytes[0] = disambiguatorBytes[1]; // set the first two (normally 0) bytes to the guidDisambiguator
            lastBytes[1] = disambiguatorBytes[0]; // to ensure that guids from different sub-drivers with the same guidSource don't conflict

            // The first three fields are zero and only 6 hash bytes are used, so different strings
            // with the same disambiguator can collide.
            return new System.Guid(firstPart, secondPart, thirdPart, lastBytes);
        }

        public static ushort GetDisambiguator(Guid guid)
        {
            ushort ushortVal = 0;
            // Characters 19-22 of the "D" format are the fourth group, where every generator here
            // writes the disambiguator. A parse failure leaves 0.
            ushort.TryParse(guid.ToString().Substring(19, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ushortVal);

            return ushortVal;
        }
    }
}
