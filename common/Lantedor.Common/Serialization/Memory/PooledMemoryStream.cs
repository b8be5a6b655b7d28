using System.IO;

namespace Lantedor.Serialization.Memory
{
    /// <summary>A memory stream for data that is written once and handed on.</summary>
    public class PooledMemoryStream : MemoryStream
    {
        /// <summary>A copy of the written bytes (the whole stream, or from the position on when <paramref name="fromPosition"/>).</summary>
        public byte[] InefficientToArray(bool fromPosition)
        {
            if (!fromPosition)
                return ToArray();
            var bytes = new byte[Length - Position];
            System.Array.Copy(GetBuffer(), Position, bytes, 0, bytes.Length);
            return bytes;
        }
    }
}
