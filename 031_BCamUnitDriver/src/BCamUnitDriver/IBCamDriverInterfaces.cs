using System;

namespace BCamUnitDriver
{
    /// <summary>
    /// What a unit asks of the driver about the dock device it is linked to.
    /// </summary>
    public interface IBCamDeviceOwnershipTracker
    {
        /// <summary>False when the device ID already belongs to another unit.</summary>
        bool UpdateDeviceId(Guid deviceGuid, string bCamDeviceId);

        void RemoveDeviceId(Guid deviceGuid);

        /// <summary>The folder a device's uploads are written to.</summary>
        string GetDefaultImportPath(string deviceName);
    }

    /// <summary>
    /// What the hosted SOAP services ask of the driver for a device ID a dock sends.
    /// </summary>
    public interface IBCamDriverResquestDispatcher
    {
        bool IsDeviceLinked(string bCamDeviceId);

        string GetFileTransferPath(string bCamDeviceId);

        void ImportFile(string filePath, string bCamDeviceId);

        string GetUserName(string bCamDeviceId);

        string GetUnitName(string bCamDeviceId);
    }
}
