namespace Lantedor.AccessControl.Extensions
{
    /// <summary>What the controller does with the firmware file transferred to it.</summary>
    public enum FirmwareUpgradeCommand
    {
        InstallAndChangeover,
    }
}
