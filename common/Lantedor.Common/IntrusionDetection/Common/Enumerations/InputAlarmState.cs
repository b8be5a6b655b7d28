namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>Whether an intrusion input is in alarm.</summary>
    public enum InputAlarmState
    {
        Reset = 0,
        Active,
    }
}
