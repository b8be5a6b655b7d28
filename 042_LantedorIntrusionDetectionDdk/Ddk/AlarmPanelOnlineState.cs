namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The connection state of an alarm panel.</summary>
    public enum AlarmPanelOnlineState
    {
        Unknown,
        Offline,
        Online
    }
}
