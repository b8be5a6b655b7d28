using System.Linq;
using System.Net.NetworkInformation;

namespace Lantedor.AccessControl.Extensions.HID.VertX.FS
{
    /// <summary>MAC addresses as the VertX files write them.</summary>
    public static class PhysicalAddressExtensions
    {
        /// <summary>"00:06:8E:40:50:01"; empty for none.</summary>
        public static string ToColonSeparatedString(this PhysicalAddress address)
        {
            return address == null ? string.Empty : string.Join(":", address.GetAddressBytes().Select(b => b.ToString("X2")));
        }
    }
}
