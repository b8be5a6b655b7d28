namespace ONVIFUnitDriver
{
    /// <summary>
    /// The trace category of the ONVIF unit (the same "ONVIF" the other pieces pass to DebugTrace).
    /// </summary>
    internal static class ONVIFDrv_C
    {
        public const string claONVIF = "ONVIF";
    }
}
