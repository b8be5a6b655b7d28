namespace Lantedor.AccessControl.Common.Enumerations
{
    /// <summary>How a Mercury reader's LED is driven (written from 039's SMC reader editor).</summary>
    public enum LedDriveMode
    {
        AnsiWiegand,
        SecureCustom,
        // Named by 039's OSDP reader preset: a mode of its own.
        custom,
    }
}
