/*
 * Mirrors the native 8-byte exception_ptr layout and forwards copying and destruction of raw
 * struct pointers to native helpers exposed by PInvokeTypes.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct exception_ptr
    {
        [SpecialName]
        public static unsafe void CopyFrom(exception_ptr* target, exception_ptr* source)
        {

            PInvokeTypes.__ExceptionPtrCopy((void*)target, (void*)source);
        }
        [SpecialName]
        public static unsafe void Destroy(exception_ptr* target)
        {

            PInvokeTypes.__ExceptionPtrDestroy((void*)target);

        }
    }
}
