namespace Cameras.Common.Drivers.Sunapi.Video
{
    /// <summary>
    /// The state a SUNAPI image feature (stabilization, IR) reports in the encoder caps as an int.
    /// Off and On keep the order of ONVIF's OFF/ON modes, so a value sent back parses to the same
    /// mode.
    /// </summary>
    public enum ImageryMode
    {
        Off = 0,
        On = 1,
        Auto = 2
    }
}
