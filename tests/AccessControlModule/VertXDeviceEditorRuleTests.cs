/*
 * Round-trips device settings through a unit descriptor. An output is built from device XML whose
 * UniqueID sets its board and function code, and its grant times are set. Its XmlData is then
 * loaded into a fresh output, which must keep the times, the Name attribute and that identity.
 * Separately, an A/D value query goes through VertXSpecificActionBuilder's Serialize and
 * Deserialize and must come back with the same entries in the same order.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Queries;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's door page, door commands and VertX editors (WPF) read and write a VertX device through the unit's
    // descriptor: the grant times the door page puts on its lock output, and the A/D query the input editor sends
    // to the unit (which 038's DoAction reads back).
    public class VertXDeviceEditorRuleTests
    {
        [Fact]
        public void A_lock_outputs_grant_times_are_kept_in_its_device_xml_with_the_rest_of_it()
        {
            var unit = new Descriptor();
            // The board and function code asserted further down come from this UniqueID.
            var output = (IOutput)unit.BuildDeviceFromXml("<Device UniqueID=\"V100_1_16\" Name=\"Strike\" />", typeof(IOutput));
            output.NormalGrantTime = 5;
            output.ExtendedGrantTime = 12;

            var saved = output.XmlData;
            var read = unit.CreateEmptyOutput();
            read.XmlData = saved;
            Assert.Equal(5u, read.NormalGrantTime);
            Assert.Equal(12u, read.ExtendedGrantTime);
            Assert.True(read.CanManageManualUnlock);
            Assert.Equal("Strike", (string)XElement.Parse(read.XmlData).Attribute("Name"));
            var descriptor = (OutputDescriptor)read;
            Assert.Equal(BoardType.V100, descriptor.Board);
            Assert.Equal((int)FunctionCodes.V100FunctionCode.FunctionCodeOutput16, descriptor.FunctionCode);

            // The XmlData setter rejects a UniqueID without that form by throwing FormatException.
            Assert.Throws<FormatException>(() => unit.CreateEmptyOutput().XmlData = "<Device UniqueID=\"Strike\" />");
        }

        [Fact]
        public void The_input_editors_ad_value_query_reads_back_as_the_same_query()
        {
            var query = new QueryADValueAction();
            query.Query.Add(new VertXSpecificAction.InterfaceAndAddress(BoardType.V300, 2, 30506));
            query.Query.Add(new VertXSpecificAction.InterfaceAndAddress(BoardType.V1000, 0, 7));

            var read = Assert.IsType<QueryADValueAction>(VertXSpecificActionBuilder.Deserialize(VertXSpecificActionBuilder.Serialize(query)));
            // Tuples compare by value, so Assert.Equal checks each entry's type, interface id and
            // address, in order.
            Assert.Equal(query.Query.Select(i => Tuple.Create(i.InterfaceType, i.InterfaceID, i.Address)),
                read.Query.Select(i => Tuple.Create(i.InterfaceType, i.InterfaceID, i.Address)));
        }
    }
}
