/*
 * Parses a chain's board answer by handing its second field to DiscoverInterfaces; an answer with
 * only one field passes an empty string instead, so the property is always set.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses
{
    /// <summary>The boards of one chain (answer 1066): "0;boards;".</summary>
    public class DiscoverInterfacesResponse : VertXResponse
    {
        public DiscoverInterfacesResponse(string message)
            : base(message)
        {
            DiscoverInterfaces = new DiscoverInterfaces(Fields.Length > 1 ? Fields[1] : string.Empty);
        }

        public DiscoverInterfaces DiscoverInterfaces { get; private set; }
    }
}
