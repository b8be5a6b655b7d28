namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>The kind of entity a panel log entry or custom event is about.</summary>
    public enum CustomEventTargetEntityType
    {
        AlarmPanel,
        IntrusionArea,
        Input
    }
}
