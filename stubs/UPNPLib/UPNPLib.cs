// Stands in for Interop.UPNPLib (tlbimp of Windows upnp.dll): the UPnP device finder and the
// device collection as COM imports, only the members DahuaUnit calls. The coclass is created
// through COM; where COM or the UPnP service is absent (here), creating it throws and DahuaUnit
// falls back to the device name.
using System.Collections;
using System.Runtime.InteropServices;

namespace UPNPLib
{
    [ComImport, Guid("ADDA3D55-6F72-4319-BFF9-18600A539B10"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUPnPDeviceFinder
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        UPnPDevices FindByType([MarshalAs(UnmanagedType.BStr)] string bstrTypeURI, [In] uint dwFlags);
    }

    [ComImport, Guid("ADDA3D55-6F72-4319-BFF9-18600A539B10"), CoClass(typeof(UPnPDeviceFinderClass))]
    public interface UPnPDeviceFinder : IUPnPDeviceFinder
    {
    }

    [ComImport, Guid("E2085F28-FEB7-404A-B8E7-E659BDEAAA02"), ClassInterface(ClassInterfaceType.None)]
    public class UPnPDeviceFinderClass
    {
    }

    [ComImport, Guid("FDBC0C73-BDA3-4C66-AC4F-F2D96FDAD68C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUPnPDevices : IEnumerable
    {
        int Count { get; }
        [DispId(-4)]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("FDBC0C73-BDA3-4C66-AC4F-F2D96FDAD68C")]
    public interface UPnPDevices : IUPnPDevices
    {
    }

    [ComImport, Guid("3D44D0D1-98C9-4889-ACD1-F9D674BF2221"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUPnPDevice
    {
        string FriendlyName { [return: MarshalAs(UnmanagedType.BStr)] get; }
        string PresentationURL { [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport, Guid("3D44D0D1-98C9-4889-ACD1-F9D674BF2221")]
    public interface UPnPDevice : IUPnPDevice
    {
    }
}
