// Written from its callers in 054: what a unit or device supports, one flag a capability.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// Values can be combined with | and tested with &amp;, so SupportsReboot | VuCapDhcp is 64 +
    /// 1024 = 1088. HasFlag(None) is always true.
    /// </summary>
    [System.Flags]
    public enum VideoUnitCapabilities : long
    {
        None = 0,
        /// <summary>
        /// Each value comes from its explicit shift, not its position. A new flag may go in
        /// alphabetical order if it takes an unused shift such as 17. The 1L keeps shifts of 32 and
        /// above correct, where an int 1 &lt;&lt; 32 would give 1.
        /// </summary>
        ChangingCommandPortSupported = 1L << 0,
        ChangingDiscoveryPortSupported = 1L << 1,
        ChangingIPAddressSupported = 1L << 2,
        SupportIdentify = 1L << 3,
        SupportsFirmwareUpgrade = 1L << 4,
        SupportsIdentification = 1L << 5,
        SupportsReboot = 1L << 6,
        VuCapChangeCommandPort = 1L << 7,
        VuCapChangeDiscoveryPort = 1L << 8,
        VuCapCommandPort = 1L << 9,
        VuCapDhcp = 1L << 10,
        VuCapDiscoveryPort = 1L << 11,
        VuCapGateway = 1L << 12,
        VuCapHostnameChangeSupported = 1L << 13,
        VuCapHostnameVisible = 1L << 14,
        VuCapIpChange = 1L << 15,
        VuCapSubnetMask = 1L << 16,
    }
}
