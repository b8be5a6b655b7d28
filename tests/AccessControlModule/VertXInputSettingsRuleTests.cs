using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's VertX input editor (WPF, not compiled yet) reads an input's limits from the unit's descriptor: a value
    // the unit's stored XML holds is found, one never set fails with a reason, and the disabled mark follows the last write.
    public class VertXInputSettingsRuleTests
    {
        [Fact]
        public void An_inputs_eeprom_limit_comes_from_the_stored_descriptor_and_its_disabled_mark_from_the_last_write()
        {
            var stored = new Descriptor();
            stored.SetEEPROMSetting(BoardType.V200, 2, 100, 42);
            var descriptor = new Descriptor { XmlData = stored.XmlData };

            ushort value;
            string error;
            Assert.True(descriptor.TryGetEEPROMSetting(BoardType.V200, 2, 100, out value, out error));
            Assert.Equal(42, value);
            Assert.Null(error);
            Assert.False(descriptor.TryGetEEPROMSetting(BoardType.V200, 3, 100, out value, out error));
            Assert.NotNull(error);

            descriptor.SetEEPROMSetting(BoardType.V200, 2, 100, 7, true);
            Assert.True(descriptor.GetDisabledInputs(BoardType.V200, 2, 100));
            descriptor.SetEEPROMSetting(BoardType.V200, 2, 100, 8, false);
            Assert.False(descriptor.GetDisabledInputs(BoardType.V200, 2, 100));
            Assert.True(descriptor.TryGetEEPROMSetting(BoardType.V200, 2, 100, out value, out error));
            Assert.Equal(8, value);
        }
    }
}
