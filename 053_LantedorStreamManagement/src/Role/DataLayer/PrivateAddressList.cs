/*
 * Holds a server's private addresses as an ordered list, stored as one '|'-separated string that
 * Parse reads and ToString writes. Addresses and IPAddresses project the current entries each time
 * they are enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO.Compression;
using System.Linq;
using System.Net;

using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    public class PrivateAddressList
    {
        public List<PrivateAddress> PrivateAddresses { get; private set; }

        public IEnumerable<string> Addresses
        {
            get { return PrivateAddresses.Select(o => o.Address); }
        }

        public IEnumerable<IPAddress> IPAddresses
        {
            get { return PrivateAddresses.Select(o => o.IPAddress); }
        }

        public PrivateAddressList()
            : this(new List<PrivateAddress>())
        {
        }

        public PrivateAddressList(IEnumerable<PrivateAddress> addresses)
        {
            // Copies the input into a new list, so later changes to the caller's collection do not
            // affect this one.
            PrivateAddresses = new List<PrivateAddress>(addresses);
        }

        /// <summary>
        /// The input must not be null, because Split is called on it. For example, "a||b" gives two
        /// entries, a and b, and an empty string gives an empty list.
        /// </summary>
        public static PrivateAddressList Parse(string list)
        {
            // Each non-empty '|'-separated piece becomes one entry, kept in order, so Parse and ToString
            // round-trip.
            return new PrivateAddressList(list.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(o => new PrivateAddress(o)));
        }

        /// <summary>
        /// Pairs every address with the same port, in list order.
        /// </summary>
        public IEnumerable<IPEndPoint> GetIpEndPoints(int port)
        {
            return PrivateAddresses.Select(o => new IPEndPoint(o.IPAddress, port));
        }

        public override string ToString()
        {
            return string.Join("|", PrivateAddresses.Select(o => o.Address));
        }
    }
}
