/*
 * Small shared helpers: timeouts for tasks, clearing and disposing a held resource, grouping a
 * sequence into lists by key, and computing IPv4 broadcast addresses for local interfaces. The
 * methods are independent and share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.Utils
{
    public static class Helpers
    {
        public static async Task<T> WithTimeout<T>(this Task<T> t, TimeSpan timeout, string details)
        {
            // The delay starts when the method is called, and on timeout t is not cancelled and
            // keeps running. When t wins, Result does not block, but a faulted t throws an
            // AggregateException wrapping its error.
            var timeoutTask = Task.Delay(timeout);
            if (await Task.WhenAny(t, timeoutTask) == timeoutTask)
            {
                throw new TimeoutException("Timeout: " + details);
            }
            return t.Result;
        }

        public static async Task WithTimeout(this Task t, TimeSpan timeout, string details)
        {
            var timeoutTask = Task.Delay(timeout);
            // t is awaited once it has completed, so a faulted or cancelled t rethrows its
            // original exception.
            if (await Task.WhenAny(t, timeoutTask) == timeoutTask)
            {
                throw new TimeoutException("Timeout: " + details);
            }
            await t;
        }

        public static void disposeAndClear(ref IDisposable res)
        {
            // The reference is cleared before Dispose runs, so the variable is already null even
            // if Dispose throws.
            var tmp = res;
            res = null;
            if (tmp != null)
                tmp.Dispose();
        }

        /// <summary>
        /// Items keep their input order within each list. If proj returns null for a reference-type
        /// key, the dictionary throws ArgumentNullException.
        /// </summary>
        public static IDictionary<K, List<V>> GroupBy<K,V>(IEnumerable<V> xs, Func<V, K> proj)
        {
            var res = new Dictionary<K, List<V>>();
            foreach(var x in xs)
            {
                List<V> v;
                K k = proj(x);
                if (!res.TryGetValue(k, out v))
                {
                    res[k] = new List<V>() { x };
                }
                else
                {
                    v.Add(x);
                }
            }
            return res;
        }

        static IPAddress GetBroadcastAddress(UnicastIPAddressInformation intf)
        {
            byte[] ipAdressBytes = intf.Address.GetAddressBytes();
            byte[] subnetMaskBytes = intf.IPv4Mask.GetAddressBytes();

            return new IPAddress(ipAdressBytes.Zip(subnetMaskBytes, (i, m) => (byte)(i | ~m))
                .ToArray());
        }

        public static IEnumerable<IPAddress> GetAllBroadcasts()
        {
            foreach(var nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                IPInterfaceProperties properties = nic.GetIPProperties();
                foreach (var ip in properties.UnicastAddresses)
                {
                    if (ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        yield return GetBroadcastAddress(ip);
                    }
                }
            }
        }
    }
}
