using System.Net;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>One private address of a server, as its entity stores it (text).</summary>
    public class PrivateAddress
    {
        public PrivateAddress(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }

        /// <summary>The address read as an IP address; IPAddress.None when it is not one.</summary>
        public IPAddress IPAddress
        {
            get
            {
                IPAddress address;
                return IPAddress.TryParse(Address, out address) ? address : IPAddress.None;
            }
        }

        public override string ToString()
        {
            return Address;
        }
    }
}
