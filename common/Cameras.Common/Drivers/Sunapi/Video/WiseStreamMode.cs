namespace Cameras.Common.Drivers.Sunapi.Video
{
    /// <summary>
    /// The WiseStream (bit-rate reduction) level of a SUNAPI encoder. The names are the camera's own
    /// "Mode" values of media.cgi?msubmenu=wisestream, read with Enum.TryParse and sent back with
    /// ToString.
    /// </summary>
    public enum WiseStreamMode
    {
        Off = 0,
        Low = 1,
        Medium = 2,
        High = 3
    }
}
