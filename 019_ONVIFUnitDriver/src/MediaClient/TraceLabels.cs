namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>Trace labels the media clients log under.</summary>
    internal static class Global
    {
        public const string ModuleName = "ONVIF";
    }

    internal static class ONVIFTraceLabels
    {
        public const string ONVIF = "ONVIF";
        public const string INIT = "ONVIF";
    }
}
