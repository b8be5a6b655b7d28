/*
 * Converts native GenericPlus message structures to and from managed XML, and holds the native
 * support that conversion runs on: raw-offset field accessors, list and vector helpers, string,
 * BSTR and VARIANT wrappers, registry pass-throughs, and module startup and exit handling. Each
 * Serialize reads fields from a native message at fixed byte offsets, fills a UnitDriverCommon
 * object, turns it into XML with XmlInterfaceHelpers.SerializeObject and copies the text into a
 * TStringEx. Deserialize goes the other way. The message list helpers share one node layout of
 * next at 0, previous at 4 and value at 8, and all memory goes through AllocateBytes and
 * DeallocateBytes, which must see the same count and element size. Startup and exit code share
 * static state: a reference-counted lock, encoded begin and end pointers of exit-callback lists,
 * and flags that Initialize, DomainUnload and ProcessExitCallback set and clear.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

internal partial class Module1 {

	/// <summary>
	/// Every static in this group carries FixedAddressValueType, which keeps the field at one
	/// address for the life of its application domain, so native code can hold a pointer to it. The
	/// Progress fields record how far a startup stage got, and the Reset methods near the end put
	/// them back to NotStarted.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static b.Progress InitializedVtables;

	/// <summary>
	/// Set to 1 by the first DomainUnload through Interlocked.Exchange. A later unload event sees 1
	/// and does nothing, so the app-domain exit callbacks run at most once per domain.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int UninitializeStarted;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static b.Progress InitializedNative;

	/// <summary>
	/// DomainUnload checks this before anything else. While it is 0, an unload event runs no exit
	/// callbacks and leaves the reference count alone.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int DomainEntered;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static b.Progress InitializedPerProcess;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static bool IsDefaultDomain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static b.Progress InitializedPerAppDomain;

	/// <summary>
	/// Encoded end of the per-domain exit-callback list. It points one slot past the last
	/// registered callback, so the decoded end minus the decoded begin, divided by 4, is the number
	/// of entries in use.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal unsafe static delegate* <void>* __onexitend_app_domain;

	/// <summary>
	/// Raw value of the GCHandle that wraps the lock object. GetLock turns it back into a handle,
	/// and SetLock clears it to null before cue receives the new lock object.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal unsafe static void* LockHandle;

	/// <summary>
	/// Number of InitializeLock calls not yet matched by UninitializeLock. AddLockReference resets
	/// it to 0 when it creates the lock, and ReleaseLockReference calls cug when the count falls
	/// back to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int LockCount;

	/// <summary>
	/// Capacity of the per-domain list counted in entries, not bytes. _initatexit_app_domain sets
	/// it to 32 to match a 128-byte block holding 4-byte pointers.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Encoded start of the per-domain list. Once decoded, it is the block that
	/// Marshal.AllocHGlobal or a later ReAllocHGlobal returned, and _atexit_helper hands it back to
	/// ReAllocHGlobal whenever the list must grow.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal unsafe static delegate* <void>* __onexitbegin_app_domain;

	/// <summary>
	/// The exit-list begin and end fields are stored only in encoded form. _atexit_helper decodes
	/// both before doing pointer arithmetic and encodes them again before storing, so writing a raw
	/// pointer into those fields would make the next decode yield a wrong address.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[System.Security.SecurityCritical]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	public static extern unsafe void* DecodePointer(void* _Ptr);

	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Security.SecurityCritical]
	public static extern unsafe void* EncodePointer(void* _Ptr);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ThrowLengthError(sbyte* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void ThrowBadArrayNewLength();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxDetectRethrow(void* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	/// <summary>
	/// Frees one block. DeallocateBytes always ends here, passing either the caller's pointer or,
	/// for an aligned large block, the raw block address that was recorded just before it.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TStringEx* ConstructTStringEx(TStringEx* p0, char* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TStringEx* ConstructTStringEx(TStringEx* p0, uint p1);

	/// <summary>
	/// Allocation by byte count. Every caller in this class tests the result for null: the
	/// CreateCopy helpers skip construction, and AllocateBytes passes the failure to
	/// _invalid_parameter_noinfo_noreturn.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(uint p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TStringEx* ConstructTStringEx(TStringEx* p0, sbyte* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TGuid* AssignTGuid(TGuid* p0, TGuid* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TGuid* ConstructTGuid(TGuid* p0, TGuid* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* NewArray(uint p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int* _errno();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo();

	/// <summary>
	/// Releases buffers that came from array allocation. TStringEx buffers, message binary payloads
	/// and the buffer behind FreeBinaryData are all freed through this call, so such buffers must
	/// be allocated with the matching array allocator.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteArray(void* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteArray(void* p0, uint p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* p0, uint p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TGuid* ConstructTGuid(TGuid* p0, char* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* TGuidToString(TGuid* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SplitTStringEx(TStringEx* p0, TStringExArray* p1, TStringEx* p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyTStringExArray(TStringExArray* p0);

	/// <summary>
	/// Every string field assignment in this class goes through this call, with the destination
	/// TStringEx located at a fixed offset inside its owner.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TStringEx* AssignTStringEx(TStringEx* p0, char* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TGuid* ConstructTGuid(TGuid* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ATL.CAtlComModule* ConstructAtlComModule(ATL.CAtlComModule* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyAtlComModule(ATL.CAtlComModule* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void TermAtlComModule(ATL.CAtlComModule* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegCloseKey(HKEY__* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegQueryInfoKeyW(HKEY__* p0, char* p1, uint* p2, uint* p3, uint* p4, uint* p5, uint* p6, uint* p7, uint* p8, uint* p9, uint* p10, _FILETIME* p11);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void VariantInit(tagVARIANT* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void free(void* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* LocalFree(void* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int UnregisterClassW(char* p0, HINSTANCE__* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe TTimeZone* CopyTTimeZone(TTimeZone* p0, TTimeZone* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyTTimeZone(TTimeZone* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void SysFreeString(char* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegDeleteKeyW(HKEY__* p0, char* p1);

	/// <summary>
	/// GetElementAt uses this for an out-of-range index, and RaiseAtlException passes its code and
	/// flags with no arguments.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void RaiseException(uint p0, uint p1, uint p2, uint* p3);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint SysStringByteLen(char* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* SysAllocStringByteLen(sbyte* p0, uint p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void CopyHighTimePair(CHighTimePair* p0, CHighTimePair* p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegCreateKeyExW(HKEY__* p0, char* p1, uint p2, char* p3, uint p4, uint p5, _SECURITY_ATTRIBUTES* p6, HKEY__** p7, uint* p8);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern uint GetLastError();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegEnumKeyExW(HKEY__* p0, uint p1, char* p2, uint* p3, uint* p4, char* p5, uint* p6, _FILETIME* p7);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegSetValueExW(HKEY__* p0, char* p1, uint p2, uint p3, byte* p4, uint p5);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void ThrowOutOfRange(sbyte* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void CopyHighTimePairList(CHighTimePairList* p0, CHighTimePairList* p1);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegConnectRegistryW(char* p0, HKEY__* p1, HKEY__** p2);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegDeleteValueW(HKEY__* p0, char* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _com_issue_error(int p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegEnumValueW(HKEY__* p0, uint p1, char* p2, uint* p3, uint* p4, uint* p5, byte* p6, uint* p7);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int RegQueryValueExW(HKEY__* p0, char* p1, uint* p2, uint* p3, byte* p4, uint* p5);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void DestroyRegEditorImp(TRegEditorImp* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[System.Runtime.InteropServices.DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// The GetTraitValue overloads are picked by argument type and return constants: false for
	/// traits_castable and true for ek. Neither reads self.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool GetTraitValue(traits_castable* self) {
		return false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool GetTraitValue(ek* self) {
		return true;
	}

	/// <summary>
	/// The serializer object is a single byte that GetInstance allocates and no code here reads or
	/// writes, so copying and assigning just return self without touching other.
	/// </summary>
	internal unsafe static GenericPlusMessageSerializer.GenericPlusXmlSerializer* CopyConstructSerializer(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, GenericPlusMessageSerializer.GenericPlusXmlSerializer* other) {
		return self;
	}

	internal unsafe static GenericPlusMessageSerializer.GenericPlusXmlSerializer* AssignSerializer(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, GenericPlusMessageSerializer.GenericPlusXmlSerializer* other) {
		return self;
	}

	/// <summary>
	/// The payload pointer is stored as a 32-bit int at offset 68, and its byte count sits at
	/// offset 72. GetBinaryDataSize, SetBinaryData and the command Serialize all use these two
	/// slots.
	/// </summary>
	internal unsafe static byte* GetBinaryData(TGenericPlusSendCommandReqMsg* self) {
		return (byte*)(*(int*)((byte*)self + 68));
	}

	internal unsafe static uint GetBinaryDataSize(TGenericPlusSendCommandReqMsg* self) {
		return (uint)(*(int*)((byte*)self + 72));
	}

	/// <summary>
	/// The status int at offset 24 counts as success only for 200, 202, 220, 605, 606 and 607.
	/// Every other value returns false, including 0 and any code outside that list.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IsSuccessStatus(TGenericPlusRespMsg* self) {
		switch(*(int*)((byte*)self + 24)) {
		case 200:
		case 202:
		case 220:
		case 605:
		case 606:
		case 607:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Writes the enum as a plain int into the same slot that IsSuccessStatus tests, so any status
	/// code is stored without checking.
	/// </summary>
	internal unsafe static void SetStatus(TGenericPlusRespMsg* self, eGenericPlusMsg_StatusCode eStatus) {
		*(int*)((byte*)self + 24) = (int)eStatus;
	}

	/// <summary>
	/// The details string lives at offset 28, just after the status int at 24.
	/// </summary>
	internal unsafe static void SetStatusDetails(TGenericPlusRespMsg* self, TStringEx* strStatusDetails) {
		AssignTStringEx((TStringEx*)((byte*)self + 28), (char*)strStatusDetails);
	}

	/// <summary>
	/// Offset 20 holds the error string that SetError writes. Offsets 4, 8 and 12 hold the
	/// parameter type, number and value string, at the same positions dq's accessors use. The
	/// identity check means copying an object onto itself changes nothing and AssignTStringEx never
	/// reads a string it is overwriting.
	/// </summary>
	internal unsafe static void CopyValues(TGenericPlusMsgParamValuePairResponse* rDst, TGenericPlusMsgParamValuePairResponse* rSrc) {
		if (rDst != rSrc) {
			AssignTStringEx((TStringEx*)((byte*)rDst + 20), (char*)((byte*)rSrc + 20));
			*(int*)((byte*)rDst + 4) = *(int*)((byte*)rSrc + 4);
			*(int*)((byte*)rDst + 8) = *(int*)((byte*)rSrc + 8);
			AssignTStringEx((TStringEx*)((byte*)rDst + 12), (char*)((byte*)rSrc + 12));
		}
	}

	/// <summary>
	/// Any buffer already at offset 68 is released with DeleteArray and the slot is cleared before
	/// the new pointer and size are stored. The message then owns pBinaryData, so the caller must
	/// not free it and must have allocated it as an array. Passing null with size 0 empties the
	/// payload.
	/// </summary>
	internal unsafe static void SetBinaryData(TGenericPlusOnEventRespMsg* self, byte* pBinaryData, uint nSize) {
		uint existing;
		byte** dataSlot = (byte**)((byte*)self + 68);
		existing = (uint)(*(int*)dataSlot);
		if (existing != 0) {
			DeleteArray((void*)existing);
			*(int*)dataSlot = 0;
		}

		*(int*)((byte*)self + 68) = (int)pBinaryData;
		*(int*)((byte*)self + 72) = (int)nSize;
	}

	/// <summary>
	/// Constructing a serializer only subscribes MyResolveEventHandler to AssemblyResolve of the
	/// current domain. Nothing here unsubscribes, so each call adds one more handler.
	/// </summary>
	internal unsafe static GenericPlusMessageSerializer.GenericPlusXmlSerializer* ConstructSerializer(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self) {
		AppDomain.CurrentDomain.AssemblyResolve += GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.MyResolveEventHandler;
		return self;
	}

	internal unsafe static GenericPlusMessageSerializer.GenericPlusXmlSerializer* GetInstance() {
		if (ays == null) {
			GenericPlusMessageSerializer.GenericPlusXmlSerializer* instance = (GenericPlusMessageSerializer.GenericPlusXmlSerializer*)@new(1u);
			// constructed stays false only when the AssemblyResolve subscription throws. The
			// finally block then frees the byte, and the exception reaches the caller with ays
			// still null.
			bool constructed = false;
			GenericPlusMessageSerializer.GenericPlusXmlSerializer* created;
			try {
				if (instance != null) {
					AppDomain.CurrentDomain.AssemblyResolve += GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.MyResolveEventHandler;
					created = instance;
				} else {
					created = null;
				}
				constructed = true;
			} finally {
				if (!constructed) {
					delete(instance, 1u);
				}
			}

			ays = created;
		}
		return ays;
	}

	/// <summary>
	/// Builds SetConfigParams with Guid.Empty as the entity, fills Params through cvo from the list
	/// at offset 24, and writes the XML text into routSerializedResult.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusSetDriverConfigReqSyncMsg* rMsg, TStringEx* routSerializedResult) {
		UnitDriverCommon.SetConfigParams setConfigParams;
		setConfigParams = new UnitDriverCommon.SetConfigParams();
		setConfigParams.EntityGuid = Guid.Empty;
		// The Params list is handed to cvo by reference. Only additions made to this same list
		// object reach setConfigParams, because a list that cvo assigns in its place is not
		// written back to the property.
		List<UnitDriverCommon.ParamValuePair> setParams = setConfigParams.Params;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.cvo((dn*)((byte*)rMsg + 24), ref setParams);
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(setConfigParams), routSerializedResult);
	}

	/// <summary>
	/// Maps the native command onto Command: the type int at 24, the entity GUID at 28, the byte at
	/// 52 as RequiresResponse (any nonzero value is true), the parameter list at 56, and the
	/// payload pointer and length at 68 and 72.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusSendCommandReqMsg* rMsg, TStringEx* routSerializedResult) {
		UnitDriverCommon.Command managedCommand;
		byte[] hexData = null;
		managedCommand = new UnitDriverCommon.Command();
		Guid guid = GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedGuid((TGuid*)((byte*)rMsg + 28));
		managedCommand.EntityGuid = guid;
		managedCommand.CommandType = GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedCommandType((eGenericPlus_CommandType)(*(int*)((byte*)rMsg + 24)));
		managedCommand.RequiresResponse = *((byte*)rMsg + 52) != 0;
		List<UnitDriverCommon.ParamValuePair> @params = managedCommand.Params;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.cvo((dn*)((byte*)rMsg + 56), ref @params);
		hexData = null;
		// The pointer and length are the same slots that GetBinaryData and GetBinaryDataSize read,
		// here read directly as ints rather than through those accessors.
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedByteArray((byte*)(*(int*)((byte*)rMsg + 68)), (uint)(*(int*)((byte*)rMsg + 72)), out hexData);
		managedCommand.hexData = hexData;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(managedCommand), routSerializedResult);
	}

	/// <summary>
	/// Parameters stay at offset 24 as in the driver-config version, but the entity GUID comes from
	/// offset 36, after the parameter list, instead of being left empty.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusSetConfigReqMsg* rMsg, TStringEx* routSerializedResult) {
		UnitDriverCommon.SetConfigParams setConfigParams;
		setConfigParams = new UnitDriverCommon.SetConfigParams();
		Guid guid = GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedGuid((TGuid*)((byte*)rMsg + 36));
		setConfigParams.EntityGuid = guid;
		List<UnitDriverCommon.ParamValuePair> setParams = setConfigParams.Params;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.cvo((dn*)((byte*)rMsg + 24), ref setParams);
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(setConfigParams), routSerializedResult);
	}

	/// <summary>
	/// Same layout and handling as the driver-config sync message: parameters at 24 and an empty
	/// entity GUID.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusDiscoverySetSpecificConfigReqSyncMsg* rMsg, TStringEx* routSerializedResult) {
		UnitDriverCommon.SetConfigParams setConfigParams;
		setConfigParams = new UnitDriverCommon.SetConfigParams();
		setConfigParams.EntityGuid = Guid.Empty;
		List<UnitDriverCommon.ParamValuePair> setParams = setConfigParams.Params;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.cvo((dn*)((byte*)rMsg + 24), ref setParams);
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(setConfigParams), routSerializedResult);
	}

	/// <summary>
	/// Reads parameters at 24 and the entity GUID at 36, the same offsets
	/// TGenericPlusSetConfigReqMsg uses. Only the message type differs.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusDiscoverySetConfigReqMsg* rMsg, TStringEx* routSerializedResult) {
		UnitDriverCommon.SetConfigParams setConfigParams;
		setConfigParams = new UnitDriverCommon.SetConfigParams();
		Guid guid = GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedGuid((TGuid*)((byte*)rMsg + 36));
		setConfigParams.EntityGuid = guid;
		List<UnitDriverCommon.ParamValuePair> setParams = setConfigParams.Params;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.cvo((dn*)((byte*)rMsg + 24), ref setParams);
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(setConfigParams), routSerializedResult);
	}

	/// <summary>
	/// Keeps the type at 24 and the GUID at 28 like an ordinary command, but the parameters begin
	/// at 52. There is no response flag and no binary payload to read.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusDiscoverySendCommandReqMsg* rMsg, TStringEx* routSerializedResult) {
		UnitDriverCommon.DiscoveryCommand managedCommand;
		managedCommand = new UnitDriverCommon.DiscoveryCommand();
		Guid guid = GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedGuid((TGuid*)((byte*)rMsg + 28));
		managedCommand.EntityGuid = guid;
		managedCommand.DiscoveryCommandType = GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedDiscoveryCommandType((eGenericPlus_DiscoveryCommandType)(*(int*)((byte*)rMsg + 24)));
		List<UnitDriverCommon.ParamValuePair> @params = managedCommand.Params;
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.cvo((dn*)((byte*)rMsg + 52), ref @params);
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(managedCommand), routSerializedResult);
	}

	/// <summary>
	/// ConvertToManagedEntityCaps fills a new EntityCaps from the native capabilities in one call,
	/// and the result is then serialized like the messages above.
	/// </summary>
	internal unsafe static void Serialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TEntityCaps* rCaps, TStringEx* routSerializedResult) {
		UnitDriverCommon.EntityCaps managedCaps;
		managedCaps = new UnitDriverCommon.EntityCaps();
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedEntityCaps(rCaps, managedCaps);
		GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToTStringEx(UnitDriverCommon.XmlInterfaceHelpers.SerializeObject(managedCaps), routSerializedResult);
	}

	/// <summary>
	/// Accepts the XML only when the object it parses into is an OnDiscoveryGetCaps. A null result
	/// or any other type returns false and leaves the native list at offset 24 untouched. On
	/// success the managed Params are written into that list and true is returned.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool Deserialize(GenericPlusMessageSerializer.GenericPlusXmlSerializer* self, TGenericPlusDiscoveryOnGetCapsRespMsg* rMsg, TStringEx* rstrToDeserialize) {
		UnitDriverCommon.OnDiscoveryGetCaps onDiscoveryGetCaps = UnitDriverCommon.XmlInterfaceHelpers.XMLDeSerializeObject(GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToManagedString(rstrToDeserialize)) as UnitDriverCommon.OnDiscoveryGetCaps;
		if (onDiscoveryGetCaps != null) {
			GenericPlusMessageSerializer.ManagedGenericPlusXmlHelpers.ConvertToUnmanagedParamValuePairList(onDiscoveryGetCaps.Params, (dn*)((byte*)rMsg + 24));
			return true;
		}
		return false;
	}

	/// <summary>
	/// An iterator of this kind is a single word holding a node pointer, so two iterators are equal
	/// exactly when they point at the same node. This returns the negation of that test.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorNotEquals(std.eb* self, std.eb* _Right) {
		return 0 == ((*(int*)self == *(int*)_Right) ? 1 : 0) != false;
	}

	/// <summary>
	/// Skips the next and previous links at offsets 0 and 4 and returns the address of the value
	/// slot at offset 8 of the current node.
	/// </summary>
	internal unsafe static TGenericPlusMsgParamValuePairResponse** Dereference(std.eb* self) {
		return (TGenericPlusMsgParamValuePairResponse**)(*(int*)self + 8);
	}

	/// <summary>
	/// The list's first word is its head node pointer. End copies that pointer into the caller's
	/// iterator, so a walk stops when it reaches the head again.
	/// </summary>
	internal unsafe static std.eb* End(std.eq* self, std.eb* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.er* End(std.eq* self, std.er* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	/// <summary>
	/// Each AssignList overload forwards both sides, viewed as another list type, to its own
	/// routine (bon here, then bob, bnr, bnh, bmx) and returns self so assignments can chain.
	/// </summary>
	internal unsafe static es* AssignList(es* self, es* rOther) {
		bon((gk*)self, (gk*)rOther);
		return self;
	}

	internal unsafe static ey* AssignList(ey* self, ey* rOther) {
		bob((ge*)self, (ge*)rOther);
		return self;
	}

	internal unsafe static ez* AssignList(ez* self, ez* rOther) {
		bnr((gb*)self, (gb*)rOther);
		return self;
	}

	internal unsafe static fb* AssignList(fb* self, fb* rOther) {
		bnh((fy*)self, (fy*)rOther);
		return self;
	}

	internal unsafe static fc* AssignList(fc* self, fc* rOther) {
		bmx((fv*)self, (fv*)rOther);
		return self;
	}

	/// <summary>
	/// Copies the parameter type at 4 and the number at 8, then assigns the value string at 12.
	/// When source and destination are the same object, nothing is done.
	/// </summary>
	internal unsafe static void CopyValues(dq* rDst, dq* rSrc) {
		if (rDst != rSrc) {
			*(int*)((byte*)rDst + 4) = *(int*)((byte*)rSrc + 4);
			*(int*)((byte*)rDst + 8) = *(int*)((byte*)rSrc + 8);
			AssignTStringEx((TStringEx*)((byte*)rDst + 12), (char*)((byte*)rSrc + 12));
		}
	}

	/// <summary>
	/// Only the node pointer is stored. The list argument is accepted but not kept, so the iterator
	/// carries no link back to its container.
	/// </summary>
	internal unsafe static std.er* InitIterator(std.er* self, std.fi* _Pnode, std.fj* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(std.eb* self, std.eb* _Right) {
		return *(int*)self == *(int*)_Right != false;
	}

	internal unsafe static std.eb* InitIterator(std.eb* self, std.fi* _Pnode, std.fj* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	/// <summary>
	/// A node is next pointer, previous pointer and value, 12 bytes in all with 4-byte pointers.
	/// This returns the value slot at offset 8.
	/// </summary>
	internal unsafe static TGenericPlusMsgParamValuePairResponse** NodeValue(std.fi* _Pnode) {
		return (TGenericPlusMsgParamValuePairResponse**)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// The list storage begins with its head pointer, so the object's own address is also the
	/// address of that field. ListData and the const variants return the same address under other
	/// types.
	/// </summary>
	internal unsafe static std.fi** MyHead(std.fk* self) {
		return (std.fi**)self;
	}

	internal unsafe static std.fi** MyHeadConst(std.fk* self) {
		return (std.fi**)self;
	}

	internal unsafe static std.fj* ListData(std.fk* self) {
		return (std.fj*)self;
	}

	internal unsafe static std.fj* ListDataConst(std.fk* self) {
		return (std.fj*)self;
	}

	internal unsafe static std.fi** NodeNext(std.fi* _Pnode) {
		return (std.fi**)_Pnode;
	}

	internal unsafe static std.fj* ListData(std.fn* self) {
		return (std.fj*)self;
	}

	internal unsafe static std.fj* ListDataConst(std.fn* self) {
		return (std.fj*)self;
	}

	internal unsafe static std.ef* InitIterator(std.ef* self, std.fi* _Pnode, std.fj* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static std.fi** NodeNextRef(std.fi* _Pnode) {
		return (std.fi**)_Pnode;
	}

	/// <summary>
	/// Forwards to bxa and returns its result unchanged. The Add overloads further down do the same
	/// with bxd, bxf, bxh and bxj.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool Add(fv* self, dq* pItem) {
		return bxa((fx*)self, pItem);
	}

	internal unsafe static dq* CreateCopy(fv* self, dq* rObject) {
		dq* item = (dq*)@new(20u);
		bool constructed = false;
		dq* copy;
		try {
			if (item != null) {
				copy = blx(item, rObject);
			} else {
				copy = null;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(item, 20u);
			}
		}
		return copy;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool Add(fy* self, TEntityCaps* pItem) {
		return bxd((ga*)self, pItem);
	}

	internal unsafe static TEntityCaps* CreateCopy(fy* self, TEntityCaps* rObject) {
		TEntityCaps* item = (TEntityCaps*)@new(64u);
		bool constructed = false;
		TEntityCaps* copy;
		try {
			if (item != null) {
				copy = box(item, rObject);
			} else {
				copy = null;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(item, 64u);
			}
		}
		return copy;
	}

	/// <summary>
	/// Runs bkp on the object, frees its 64 bytes and nulls the caller's slot. A slot that is
	/// already null is skipped, so a second call on the same slot does nothing.
	/// </summary>
	internal unsafe static void DeleteItem(ga* self, TEntityCaps** rObject) {
		uint item = (uint)(*(int*)rObject);
		if (item != 0) {
			TEntityCaps* caps = (TEntityCaps*)item;
			bkp(caps);
			delete(caps, 64u);
			*(int*)rObject = 0;
		}
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool Add(gb* self, dp* pItem) {
		return bxf((gd*)self, pItem);
	}

	/// <summary>
	/// Same allocate-then-construct pattern for 24-byte dp objects, with brv as the copy
	/// constructor and the same rollback if it throws.
	/// </summary>
	internal unsafe static dp* CreateCopy(gb* self, dp* rObject) {
		dp* item = (dp*)@new(24u);
		bool constructed = false;
		dp* copy;
		try {
			if (item != null) {
				copy = brv(item, rObject);
			} else {
				copy = null;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(item, 24u);
			}
		}
		return copy;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool Add(ge* self, TEntityCapsString* pItem) {
		return bxh((gg*)self, pItem);
	}

	/// <summary>
	/// 64-byte TEntityCapsString objects, copied by bpd. DeleteItem and ScalarDeletingDestructor
	/// below free the same 64 bytes.
	/// </summary>
	internal unsafe static TEntityCapsString* CreateCopy(ge* self, TEntityCapsString* rObject) {
		TEntityCapsString* item = (TEntityCapsString*)@new(64u);
		bool constructed = false;
		TEntityCapsString* copy;
		try {
			if (item != null) {
				copy = bpd(item, rObject);
			} else {
				copy = null;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(item, 64u);
			}
		}
		return copy;
	}

	/// <summary>
	/// Runs bpj, frees the 64 bytes and nulls the slot, matching the size CreateCopy allocated.
	/// </summary>
	internal unsafe static void DeleteItem(gg* self, TEntityCapsString** rObject) {
		uint item = (uint)(*(int*)rObject);
		if (item != 0) {
			TEntityCapsString* capsString = (TEntityCapsString*)item;
			bpj(capsString);
			delete(capsString, 64u);
			*(int*)rObject = 0;
		}
	}

	/// <summary>
	/// Frees an array buffer through the caller's pointer and sets the pointer to null. A null
	/// pointer is left alone, so repeated calls are harmless.
	/// </summary>
	internal unsafe static void FreeBinaryData(byte** rPtr) {
		uint data;
		data = (uint)(*(int*)rPtr);
		if (data != 0) {
			DeleteArray((void*)data);
			*(int*)rPtr = 0;
		}
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool Add(gk* self, TGenericPlusMsgParamValuePairResponse* pItem) {
		return bxj((gl*)self, pItem);
	}

	/// <summary>
	/// 28-byte response objects, copied by bki. The extra 8 bytes over dq's 20 leave room for the
	/// error string at offset 20.
	/// </summary>
	internal unsafe static TGenericPlusMsgParamValuePairResponse* CreateCopy(gk* self, TGenericPlusMsgParamValuePairResponse* rObject) {
		TGenericPlusMsgParamValuePairResponse* item = (TGenericPlusMsgParamValuePairResponse*)@new(28u);
		bool constructed = false;
		TGenericPlusMsgParamValuePairResponse* copy;
		try {
			if (item != null) {
				copy = bki(item, rObject);
			} else {
				copy = null;
			}
			constructed = true;
		} finally {
			if (!constructed) {
				delete(item, 28u);
			}
		}
		return copy;
	}

	/// <summary>
	/// Always runs bkp. Bit 0 of flags decides whether the 64 bytes are also freed: flags 1
	/// destroys and frees, flags 0 only destroys, leaving the memory to its owner. The returned
	/// self must not be used after a free.
	/// </summary>
	internal unsafe static void* ScalarDeletingDestructor(TEntityCaps* self, uint flags) {
		bkp(self);
		if ((flags & 1) != 0) {
			delete(self, 64u);
		}
		return self;
	}

	internal unsafe static void* ScalarDeletingDestructor(TEntityCapsString* self, uint flags) {
		bpj(self);
		if ((flags & 1) != 0) {
			delete(self, 64u);
		}
		return self;
	}

	internal unsafe static TGenericPlusMsgParamValuePairResponse** Dereference(std.er* self) {
		return (TGenericPlusMsgParamValuePairResponse**)(*(int*)self + 8);
	}

	/// <summary>
	/// The element count is stored at offset 4, right after the head pointer at 0.
	/// </summary>
	internal unsafe static uint Size(std.eq* self) {
		return (uint)(*(int*)((byte*)self + 4));
	}

	internal unsafe static TEntityCapsString** Dereference(std.gf* self) {
		return (TEntityCapsString**)(*(int*)self + 8);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorNotEquals(std.dx* self, std.dx* _Right) {
		return 0 == ((*(int*)self == *(int*)_Right) ? 1 : 0) != false;
	}

	internal unsafe static TEntityCapsString** Dereference(std.dx* self) {
		return (TEntityCapsString**)(*(int*)self + 8);
	}

	internal unsafe static uint Size(std.gs* self) {
		return (uint)(*(int*)((byte*)self + 4));
	}

	internal unsafe static std.dx* End(std.gs* self, std.dx* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.gf* End(std.gs* self, std.gf* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static dp** Dereference(std.gc* self) {
		return (dp**)(*(int*)self + 8);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorNotEquals(std.dw* self, std.dw* _Right) {
		return 0 == ((*(int*)self == *(int*)_Right) ? 1 : 0) != false;
	}

	internal unsafe static dp** Dereference(std.dw* self) {
		return (dp**)(*(int*)self + 8);
	}

	internal unsafe static uint Size(std.gt* self) {
		return (uint)(*(int*)((byte*)self + 4));
	}

	internal unsafe static std.dw* End(std.gt* self, std.dw* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.gc* End(std.gt* self, std.gc* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static TEntityCaps** Dereference(std.fz* self) {
		return (TEntityCaps**)(*(int*)self + 8);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorNotEquals(std.dv* self, std.dv* _Right) {
		return 0 == ((*(int*)self == *(int*)_Right) ? 1 : 0) != false;
	}

	internal unsafe static TEntityCaps** Dereference(std.dv* self) {
		return (TEntityCaps**)(*(int*)self + 8);
	}

	internal unsafe static uint Size(std.gu* self) {
		return (uint)(*(int*)((byte*)self + 4));
	}

	internal unsafe static std.dv* End(std.gu* self, std.dv* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.fz* End(std.gu* self, std.fz* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static dq** Dereference(std.fw* self) {
		return (dq**)(*(int*)self + 8);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorNotEquals(std.du* self, std.du* _Right) {
		return 0 == ((*(int*)self == *(int*)_Right) ? 1 : 0) != false;
	}

	internal unsafe static dq** Dereference(std.du* self) {
		return (dq**)(*(int*)self + 8);
	}

	internal unsafe static uint Size(std.gv* self) {
		return (uint)(*(int*)((byte*)self + 4));
	}

	internal unsafe static std.du* End(std.gv* self, std.du* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.fw* End(std.gv* self, std.fw* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	/// <summary>
	/// Frees the head node read from the first word as one 12-byte element. The count and size
	/// match the node allocation, so DeallocateBytes takes the plain path because 12 is below 4096.
	/// </summary>
	internal unsafe static void FreeHeadNode(std.gw* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static void FreeHeadNode(std.gx* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static void FreeHeadNode(std.gy* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static void FreeHeadNode(std.gz* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static void FreeHeadNode(std.ha* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static uint* MySize(std.fk* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static uint* MySizeConst(std.fk* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static void FreeHeadNode(std.fk* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	/// <summary>
	/// The previous link is at offset 4, after the next link at 0.
	/// </summary>
	internal unsafe static std.fi** NodePrev(std.fi* _Pnode) {
		return (std.fi**)((byte*)_Pnode + 4);
	}

	internal unsafe static void FreeNode(std.gw* self, std.fi* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	/// <summary>
	/// List teardown is left entirely to bpm. DestroyList for the other list types forwards to bpx,
	/// bql, bqy and brm in the same way.
	/// </summary>
	internal unsafe static void DestroyList(std.eq* self) {
		bpm(self);
	}

	/// <summary>
	/// Same one-word iterator layout as before, for nodes whose value slot holds a
	/// TEntityCapsString pointer.
	/// </summary>
	internal unsafe static std.gf* InitIterator(std.gf* self, std.hc* _Pnode, std.hd* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(std.dx* self, std.dx* _Right) {
		return *(int*)self == *(int*)_Right != false;
	}

	internal unsafe static std.dx* InitIterator(std.dx* self, std.hc* _Pnode, std.hd* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static TEntityCapsString** NodeValue(std.hc* _Pnode) {
		return (TEntityCapsString**)((byte*)_Pnode + 8);
	}

	internal unsafe static uint* MySize(std.he* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static uint* MySizeConst(std.he* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.hc** MyHead(std.he* self) {
		return (std.hc**)self;
	}

	internal unsafe static std.hc** MyHeadConst(std.he* self) {
		return (std.hc**)self;
	}

	internal unsafe static std.hd* ListData(std.he* self) {
		return (std.hd*)self;
	}

	internal unsafe static std.hd* ListDataConst(std.he* self) {
		return (std.hd*)self;
	}

	internal unsafe static void FreeHeadNode(std.he* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static std.hc** NodePrev(std.hc* _Pnode) {
		return (std.hc**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hc** NodeNext(std.hc* _Pnode) {
		return (std.hc**)_Pnode;
	}

	internal unsafe static void FreeNode(std.gx* self, std.hc* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static void DestroyList(std.gs* self) {
		bpx(self);
	}

	internal unsafe static std.gc* InitIterator(std.gc* self, std.hf* _Pnode, std.hg* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(std.dw* self, std.dw* _Right) {
		return *(int*)self == *(int*)_Right != false;
	}

	internal unsafe static std.dw* InitIterator(std.dw* self, std.hf* _Pnode, std.hg* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	/// <summary>
	/// For dp lists the value slot is also at offset 8, so all these list kinds share the 12-byte
	/// node shape.
	/// </summary>
	internal unsafe static dp** NodeValue(std.hf* _Pnode) {
		return (dp**)((byte*)_Pnode + 8);
	}

	internal unsafe static uint* MySize(std.hh* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static uint* MySizeConst(std.hh* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.hf** MyHead(std.hh* self) {
		return (std.hf**)self;
	}

	internal unsafe static std.hf** MyHeadConst(std.hh* self) {
		return (std.hf**)self;
	}

	internal unsafe static std.hg* ListData(std.hh* self) {
		return (std.hg*)self;
	}

	internal unsafe static std.hg* ListDataConst(std.hh* self) {
		return (std.hg*)self;
	}

	internal unsafe static void FreeHeadNode(std.hh* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static std.hf** NodePrev(std.hf* _Pnode) {
		return (std.hf**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hf** NodeNext(std.hf* _Pnode) {
		return (std.hf**)_Pnode;
	}

	internal unsafe static void FreeNode(std.gy* self, std.hf* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static void DestroyList(std.gt* self) {
		bql(self);
	}

	internal unsafe static std.fz* InitIterator(std.fz* self, std.hi* _Pnode, std.hj* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(std.dv* self, std.dv* _Right) {
		return *(int*)self == *(int*)_Right != false;
	}

	internal unsafe static std.dv* InitIterator(std.dv* self, std.hi* _Pnode, std.hj* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static TEntityCaps** NodeValue(std.hi* _Pnode) {
		return (TEntityCaps**)((byte*)_Pnode + 8);
	}

	internal unsafe static uint* MySize(std.hk* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static uint* MySizeConst(std.hk* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.hi** MyHead(std.hk* self) {
		return (std.hi**)self;
	}

	internal unsafe static std.hi** MyHeadConst(std.hk* self) {
		return (std.hi**)self;
	}

	internal unsafe static std.hj* ListData(std.hk* self) {
		return (std.hj*)self;
	}

	internal unsafe static std.hj* ListDataConst(std.hk* self) {
		return (std.hj*)self;
	}

	internal unsafe static void FreeHeadNode(std.hk* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static std.hi** NodePrev(std.hi* _Pnode) {
		return (std.hi**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hi** NodeNext(std.hi* _Pnode) {
		return (std.hi**)_Pnode;
	}

	internal unsafe static void FreeNode(std.gz* self, std.hi* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static void DestroyList(std.gu* self) {
		bqy(self);
	}

	internal unsafe static std.fw* InitIterator(std.fw* self, std.hl* _Pnode, std.hm* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(std.du* self, std.du* _Right) {
		return *(int*)self == *(int*)_Right != false;
	}

	internal unsafe static std.du* InitIterator(std.du* self, std.hl* _Pnode, std.hm* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static dq** NodeValue(std.hl* _Pnode) {
		return (dq**)((byte*)_Pnode + 8);
	}

	internal unsafe static std.hl** NodeNext(std.hl* _Pnode) {
		return (std.hl**)_Pnode;
	}

	internal unsafe static uint* MySize(std.hn* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static uint* MySizeConst(std.hn* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.hl** MyHead(std.hn* self) {
		return (std.hl**)self;
	}

	internal unsafe static std.hl** MyHeadConst(std.hn* self) {
		return (std.hl**)self;
	}

	internal unsafe static std.hm* ListData(std.hn* self) {
		return (std.hm*)self;
	}

	internal unsafe static std.hm* ListDataConst(std.hn* self) {
		return (std.hm*)self;
	}

	internal unsafe static void FreeHeadNode(std.hn* self) {
		DeallocateBytes(*(void**)self, 1u, 12u);
	}

	internal unsafe static std.hl** NodePrev(std.hl* _Pnode) {
		return (std.hl**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hl** NodeNextRef(std.hl* _Pnode) {
		return (std.hl**)_Pnode;
	}

	internal unsafe static void FreeNode(std.ha* self, std.hl* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static void DestroyList(std.gv* self) {
		brm(self);
	}

	internal unsafe static void CopyValues(dp* rDst, dp* rSrc) {
		if (rDst != rSrc) {
			AssignTStringEx((TStringEx*)((byte*)rDst + 4), (char*)((byte*)rSrc + 4));
			*(int*)((byte*)rDst + 12) = *(int*)((byte*)rSrc + 12);
			AssignTStringEx((TStringEx*)((byte*)rDst + 16), (char*)((byte*)rSrc + 16));
		}
	}

	internal unsafe static std.fi* GetNode(std.ef* self) {
		return (std.fi*)(*(int*)self);
	}

	internal unsafe static std.fi** NodePrevRef(std.fi* _Pnode) {
		return (std.fi**)((byte*)_Pnode + 4);
	}

	/// <summary>
	/// Frees _Count nodes of 12 bytes. Up to 341 nodes (4092 bytes) take the plain delete path,
	/// while 342 or more (4104 bytes) must be a block that AllocateBytes aligned.
	/// </summary>
	internal unsafe static void Deallocate(std.ho* self, std.fi* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.ho* GetAllocator(std.fk* self) {
		return (std.ho*)self;
	}

	internal unsafe static void FreeNode(std.fk* self, std.fi* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static TGenericPlusMsgParamValuePairResponse** NodeValueRef(std.fi* _Pnode) {
		return (TGenericPlusMsgParamValuePairResponse**)((byte*)_Pnode + 8);
	}

	internal unsafe static std.hd* ListData(std.hp* self) {
		return (std.hd*)self;
	}

	internal unsafe static std.hd* ListDataConst(std.hp* self) {
		return (std.hd*)self;
	}

	internal unsafe static std.hc* GetNode(std.eg* self) {
		return (std.hc*)(*(int*)self);
	}

	internal unsafe static std.eg* InitIterator(std.eg* self, std.hc* _Pnode, std.hd* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static std.hc** NodePrevRef(std.hc* _Pnode) {
		return (std.hc**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hc** NodeNextRef(std.hc* _Pnode) {
		return (std.hc**)_Pnode;
	}

	internal unsafe static void Deallocate(std.hq* self, std.hc* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.hq* GetAllocator(std.he* self) {
		return (std.hq*)self;
	}

	internal unsafe static void FreeNode(std.he* self, std.hc* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static TEntityCapsString** NodeValueRef(std.hc* _Pnode) {
		return (TEntityCapsString**)((byte*)_Pnode + 8);
	}

	internal unsafe static std.hg* ListData(std.hs* self) {
		return (std.hg*)self;
	}

	internal unsafe static std.hg* ListDataConst(std.hs* self) {
		return (std.hg*)self;
	}

	internal unsafe static std.hf* GetNode(std.eh* self) {
		return (std.hf*)(*(int*)self);
	}

	internal unsafe static std.eh* InitIterator(std.eh* self, std.hf* _Pnode, std.hg* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static std.hf** NodePrevRef(std.hf* _Pnode) {
		return (std.hf**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hf** NodeNextRef(std.hf* _Pnode) {
		return (std.hf**)_Pnode;
	}

	internal unsafe static void Deallocate(std.ht* self, std.hf* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.ht* GetAllocator(std.hh* self) {
		return (std.ht*)self;
	}

	internal unsafe static void FreeNode(std.hh* self, std.hf* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static dp** NodeValueRef(std.hf* _Pnode) {
		return (dp**)((byte*)_Pnode + 8);
	}

	internal unsafe static std.hj* ListData(std.hu* self) {
		return (std.hj*)self;
	}

	internal unsafe static std.hj* ListDataConst(std.hu* self) {
		return (std.hj*)self;
	}

	internal unsafe static std.hi* GetNode(std.ei* self) {
		return (std.hi*)(*(int*)self);
	}

	internal unsafe static std.ei* InitIterator(std.ei* self, std.hi* _Pnode, std.hj* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static std.hi** NodePrevRef(std.hi* _Pnode) {
		return (std.hi**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.hi** NodeNextRef(std.hi* _Pnode) {
		return (std.hi**)_Pnode;
	}

	internal unsafe static void Deallocate(std.hv* self, std.hi* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.hv* GetAllocator(std.hk* self) {
		return (std.hv*)self;
	}

	internal unsafe static void FreeNode(std.hk* self, std.hi* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static TEntityCaps** NodeValueRef(std.hi* _Pnode) {
		return (TEntityCaps**)((byte*)_Pnode + 8);
	}

	internal unsafe static std.hm* ListData(std.hw* self) {
		return (std.hm*)self;
	}

	internal unsafe static std.hm* ListDataConst(std.hw* self) {
		return (std.hm*)self;
	}

	internal unsafe static std.hl* GetNode(std.ej* self) {
		return (std.hl*)(*(int*)self);
	}

	internal unsafe static std.ej* InitIterator(std.ej* self, std.hl* _Pnode, std.hm* _Plist) {
		*(int*)self = (int)_Pnode;
		return self;
	}

	internal unsafe static std.hl** NodePrevRef(std.hl* _Pnode) {
		return (std.hl**)((byte*)_Pnode + 4);
	}

	internal unsafe static void Deallocate(std.hx* self, std.hl* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.hx* GetAllocator(std.hn* self) {
		return (std.hx*)self;
	}

	internal unsafe static void FreeNode(std.hn* self, std.hl* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 12u);
	}

	internal unsafe static dq** NodeValueRef(std.hl* _Pnode) {
		return (dq**)((byte*)_Pnode + 8);
	}

	internal unsafe static std.ho* GetAllocator(std.fn* self) {
		return (std.ho*)self;
	}

	internal unsafe static void Deallocate(std.hy* self, std.fi* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.hq* GetAllocator(std.hp* self) {
		return (std.hq*)self;
	}

	internal unsafe static void Deallocate(std.hz* self, std.hc* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.ht* GetAllocator(std.hs* self) {
		return (std.ht*)self;
	}

	internal unsafe static void Deallocate(std.ia* self, std.hf* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.hv* GetAllocator(std.hu* self) {
		return (std.hv*)self;
	}

	internal unsafe static void Deallocate(std.ib* self, std.hi* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.hx* GetAllocator(std.hw* self) {
		return (std.hx*)self;
	}

	internal unsafe static void Deallocate(std.ic* self, std.hl* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 12u);
	}

	internal unsafe static std.fi** AddressOf(std.fi** _Val) {
		return _Val;
	}

	/// <summary>
	/// The elements are plain pointers, so destroying one in place does nothing. The Destroy and
	/// TraitsDestroy overloads below are empty for the same reason.
	/// </summary>
	internal unsafe static void Destroy(std.ho* self, std.fi** _Ptr) {
	}

	internal unsafe static TGenericPlusMsgParamValuePairResponse** AddressOf(TGenericPlusMsgParamValuePairResponse** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.ho* self, TGenericPlusMsgParamValuePairResponse** _Ptr) {
	}

	internal unsafe static std.hc** AddressOf(std.hc** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.hq* self, std.hc** _Ptr) {
	}

	internal unsafe static TEntityCapsString** AddressOf(TEntityCapsString** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.hq* self, TEntityCapsString** _Ptr) {
	}

	internal unsafe static std.hf** AddressOf(std.hf** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.ht* self, std.hf** _Ptr) {
	}

	internal unsafe static dp** AddressOf(dp** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.ht* self, dp** _Ptr) {
	}

	internal unsafe static std.hi** AddressOf(std.hi** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.hv* self, std.hi** _Ptr) {
	}

	internal unsafe static TEntityCaps** AddressOf(TEntityCaps** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.hv* self, TEntityCaps** _Ptr) {
	}

	internal unsafe static std.hl** AddressOf(std.hl** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.hx* self, std.hl** _Ptr) {
	}

	internal unsafe static dq** AddressOf(dq** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.hx* self, dq** _Ptr) {
	}

	/// <summary>
	/// Head and size are zeroed before bzb runs, so if bzb throws the list holds null and 0 instead
	/// of stale memory. The node bzb returns then becomes the head.
	/// </summary>
	internal unsafe static std.eq* ConstructList(std.eq* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzb((std.fk*)self, 0, 0);
		return self;
	}

	internal unsafe static std.gu* ConstructList(std.gu* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzc((std.hk*)self, 0, 0);
		return self;
	}

	internal unsafe static std.gv* ConstructList(std.gv* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzd((std.hn*)self, 0, 0);
		return self;
	}

	/// <summary>
	/// Copies the single node-pointer word into an iterator of another type. The two share this
	/// one-word layout, so nothing else needs converting.
	/// </summary>
	internal unsafe static std.ef* Unwrap(std.eb* self, std.ef* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.gw* ConstructList(std.gw* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzb((std.fk*)self, 0, 0);
		return self;
	}

	internal unsafe static std.eg* Unwrap(std.dx* self, std.eg* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.eh* Unwrap(std.dw* self, std.eh* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.ei* Unwrap(std.dv* self, std.ei* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.gz* ConstructList(std.gz* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzc((std.hk*)self, 0, 0);
		return self;
	}

	internal unsafe static std.ej* Unwrap(std.du* self, std.ej* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static std.ha* ConstructList(std.ha* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzd((std.hn*)self, 0, 0);
		return self;
	}

	/// <summary>
	/// Builds the storage the same way ConstructList does: both words are zeroed, then bzb supplies
	/// the head node.
	/// </summary>
	internal unsafe static std.fk* ConstructListStorage(std.fk* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzb(self, 0, 0);
		return self;
	}

	internal unsafe static std.hk* ConstructListStorage(std.hk* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzc(self, 0, 0);
		return self;
	}

	internal unsafe static std.hn* ConstructListStorage(std.hn* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)bzd(self, 0, 0);
		return self;
	}

	internal unsafe static std.fi* BuyHeadNode(std.fk* self) {
		return bzb(self, 0, 0);
	}

	internal unsafe static std.hi* BuyHeadNode(std.hk* self) {
		return bzc(self, 0, 0);
	}

	internal unsafe static std.hl* BuyHeadNode(std.hn* self) {
		return bzd(self, 0, 0);
	}

	/// <summary>
	/// Asks AllocateBytes for _Count elements of 12 bytes with alignment allowed. A count of 0
	/// returns null without allocating anything.
	/// </summary>
	internal unsafe static std.fi* Allocate(std.ho* self, uint _Count) {
		return (std.fi*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.hi* Allocate(std.hv* self, uint _Count) {
		return (std.hi*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.hl* Allocate(std.hx* self, uint _Count) {
		return (std.hl*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.fi* Allocate(std.hy* self, uint _Count) {
		return (std.fi*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.hi* Allocate(std.ib* self, uint _Count) {
		return (std.hi*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.hl* Allocate(std.ic* self, uint _Count) {
		return (std.hl*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static void TraitsDestroy(std.hy* _Al, std.fi** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.hy* _Al, TGenericPlusMsgParamValuePairResponse** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.hz* _Al, std.hc** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.hz* _Al, TEntityCapsString** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.ia* _Al, std.hf** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.ia* _Al, dp** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.ib* _Al, std.hi** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.ib* _Al, TEntityCaps** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.ic* _Al, std.hl** _Ptr) {
	}

	internal unsafe static void TraitsDestroy(std.ic* _Al, dq** _Ptr) {
	}

	/// <summary>
	/// A zero-argument pair starts with both words, the head pointer and the size, set to zero.
	/// </summary>
	internal unsafe static std.fn* ConstructPair(std.fn* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.hu* ConstructPair(std.hu* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.hw* ConstructPair(std.hw* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Copies one pointer into place. A null destination is skipped; otherwise the word at value is
	/// written to _Ptr.
	/// </summary>
	internal unsafe static void Construct(std.ho* self, std.fi** _Ptr, std.fi** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hv* self, std.hi** _Ptr, std.hi** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hx* self, std.hl** _Ptr, std.hl** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.fj* ConstructListData(std.fj* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.ho* ConstructAllocator(std.ho* self) {
		return self;
	}

	/// <summary>
	/// The TEntityCapsString list gets its head node from cbq rather than bzb, with the same
	/// zero-first order.
	/// </summary>
	internal unsafe static std.gs* ConstructList(std.gs* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cbq((std.he*)self, 0, 0);
		return self;
	}

	internal unsafe static std.hj* ConstructListData(std.hj* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.hv* ConstructAllocator(std.hv* self) {
		return self;
	}

	internal unsafe static std.hm* ConstructListData(std.hm* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.hx* ConstructAllocator(std.hx* self) {
		return self;
	}

	internal unsafe static std.hy* ConstructAllocator(std.hy* self) {
		return self;
	}

	/// <summary>
	/// 357913941 is uint.MaxValue divided by the 12-byte node size, rounded down. A count this
	/// large still passes the overflow test in AllocateBytes, because 357913941 times 12 is
	/// 4294967292.
	/// </summary>
	internal unsafe static uint MaxSize(std.eq* self) {
		return 357913941u;
	}

	internal unsafe static std.gx* ConstructList(std.gx* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cbq((std.he*)self, 0, 0);
		return self;
	}

	internal unsafe static uint MaxSize(std.gs* self) {
		return 357913941u;
	}

	internal unsafe static uint MaxSize(std.gt* self) {
		return 357913941u;
	}

	internal unsafe static std.ib* ConstructAllocator(std.ib* self) {
		return self;
	}

	internal unsafe static uint MaxSize(std.gu* self) {
		return 357913941u;
	}

	internal unsafe static std.ic* ConstructAllocator(std.ic* self) {
		return self;
	}

	internal unsafe static uint MaxSize(std.gv* self) {
		return 357913941u;
	}

	internal unsafe static uint MaxSize(std.ho* self, std._Nil tag) {
		return 357913941u;
	}

	internal unsafe static std.ho* GetAllocatorConst(std.fk* self) {
		return (std.ho*)self;
	}

	internal unsafe static uint MaxSize(std.hq* self, std._Nil tag) {
		return 357913941u;
	}

	internal unsafe static std.hq* GetAllocatorConst(std.he* self) {
		return (std.hq*)self;
	}

	internal unsafe static std.he* ConstructListStorage(std.he* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cbq(self, 0, 0);
		return self;
	}

	internal unsafe static uint MaxSize(std.ht* self, std._Nil tag) {
		return 357913941u;
	}

	internal unsafe static std.ht* GetAllocatorConst(std.hh* self) {
		return (std.ht*)self;
	}

	internal unsafe static uint MaxSize(std.hv* self, std._Nil tag) {
		return 357913941u;
	}

	internal unsafe static std.hv* GetAllocatorConst(std.hk* self) {
		return (std.hv*)self;
	}

	internal unsafe static uint MaxSize(std.hx* self, std._Nil tag) {
		return 357913941u;
	}

	internal unsafe static std.hx* GetAllocatorConst(std.hn* self) {
		return (std.hx*)self;
	}

	internal unsafe static std.ho* GetAllocatorConst(std.fn* self) {
		return (std.ho*)self;
	}

	internal unsafe static uint AllocatorTraitsMaxSize(std.hy* _Al) {
		return 357913941u;
	}

	internal unsafe static std.hq* GetAllocatorConst(std.hp* self) {
		return (std.hq*)self;
	}

	internal unsafe static uint AllocatorTraitsMaxSize(std.hz* _Al) {
		return 357913941u;
	}

	internal unsafe static std.hc* BuyHeadNode(std.he* self) {
		return cbq(self, 0, 0);
	}

	internal unsafe static std.ht* GetAllocatorConst(std.hs* self) {
		return (std.ht*)self;
	}

	internal unsafe static uint AllocatorTraitsMaxSize(std.ia* _Al) {
		return 357913941u;
	}

	internal unsafe static std.hv* GetAllocatorConst(std.hu* self) {
		return (std.hv*)self;
	}

	internal unsafe static uint AllocatorTraitsMaxSize(std.ib* _Al) {
		return 357913941u;
	}

	internal unsafe static std.hx* GetAllocatorConst(std.hw* self) {
		return (std.hx*)self;
	}

	internal unsafe static uint AllocatorTraitsMaxSize(std.ic* _Al) {
		return 357913941u;
	}

	internal unsafe static uint AllocatorMaxSize(std.hy* self) {
		return 357913941u;
	}

	internal unsafe static uint AllocatorMaxSize(std.hz* self) {
		return 357913941u;
	}

	internal unsafe static uint AllocatorMaxSize(std.ia* self) {
		return 357913941u;
	}

	internal unsafe static uint AllocatorMaxSize(std.ib* self) {
		return 357913941u;
	}

	internal unsafe static uint AllocatorMaxSize(std.ic* self) {
		return 357913941u;
	}

	internal unsafe static std.hc* Allocate(std.hq* self, uint _Count) {
		return (std.hc*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.hc* Allocate(std.hz* self, uint _Count) {
		return (std.hc*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static void Destroy(std.hy* self, std.fi** _Ptr) {
	}

	internal unsafe static void Destroy(std.hy* self, TGenericPlusMsgParamValuePairResponse** _Ptr) {
	}

	internal unsafe static void Destroy(std.hz* self, std.hc** _Ptr) {
	}

	internal unsafe static void Destroy(std.hz* self, TEntityCapsString** _Ptr) {
	}

	internal unsafe static void Destroy(std.ia* self, std.hf** _Ptr) {
	}

	internal unsafe static void Destroy(std.ia* self, dp** _Ptr) {
	}

	internal unsafe static void Destroy(std.ib* self, std.hi** _Ptr) {
	}

	internal unsafe static void Destroy(std.ib* self, TEntityCaps** _Ptr) {
	}

	internal unsafe static void Destroy(std.ic* self, std.hl** _Ptr) {
	}

	internal unsafe static void Destroy(std.ic* self, dq** _Ptr) {
	}

	internal unsafe static TGenericPlusMsgParamValuePairResponse** Forward(TGenericPlusMsgParamValuePairResponse** _Arg) {
		return _Arg;
	}

	internal unsafe static TEntityCapsString** Forward(TEntityCapsString** _Arg) {
		return _Arg;
	}

	internal unsafe static dp** Forward(dp** _Arg) {
		return _Arg;
	}

	internal unsafe static TEntityCaps** Forward(TEntityCaps** _Arg) {
		return _Arg;
	}

	internal unsafe static dq** Forward(dq** _Arg) {
		return _Arg;
	}

	internal unsafe static std.fi** Forward(std.fi** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.hy* _Al, std.fi** _Ptr, std.fi** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hi** Forward(std.hi** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.ib* _Al, std.hi** _Ptr, std.hi** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hl** Forward(std.hl** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.ic* _Al, std.hl** _Ptr, std.hl** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hp* ConstructPair(std.hp* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static void Construct(std.hq* self, std.hc** _Ptr, std.hc** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hd* ConstructListData(std.hd* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.hq* ConstructAllocator(std.hq* self) {
		return self;
	}

	/// <summary>
	/// The dp list's head node comes from cdb, again after both words are zeroed.
	/// </summary>
	internal unsafe static std.gt* ConstructList(std.gt* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cdb((std.hh*)self, 0, 0);
		return self;
	}

	internal unsafe static std.hz* ConstructAllocator(std.hz* self) {
		return self;
	}

	internal unsafe static std.hf* Allocate(std.ht* self, uint _Count) {
		return (std.hf*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.gy* ConstructList(std.gy* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cdb((std.hh*)self, 0, 0);
		return self;
	}

	internal unsafe static std.hf* Allocate(std.ia* self, uint _Count) {
		return (std.hf*)AllocateBytes(_Count, 12u, true);
	}

	internal unsafe static std.hh* ConstructListStorage(std.hh* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cdb(self, 0, 0);
		return self;
	}

	internal unsafe static std.hf* BuyHeadNode(std.hh* self) {
		return cdb(self, 0, 0);
	}

	internal unsafe static void Construct(std.ho* self, TGenericPlusMsgParamValuePairResponse** _Ptr, TGenericPlusMsgParamValuePairResponse** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hq* self, TEntityCapsString** _Ptr, TEntityCapsString** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ht* self, dp** _Ptr, dp** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hv* self, TEntityCaps** _Ptr, TEntityCaps** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hx* self, dq** _Ptr, dq** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hy* self, std.fi** _Ptr, std.fi** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ib* self, std.hi** _Ptr, std.hi** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ic* self, std.hl** _Ptr, std.hl** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hc** Forward(std.hc** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.hz* _Al, std.hc** _Ptr, std.hc** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ht* self, std.hf** _Ptr, std.hf** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hs* ConstructPair(std.hs* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.hg* ConstructListData(std.hg* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.ht* ConstructAllocator(std.ht* self) {
		return self;
	}

	internal unsafe static std.ia* ConstructAllocator(std.ia* self) {
		return self;
	}

	internal unsafe static void TraitsConstruct(std.hy* _Al, TGenericPlusMsgParamValuePairResponse** _Ptr, TGenericPlusMsgParamValuePairResponse** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void TraitsConstruct(std.hz* _Al, TEntityCapsString** _Ptr, TEntityCapsString** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void TraitsConstruct(std.ia* _Al, dp** _Ptr, dp** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void TraitsConstruct(std.ib* _Al, TEntityCaps** _Ptr, TEntityCaps** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void TraitsConstruct(std.ic* _Al, dq** _Ptr, dq** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hz* self, std.hc** _Ptr, std.hc** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.hf** Forward(std.hf** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.ia* _Al, std.hf** _Ptr, std.hf** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hy* self, TGenericPlusMsgParamValuePairResponse** _Ptr, TGenericPlusMsgParamValuePairResponse** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.hz* self, TEntityCapsString** _Ptr, TEntityCapsString** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ia* self, dp** _Ptr, dp** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ib* self, TEntityCaps** _Ptr, TEntityCaps** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ic* self, dq** _Ptr, dq** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Construct(std.ia* self, std.hf** _Ptr, std.hf** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	/// <summary>
	/// Placement form: ignores the size and returns _Where, so construction happens in memory the
	/// caller already owns.
	/// </summary>
	internal unsafe static void* @new(uint _Size, void* _Where) {
		return _Where;
	}

	internal unsafe static void* AllocateBytes(uint _Count, uint _Sz, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool _Try_aligned_allocation) {
		if (_Count == 0) {
			return null;
		}

		// Rejects a count whose byte total would not fit in 32 bits. With a size of 12, 357913941
		// elements pass but 357913942 fail, since they would need 4294967304 bytes.
		if (uint.MaxValue / _Sz < _Count) {
			ThrowBadArrayNewLength();
		}

		void* result;
		uint byteCount = _Count * _Sz;
		// The 4096-byte threshold must match DeallocateBytes, which recomputes count times size to
		// decide whether a raw block address sits before the pointer.
		if (_Try_aligned_allocation && 4096 <= byteCount) {
			uint paddedCount = byteCount + 35;
			// If adding the 35 padding bytes wraps around, byteCount was within 35 of
			// uint.MaxValue, and the allocation is refused.
			if (paddedCount <= byteCount) {
				ThrowBadArrayNewLength();
			}

			uint rawBlock = (uint)@new(paddedCount);
			if (rawBlock == 0) {
				_invalid_parameter_noinfo_noreturn();
			}

			// Rounds up to the next 32-byte boundary at least 4 bytes past the raw block, then
			// stores the raw address in the word just before the result. Example: raw 0x1004 plus
			// 35 is 0x1027, which masks to 0x1020, a shift of 28 with the raw pointer kept at
			// 0x101C.
			result = (void*)(rawBlock + 35U & 4294967264u);
			*(uint*)((byte*)result - 4) = rawBlock;
		} else {
			result = @new(byteCount);
			if (result == null) {
				_invalid_parameter_noinfo_noreturn();
			}
		}

		return result;
	}

	internal unsafe static std._Container_base0* GetContainer(std._Iterator_base0* self) {
		return null;
	}

	/// <summary>
	/// Undoes AllocateBytes. For totals of 4096 bytes or more it reads the raw block address from
	/// the word before _Ptr and frees that block; smaller totals free _Ptr directly. The count and
	/// size must match the allocation.
	/// </summary>
	internal unsafe static void DeallocateBytes(void* _Ptr, uint _Count, uint _Sz) {
		if (_Count > uint.MaxValue / _Sz) {
			_invalid_parameter_noinfo_noreturn();
		}

		void* block;
		if (4096 <= _Count * _Sz) {
			// Checks the aligned-block header. The pointer must be 32-byte aligned, the raw
			// address must lie below it, and the shift must be 4 to 35 bytes, the only range
			// AllocateBytes can produce. Any mismatch ends in _invalid_parameter_noinfo_noreturn.
			if (((uint)_Ptr & 31) != 0) {
				_invalid_parameter_noinfo_noreturn();
			}

			uint rawBlock = *(uint*)((byte*)_Ptr - 4);
			if (rawBlock >= (uint)_Ptr) {
				_invalid_parameter_noinfo_noreturn();
			}

			uint shift = (uint)_Ptr - rawBlock;
			if (4u > shift) {
				_invalid_parameter_noinfo_noreturn();
			}

			if (shift > 35) {
				_invalid_parameter_noinfo_noreturn();
			}

			block = (void*)rawBlock;
		} else {
			block = _Ptr;
		}

		delete(block);
	}

	internal unsafe static void Adopt(std._Iterator_base0* self, void* parent) {
	}

	/// <summary>
	/// Offset 4 holds the length in UTF-16 characters. GetByteLength doubles it, so a 5-character
	/// string reports 10 bytes.
	/// </summary>
	internal unsafe static uint GetLength(TStringEx* self) {
		return (uint)(*(int*)((byte*)self + 4));
	}

	internal unsafe static uint GetByteLength(TStringEx* self) {
		return (uint)(*(int*)((byte*)self + 4) << 1);
	}

	/// <summary>
	/// The buffer pointer sits at offset 0 and is null for a string built by ConstructTStringEx
	/// that has never been assigned.
	/// </summary>
	internal unsafe static char* GetBuffer(TStringEx* self) {
		return (char*)(*(int*)self);
	}

	internal unsafe static TStringEx* ConstructTStringEx(TStringEx* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	/// <summary>
	/// Pointer and length are cleared before DeleteArray runs, so the object already reads as empty
	/// while its buffer is freed. The length is reset even when there was no buffer.
	/// ReleaseTStringEx below performs exactly the same steps.
	/// </summary>
	internal unsafe static void DestroyTStringEx(TStringEx* self) {
		uint buffer;
		buffer = (uint)(*(int*)self);
		if (buffer != 0) {
			uint toFree = buffer;
			*(int*)((byte*)self + 4) = 0;
			*(int*)self = 0;
			DeleteArray((void*)toFree);
		}
		*(int*)((byte*)self + 4) = 0;
	}

	internal unsafe static void ReleaseTStringEx(TStringEx* self) {
		uint buffer;
		buffer = (uint)(*(int*)self);
		if (buffer != 0) {
			uint toFree = buffer;
			*(int*)((byte*)self + 4) = 0;
			*(int*)self = 0;
			DeleteArray((void*)toFree);
		}
		*(int*)((byte*)self + 4) = 0;
	}

	/// <summary>
	/// The owned string sits at offset 16. It is freed the same way DestroyTStringEx frees a
	/// string; nothing before offset 16 is released.
	/// </summary>
	internal unsafe static void DestroyTGuid(TGuid* self) {
		TStringEx* text = (TStringEx*)((byte*)self + 16);
		uint buffer;
		buffer = (uint)(*(int*)text);
		if (buffer != 0) {
			uint toFree = buffer;
			*(int*)((byte*)text + 4) = 0;
			*(int*)text = 0;
			DeleteArray((void*)toFree);
		}
		*(int*)((byte*)text + 4) = 0;
	}

	/// <summary>
	/// Writes into offset 20, the error field that the response CopyValues also copies.
	/// </summary>
	internal unsafe static void SetError(TGenericPlusMsgParamValuePairResponse* self, TStringEx* strError) {
		AssignTStringEx((TStringEx*)((byte*)self + 20), (char*)strError);
	}

	/// <summary>
	/// CEnd and CBegin fill the caller's iterator through End and bqd and return it, so the result
	/// is written in place rather than returned by value.
	/// </summary>
	internal unsafe static std.dx* CEnd(std.gs* self, std.dx* result) {
		End(self, result);
		return result;
	}

	internal unsafe static std.dx* CBegin(std.gs* self, std.dx* result) {
		bqd(self, result);
		return result;
	}

	internal unsafe static std.dv* CEnd(std.gu* self, std.dv* result) {
		End(self, result);
		return result;
	}

	internal unsafe static std.dv* CBegin(std.gu* self, std.dv* result) {
		bre(self, result);
		return result;
	}

	/// <summary>
	/// dp keeps the key string at offset 4, the parameter number at 12 and the value string at 16.
	/// </summary>
	internal unsafe static TStringEx* GetValueString(dp* self) {
		return (TStringEx*)((byte*)self + 16);
	}

	internal unsafe static int GetParamNum(dp* self) {
		return *(int*)((byte*)self + 12);
	}

	internal unsafe static TStringEx* GetKey(dp* self) {
		return (TStringEx*)((byte*)self + 4);
	}

	/// <summary>
	/// dq keeps the parameter type at 4, the number at 8 and the value string at 12, which is why
	/// dq's CopyValues copies exactly those three fields.
	/// </summary>
	internal unsafe static void SetValueString(dq* self, TStringEx* valueStr) {
		AssignTStringEx((TStringEx*)((byte*)self + 12), (char*)valueStr);
	}

	internal unsafe static TStringEx* GetValueString(dq* self) {
		return (TStringEx*)((byte*)self + 12);
	}

	internal unsafe static void SetParamNum(dq* self, int paramNum) {
		*(int*)((byte*)self + 8) = paramNum;
	}

	internal unsafe static int GetParamNum(dq* self) {
		return *(int*)((byte*)self + 8);
	}

	internal unsafe static ParameterType* GetParameterType(dq* self) {
		return (ParameterType*)((byte*)self + 4);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorNotEquals(std.ma* self, std.ma* _Right) {
		return 0 == ((*(int*)self == *(int*)_Right) ? 1 : 0) != false;
	}

	/// <summary>
	/// A vector iterator is a raw element pointer. Each element is a 4-byte TStringEx pointer, so
	/// one step adds 4 bytes.
	/// </summary>
	internal unsafe static std.mb* Increment(std.mb* self) {
		(*(int*)self) += 4;
		return self;
	}

	/// <summary>
	/// Unlike the list iterators, there is no node header to skip: the iterator word is itself the
	/// address of the element.
	/// </summary>
	internal unsafe static TStringEx** Dereference(std.mb* self) {
		return (TStringEx**)(*(int*)self);
	}

	/// <summary>
	/// The vector keeps first at 0, last at 4 and end of capacity at 8. End returns last and Begin
	/// returns first.
	/// </summary>
	internal unsafe static std.mb* End(std.mc* self, std.mb* result) {
		*(int*)result = *(int*)((byte*)self + 4);
		return result;
	}

	internal unsafe static std.mb* Begin(std.mc* self, std.mb* result) {
		*(int*)result = *(int*)self;
		return result;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IteratorEquals(std.ma* self, std.ma* _Right) {
		return *(int*)self == *(int*)_Right != false;
	}

	internal unsafe static std.ma* Increment(std.ma* self) {
		(*(int*)self) += 4;
		return self;
	}

	internal unsafe static TStringEx** Dereference(std.ma* self) {
		return (TStringEx**)(*(int*)self);
	}

	internal unsafe static std.mb* InitIterator(std.mb* self, TStringEx** _Parg, std._Container_base0* _Pvector) {
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static void CopyIterator(std.ma* self, std.ma* other) {
	}

	internal unsafe static std.ma* InitIterator(std.ma* self, TStringEx** _Parg, std._Container_base0* _Pvector) {
		*(int*)self = (int)_Parg;
		return self;
	}

	internal unsafe static std.md* ConstructAllocator(std.md* self) {
		return self;
	}

	internal unsafe static std.me* ConstructAllocator(std.me* self) {
		return self;
	}

	/// <summary>
	/// A new vector has first, last and capacity end all zero, the empty state that Tidy also
	/// restores.
	/// </summary>
	internal unsafe static std.mh* ConstructVectorData(std.mh* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.mi* ConstructPair(std.mi* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.mj* ConstructVectorData(std.mj* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static std.mc* ConstructVector(std.mc* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void OrphanAll(std._Container_base0* self) {
	}

	internal unsafe static void OrphanAll(std.mj* self) {
	}

	/// <summary>
	/// The elements are plain pointers, so destroying a range does nothing. Freeing the block is
	/// left to Tidy.
	/// </summary>
	internal unsafe static void DestroyRange(TStringEx** first, TStringEx** last, std.me* allocator, std.bb tag) {
	}

	internal unsafe static void DestroyRange(TStringEx** _First, TStringEx** _Last, std.me* _Al) {
	}

	internal unsafe static void DestroyRange(std.mc* self, TStringEx** _First, TStringEx** _Last) {
	}

	internal unsafe static void Deallocate(std.md* self, TStringEx** _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 4u);
	}

	internal unsafe static void Deallocate(std.me* self, TStringEx** _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 4u);
	}

	internal unsafe static std.me* GetAllocator(std.mi* self) {
		return (std.me*)self;
	}

	internal unsafe static std.me* GetAllocator(std.mj* self) {
		return (std.me*)self;
	}

	internal unsafe static TStringEx*** MyFirst(std.mj* self) {
		return (TStringEx***)self;
	}

	internal unsafe static TStringEx*** MyLast(std.mj* self) {
		return (TStringEx***)((byte*)self + 4);
	}

	internal unsafe static std.mh* GetVectorData(std.mi* self) {
		return (std.mh*)self;
	}

	internal unsafe static std.mh* GetVectorData(std.mj* self) {
		return (std.mh*)self;
	}

	internal unsafe static TStringEx*** MyEnd(std.mj* self) {
		return (TStringEx***)((byte*)self + 8);
	}

	/// <summary>
	/// Frees the block using capacity rather than size: (end - first) &gt;&gt; 2 elements of 4
	/// bytes, so first 0x1000 and end 0x1010 give 4. All three pointers are then zeroed so the
	/// vector reads as empty and a second call does nothing.
	/// </summary>
	internal unsafe static void Tidy(std.mc* self) {
		uint first;
		first = (uint)(*(int*)self);
		if (first != 0) {
			DeallocateBytes((void*)first, ((uint)(*(int*)((byte*)self + 8)) - first) >> 2, 4u);
			*(int*)self = 0;
			*(int*)((byte*)self + 4) = 0;
			*(int*)((byte*)self + 8) = 0;
		}
	}

	internal unsafe static void DestroyVector(std.mc* self) {
		Tidy(self);
	}

	/// <summary>
	/// A value that is zero or negative as an int passes through unchanged, so 0 stays success and
	/// an existing HRESULT is not wrapped twice. A positive code keeps its low 16 bits and is ORed
	/// with 0x80070000, so 5 becomes 0x80070005.
	/// </summary>
	internal static int HRESULT_FROM_WIN32(uint x) {
		uint result;
		if ((int)x <= 0) {
			result = x;
		} else {
			result = (x & 65535) | 2147942400u;
		}

		return (int)result;
	}

	internal unsafe static void RaiseAtlException(uint dwExceptionCode, uint dwExceptionFlags) {
		RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
	}

	internal unsafe static ATL.CAtlException* ConstructAtlException(ATL.CAtlException* self, int hr) {
		*(int*)self = hr;
		return self;
	}

	internal unsafe static void ConstructCriticalSection(ATL.CComCriticalSection* self) {
	}

	/// <summary>
	/// Returns 0 on success. When InitializeCriticalSectionEx returns 0, GetLastError is mapped to
	/// an HRESULT by the same rule as HRESULT_FROM_WIN32, written out inline.
	/// </summary>
	internal unsafe static int InitCriticalSection(ATL.CComCriticalSection* self) {
		uint error;
		int result = 0;
		if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)self, 0u, 0u) == 0) {
			error = GetLastError();
			uint hresult;
			if ((int)error <= 0) {
				hresult = error;
			} else {
				hresult = (error & 65535) | 2147942400u;
			}

			result = (int)hresult;
		}

		return result;
	}

	/// <summary>
	/// Deletion cannot report failure here, so the result is always 0.
	/// </summary>
	internal unsafe static int TermCriticalSection(ATL.CComCriticalSection* self) {
		DeleteCriticalSection((_RTL_CRITICAL_SECTION*)self);
		return 0;
	}

	/// <summary>
	/// The module instance handle is kept in the second word, at offset 4.
	/// </summary>
	internal unsafe static HINSTANCE__* GetModuleInstance(ATL.CAtlBaseModule* self) {
		return (HINSTANCE__*)(*(int*)((byte*)self + 4));
	}

	/// <summary>
	/// Stores a fresh copy of src's string in self. A null source gives a null copy and no error. A
	/// non-null source with a null copy means the allocation failed, and chd receives a negative
	/// HRESULT.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static ATL.CComBSTR* AssignBstr(ATL.CComBSTR* self, ATL.CComBSTR* src) {
		char* copy = CopyBstr(src);
		*(int*)self = (int)copy;
		if (*(int*)src != 0 && (int)copy == 0) {
			chd(-2147024882);
		}

		return self;
	}

	/// <summary>
	/// Duplicates by byte length using SysStringByteLen and SysAllocStringByteLen, so the copy has
	/// the same byte count as the source; a null input returns null.
	/// </summary>
	internal unsafe static char* CopyBstr(ATL.CComBSTR* self) {
		uint bstr = (uint)(*(int*)self);
		if (bstr == 0) {
			return null;
		}

		if (bstr != 0) {
			return SysAllocStringByteLen((sbyte*)(*(int*)self), SysStringByteLen((char*)bstr));
		}

		return SysAllocStringByteLen(null, 0u);
	}

	/// <summary>
	/// Only the pointer is tested, so an allocated string of length zero counts as not empty.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IsBstrEmpty(ATL.CComBSTR* self) {
		return *(int*)self == 0;
	}

	internal unsafe static void DestroyBstr(ATL.CComBSTR* self) {
		SysFreeString((char*)(*(int*)self));
	}

	/// <summary>
	/// The type word is zeroed before VariantCopy so the destination reads as empty rather than
	/// keeping its previous type. On failure the destination becomes type 10, VT_ERROR, with the
	/// HRESULT at offset 8, and then chd is called.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static ATL.CComVariant* AssignVariant(ATL.CComVariant* self, ATL.CComVariant* varSrc) {
		*(short*)self = 0;
		int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
		if (hr < 0) {
			*(short*)self = 10;
			*(int*)((byte*)self + 8) = hr;
			chd(hr);
		}

		return self;
	}

	/// <summary>
	/// Returns VariantCopy's HRESULT without raising. InternalCopyOrThrow handles a failure the
	/// same way assignment does.
	/// </summary>
	internal unsafe static int InternalCopy(ATL.CComVariant* self, tagVARIANT* pSrc) {
		return VariantCopy((tagVARIANT*)self, pSrc);
	}

	internal unsafe static void InternalCopyOrThrow(ATL.CComVariant* self, tagVARIANT* pSrc) {
		int hr = VariantCopy((tagVARIANT*)self, pSrc);
		if (hr < 0) {
			*(short*)self = 10;
			*(int*)((byte*)self + 8) = hr;
			chd(hr);
		}
	}

	/// <summary>
	/// Moves ownership: the handle is taken from other, other is cleared, and self receives it.
	/// Self's previous value is overwritten, so it must be detached or closed first.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static ATL.CHandle* AssignHandle(ATL.CHandle* self, ATL.CHandle* other) {
		void* handle = (void*)(*(int*)other);
		*(int*)other = 0;
		*(int*)self = (int)handle;
		return self;
	}

	internal unsafe static void AttachHandle(ATL.CHandle* self, void* handle) {
		*(int*)self = (int)handle;
	}

	/// <summary>
	/// Returns the handle and leaves self at zero, so self no longer refers to it.
	/// </summary>
	internal unsafe static void* DetachHandle(ATL.CHandle* self) {
		uint handle = (uint)(*(int*)self);
		*(int*)self = 0;
		return (void*)handle;
	}

	internal unsafe static ATL.CAtlReleaseManagedClassFactories* ConstructReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* self) {
		return self;
	}

	/// <summary>
	/// Queues cjo on the managed exit list through _atexit_m.
	/// </summary>
	internal unsafe static void RegisterClassFactoryCleanup() {
		_atexit_m((delegate* <void>)&cjo);
	}

	/// <summary>
	/// Moves all three words from key to self: the handle, the samWow64 access value at offset 4
	/// and the transaction manager pointer at offset 8. key is zeroed, so afterward only self holds
	/// the handle.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static ATL.CRegKey* AssignRegKey(ATL.CRegKey* self, ATL.CRegKey* key) {
		HKEY__* handle = (HKEY__*)(*(int*)key);
		uint samWow64 = (uint)(*(int*)((byte*)key + 4));
		ATL.CAtlTransactionManager* transactionManager = (ATL.CAtlTransactionManager*)(*(int*)((byte*)key + 8));
		*(int*)key = 0;
		*(int*)((byte*)key + 4) = 0;
		*(int*)((byte*)key + 8) = 0;
		*(int*)self = (int)handle;
		*(int*)((byte*)self + 4) = (int)samWow64;
		*(int*)((byte*)self + 8) = (int)transactionManager;
		return self;
	}

	internal unsafe static HKEY__* DetachRegKey(ATL.CRegKey* self) {
		uint handle = (uint)(*(int*)self);
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return (HKEY__*)handle;
	}

	/// <summary>
	/// Stores the handle and clears the access value and transaction manager, so an attached key
	/// carries neither.
	/// </summary>
	internal unsafe static void AttachRegKey(ATL.CRegKey* self, HKEY__* hKey) {
		*(int*)self = (int)hKey;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
	}

	/// <summary>
	/// A null pointer, or a first int other than 44, returns the same negative HRESULT without
	/// touching the structure. Otherwise the word at offset 28 is cleared and the critical section
	/// at offset 4 is initialized, and its HRESULT is returned.
	/// </summary>
	internal unsafe static int InitWinModule(ATL._ATL_WIN_MODULE70* pWinModule) {
		if (pWinModule == null) {
			return -2147024809;
		}

		if (*(int*)pWinModule != 44) {
			return -2147024809;
		}

		*(int*)((byte*)pWinModule + 28) = 0;
		return InitCriticalSection((ATL.CComCriticalSection*)((byte*)pWinModule + 4));
	}

	/// <summary>
	/// The first word is a BSTR and is released with SysFreeString.
	/// </summary>
	internal unsafe static void DestroyStringDispid(ATL.CComTypeInfoHolder.stringdispid* self) {
		SysFreeString((char*)(*(int*)self));
	}

	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* self) {
		__ExceptionPtrDestroy(self);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs) {
		__ExceptionPtrCopy(self, _Rhs);
		return self;
	}

	/// <summary>
	/// With a count of 0, the destination is returned without calling memmove. memmove copes with
	/// overlapping ranges, so source and destination may overlap.
	/// </summary>
	internal unsafe static sbyte* CopyChars(sbyte* _First1, sbyte* _First2, uint _Count) {
		sbyte* result;
		if (_Count == 0) {
			result = _First1;
		} else {
			result = (sbyte*)memmove(_First1, _First2, _Count);
		}

		return result;
	}

	internal unsafe static void AssignChar(sbyte* _Left, sbyte* _Right) {
		*_Left = *_Right;
	}

	/// <summary>
	/// The first word of other is not copied; self's is reset to zero instead.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std._Container_base12* Assign(std._Container_base12* self, std._Container_base12* other) {
		*(int*)self = 0;
		return self;
	}

	/// <summary>
	/// A null parent leaves the iterator unchanged. Otherwise the parent's first word is copied
	/// into it.
	/// </summary>
	internal unsafe static void Adopt(std._Iterator_base12* self, std._Container_base12* _Parent) {
		if (_Parent != null) {
			*(int*)self = *(int*)_Parent;
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std.pr* Assign(std.pr* self, std.pr* other) {
		return self;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std.pt* Assign(std.pt* self, std.pt* other) {
		return self;
	}

	/// <summary>
	/// Copies eleven ints, offsets 0 through 40, which is 44 bytes, field by field from htf into
	/// self.
	/// </summary>
	internal unsafe static CHighTime._HighTimeFormat* CopyHighTimeFormat(CHighTime._HighTimeFormat* self, CHighTime._HighTimeFormat* htf) {
		*(int*)self = *(int*)htf;
		*(int*)((byte*)self + 4) = *(int*)((byte*)htf + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)htf + 8);
		*(int*)((byte*)self + 12) = *(int*)((byte*)htf + 12);
		*(int*)((byte*)self + 16) = *(int*)((byte*)htf + 16);
		*(int*)((byte*)self + 20) = *(int*)((byte*)htf + 20);
		*(int*)((byte*)self + 24) = *(int*)((byte*)htf + 24);
		*(int*)((byte*)self + 28) = *(int*)((byte*)htf + 28);
		*(int*)((byte*)self + 32) = *(int*)((byte*)htf + 32);
		*(int*)((byte*)self + 36) = *(int*)((byte*)htf + 36);
		*(int*)((byte*)self + 40) = *(int*)((byte*)htf + 40);
		return self;
	}

	/// <summary>
	/// The TRegEditorImp wrappers ignore self and pass every argument unchanged to the matching
	/// Win32 registry function, returning its status code, which is 0 on success.
	/// </summary>
	internal unsafe static int OpenKey(TRegEditorImp* self, HKEY__* hKey, char* lpSubKey, uint ulOptions, uint samDesired, HKEY__** phkResult) {
		return RegOpenKeyExW(hKey, lpSubKey, ulOptions, samDesired, phkResult);
	}

	internal unsafe static int CreateKey(TRegEditorImp* self, HKEY__* hKey, char* lpSubKey, uint Reserved, char* lpClass, uint dwOptions, uint samDesired, _SECURITY_ATTRIBUTES* lpSecurityAttributes, HKEY__** phkResult, uint* lpdwDisposition) {
		return RegCreateKeyExW(hKey, lpSubKey, Reserved, lpClass, dwOptions, samDesired, lpSecurityAttributes, phkResult, lpdwDisposition);
	}

	internal unsafe static int CloseKey(TRegEditorImp* self, HKEY__* hKey) {
		return RegCloseKey(hKey);
	}

	internal unsafe static int ConnectRegistry(TRegEditorImp* self, char* lpMachineName, HKEY__* hKey, HKEY__** phkResult) {
		return RegConnectRegistryW(lpMachineName, hKey, phkResult);
	}

	internal unsafe static int EnumKey(TRegEditorImp* self, HKEY__* hKey, uint dwIndex, char* lpName, uint* lpcName, uint* lpReserved, char* lpClass, uint* lpcClass, _FILETIME* lpftLastWriteTime) {
		return RegEnumKeyExW(hKey, dwIndex, lpName, lpcName, lpReserved, lpClass, lpcClass, lpftLastWriteTime);
	}

	internal unsafe static int QueryInfoKey(TRegEditorImp* self, HKEY__* hKey, char* lpClass, uint* lpcClass, uint* lpReserved, uint* lpcSubKeys, uint* lpcMaxSubKeyLen, uint* lpcMaxClassLen, uint* lpcValues, uint* lpcMaxValueNameLen, uint* lpcMaxValueLen, uint* lpcbSecurityDescriptor, _FILETIME* lpftLastWriteTime) {
		return RegQueryInfoKeyW(hKey, lpClass, lpcClass, lpReserved, lpcSubKeys, lpcMaxSubKeyLen, lpcMaxClassLen, lpcValues, lpcMaxValueNameLen, lpcMaxValueLen, lpcbSecurityDescriptor, lpftLastWriteTime);
	}

	internal unsafe static int EnumValue(TRegEditorImp* self, HKEY__* hKey, uint dwIndex, char* lpValueName, uint* lpcValueName, uint* lpReserved, uint* lpType, byte* lpData, uint* lpcbData) {
		return RegEnumValueW(hKey, dwIndex, lpValueName, lpcValueName, lpReserved, lpType, lpData, lpcbData);
	}

	internal unsafe static int QueryValue(TRegEditorImp* self, HKEY__* hKey, char* lpValueName, uint* lpReserved, uint* lpType, byte* lpData, uint* lpcbData) {
		return RegQueryValueExW(hKey, lpValueName, lpReserved, lpType, lpData, lpcbData);
	}

	internal unsafe static int DeleteValue(TRegEditorImp* self, HKEY__* hKey, char* lpValueName) {
		return RegDeleteValueW(hKey, lpValueName);
	}

	internal unsafe static int DeleteKey(TRegEditorImp* self, HKEY__* hKey, char* lpSubKey) {
		return RegDeleteKeyW(hKey, lpSubKey);
	}

	internal unsafe static int SetValue(TRegEditorImp* self, HKEY__* hKey, char* lpValueName, uint Reserved, uint dwType, byte* lpData, uint cbData) {
		return RegSetValueExW(hKey, lpValueName, Reserved, dwType, lpData, cbData);
	}

	/// <summary>
	/// Only negative values count as failures. Zero and positive success codes return normally.
	/// </summary>
	internal static void CheckHResult(int hr) {
		if (hr < 0) {
			_com_issue_error(hr);
		}
	}

	/// <summary>
	/// VariantInit puts the destination into a valid empty state before VariantCopy writes into it.
	/// A failing copy goes to _com_issue_error with its HRESULT.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static _variant_t* CopyVariant(_variant_t* self, _variant_t* varSrc) {
		VariantInit((tagVARIANT*)self);
		int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
		if (hr < 0) {
			_com_issue_error(hr);
		}

		return self;
	}

	/// <summary>
	/// The CHighTimePair list takes its head node from cpu after both words are zeroed. Its nodes
	/// are 144 bytes, as FreeNode and Deallocate below show.
	/// </summary>
	internal unsafe static std.so* ConstructList(std.so* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cpu((std.xv*)self, 0, 0);
		return self;
	}

	/// <summary>
	/// Index n is accepted when 0 &lt;= n &lt; the size at offset 4, and the element is at data +
	/// 2n, since elements are 2 bytes. For size 3, n = 2 gives data + 4, while n = 3 raises the
	/// exception with flags 1.
	/// </summary>
	internal unsafe static ushort* GetElementAt(ATL.wl* self, int nIndex) {
		if (nIndex >= 0 && nIndex < *(int*)((byte*)self + 4)) {
			return (ushort*)(nIndex * 2 + *(int*)self);
		}

		RaiseException(3221225612u, 1u, 0u, null);
		return null;
	}

	/// <summary>
	/// Frees the data with free, not DeleteArray, and resets the size at offset 4 and the capacity
	/// at offset 8 even when there was no data.
	/// </summary>
	internal unsafe static void RemoveAll(ATL.wl* self) {
		uint data = (uint)(*(int*)self);
		if (data != 0) {
			free((void*)data);
			*(int*)self = 0;
		}

		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
	}

	internal unsafe static int GetSize(ATL.wl* self) {
		return *(int*)((byte*)self + 4);
	}

	internal unsafe static ATL.wl* ConstructSimpleArray(ATL.wl* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Frees the 144-byte head node. Because 144 is below 4096, DeallocateBytes takes the plain
	/// path.
	/// </summary>
	internal unsafe static void FreeHeadNode(std.ww* self) {
		DeallocateBytes(*(void**)self, 1u, 144u);
	}

	internal unsafe static void DestroyStorage(std.wx* self) {
	}

	internal unsafe static void DestroyStorage(std.wz* self) {
	}

	internal unsafe static void DestroyStorage(std.xa* self) {
	}

	/// <summary>
	/// The implementation pointer of these function objects lives at offset 36, after the inline
	/// storage that begins at the object's own address.
	/// </summary>
	internal unsafe static std.xs* GetImpl(std.se* self) {
		return (std.xs*)(*(int*)((byte*)self + 36));
	}

	/// <summary>
	/// A zero implementation pointer means the function holds nothing. HasImpl on the other type is
	/// the inverse test.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IsEmpty(std.se* self) {
		return *(int*)((byte*)self + 36) == 0 != false;
	}

	internal unsafe static void DestroyFunction(std.se* self) {
		cod(self);
	}

	/// <summary>
	/// Only the implementation pointer is cleared. The inline storage is left as it was, because
	/// nothing reads it while the pointer is null.
	/// </summary>
	internal unsafe static std.se* ConstructFunction(std.se* self) {
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static std.xt* GetImpl(std.sf* self) {
		return (std.xt*)(*(int*)((byte*)self + 36));
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool HasImpl(std.sf* self) {
		return 0 == ((*(int*)((byte*)self + 36) == 0) ? 1 : 0) != false;
	}

	internal unsafe static void DestroyFunction(std.sf* self) {
		cog(self);
	}

	internal unsafe static std.sf* ConstructFunction(std.sf* self) {
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static void FreeHeadNode(std.xv* self) {
		DeallocateBytes(*(void**)self, 1u, 144u);
	}

	internal unsafe static std.ww* ConstructList(std.ww* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cpu((std.xv*)self, 0, 0);
		return self;
	}

	internal unsafe static void DestroyList(std.so* self) {
		cok(self);
	}

	internal unsafe static void DestroyStorage(std.xa._Bxty* self) {
	}

	internal unsafe static std.xw* SelectOnContainerCopy(std.xw* self, std.xw* result, std._Nil tag) {
		return result;
	}

	/// <summary>
	/// This string type keeps its size at offset 16 and its reserved capacity at offset 20, after
	/// the storage that GetBuffer returns at the object's own address.
	/// </summary>
	internal unsafe static uint* MySize(std.wx* self) {
		return (uint*)((byte*)self + 16);
	}

	internal unsafe static std.xw* GetAllocator(std.wx* self) {
		return (std.xw*)self;
	}

	internal unsafe static std.xw* GetAllocatorConst(std.wx* self) {
		return (std.xw*)self;
	}

	/// <summary>
	/// The inline storage begins at the object itself, which is the address that IsHeapStored
	/// compares against the pointer at offset 36.
	/// </summary>
	internal unsafe static void* GetSpace(std.se* self) {
		return self;
	}

	internal unsafe static void SetImpl(std.se* self, std.xs* _Ptr) {
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal unsafe static void* GetSpace(std.sf* self) {
		return self;
	}

	internal unsafe static void SetImpl(std.sf* self, std.xt* _Ptr) {
		*(int*)((byte*)self + 36) = (int)_Ptr;
	}

	internal unsafe static std.yo** MyHead(std.xv* self) {
		return (std.yo**)self;
	}

	internal unsafe static void FreeNode(std.xv* self, std.yo* _Pnode) {
		DeallocateBytes(_Pnode, 1u, 144u);
	}

	internal unsafe static std.xv* ConstructListStorage(std.xv* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)self = (int)cpu(self, 0, 0);
		return self;
	}

	internal unsafe static std.xw* GetAllocator(std.wz* self) {
		return (std.xw*)self;
	}

	internal unsafe static std.xw* GetAllocatorConst(std.wz* self) {
		return (std.xw*)self;
	}

	internal unsafe static std.yq* ConstructAllocator(std.yq* self, std.yq* _Al) {
		return self;
	}

	internal unsafe static void Deallocate(std.xw* self, sbyte* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 1u);
	}

	internal unsafe static uint* MyRes(std.wx* self) {
		return (uint*)((byte*)self + 20);
	}

	internal unsafe static uint* MySizeConst(std.wx* self) {
		return (uint*)((byte*)self + 16);
	}

	internal unsafe static std.xa._Bxty* GetBuffer(std.wx* self) {
		return (std.xa._Bxty*)self;
	}

	internal unsafe static std.xa* GetStringVal(std.wx* self) {
		return (std.xa*)self;
	}

	internal unsafe static std.xa* GetStringValConst(std.wx* self) {
		return (std.xa*)self;
	}

	/// <summary>
	/// Returns the smaller of _Size and the characters left after _Off. For a size of 10 and _Off
	/// 4, a request of 20 gives 6 and a request of 3 gives 3.
	/// </summary>
	internal unsafe static uint ClampSuffixSize(std.ps* self, uint _Off, uint _Size) {
		uint remaining = (uint)(*(int*)((byte*)self + 16)) - _Off;
		uint result;
		if (_Size > remaining) {
			result = remaining;
		} else {
			result = _Size;
		}

		return result;
	}

	/// <summary>
	/// True when the implementation pointer at 36 is not the object's own address, meaning the
	/// callable lives outside the inline space. A null pointer also passes this test, so an empty
	/// function counts as heap stored.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IsHeapStored(std.se* self) {
		return 0 == ((*(int*)((byte*)self + 36) == (int)self) ? 1 : 0) != false;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool IsHeapStored(std.sf* self) {
		return 0 == ((*(int*)((byte*)self + 36) == (int)self) ? 1 : 0) != false;
	}

	internal unsafe static void Deallocate(std.yz* self, std.yo* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 144u);
	}

	internal unsafe static uint* MySize(std.xv* self) {
		return (uint*)((byte*)self + 4);
	}

	internal unsafe static std.za* ListData(std.xv* self) {
		return (std.za*)self;
	}

	internal unsafe static std.yz* GetAllocator(std.xv* self) {
		return (std.yz*)self;
	}

	internal unsafe static std.yo* BuyHeadNode(std.xv* self) {
		return cpu(self, 0, 0);
	}

	internal unsafe static std.yo** NodePrev(std.yo* _Pnode) {
		return (std.yo**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.yo** NodeNext(std.yo* _Pnode) {
		return (std.yo**)_Pnode;
	}

	internal unsafe static std.xa* GetStringVal(std.wz* self) {
		return (std.xa*)self;
	}

	internal unsafe static std.xa* GetStringValConst(std.wz* self) {
		return (std.xa*)self;
	}

	/// <summary>
	/// 4294967294 is uint.MaxValue minus one.
	/// </summary>
	internal unsafe static uint MaxSize(std.ps* self) {
		return 4294967294u;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std.yr* AssignAllocator(std.yr* self, std.yr* other) {
		return self;
	}

	internal unsafe static void Deallocate(std.yq* self, sbyte* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 1u);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std.yq* AssignAllocator(std.yq* self, std.yq* other) {
		return self;
	}

	internal unsafe static void* GetSpaceConst(std.se* self) {
		return self;
	}

	internal unsafe static void* GetSpaceConst(std.sf* self) {
		return self;
	}

	internal unsafe static std.za* ListData(std.zc* self) {
		return (std.za*)self;
	}

	internal unsafe static std.yz* GetAllocator(std.zc* self) {
		return (std.yz*)self;
	}

	internal unsafe static std.yo** NodePrevRef(std.yo* _Pnode) {
		return (std.yo**)((byte*)_Pnode + 4);
	}

	internal unsafe static std.yo** NodeNextRef(std.yo* _Pnode) {
		return (std.yo**)_Pnode;
	}

	internal unsafe static void Deallocate(std.zd* self, std.yo* _Ptr, uint _Count) {
		DeallocateBytes(_Ptr, _Count, 144u);
	}

	/// <summary>
	/// In the 144-byte nodes, the CHighTimePair value also starts at offset 8, after the two links.
	/// </summary>
	internal unsafe static CHighTimePair* NodeValue(std.yo* _Pnode) {
		return (CHighTimePair*)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// For 1-byte elements the limit is the whole 32-bit range, since no count can overflow when
	/// multiplied by 1.
	/// </summary>
	internal unsafe static uint MaxSize(std.xw* self, std._Nil tag) {
		return uint.MaxValue;
	}

	internal unsafe static sbyte* Allocate(std.xw* self, uint _Count) {
		return (sbyte*)AllocateBytes(_Count, 1u, true);
	}

	internal unsafe static CHighTimePair* NodeValueRef(std.yo* _Pnode) {
		return (CHighTimePair*)((byte*)_Pnode + 8);
	}

	/// <summary>
	/// 144-byte nodes reach the aligned path sooner: 28 nodes take 4032 bytes and stay plain, while
	/// 29 take 4176 bytes and are aligned.
	/// </summary>
	internal unsafe static std.yo* Allocate(std.yz* self, uint _Count) {
		return (std.yo*)AllocateBytes(_Count, 144u, true);
	}

	internal unsafe static uint AllocatorTraitsMaxSize(std.yq* _Al) {
		return uint.MaxValue;
	}

	internal unsafe static sbyte* Allocate(std.yq* self, uint _Count) {
		return (sbyte*)AllocateBytes(_Count, 1u, true);
	}

	internal unsafe static std.yo* Allocate(std.zd* self, uint _Count) {
		return (std.yo*)AllocateBytes(_Count, 144u, true);
	}

	internal unsafe static uint AllocatorMaxSize(std.yq* self) {
		return uint.MaxValue;
	}

	/// <summary>
	/// The ConstructPerfCategory overloads ignore the category name and return self unchanged.
	/// </summary>
	internal unsafe static ATL.zf* ConstructPerfCategory(ATL.zf* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zh* ConstructPerfCategory(ATL.zh* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zj* ConstructPerfCategory(ATL.zj* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zl* ConstructPerfCategory(ATL.zl* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zn* ConstructPerfCategory(ATL.zn* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zp* ConstructPerfCategory(ATL.zp* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zr* ConstructPerfCategory(ATL.zr* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zt* ConstructPerfCategory(ATL.zt* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zv* ConstructPerfCategory(ATL.zv* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zx* ConstructPerfCategory(ATL.zx* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.zz* ConstructPerfCategory(ATL.zz* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aab* ConstructPerfCategory(ATL.aab* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aad* ConstructPerfCategory(ATL.aad* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aaf* ConstructPerfCategory(ATL.aaf* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aah* ConstructPerfCategory(ATL.aah* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aaj* ConstructPerfCategory(ATL.aaj* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aal* ConstructPerfCategory(ATL.aal* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aan* ConstructPerfCategory(ATL.aan* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aap* ConstructPerfCategory(ATL.aap* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aar* ConstructPerfCategory(ATL.aar* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aat* ConstructPerfCategory(ATL.aat* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aav* ConstructPerfCategory(ATL.aav* self, char* pszCategoryName) {
		return self;
	}

	internal unsafe static ATL.aax* ConstructPerfCategory(ATL.aax* self, char* pszCategoryName) {
		return self;
	}

	/// <summary>
	/// Teardown empties the array through RemoveAll, so the buffer is freed and the size and
	/// capacity end at zero.
	/// </summary>
	internal unsafe static void DestroySimpleArray(ATL.wl* self) {
		RemoveAll(self);
	}

	internal unsafe static std.xw* Forward(std.xw* _Arg) {
		return _Arg;
	}

	internal unsafe static std.xw* ConstructAllocator(std.xw* self, std.yq* _Right) {
		return self;
	}

	internal unsafe static sbyte** AddressOf(sbyte** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.xw* self, sbyte** _Ptr) {
	}

	/// <summary>
	/// Unfancy, Forward, Move and AddressOf in this area return their argument unchanged.
	/// </summary>
	internal unsafe static sbyte* Unfancy(sbyte* _Ptr) {
		return _Ptr;
	}

	internal unsafe static void Construct(std.xw* self, sbyte** _Ptr, sbyte** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.yo** AddressOf(std.yo** _Val) {
		return _Val;
	}

	internal unsafe static void Destroy(std.yz* self, std.yo** _Ptr) {
	}

	internal unsafe static std.zc* ConstructPair(std.zc* self, std._Zero_then_variadic_args_t tag) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static CHighTimePair* AddressOf(CHighTimePair* _Val) {
		return _Val;
	}

	internal unsafe static void Construct(std.yz* self, std.yo** _Ptr, std.yo** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.za* ConstructListData(std.za* self) {
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static std.yz* ConstructAllocator(std.yz* self) {
		return self;
	}

	internal unsafe static std.zd* ConstructAllocator(std.zd* self) {
		return self;
	}

	internal unsafe static std.xa._Bxty* ConstructBuffer(std.xa._Bxty* self) {
		return self;
	}

	internal unsafe static std.xw* Move(std.xw* _Arg) {
		return _Arg;
	}

	internal unsafe static std.yq* Forward(std.yq* _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsDestroy(std.yq* _Al, sbyte** _Ptr) {
	}

	internal unsafe static sbyte** Forward(sbyte** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.yq* _Al, sbyte** _Ptr, sbyte** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void TraitsDestroy(std.zd* _Al, std.yo** _Ptr) {
	}

	internal unsafe static std.yo** Forward(std.yo** _Arg) {
		return _Arg;
	}

	internal unsafe static void TraitsConstruct(std.zd* _Al, std.yo** _Ptr, std.yo** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static std.xw* ConstructAllocator(std.xw* self, std.xw* _Right) {
		return self;
	}

	internal unsafe static void Destroy(std.yq* self, sbyte** _Ptr) {
	}

	internal unsafe static void Construct(std.yq* self, sbyte** _Ptr, sbyte** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	internal unsafe static void Destroy(std.zd* self, std.yo** _Ptr) {
	}

	internal unsafe static void Construct(std.zd* self, std.yo** _Ptr, std.yo** value) {
		if (_Ptr != null) {
			*(int*)_Ptr = *(int*)value;
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal unsafe static std.agh* Assign(std.agh* self, std.agh* other) {
		return self;
	}

	/// <summary>
	/// Throws an exception carrying both exceptions, the one that first stopped the load and the
	/// one raised while cleaning up after it, so neither is lost.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException) {
		throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage) {
		throw new b.ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) {
		throw new b.ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to b.ModuleUninitializer._ModuleUninitializer, which
	/// InitializeUninitializer uses to attach DomainUnload.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler) {
		b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the native GUID layout field by field: a uint at 0, ushorts at 4 and 6, then eight
	/// single bytes from 8 to 15, in the order the Guid constructor expects.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static Guid ToManagedGuid(_GUID* guid) {
		Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *((byte*)guid + 8), *((byte*)guid + 9), *((byte*)guid + 10), *((byte*)guid + 11), *((byte*)guid + 12), *((byte*)guid + 13), *((byte*)guid + 14), *((byte*)guid + 15));
		return result;
	}

	/// <summary>
	/// True only when __scrt_native_dllmain_reason is greater than 1. Values 0 and 1 give false.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal unsafe static bool __scrt_is_safe_for_managed_code() {
		int result;
		if (__scrt_native_dllmain_reason > 1u) {
			result = 1;
		} else {
			result = 0;
		}

		return result != 0;
	}

	/// <summary>
	/// Ignores cookie and always returns 0.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static int KeepAliveCallback(void* cookie) {
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so the result is true when csw() holds and bjc is false,
	/// or when csx() holds, bjj is false and native startup is still uninitialized.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool NeedsInitialization() {
		int result;
		if (csw() && !bjc || csx() && !bjj && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized) {
			result = 1;
		} else {
			result = 0;
		}

		return result != 0;
	}

	/// <summary>
	/// Reports bja as it stands. The Reset methods below do not change it.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsInitialized() {
		return bja;
	}

	/// <summary>
	/// Each Reset method returns one startup field to its initial value: 0, false or NotStarted.
	/// </summary>
	internal static void ResetDomainEntered() {
		DomainEntered = 0;
	}

	internal static void ResetUninitializeStarted() {
		UninitializeStarted = 0;
	}

	internal static void ResetIsDefaultDomain() {
		IsDefaultDomain = false;
	}

	internal static void ResetInitializedPerAppDomain() {
		InitializedPerAppDomain = b.Progress.NotStarted;
	}

	internal static void ResetInitializedPerProcess() {
		InitializedPerProcess = b.Progress.NotStarted;
	}

	internal static void ResetInitializedVtables() {
		InitializedVtables = b.Progress.NotStarted;
	}

	internal static void ResetInitializedNative() {
		InitializedNative = b.Progress.NotStarted;
	}

	/// <summary>
	/// The error message is set before cta runs, so if cta throws, GetErrorMessage on this object
	/// returns text naming the default-appdomain step.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static void InitializeDefaultAppDomain(b.LanguageSupport* self) {
		SetErrorMessage((aph*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		cta();
	}

	/// <summary>
	/// Sets its own error message, then attaches DomainUnload to the uninitializer, so unload
	/// events start reaching DomainUnload.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static void InitializeUninitializer(b.LanguageSupport* self) {
		SetErrorMessage((aph*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	[System.Security.SecurityCritical]
	internal static void RunAppExitCallbacks() {
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears bjc. Native exit work through _cexit runs only while bjg is
	/// set, after which the native startup state goes back to uninitialized and bjg is cleared. bjj
	/// is cleared last.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static int ProcessExitCallback(void* cookie) {
		_exit_callback();
		bjc = false;
		if (bjg) {
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			bjg = false;
		}

		bjj = false;
		return 0;
	}

	/// <summary>
	/// Does work only when the domain was entered and this is the first unload to swap
	/// UninitializeStarted from 0 to 1. bjd is decremented before the exit callbacks run, and ctr
	/// runs only when that decrement reached 0, after the callbacks.
	/// </summary>
	[System.Runtime.ConstrainedExecution.PrePrepareMethod]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	internal static void DomainUnload(object sender, EventArgs e) {
		if (DomainEntered != 0 && Interlocked.Exchange(ref UninitializeStarted, 1) == 0) {
			bool lastReference = Interlocked.Decrement(ref bjd) == 0;
			RunAppExitCallbacks();
			if (lastReference) {
				ctr();
			}
		}
	}

	/// <summary>
	/// Undoes the increment that Initialize made: decrements bjd, runs the app exit callbacks and
	/// calls ctr if this was the last reference. Any exception here is thrown again together with
	/// innerException as a nested load exception.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal unsafe static void Cleanup(b.LanguageSupport* self, Exception innerException) {
		try {
			bool lastReference = Interlocked.Decrement(ref bjd) == 0;
			RunAppExitCallbacks();
			if (lastReference) {
				ctr();
			}
		} catch (System.Exception ex) {
			ThrowNestedModuleLoadException(innerException, ex);
		}
	}

	/// <summary>
	/// Allocates the GCHandle that holds the error message. SetErrorMessage and GetErrorMessage
	/// need it, and DestroyLanguageSupport frees it.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* self) {
		AllocHandle((aph*)self);
		return self;
	}

	[System.Security.SecurityCritical]
	internal unsafe static void DestroyLanguageSupport(b.LanguageSupport* self) {
		FreeHandle((aph*)self);
	}

	/// <summary>
	/// Sets a generic error message, counts this module in bjd, then runs cto. On any exception the
	/// count is undone through Cleanup, and a ModuleLoadException carrying the current error
	/// message is thrown.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal unsafe static void Initialize(b.LanguageSupport* self) {
		bool counted = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try {
			SetErrorMessage((aph*)self, "The C++ module failed to load.\n");
			// The increment sits in the finally block of an empty try inside a constrained region,
			// so it cannot be cut off part way; counted records that it happened, so the catch
			// block only undoes an increment that really took place.
			RuntimeHelpers.PrepareConstrainedRegions();
			try {
			} finally {
				Interlocked.Increment(ref bjd);
				counted = true;
			}

			cto(self);
		} catch (System.Exception ex) {
			// If the exception came before the increment, Cleanup is skipped so bjd is not
			// decremented twice.
			if (counted) {
				Cleanup(self, ex);
			}

			ThrowModuleLoadException(GetErrorMessage((aph*)self), ex);
		}
	}

	/// <summary>
	/// Forwards to the overload that takes the count as uint, casting count from int.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal unsafe static void __ehvec_dtor(void* ptr, uint size, int count, delegate* <void*, void> destructor) {
		__ehvec_dtor(ptr, size, (uint)count, destructor);
	}

	/// <summary>
	/// Reads the GCHandle stored as an int in the first word and returns its target as a string.
	/// AllocHandle must have run first, and FreeHandle must not have.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static string GetErrorMessage(aph* self) {
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		return (string)handle.Target;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static aph* SetErrorMessage(aph* self, string message) {
		// Replaces the handle's target rather than allocating a new handle, so the word at self
		// stays the same across calls.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		handle.Target = message;
		return self;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static void FreeHandle(aph* self) {
		// Frees the handle and zeroes the word, so any later Get or Set on this object would read
		// a null handle.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)self);
		handle.Free();
		*(int*)self = 0;
	}

	[System.Security.SecuritySafeCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static aph* AllocHandle(aph* self) {
		// The handle starts with a null target, so GetErrorMessage returns null until a message is
		// set.
		IntPtr handle = GCHandle.ToIntPtr(GCHandle.Alloc(null));
		*(int*)self = (int)handle.ToPointer();
		return self;
	}

	/// <summary>
	/// Rebuilds the GCHandle from LockHandle and returns it boxed, or null when no handle is
	/// stored.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static ValueType GetLock() {
		if (LockHandle != null) {
			IntPtr handle = new IntPtr(LockHandle);
			return (ValueType)GCHandle.FromIntPtr(handle);
		}

		return null;
	}

	/// <summary>
	/// LockHandle is cleared before cue stores the new object, so GetLock returns null until cue
	/// has stored it.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal unsafe static void SetLock(object value) {
		LockHandle = null;
		cue(value);
	}

	/// <summary>
	/// The lock counts as created exactly when cuf() returns non-null.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsLockCreated() {
		int result;
		if (cuf() == null) {
			result = 0;
		} else {
			result = 1;
		}

		return result != 0;
	}

	/// <summary>
	/// Creates the lock on first use and restarts the count at 0, then increments. After the first
	/// call on a fresh module the count is 1.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void AddLockReference() {
		if (!IsLockCreated()) {
			SetLock(new object());
			LockCount = 0;
		}

		LockCount++;
	}

	/// <summary>
	/// cug runs when the count reaches exactly 0, so each InitializeLock must be matched by exactly
	/// one UninitializeLock.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void ReleaseLockReference() {
		LockCount--;
		if (LockCount == 0) {
			cug();
		}
	}

	/// <summary>
	/// EnterLock and ExitLock use Monitor on the object cuf() returns, so they require the lock to
	/// exist; TryEnterLock and TryExitLock check that first.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void EnterLock() {
		Monitor.Enter(cuf());
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void ExitLock() {
		Monitor.Exit(cuf());
	}

	/// <summary>
	/// Returns false without blocking when no lock exists. Otherwise it waits for the monitor and
	/// returns true.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool TryEnterLock() {
		bool result = false;
		if (IsLockCreated()) {
			EnterLock();
			result = true;
		}

		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool TryExitLock() {
		bool result = false;
		if (IsLockCreated()) {
			ExitLock();
			result = true;
		}

		return result;
	}

	/// <summary>
	/// Adds a reference and reports whether a lock now exists, which both _initatexit functions
	/// require before they allocate a list.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool InitializeLock() {
		AddLockReference();
		return IsLockCreated();
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void UninitializeLock() {
		ReleaseLockReference();
	}

	/// <summary>
	/// Appends func to an exit list given by the addresses of its size, encoded begin and encoded
	/// end. Returns 0 when func was stored and -1 when func is null, no lock exists or memory runs
	/// out. The list grows in place, and the three caller fields are updated only after the append
	/// succeeds.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static int _atexit_helper(delegate* <void> func, uint* __pexit_list_size, delegate* <void>** __ponexitend_e, delegate* <void>** __ponexitbegin_e) {
		bool lockTaken = true;
		delegate* <void>* begin;
		delegate* <void>* end;
		delegate* <void> registered = null;
		if (func == null) {
			return -1;
		}

		// TryEnterLock returns false when no lock exists. In that case nothing is appended and the
		// result is -1.
		if (TryEnterLock() == lockTaken) {
			try {
				try {
					begin = (delegate* <void>*)DecodePointer(*(void**)__ponexitbegin_e);
					end = (delegate* <void>*)DecodePointer(*(void**)__ponexitend_e);
					int usedBytes = (int)((byte*)end - (byte*)begin);
					// Grows only when every slot is used: with 32 slots and 32 entries, 31 < 32 is
					// true; with 31 entries it is false.
					if ((uint)(*(int*)__pexit_list_size - 1) < (uint)usedBytes >> 2) {
						try {
							uint currentBytes = (uint)(*(int*)__pexit_list_size * 4);
							uint growBytes;
							// The block grows by its own size, capped at 2048 bytes, and the slot
							// count grows by the same amount in entries, capped at 512. Starting
							// from 32 slots it becomes 64, 128, 256, 512 and 1024, and from 1024
							// it becomes 1536, 2048 and so on, with the block at 6144 bytes when
							// the list holds 1536 slots.
							if (currentBytes < 2048) {
								growBytes = currentBytes;
							} else {
								growBytes = 2048u;
							}

							IntPtr newSize = new IntPtr((int)(currentBytes + growBytes));
							IntPtr oldBlock = new IntPtr(begin);
							IntPtr newBlock = Marshal.ReAllocHGlobal(oldBlock, newSize);
							end = (delegate* <void>*)((byte*)newBlock.ToPointer() + usedBytes);
							begin = (delegate* <void>*)newBlock.ToPointer();
							uint listSize = (uint)(*(int*)__pexit_list_size);
							uint growEntries;
							if (512 < listSize) {
								growEntries = 512u;
							} else {
								growEntries = listSize;
							}

							*(int*)__pexit_list_size = (int)(listSize + growEntries);
						} catch (OutOfMemoryException) {
							// Fallback when the larger request throws OutOfMemoryException: asks
							// for only 4 more entries, which is 16 bytes. If this also fails, the
							// outer catch leaves registered null and the caller gets -1 without
							// the fields being changed.
							IntPtr newSize = new IntPtr(*(int*)__pexit_list_size * 4 + 16);
							IntPtr oldBlock = new IntPtr(begin);
							IntPtr newBlock = Marshal.ReAllocHGlobal(oldBlock, newSize);
							end = (delegate* <void>*)((byte*)newBlock.ToPointer() + ((byte*)end - (byte*)begin));
							begin = (delegate* <void>*)newBlock.ToPointer();
							*(int*)__pexit_list_size = *(int*)__pexit_list_size + 4;
						}
					}

					*end = func;
					// end advances by one 4-byte slot. begin and end are encoded again only after
					// func is in place, so the stored list never shows a slot that has not been
					// written.
					end = (delegate* <void>*)((byte*)end + 4);
					registered = func;
					*(void**)__ponexitbegin_e = EncodePointer(begin);
					*(void**)__ponexitend_e = EncodePointer(end);
				} catch (OutOfMemoryException) {
				}
			} finally {
				TryExitLock();
			}
		}

		int result;
		if (registered != null) {
			result = 0;
		} else {
			result = -1;
		}

		return result;
	}

	/// <summary>
	/// Allocates 128 bytes, room for 32 pointer-sized entries, and sets begin and end to the same
	/// encoded address, so the list starts empty. Returns 1 only when the lock exists; otherwise it
	/// returns 0 and allocates nothing.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_m() {
		bool lockCreated = true;
		int result = 0;
		if (InitializeLock() == lockCreated) {
			IntPtr block = Marshal.AllocHGlobal(128);
			bjt = (delegate* <void>*)EncodePointer(block.ToPointer());
			bjx = bjt;
			bju = 32u;
			result = 1;
		}

		return result;
	}

	/// <summary>
	/// Same setup for the per-domain list. It returns 1 even when no lock exists, in which case the
	/// list fields are left as they were.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain() {
		bool lockCreated = true;
		if (InitializeLock() == lockCreated) {
			IntPtr block = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate* <void>*)EncodePointer(block.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}

		return 1;
	}

	/// <summary>
	/// Returns the handle of the module that contains the type b.ThisModule.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle() {
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the value passed as a metadata method token, resolves it against this module and
	/// returns the method's native function pointer.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal unsafe static delegate* <void*> ResolveFunctionPointer(delegate* <void*> methodToken) {
		IntPtr functionPointer = GetThisModuleHandle().ResolveMethodHandle((int)methodToken).GetFunctionPointer();
		return (delegate* <void*>)functionPointer.ToPointer();
	}
}
