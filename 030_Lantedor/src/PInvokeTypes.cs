// New file (not of the first commit): the native functions that the C++/CLI image of this part
// called through its module's P/Invoke table, which the decompiler shows as PInvokeTypes. Written
// from the callers in AsfFileWriter.cs, msclr/interop/cli_Cxx-Inl.cs and std/exception_ptr.cs;
// each names the library its function plainly belongs to. The Windows Media Format SDK and the
// Visual C++ runtime are Windows-only and served by no registry: the calls are kept as they are.
using System.Runtime.InteropServices;

internal static unsafe class PInvokeTypes
{
    /// <summary>Windows Media Format SDK: creates the ASF writer object (wmvcore.dll).</summary>
    [DllImport("wmvcore.dll", EntryPoint = "WMCreateWriter", CallingConvention = CallingConvention.StdCall)]
    internal static extern int WMCreateWriter(void* pUnkCert, IWMWriter** ppWriter);

    /// <summary>C runtime heap release of a native buffer (msclr's NativeBuffer).</summary>
    [DllImport("ucrtbase.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void Free(void* ptr);

    /// <summary>C++ runtime: copies a std::exception_ptr.</summary>
    [DllImport("msvcp140.dll", EntryPoint = "__ExceptionPtrCopy", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __ExceptionPtrCopy(void* target, void* source);

    /// <summary>C++ runtime: destroys a std::exception_ptr.</summary>
    [DllImport("msvcp140.dll", EntryPoint = "__ExceptionPtrDestroy", CallingConvention = CallingConvention.Cdecl)]
    internal static extern void __ExceptionPtrDestroy(void* target);
}
