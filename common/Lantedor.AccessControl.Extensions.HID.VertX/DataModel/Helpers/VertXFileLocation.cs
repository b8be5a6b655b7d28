namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers
{
    /// <summary>Where the files of a unit are kept on this server.</summary>
    public static class VertXFileLocation
    {
        /// <summary>A MAC address as a folder name: its separators go.</summary>
        public static string ConvertMacAddressToValidPathFormat(string macAddress)
        {
            return (macAddress ?? string.Empty).Replace(":", string.Empty).Replace("-", string.Empty).ToUpperInvariant();
        }
    }
}
