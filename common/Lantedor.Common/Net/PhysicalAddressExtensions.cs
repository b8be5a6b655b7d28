// Written from its callers in 051 (the archiver's network card setting).
using System.Net.NetworkInformation;

namespace Lantedor.Net
{
    public static class PhysicalAddressExtensions
    {
        /// <summary>The address the text writes (hex digits, with or without '-' or ':'); None when it writes none.</summary>
        public static PhysicalAddress SafeTryParse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return PhysicalAddress.None;
            try
            {
                return PhysicalAddress.Parse(text.Trim().Replace(':', '-').ToUpperInvariant());
            }
            catch (System.FormatException)
            {
                return PhysicalAddress.None;
            }
        }
    }
}
