// New file (not of the first commit): the Windows Media Format SDK COM interfaces that
// AsfFileWriter and PooledNSSBuffer hold by native pointer (wmsdkidl.h), declared as the native
// types a C++/CLI image carries: a struct whose first field is the COM vtable. Only the methods
// this part calls are declared, each by its slot in the SDK's vtable order. The SDK is
// Windows-only and served by no registry: the calls are kept as they are.
using System.Runtime.InteropServices;

/// <summary>INSSBuffer: a sample buffer. Vtable: IUnknown (0-2), GetLength, SetLength,
/// GetMaxLength, GetBuffer, GetBufferAndLength.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct INSSBuffer
{
    public void** lpVtbl;

    public static uint AddRef(INSSBuffer* self)
        => ((delegate* unmanaged[Stdcall]<INSSBuffer*, uint>)self->lpVtbl[1])(self);

    public static uint Release(INSSBuffer* self)
        => ((delegate* unmanaged[Stdcall]<INSSBuffer*, uint>)self->lpVtbl[2])(self);

    public static int GetMaxLength(INSSBuffer* self, uint* pdwLength)
        => ((delegate* unmanaged[Stdcall]<INSSBuffer*, uint*, int>)self->lpVtbl[5])(self, pdwLength);
}

/// <summary>IWMWriter: the ASF writer. Vtable: IUnknown (0-2), SetProfileByID, SetProfile,
/// SetOutputFilename, GetInputCount, GetInputProps, SetInputProps, GetInputFormatCount,
/// GetInputFormat, BeginWriting, EndWriting, AllocateSample, WriteSample, Flush.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct IWMWriter
{
    public void** lpVtbl;

    public static uint Release(IWMWriter* self)
        => ((delegate* unmanaged[Stdcall]<IWMWriter*, uint>)self->lpVtbl[2])(self);

    public static int AllocateSample(IWMWriter* self, uint dwSampleSize, INSSBuffer** ppSample)
        => ((delegate* unmanaged[Stdcall]<IWMWriter*, uint, INSSBuffer**, int>)self->lpVtbl[13])(self, dwSampleSize, ppSample);
}

/// <summary>IWMProfile: the writer's stream profile. Only IUnknown's Release is called here.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct IWMProfile
{
    public void** lpVtbl;

    public static uint Release(IWMProfile* self)
        => ((delegate* unmanaged[Stdcall]<IWMProfile*, uint>)self->lpVtbl[2])(self);
}
