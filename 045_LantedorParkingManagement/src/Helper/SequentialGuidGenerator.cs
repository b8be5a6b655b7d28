using System;
using System.Runtime.InteropServices;

namespace Lantedor.ParkingManagement.Helper
{
    /// <summary>
    /// Class helper to generate sequential ids
    /// </summary>
    public static class SequentialGuidGenerator
    {
        /// <summary>
        /// Creates a sequential and unique GUID, as used by Microsoft SQL Server.
        /// </summary>
        [DllImport("rpcrt4.dll", SetLastError = true)]
        private static extern int UuidCreateSequential(out Guid guid);

        /// <summary>
        /// Creates a sequential id
        /// </summary>
        public static Guid CreateSequentialId()
        {
            Guid result;
            // A nonzero status also covers the local-only result, and either way a random Guid is
            // returned; so is one where rpcrt4.dll does not exist (not on Windows).
            try
            {
                if (UuidCreateSequential(out result) != 0) // Gets a sequential Guid
                {
                    return Guid.NewGuid();
                }
            }
            catch (DllNotFoundException)
            {
                return Guid.NewGuid();
            }

            /* Rearranges the bytes so that they stay in the right order once they're read into a db. */
            byte[] b = result.ToByteArray();
            var resultBytes = new byte[16];

            resultBytes[3] = b[0];
            resultBytes[2] = b[1];
            resultBytes[1] = b[2];
            resultBytes[0] = b[3];

            resultBytes[5] = b[4];
            resultBytes[4] = b[5];

            resultBytes[7] = b[6];
            resultBytes[6] = b[7];

            resultBytes[8] = b[8];
            resultBytes[9] = b[9];
            resultBytes[10] = b[10];
            resultBytes[11] = b[11];
            resultBytes[12] = b[12];
            resultBytes[13] = b[13];
            resultBytes[14] = b[14];
            resultBytes[15] = b[15];

            return new Guid(resultBytes);
        }
    }
}
