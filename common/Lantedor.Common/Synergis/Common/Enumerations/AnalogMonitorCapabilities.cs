// Written from its callers in 054: what a unit or device supports, one flag a capability.
namespace Lantedor.Synergis.Common.Enumerations
{
    [System.Flags]
    public enum AnalogMonitorCapabilities : long
    {
        None = 0,
        AnalogFormatSupport = 1L << 0,
        StarveModeSupport = 1L << 1,
        SupportDisplayName = 1L << 2,
        SupportFormatChange = 1L << 3,
        VgaFormatSupport = 1L << 4,
    }
}
