namespace Lantedor.AccessControl.Extensions
{
    /// <summary>The outcome of a unit's firmware upgrade.</summary>
    public class FirmwareUpgradeResult
    {
        public bool Success { get; set; }

        public UpgradeErrorDetails ErrorMessage { get; set; }
    }
}
