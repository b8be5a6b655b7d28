using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cameras.Common.Driver.Common
{
    /// <summary>
    /// Writes an encoder's codec tables into the text that travels in its capability and config
    /// parameters, and reads a codec configuration back. Entries are "key:value" joined by ';',
    /// sorted by key; a list value joins its codecs with ','. Example: "0:h264;1:mjpeg".
    /// </summary>
    public static class CodecCapabilitiesHelper
    {
        private const char EntrySeparator = ';';
        private const char KeySeparator = ':';
        private const char ListSeparator = ',';

        public static ErrorCode SerializeConfig(CodecConfig config, out string serialized)
        {
            serialized = null;
            if (config == null || config.Values.Any(codec => !IsValidToken(codec)))
            {
                return ErrorCode.InvalidFormat;
            }
            serialized = Join(config.OrderBy(e => e.Key).Select(e => e.Key.ToString(CultureInfo.InvariantCulture) + KeySeparator + e.Value));
            return ErrorCode.NoError;
        }

        public static ErrorCode SerializeCodecCaps(CodecCapabilities caps, out string serialized)
        {
            serialized = null;
            if (caps == null || caps.Keys.Any(codec => !IsValidToken(codec)))
            {
                return ErrorCode.InvalidFormat;
            }
            serialized = Join(caps.OrderBy(e => e.Key, StringComparer.Ordinal).Select(e => e.Key + KeySeparator + e.Value.ToString(CultureInfo.InvariantCulture)));
            return ErrorCode.NoError;
        }

        public static ErrorCode SerializeCodecCapsByStream(CodecCapabilitiesByStream caps, out string serialized)
        {
            serialized = null;
            if (caps == null || caps.Values.Any(codecs => codecs == null || codecs.Any(codec => !IsValidToken(codec))))
            {
                return ErrorCode.InvalidFormat;
            }
            serialized = Join(caps.OrderBy(e => e.Key).Select(e => e.Key.ToString(CultureInfo.InvariantCulture) + KeySeparator + string.Join(ListSeparator.ToString(), e.Value)));
            return ErrorCode.NoError;
        }

        /// <summary>
        /// Reads a codec configuration. An empty text is an empty configuration; a text that is not
        /// "id:codec" entries, or names a stream twice, gives InvalidFormat and no configuration.
        /// </summary>
        public static ErrorCode DeserializeConfig(string serialized, out CodecConfig config)
        {
            config = null;
            if (serialized == null)
            {
                return ErrorCode.InvalidFormat;
            }

            var result = new CodecConfig();
            foreach (var entry in serialized.Split(new[] { EntrySeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split(KeySeparator);
                if (parts.Length != 2 ||
                    !int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int streamId) ||
                    !IsValidToken(parts[1].Trim()) ||
                    result.ContainsKey(streamId))
                {
                    return ErrorCode.InvalidFormat;
                }
                result[streamId] = parts[1].Trim();
            }
            config = result;
            return ErrorCode.NoError;
        }

        private static string Join(IEnumerable<string> entries)
        {
            return string.Join(EntrySeparator.ToString(), entries);
        }

        private static bool IsValidToken(string codec)
        {
            return !string.IsNullOrEmpty(codec) && codec.IndexOfAny(new[] { EntrySeparator, KeySeparator, ListSeparator }) < 0;
        }
    }
}
