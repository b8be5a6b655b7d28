// The recording engine's settings serialization that OmnicastArchiverConfig calls: the marker of
// its serialization constructor and the engine's binary value format. Written from those callers.
using System;
using System.Linq;

namespace Lantedor.Archiver.Entities.OmnicastSerialization
{
    /// <summary>Marks the constructor a serializer calls (no instance is needed).</summary>
    public sealed class SerializationConstructor
    {
        private SerializationConstructor()
        {
        }
    }

    public static class OmnicastSerializer
    {
        /// <summary>
        /// A time as the engine's binary values hold it: its UTC file time, 8 bytes little-endian,
        /// in upper-case hexadecimal (the format AddValueBin writes).
        /// </summary>
        public static string DateTimeToBinarySerializedHighTime(DateTime time)
        {
            var fileTime = time == DateTime.MinValue ? 0L : time.ToUniversalTime().ToFileTimeUtc();
            return string.Concat(BitConverter.GetBytes(fileTime).Select(b => b.ToString("X2")));
        }
    }
}
