/*
 * Builds and parses the UDP byte frames exchanged with units. It produces UART serial-data
 * messages and MxIP get or set requests, and decodes MxIP replies into response objects. Requests
 * and replies share one frame layout, whose byte offsets are the FRM_ and PDU_ constants. The
 * parser reads the same positions the builder writes. The request id and other multi-byte fields
 * follow the host byte order of BitConverter on both sides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using HttpStatusCode = System.Net.HttpStatusCode;

namespace JalroTo.Messages
{
    public class BratetraDalvofenMessageHelper
    {
        #region request format
        /// <summary>
        /// Written as the header-length byte right after the four-byte magic.
        /// </summary>
        private const byte DALVOFEN_VERSION_HEADER_LENGTH = 0x4;
        #endregion

        #region MxIP constants

        private const byte GET_V1 = 0x11;
        private const byte MID = 0xFF;
        private const byte FRMNB = 1;
        private const byte ADDR = 0;
        private const byte ACTION_GET = 2;
        private const byte ACTION_SETGET = 3;
        /// <summary>
        /// Byte offsets in a frame: request id at 4 to 7, sequence at 8, checksum at 11, then group
        /// 12, var 13, action or activity 14, length 15, and data from 16.
        /// </summary>
        private const int PDU_REQ_ID = 4;
        private const int PDU_NS = 8;
        private const int FRM_GROUP = 12;
        private const int FRM_VAR = 13;
        private const int FRM_ACTIVITY = 14;
        private const int FRM_LEN = 15;
        private const int FRM_DATA = 16;

        public enum MsgGroup : byte
        {
            Info = 0x01,
            MacAddress = 0x09,
            Uart = 0x0D
        }

        public enum MsgVar : byte
        {
            MacAddress = 0x01,
            ModelName = 0x03,
            UartBitRate = 0x12,
            UartWordLength = 0x13,
            UartStopBit = 0x14
        }
        #endregion

        /// <summary>
        /// The output is 16 header bytes plus two bytes per payload byte: magic, header length,
        /// data bits, parity 0, flow 0, sequence, 0, stop bits, payload length and big-endian baud.
        /// A 3-byte payload gives 22 bytes. The sequence and length casts keep only the low byte,
        /// so 300 becomes 44.
        /// </summary>
        public static byte[] BuildUartSerialDataMsg(BratetraSerialConfig config, byte[] pRawSerialData, int seqNum)
        {
            var msg = new List<byte>();

            msg.AddRange(new [] { (byte)'N', (byte)'K', (byte)'F', (byte)'S' });
            msg.Add(DALVOFEN_VERSION_HEADER_LENGTH);
            msg.Add((byte) config.DataBits);
            // Parity
            msg.Add(0);
            // Flow Control
            msg.Add(0);
            // Sequence number
            msg.Add((byte) seqNum);
            msg.Add(0);

            // StopBit
            byte sb = (byte)(config.StopBits == 1 ? 0 : 8);
            // One stop bit is encoded as 0; any other count is encoded as 8.
            msg.Add(sb);

            //Payload length
            msg.Add((byte) pRawSerialData.Length);

            // For 9600 (0x2580), GetBytes gives 80 25 00 00 on a little-endian host; reversed, the
            // bytes are 00 00 25 80.
            msg.AddRange(BitConverter.GetBytes(config.Baudrate).Reverse());//Baudrate = MSB-LSB. GetBytes returns LSB-MSB

            //Payload data
            foreach (var b in pRawSerialData)
            {
                // Each payload byte is preceded by 0xF8, while the length byte above counts raw
                // payload bytes only.
                msg.AddRange(new[] {(byte) 0xF8, b});
            }

            return msg.ToArray();
        }

        public static byte[] BuildMxIpGetMsgReq(uint requestId, byte group, byte var, byte seqNumber)
        {
            return BuildMxIpMsgReq(requestId, group, var, seqNumber, ACTION_GET);
        }

        public static byte[] BuildMxIpSetMsgReq(uint requestId, byte group, byte var, byte seqNumber, int value)
        {
            return BuildMxIpMsgReq(requestId, group, var, seqNumber, ACTION_SETGET, value);
        }

        private static byte[] BuildMxIpMsgReq(uint requestId, byte group, byte var, byte seqNumber, byte action, int value = 0)
        {
            var msg = new List<byte>();

            // Copied in BitConverter's host order. ParseGetResponse reads it back with ToUInt32 in
            // the same order.
            var reqId = BitConverter.GetBytes(requestId);

            msg.AddRange(new[]
            {
                //Version NumberByte
                GET_V1,
                //Manager ID
                MID,
                //Agent ID
                MID,
                //Frmnb
                FRMNB,
                //Request ID
                reqId[0], reqId[1], reqId[2], reqId[3],
                //Seq Number
                seqNumber,
                //AddrType
                ADDR,
                //Reserved
                ADDR
            });

            //Compute Checksum
            var preamble = msg.ToArray();
            // The checksum is 0xFF minus the XOR of the 11 preamble bytes. With request id 0 and
            // sequence 0, the XOR of 11 FF FF 01 and seven zeros is 0x10, giving a checksum of
            // 0xEF.
            byte checkSum = 0x00;
            for (var i = 0; i < preamble.Length; i++)
            {
                checkSum ^= preamble[i];
            }

            checkSum = (byte)(MID - checkSum);
            msg.Add(checkSum);

            msg.Add(group);

            msg.Add(var);

            msg.Add(action);

            if (action == ACTION_GET)
            {
                // A get request carries a zero length and no data.
                msg.Add(0x00);
            }
            else if (action == ACTION_SETGET)
            {
                // The value is sent as decimal text, one byte per character. For example, 19200
                // gives length 5.
                var valueString = Convert.ToString(value);
                int length = valueString.Length;
                msg.Add((byte)length);
                msg.AddRange(valueString.Select(c => BitConverter.GetBytes(c)[0]));

                //Padding
                int paddingSize = 4 * (int)Math.Ceiling((double)length / 4) - length;
                for (int i = 0; i < paddingSize; i++)
                {
                    msg.Add((byte)0x00);
                }
            }

            return msg.ToArray();
        }

        public static BratetraDalvofenMxIpResponseMsg ParseGetResponse(byte[] byteMsg)
        {
            // Anything shorter than 16 bytes has no complete header and throws ArgumentException.
            if (byteMsg == null || byteMsg.Length < FRM_DATA)
            {
                throw new ArgumentException("MxIP response is too short.", nameof(byteMsg));
            }

            var response = new BratetraDalvofenMxIpResponseMsg();
            response.SequenceNumber = byteMsg[PDU_NS];
            response.RequestId = BitConverter.ToUInt32(byteMsg, PDU_REQ_ID);
            response.Group = byteMsg[FRM_GROUP];
            response.Var = byteMsg[FRM_VAR];
            response.Activity = byteMsg[FRM_ACTIVITY];
            var builder = new System.Text.StringBuilder();
            // The declared length is capped by the bytes actually present: a length byte of 10
            // with only 6 data bytes yields 6 characters.
            var dataLength = Math.Min((int)byteMsg[FRM_LEN], byteMsg.Length - FRM_DATA);
            for (var i = 0; i < dataLength; i++)
            {
                // The hex round trip returns the byte's own value, so each byte from 0 to 255
                // becomes one character with that code point.
                int value = Convert.ToInt32(byteMsg[FRM_DATA + i].ToString("X2"), 16);
                builder.Append(char.ConvertFromUtf32(value));
            }
            response.Data = builder.ToString();

            return response;

        }
    }
}
