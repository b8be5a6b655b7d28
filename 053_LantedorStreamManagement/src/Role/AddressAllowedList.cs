using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Lantedor.StreamManagement.Role
{
    /// <summary>
    /// Mutable C_AllowedList implementation
    /// </summary>
    public sealed class AddressAllowedList : IDisposable
    {
        private readonly HashSet<IPAddress> m_allowedList;
        private readonly ReaderWriterLockSlim m_readerWriterLock;

        /// <summary>
        /// Constructor
        /// </summary>
        public AddressAllowedList()
        {
            m_allowedList = new HashSet<IPAddress>();
            m_readerWriterLock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// Releases allocated resources.
        /// </summary>
        public void Dispose()
        {
            // The set itself needs no release; only the lock holds unmanaged resources.
            m_readerWriterLock.Dispose();
        }

        /// <summary>
        /// Adds an address to the allowed list
        /// </summary>
        /// <param name="address">IPv4/v6 Address</param>
        public void AddAddress(IPAddress address)
        {
            // All changes take the write lock so that readers never see a set in the middle of a
            // change.
            using (m_readerWriterLock.WriteLock())
            {
                // Adding an address already present has no effect.
                m_allowedList.Add(address);
            }
        }

        /// <summary>
        /// Tests if the given address is allowed.
        /// </summary>
        /// <param name="address">IPv4/v6 Address</param>
        /// <returns>True if the given IP address is NOT contained in the allowed addresses, False if the given address is contained</returns>
        public bool IsBlocked(IPAddress address)
        {
            // Follows the same rules as IsAllowed, so it is also false when the list is empty.
            return !IsAllowed(address);
        }

        /// <summary>
        /// Tests if the given address is allowed.
        /// </summary>
        /// <param name="address">IPv4/v6 Address</param>
        /// <returns>True if the given IP address is contained in the allowed addresses, False otherwise</returns>
        public bool IsAllowed(IPAddress address)
        {
            using (m_readerWriterLock.ReadLock())
            {
                // If the list is empty, all requests are allowed.
                if (m_allowedList.Count == 0)
                {
                    // An empty list means no restriction, not that everything is blocked.
                    return true;
                }
                
                // Putting the None address for a family into the list blocks every address of that
                // family.
                var noneAddress = address.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6None : IPAddress.None;
                if (m_allowedList.Contains(noneAddress))
                {
                    return false;
                }

                // Only exact addresses are matched; there are no subnet or range checks.
                return m_allowedList.Contains(address);
            }
        }

        /// <summary>
        /// Removes an address from the allowed list
        /// </summary>
        /// <param name="address">IPv4/IPv6 Address</param>
        public void RemoveAddress(IPAddress address)
        {
            using (m_readerWriterLock.WriteLock())
            {
                // Removing an address that is not present has no effect; removing the last address
                // lifts all restrictions.
                m_allowedList.Remove(address);
            }
        }

        /// <summary>
        /// Returns all allowed addresses in a generic list
        /// </summary>
        /// <returns></returns>
        public IList<IPAddress> GetAllAllowedAddresses()
        {
            using (m_readerWriterLock.ReadLock())
            {
                // Return a copy to avoid holding the lock when the caller iterates over the data
                return new List<IPAddress>(m_allowedList);
            }
        }

        /// <summary>
        /// Removes all allowed addresses
        /// </summary>
        public void Clear()
        {
            using (m_readerWriterLock.WriteLock())
            {
                // Clearing the list re-opens access to all addresses.
                m_allowedList.Clear();
            }
        }
    }
}
