namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The BatteryFailure state an alarm panel reports.</summary>
    public enum AlarmPanelBatteryFailureState
    {
        Off,
        On
    }
}
