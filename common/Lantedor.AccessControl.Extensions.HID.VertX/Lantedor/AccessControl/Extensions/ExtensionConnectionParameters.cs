using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>What the Access Manager hands an extension to connect its unit.</summary>
    public class ExtensionConnectionParameters
    {
        public ExtensionConnectionParameters(IUnitConnectionInfo info)
        {
            Info = info;
        }

        public IUnitConnectionInfo Info { get; private set; }
    }
}
