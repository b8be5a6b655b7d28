using System;
using System.Runtime.InteropServices;

namespace GalbeTro
{
    /// <summary>
    /// The native allocation helpers the C++/CLI half of Depacketizer used (operator new[],
    /// operator new, the passthrough message's constructor and operator delete), on the process
    /// heap. Every block is zero-filled.
    /// </summary>
    internal static unsafe class Module1
    {
        /// <summary>new[]: a zeroed block of size bytes.</summary>
        public static void* newArray(uint size)
        {
            return Allocate(size);
        }

        /// <summary>new: a zeroed block of size bytes.</summary>
        public static void* @new(uint size)
        {
            return Allocate(size);
        }

        /// <summary>The passthrough message's constructor: clears it and returns it.</summary>
        public static TRTPDecoderPassthroughMsg* ConstructPassthroughMsg(TRTPDecoderPassthroughMsg* msg)
        {
            *msg = default(TRTPDecoderPassthroughMsg);
            return msg;
        }

        /// <summary>delete (size is the block's size, as the sized operator takes it).</summary>
        public static void delete(void* block, uint size)
        {
            if (block != null)
            {
                Marshal.FreeHGlobal((IntPtr)block);
            }
        }

        /// <summary>delete[].</summary>
        public static void deleteArray(void* block)
        {
            if (block != null)
            {
                Marshal.FreeHGlobal((IntPtr)block);
            }
        }

        private static void* Allocate(uint size)
        {
            // The constructor passes 0xFFFFFFFF for a camera count it cannot multiply; that, like
            // any failed allocation, gives null rather than an exception.
            if (size > int.MaxValue)
            {
                return null;
            }
            try
            {
                byte* block = (byte*)Marshal.AllocHGlobal((int)Math.Max(size, 1u));
                for (uint i = 0; i < size; i++)
                {
                    block[i] = 0;
                }
                return block;
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
        }
    }
}
