using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>An event that becomes an access log entry of the unit.</summary>
    public interface IAccessLogConvertible
    {
        OfflineLogEntry ConvertToAccessLog(ExtensionBase extension);
    }
}
