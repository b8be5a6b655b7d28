namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>What an intrusion input can do.</summary>
    [System.Flags]
    public enum IntrusionInputCapabilities
    {
        None = 0,
        CanBypass = 1,
    }
}
