/*
 * Parses the reply to addUDPClient, whose payload after the status word is a comma-separated list
 * of key=value settings such as SessionId or MaxFrameSize. Keys are matched without regard to
 * case, and values are trimmed. Each recognised key sets one property, unknown keys are ignored,
 * and properties whose key is absent keep their default. A value that is not an integer for a
 * numeric key makes the constructor throw FormatException.
 */
using System;

namespace GarvoNo.Sdk
{
    internal sealed class StartDeviceResponse : Response
    {
        public int Channel { get; private set; }

        public string ChannelScaleLevel { get; private set; }

        public string Driver { get; private set; }

        public string InputConnector { get; private set; }

        public bool IsMaster { get; private set; }

        public int MaxFrameSize { get; private set; }

        public string ProtocolVersion { get; private set; }

        public int Quality { get; private set; }

        public int RangeMaxFrameSize { get; private set; }

        public int RangeMinFrameSize { get; private set; }

        public int SessionId { get; private set; }

        public int Skip { get; private set; }

        public string StreamInfo { get; private set; }

        public string SupportedProtocols { get; private set; }

        public string Type { get; private set; }

        public StartDeviceResponse(string connectionResult)
            : base(connectionResult)
        {
            // Parsing starts at BaseIndex, which the base constructor has already set, so the
            // status word is skipped; the payload is parsed whether or not IsOk is true. For
            // example, "OK SessionId=7, Skip=0" yields the items "SessionId=7" and "Skip=0",
            // setting SessionId to 7 and Skip to 0.
            var keepAlive = connectionResult.Substring(BaseIndex).Trim().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var keepAliveOption in keepAlive)
            {
                // RemoveEmptyEntries drops empty items, but an item made only of spaces still
                // reaches this point and is then skipped by the '=' check below.
                if (string.IsNullOrEmpty(keepAliveOption))
                {
                    continue;
                }

                // Only the first two parts are used, so a value containing '=' keeps just the text
                // before its first '='; an item without '=' is skipped.
                var encryptedValue = keepAliveOption.Split('=');
                if (encryptedValue.Length < 2)
                {
                    continue;
                }

                var encryptedKey = encryptedValue[0].Trim();
                var encryptedVal = encryptedValue[1].Trim();

                switch (encryptedKey.ToUpper())
                {
                    case "CHANNELSCALELEVEL":
                        ChannelScaleLevel = encryptedVal;
                        break;
                    case "ISMASTER":
                        // BoolValue gives true only when the value parses to 1, so "0" or "2" give
                        // false.
                        IsMaster = encryptedVal.BoolValue();
                        break;
                    case "MAXFRAMESIZE":
                        // int.Parse here behaves the same as the IntValue used for the other
                        // numeric keys.
                        MaxFrameSize = int.Parse(encryptedVal);
                        break;
                    case "PROTOCOLVERSION":
                        ProtocolVersion = encryptedVal;
                        break;
                    case "QUALITY":
                        Quality = encryptedVal.IntValue();
                        break;
                    case "SESSIONID":
                        SessionId = encryptedVal.IntValue();
                        break;
                    case "SKIP":
                        Skip = encryptedVal.IntValue();
                        break;
                    case "STREAMINFO":
                        StreamInfo = encryptedVal;
                        break;
                    case "SUPPORTEDPROTOCOLS":
                        SupportedProtocols = encryptedVal;
                        break;
                    case "CHANNEL":
                        Channel = encryptedVal.IntValue();
                        break;
                    case "DRIVER":
                        Driver = encryptedVal;
                        break;
                    case "INPUTCONNECTOR":
                        InputConnector = encryptedVal;
                        break;
                    case "RANGEMAXFRAMESIZE":
                        RangeMaxFrameSize = encryptedVal.IntValue();
                        break;
                    case "RANGEMINFRAMESIZE":
                        RangeMinFrameSize = encryptedVal.IntValue();
                        break;
                    case "TYPE":
                        Type = encryptedVal;
                        break;
                }
            }
        }
    }
}
