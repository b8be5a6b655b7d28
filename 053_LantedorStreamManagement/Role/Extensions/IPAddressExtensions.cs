/*
 * Reads addresses as unsigned big-endian byte strings. CompareTo orders them, IncrementsBy and
 * Decrements step them with carry and borrow across bytes, and CountBetween measures the distance
 * clamped to the int range. The subnet lookup relies on CompareTo for its inclusive range test.
 */
using System;
using System.Net;

namespace Lantedor.StreamManagement.Role.Extensions
{
    /// <summary>IP addresses read as unsigned big-endian numbers: ordered, counted and stepped.</summary>
    public static class IPAddressExtensions
    {
        public static int CompareTo(this IPAddress first, IPAddress other)
        {
            byte[] a = first.GetAddressBytes();
            byte[] b = other.GetAddressBytes();
            // Addresses of different lengths are ordered by length, so an IPv4 address (4 bytes)
            // always sorts before an IPv6 one (16 bytes).
            if (a.Length != b.Length)
                return a.Length.CompareTo(b.Length);
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return a[i].CompareTo(b[i]);
            }
            return 0;
        }

        public static IPAddress IncrementsBy(this IPAddress address, uint count)
        {
            byte[] bytes = address.GetAddressBytes();
            ulong carry = count;
            for (int i = bytes.Length - 1; i >= 0 && carry != 0; i--)
            {
                ulong sum = bytes[i] + (carry & 0xFF);
                bytes[i] = (byte)sum;
                carry = (carry >> 8) + (sum >> 8);
            }
            return new IPAddress(bytes);
        }

        public static IPAddress Decrements(this IPAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            for (int i = bytes.Length - 1; i >= 0; i--)
            {
                if (bytes[i]-- != 0)
                    break;
            }
            return new IPAddress(bytes);
        }

        /// <summary>How many steps lead from this address to the other (0 when they are equal).</summary>
        public static int CountBetween(this IPAddress first, IPAddress other)
        {
            byte[] a = first.GetAddressBytes();
            byte[] b = other.GetAddressBytes();
            long difference = 0;
            for (int i = 0; i < a.Length; i++)
            {
                difference = difference * 256 + (b[i] - a[i]);
                if (Math.Abs(difference) > int.MaxValue)
                    return difference > 0 ? int.MaxValue : int.MinValue;
            }
            return (int)difference;
        }
    }
}
