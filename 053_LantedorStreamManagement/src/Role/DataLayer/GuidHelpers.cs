using System;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    public static class GuidHelpers
    {
        #region Methods
        /// <summary>
        /// Generates a deterministic hashcode from guid, since it's 16 bytes + hashcode is 4
        /// So it's equivalent to taking 1/4 of the bytes
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <returns></returns>
        public static int GetSCHashCode(this Guid guid)
        {
            Byte[] bytes = guid.ToByteArray();
            int lo = bytes[3] << 24 | bytes[2] << 16 | bytes[1] << 8 | bytes[0];
            Int16 mid = (Int16)(bytes[5] << 8 | bytes[4]);
            Int16 hi = (Int16)(bytes[7] << 8 | bytes[6]);
            // Bytes 12 to 15 are read big-endian while lo is read little-endian, so the same bytes
            // in these two positions do not cancel out.
            int last = bytes[12] << 24 | bytes[13] << 16 | bytes[14] << 8 | bytes[15];
            return lo ^ ((mid != 0 ? mid : hi) << 16 | bytes[10] << 8 | bytes[11]) ^ last;
        }
        #endregion
    }
}
