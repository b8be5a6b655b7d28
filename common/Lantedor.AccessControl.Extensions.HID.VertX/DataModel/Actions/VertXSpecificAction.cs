namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Actions
{
    /// <summary>An action the configuration tool asks of a VertX unit (as XML).</summary>
    public abstract class VertXSpecificAction
    {
        /// <summary>A board's address to read.</summary>
        public class InterfaceAndAddress
        {
            public InterfaceAndAddress(Common.Enumerations.BoardType interfaceType, int interfaceId, ushort address)
            {
                InterfaceType = interfaceType;
                InterfaceID = interfaceId;
                Address = address;
            }

            public Common.Enumerations.BoardType InterfaceType { get; private set; }

            public int InterfaceID { get; private set; }

            public ushort Address { get; private set; }
        }
    }
}
