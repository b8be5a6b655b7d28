// Written from its callers in 051 (the media file importer's audio SDP): an SDP rtpmap attribute,
// "<payload format> <encoding>/<clock rate>[/<encoding parameters>]".
using System;
using System.Globalization;

namespace Lantedor.Net.Streaming.Sdp.Media
{
    public class Rtpmap
    {
        /// <summary>
        /// A null encodingParameters is stored as empty, so Value can test its Length without a
        /// null check.
        /// </summary>
        public Rtpmap(int payloadFormat, string encodingName, uint clockRate, string encodingParameters)
        {
            PayloadFormat = payloadFormat;
            EncodingName = encodingName;
            ClockRate = clockRate;
            EncodingParameters = encodingParameters ?? string.Empty;
        }

        public int PayloadFormat { get; private set; }
        public string EncodingName { get; private set; }
        public uint ClockRate { get; private set; }
        public string EncodingParameters { get; private set; }

        /// <summary>The attribute's value as SDP writes it.</summary>
        public string Value()
        {
            // The invariant culture keeps the numbers as plain digits; for example 97,
            // "MPEG4-GENERIC", 48000 and "2" give "97 MPEG4-GENERIC/48000/2".
            var value = PayloadFormat.ToString(CultureInfo.InvariantCulture) + " " + EncodingName + "/" + ClockRate.ToString(CultureInfo.InvariantCulture);
            // Empty parameters leave off the last slash, as in "0 PCMU/8000".
            return EncodingParameters.Length == 0 ? value : value + "/" + EncodingParameters;
        }

        /// <summary>The rtpmap an attribute value writes; null when it writes none.</summary>
        public static Rtpmap Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            // The space is searched in the trimmed text and that same text is cut; a space at
            // index 0, or none, means there is no payload number, so the value is rejected.
            var space = value.Trim().IndexOf(' ');
            int format;
            if (space <= 0 || !int.TryParse(value.Trim().Substring(0, space), NumberStyles.Integer, CultureInfo.InvariantCulture, out format))
                return null;
            // Example: "96 H264/90000" splits into ["H264", "90000"], giving clock rate 90000 and
            // no parameters; anything after a third slash is dropped.
            var parts = value.Trim().Substring(space + 1).Split('/');
            uint clock;
            if (parts.Length < 2 || !uint.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out clock))
                return null;
            return new Rtpmap(format, parts[0], clock, parts.Length > 2 ? parts[2] : string.Empty);
        }

        public override string ToString()
        {
            return Value();
        }
    }
}
