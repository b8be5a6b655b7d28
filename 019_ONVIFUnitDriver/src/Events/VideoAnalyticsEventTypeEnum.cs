namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// Internal enumeration for the type of VA event.
    /// </summary>
    public enum VideoAnalyticsEventTypeEnum
    {
        /// <summary>
        /// Numeric values are explicit; keep them fixed if they are stored or compared as integers.
        /// </summary>
        Undefined = 0,
        LineCrossed = 1,
        ObjectEntered = 2,
        ObjectExited = 3,
        ObjectAppearDisappear = 4,
        Intrusion = 5,
        Loitering = 6,
    }
}
