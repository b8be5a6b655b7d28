using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace StretchUnitDriver
{
    /// <summary>
    /// Static helpers shared by the driver; holds no state.
    /// </summary>
    public class StretchHelpers
    {
        /// <summary>
        /// Method to generate a GUID based on the board ID string and type
        /// </summary>
        /// <param name="boardId"></param>
        /// <param name="guidDisambiguator"></param>
        /// <returns></returns>
        public static Guid GenerateGuidFromID(string boardId, uint guidDisambiguator)
        {
            // Copies the UTF-16 code units as raw bytes, two per char, so a 5-char ID hashes 10
            // bytes; a null boardId throws here.
            byte[] stringBytes = new byte[boardId.Length * 2];
            Buffer.BlockCopy(boardId.ToCharArray(), 0, stringBytes, 0, stringBytes.Length);
            byte[] md5 = System.Security.Cryptography.MD5.Create().ComputeHash(stringBytes);
            byte[] hashBytes = new byte[8];
            // Takes the last 6 of the 16 MD5 bytes into positions 2..7, leaving the first two for
            // the type.
            Buffer.BlockCopy(md5, 10, hashBytes, 2, 6);
            // Only the low 16 bits of the disambiguator survive; 0x10001 and 1 give the same GUID.
            byte[] typeAsBytes = BitConverter.GetBytes((short)guidDisambiguator);
            // Writes the type big-endian: type 0x0102 gives bytes 01 02.
            hashBytes[0] = typeAsBytes[1];
            hashBytes[1] = typeAsBytes[0];
            // The first eight GUID bytes are always zero, so only these eight vary.
            return new Guid(0, 0, 0, hashBytes);
        }
    }
}
