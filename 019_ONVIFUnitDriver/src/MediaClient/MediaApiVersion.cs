namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>The ONVIF media service a media client speaks.</summary>
    public enum MediaApiVersion
    {
        Media1,
        Media2
    }
}
