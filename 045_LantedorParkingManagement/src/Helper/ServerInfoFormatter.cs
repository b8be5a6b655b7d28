using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Lantedor.ParkingManagement.Helper
{
    /// <summary>
    /// Formats host information.
    /// </summary>
    public static class ServerInfoFormatter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Returns a string with a format "<IP> (<Hostname>). If string is not an IP address, try to resolve it.
        /// </summary>
        /// <param name="hostNameOrIp">Host name or IP</param>
        /// <param name="wcfPort">Wcf Port</param>
        /// <returns>Returns a string with a format "<IP> (<Hostname>:<WcfPort>)."</returns>
        public static string Format(string hostNameOrIp, int wcfPort)
        {
            return FormatInternal(hostNameOrIp, wcfPort);
        }


        /// <summary>
        /// Returns a string with a format "<IP> (<Hostname>). If string is not an IP address, try to resolve it.
        /// </summary>
        /// <param name="hostNameOrIp">Host name or IP</param>
        /// <returns>Returns a string with a format "<IP> (<Hostname>)."</returns>
        public static string Format(string hostNameOrIp)
        {
            return FormatInternal(hostNameOrIp);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns true if the string passed in parameter is an IPAddress.
        /// </summary>
        /// <param name="ipAddress">String that represents an IP address.</param>
        /// <returns>Returns true if the string is an IPAddress.</returns>
        private static bool IsIpAddress(string ipAddress)
        {
            if (string.IsNullOrEmpty(ipAddress))
            {
                return false;
            }

            IPAddress hostIpAddress;
            return IPAddress.TryParse(ipAddress, out hostIpAddress) &&
                   (hostIpAddress.AddressFamily == AddressFamily.InterNetwork ||
                    hostIpAddress.AddressFamily == AddressFamily.InterNetworkV6);
        }

        private static string GetIpAddress(IPHostEntry hostEntry)
        {
            // IPv4 is preferred over IPv6; an empty address list yields an empty string.
            return hostEntry.AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork)?.ToString()
                ?? hostEntry.AddressList.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetworkV6)?.ToString()
                ?? string.Empty;
        }

        private static string FormatInternal(string hostNameOrIp, int? wcfPort = null)
        {
            // Blank input returns a fixed text without attempting a DNS lookup.
            if (string.IsNullOrWhiteSpace(hostNameOrIp))
            {
                return "Unknown host";
            }

            try
            {
                // This performs a DNS lookup and can block; any failure falls back to the raw
                // input.
                var hostEntry = Dns.GetHostEntry(hostNameOrIp);
                if (hostEntry == null)
                {
                    return hostNameOrIp;
                }

                // An input that is already an IP address is shown as given; otherwise the first
                // resolved address is used, preferring IPv4.
                string ipAddress = IsIpAddress(hostNameOrIp) ? hostNameOrIp : GetIpAddress(hostEntry);
                return $"{ipAddress} ({hostEntry.HostName}){(wcfPort != null ? $":{wcfPort}" : string.Empty)}";
            }
            catch (Exception)
            {
                // Do nothing, 
                // this should never happen, since this method is only called to make UI & trace information more user friendly.
            }

            // Reached only when the lookup threw, so the caller still gets the original input.
            return hostNameOrIp;
        }
        #endregion
    }
}
