/*
 * Holds an inclusive range of IP addresses between Start and End, and can list consecutive
 * addresses beginning at Start.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lantedor.StreamManagement.Role.Extensions;
using Lantedor.StreamManagement.Role.Interfaces;

namespace Lantedor.StreamManagement.Role.MulticastManagement

{
    public class IPRange : IRange<IPAddress>
    {
        public IPAddress End { get; set; }
        public IPAddress Start { get; set; }

        public IPRange(IPAddress ip)
            : this(ip, ip)
        {
        }

        public IPRange(IPAddress start, IPAddress end)
        {
            Start = start;
            End = end;
        }

        public List<IPAddress> GetRange(int count)
        {
            // Maps each offset 0..count-1 through the IncrementsBy extension on Start, so a count
            // of 3 yields three entries starting with Start itself. End is not consulted here. A
            // count of 0 gives an empty list, and a negative count makes Enumerable.Range throw.
            return Enumerable.Range(0, count).Select(o => Start.IncrementsBy((uint)o)).ToList();
        }

        public bool IsInRange(IPAddress address)
        {
            // The check is inclusive at both ends, using the ordering given by CompareTo.
            return (address.CompareTo(Start) >= 0 && End.CompareTo(address) >= 0);
        }
    }
}
