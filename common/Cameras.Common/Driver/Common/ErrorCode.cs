namespace Cameras.Common.Driver.Common
{
    /// <summary>
    /// Result of the driver-side helpers that convert kit values to and from their text form.
    /// </summary>
    public enum ErrorCode
    {
        NoError = 0,
        InvalidFormat = 1
    }
}
