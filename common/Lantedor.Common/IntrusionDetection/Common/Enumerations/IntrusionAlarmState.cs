namespace Lantedor.IntrusionDetection.Common.Enumerations
{
    /// <summary>The alarm of an intrusion area.</summary>
    public enum IntrusionAlarmState
    {
        NoAlarm = 0,
        InAlarm,
        /// <summary>In alarm, the sounders silenced.</summary>
        Silenced,
        Disarmed,
        /// <summary>In alarm, under the name the map library (047) uses.</summary>
        Tripped = InAlarm,
    }
}
