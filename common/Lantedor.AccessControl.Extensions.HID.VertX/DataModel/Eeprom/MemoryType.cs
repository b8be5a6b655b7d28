namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Eeprom
{
    /// <summary>The memory of a board that a setting is read from.</summary>
    public enum MemoryType
    {
        Ram = 1,
        Eeprom = 2,
    }
}
