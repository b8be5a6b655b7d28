/*
 * Wraps one byte read from a board's EEPROM, so callers can tell it apart from a word setting.
 */
namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Eeprom
{
    /// <summary>A one-byte EEPROM setting.</summary>
    public class ByteSetting
    {
        public ByteSetting(byte value)
        {
            Value = value;
        }

        public byte Value { get; private set; }
    }
}
