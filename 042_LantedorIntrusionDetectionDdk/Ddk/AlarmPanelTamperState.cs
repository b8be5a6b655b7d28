namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The Tamper state an alarm panel reports.</summary>
    public enum AlarmPanelTamperState
    {
        Off,
        On
    }
}
