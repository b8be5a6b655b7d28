// The embedded (NoPIA) piece of the vendor's native PTZ protocol COM library that PtzProtocolService and
// PtzProtocolBuilderBridge call (src/PTZProtocolLib holds its protocol enumeration). No registry serves it; the
// object is created from its class id (55E5B4B7-...) and only the called member is declared, reached by dispatch.
// COM does not run here: the analog protocol list is followed through the code.
#pragma warning disable 1591

namespace PTZProtocolLib
{
    using System.Runtime.InteropServices;

    [ComImport]
    [Guid("55E5B4B7-7B49-4AB1-8322-722A857BA038")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier("15652e6d-78c2-48c9-9fa6-b2b0a34f49f4", "PTZProtocolLib.PTZProtocolBuilder")]
    public interface PTZProtocolBuilder
    {
        [DispId(1)]
        void GetSupportedCommandsEx([In] tagPTZProtocolId protocolId, [MarshalAs(UnmanagedType.BStr)] out string commands);
    }
}

#pragma warning restore 1591
