using System;

namespace ONVIFUnitDriver.Imaging
{
    /// <summary>
    /// An image feature's mode as the host reads and sets it (an int); the supported modes are
    /// reported OR-ed together as one mask.
    /// </summary>
    [Flags]
    public enum ImageryMode
    {
        NONE = 0,
        OFF = 1,
        ON = 2,
        AUTO = 4,
        MANUAL = 8
    }
}
