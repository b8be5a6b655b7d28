using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
  /// <summary>
  /// Define the interface for specific access control device configuration editor tab (eg: SMC specific reader editor)
  /// </summary>
  public interface ISpecificSettings
  {
    /// <summary>
    /// Refreshes data on the tab and update UI.
    /// </summary>
    void RefreshData();

    /// <summary>
    /// Saves all the data related to the specific device extension (eg: SMC)
    /// </summary>
    /// <param name="deviceExtensionDescriptor">The device extension descriptor.</param>
    /// <param name="device">The device to store data in</param>
    /// <returns><c>true</c> if everything can be saved, <c>false</c> otherwise or if any user cancel the save operation</returns>
    bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device);
  }
}
