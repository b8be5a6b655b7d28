namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The AcFailure state an alarm panel reports.</summary>
    public enum AlarmPanelAcFailureState
    {
        Off,
        On
    }
}
