using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using Lantedor;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Event arguments for an address change.
    /// </summary>
    [DataContract]
    public class AddressChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The new list of addresses.
        /// </summary>
        public List<IPAddress> IpAddresses
        {
            get { return ipAddresses ?? (ipAddresses = new List<IPAddress>()); }
        }

        private List<IPAddress> ipAddresses = new List<IPAddress>();
        
        [DataMember]
        private List<string> Serialized
        {
            // Addresses travel as strings because IPAddress is not a data contract.
            get { return IpAddresses.Select(e=> e.ToString()).ToList(); }
            // Appends to the existing list rather than replacing it. Each entry is parsed, and
            // malformed text throws.
            set {IpAddresses.AddRange(value.Select(IPAddress.Parse)); }
        }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public AddressChangeEventArgs()
        {
        }

        /// <summary>
        /// Constructs the structure from a list of addresses
        /// </summary>
        /// <param name="addresses">Addresses associated with the modified role</param>
        public AddressChangeEventArgs(IEnumerable<IPAddress> addresses)
        {
            // Copies the items into this instance's own list, so later changes to the source
            // sequence are not seen.
            IpAddresses.AddRange(addresses);
        }

        public override string ToString()
        {
            // One address per line; an empty list gives an empty string.
            return IpAddresses.StringJoin(Environment.NewLine);
        }
    }
}
