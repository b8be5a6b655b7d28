/*
 * Copies a marshalable structure to raw bytes and back. It goes through an unmanaged block sized
 * by Marshal.SizeOf.
 */
using System;
using System.Runtime.InteropServices;

namespace UnitDriverBase.Helpers
{
    public static class ByteArrayHelpers
    {
        public static byte[] StructureToByteArray(object obj)
        {
            int len = Marshal.SizeOf(obj);
            byte[] arr = new byte[len];
            IntPtr ptr = Marshal.AllocHGlobal(len);
            Marshal.StructureToPtr(obj, ptr, false);
            Marshal.Copy(ptr, arr, 0, len);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }

        /// <summary>
        /// Reads only the first Marshal.SizeOf(obj) bytes, so bytearray must be at least that long.
        /// obj is replaced by a new instance of its own type.
        /// </summary>
        public static void ByteArrayToStructure(byte[] bytearray, ref object obj)
        {
            int len = Marshal.SizeOf(obj);
            IntPtr i = Marshal.AllocHGlobal(len);
            Marshal.Copy(bytearray, 0, i, len);
            obj = Marshal.PtrToStructure(i, obj.GetType());
            Marshal.FreeHGlobal(i);
        }
    }
}
