/*
 * Defines a bit rate held as a single double in bits per second, with decimal unit conversions,
 * arithmetic, ordering and a compact text form, plus an extension that sums a sequence of rates.
 * Every operation works on BitsPerSecond alone; the other units are derived on read with factors
 * of 1000 and 8. The endpoint helpers format and split host and port text, placing an IPv6 literal
 * in brackets so its colons cannot be mistaken for the port separator.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace Lantedor.Network
{
    /// <summary>A data rate in bits per second.</summary>
    [Serializable]
    public struct BitRate : IEquatable<BitRate>, IComparable<BitRate>
    {
        /// <summary>
        /// default(BitRate) equals Zero, since the struct holds nothing but the double.
        /// </summary>
        public static readonly BitRate Zero = new BitRate(0);

        public BitRate(double bitsPerSecond)
        {
            BitsPerSecond = bitsPerSecond;
        }

        public double BitsPerSecond { get; private set; }
        /// <summary>
        /// Decimal prefixes: one kilobit is 1000 bits, not 1024.
        /// </summary>
        public double KilobitsPerSecond { get { return BitsPerSecond / 1000d; } }
        public double MegabitsPerSecond { get { return BitsPerSecond / 1000000d; } }
        /// <summary>
        /// Eight bits per byte: 8000 bps is 1000 bytes per second.
        /// </summary>
        public double BytesPerSecond { get { return BitsPerSecond / 8d; } }

        public static BitRate FromBitsPerSecond(double value) { return new BitRate(value); }
        public static BitRate FromKilobitsPerSecond(double value) { return new BitRate(value * 1000d); }
        public static BitRate FromMegabitsPerSecond(double value) { return new BitRate(value * 1000000d); }
        public static BitRate FromBytesPerSecond(double value) { return new BitRate(value * 8d); }

        /// <summary>The rate of <paramref name="bytes"/> transferred during <paramref name="elapsed"/>.</summary>
        public static BitRate FromBytes(long bytes, TimeSpan elapsed)
        {
            // A zero or negative duration gives Zero instead of dividing by zero. Example:
            // 1,250,000 bytes over 2 seconds gives 10,000,000 bits / 2 = 5,000,000 bps.
            return elapsed <= TimeSpan.Zero ? Zero : new BitRate(bytes * 8d / elapsed.TotalSeconds);
        }

        public static BitRate operator +(BitRate a, BitRate b) { return new BitRate(a.BitsPerSecond + b.BitsPerSecond); }
        public static BitRate operator -(BitRate a, BitRate b) { return new BitRate(a.BitsPerSecond - b.BitsPerSecond); }
        public static BitRate operator *(BitRate a, double factor) { return new BitRate(a.BitsPerSecond * factor); }
        /// <summary>
        /// Division follows double rules, so a zero divisor yields infinity or NaN and does not
        /// throw.
        /// </summary>
        public static BitRate operator /(BitRate a, double divisor) { return new BitRate(a.BitsPerSecond / divisor); }
        public static bool operator <(BitRate a, BitRate b) { return a.BitsPerSecond < b.BitsPerSecond; }
        public static bool operator >(BitRate a, BitRate b) { return a.BitsPerSecond > b.BitsPerSecond; }
        public static bool operator <=(BitRate a, BitRate b) { return a.BitsPerSecond <= b.BitsPerSecond; }
        public static bool operator >=(BitRate a, BitRate b) { return a.BitsPerSecond >= b.BitsPerSecond; }
        public static bool operator ==(BitRate a, BitRate b) { return a.Equals(b); }
        public static bool operator !=(BitRate a, BitRate b) { return !a.Equals(b); }

        /// <summary>
        /// Equality is exact double equality; double.Equals treats NaN as equal to NaN, and so do
        /// the == and != operators above, which call this method.
        /// </summary>
        public bool Equals(BitRate other) { return BitsPerSecond.Equals(other.BitsPerSecond); }
        public override bool Equals(object obj) { return obj is BitRate && Equals((BitRate)obj); }
        public override int GetHashCode() { return BitsPerSecond.GetHashCode(); }
        /// <summary>
        /// double.CompareTo orders NaN below every other value, while the &lt; and &gt; operators
        /// return false whenever NaN is involved.
        /// </summary>
        public int CompareTo(BitRate other) { return BitsPerSecond.CompareTo(other.BitsPerSecond); }

        /// <summary>
        /// Picks the largest unit the value reaches and prints at most two decimals in invariant
        /// culture. Example: 1,500,000 gives "1.5 Mbps", 1234.567 gives "1.23 Kbps", and 999 or any
        /// negative value stays in bps.
        /// </summary>
        public override string ToString()
        {
            if (BitsPerSecond >= 1000000d) return MegabitsPerSecond.ToString("0.##", CultureInfo.InvariantCulture) + " Mbps";
            if (BitsPerSecond >= 1000d) return KilobitsPerSecond.ToString("0.##", CultureInfo.InvariantCulture) + " Kbps";
            return BitsPerSecond.ToString("0.##", CultureInfo.InvariantCulture) + " bps";
        }
    }

    public static class BitRateExtensions
    {
        /// <summary>
        /// An empty sequence sums to a zero rate; a null sequence throws as soon as foreach starts.
        /// </summary>
        public static BitRate Sum(this IEnumerable<BitRate> rates)
        {
            double total = 0;
            foreach (var rate in rates)
            {
                total += rate.BitsPerSecond;
            }
            return new BitRate(total);
        }
    }

    public static class EndPointHelper
    {
        /// <summary>"host:port", with an IPv6 literal host put in brackets.</summary>
        public static void BuildStandardString(string host, int port, out string result)
        {
            IPAddress address;
            // Only a host that parses as IPv6 and is not already bracketed gets wrapped, so "::1"
            // with port 80 gives "[::1]:80", while host names and IPv4 addresses are kept as they
            // are.
            if (IPAddress.TryParse(host, out address) && address.AddressFamily == AddressFamily.InterNetworkV6 && !host.StartsWith("[", StringComparison.Ordinal))
            {
                host = "[" + host + "]";
            }
            result = host + ":" + port.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Splits "host[:port]" ("[v6]:port" for IPv6); the port is 0 when none is given. False when the text is empty or the port is not a number.</summary>
        public static bool SplitAddress(string address, out string host, out int port)
        {
            host = null;
            port = 0;
            if (string.IsNullOrWhiteSpace(address))
                return false;
            address = address.Trim();
            // The last colon is the candidate port separator; the test below decides whether it
            // belongs to an IPv6 address instead.
            int colon = address.LastIndexOf(':');
            bool bracketed = address.StartsWith("[", StringComparison.Ordinal);
            // A bare IPv6 literal has colons but no port.
            if (colon < 0 || (!bracketed && address.IndexOf(':') != colon) || (bracketed && colon < address.IndexOf(']')))
            {
                // No port was found, so the host is returned without brackets and the port stays
                // 0. Examples: "cam1" gives cam1; "fe80::1" (several colons, no brackets) and
                // "[fe80::1]" (last colon before the ']') both give fe80::1.
                host = address.Trim('[', ']');
                return true;
            }
            host = address.Substring(0, colon).Trim('[', ']');
            // Example: "[::1]:554" gives host ::1 and port 554. "cam:abc" still sets host cam but
            // returns false, with the port left at 0 by TryParse.
            return int.TryParse(address.Substring(colon + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out port);
        }
    }
}
