using System;
using System.Security.Cryptography;
using System.Text;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Directory.Proxy.Privileges
{
    /// <summary>The privileges of the entity access levels.</summary>
    public static class SecurityManager
    {
        /// <summary>The privileges of the access levels are name-based ids (RFC 4122 version 3) in this namespace.</summary>
        private static readonly Guid s_entityPrivilegeNamespace = new Guid("3f0c8f52-6d2a-4b8e-9c41-5a7e2d9b1c60");

        /// <summary>
        /// The id of the privilege that grants the access level on entities of the type, the same for every
        /// caller: made from the type and level names.
        /// </summary>
        public static Guid GetPrivilegeId(EntityType entityType, EntityAccessLevel accessLevel)
        {
            return CreateNameBasedGuid(s_entityPrivilegeNamespace, entityType + "." + accessLevel);
        }

        private static Guid CreateNameBasedGuid(Guid namespaceId, string name)
        {
            byte[] namespaceBytes = namespaceId.ToByteArray();
            SwapByteOrder(namespaceBytes);
            byte[] nameBytes = Encoding.UTF8.GetBytes(name);
            byte[] hash;
            using (MD5 md5 = MD5.Create())
            {
                md5.TransformBlock(namespaceBytes, 0, namespaceBytes.Length, null, 0);
                md5.TransformFinalBlock(nameBytes, 0, nameBytes.Length);
                hash = md5.Hash;
            }

            var guidBytes = new byte[16];
            Array.Copy(hash, guidBytes, 16);
            guidBytes[6] = (byte)((guidBytes[6] & 0x0F) | 0x30);
            guidBytes[8] = (byte)((guidBytes[8] & 0x3F) | 0x80);
            SwapByteOrder(guidBytes);
            return new Guid(guidBytes);
        }

        /// <summary>Turns the first three fields between Guid's little-endian layout and network order.</summary>
        private static void SwapByteOrder(byte[] guid)
        {
            Swap(guid, 0, 3);
            Swap(guid, 1, 2);
            Swap(guid, 4, 5);
            Swap(guid, 6, 7);
        }

        private static void Swap(byte[] bytes, int left, int right)
        {
            byte temp = bytes[left];
            bytes[left] = bytes[right];
            bytes[right] = temp;
        }
    }
}
