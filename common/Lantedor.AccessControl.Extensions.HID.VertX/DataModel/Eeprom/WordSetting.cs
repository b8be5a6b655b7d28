/*
 * Holds one unsigned 16-bit EEPROM setting, fixed when it is constructed and read-only afterwards.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Eeprom
{
    /// <summary>A two-byte EEPROM setting.</summary>
    public class WordSetting
    {
        public WordSetting(ushort value)
        {
            Value = value;
        }

        public ushort Value { get; private set; }
    }
}
