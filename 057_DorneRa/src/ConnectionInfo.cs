/*
 * A COM-visible holder for the address, port, protocol choices and credentials used to reach a
 * unit.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DorneRa
{
    [ComVisible(true)]
    [Guid("1d3a4b38-c84a-4897-8cb0-8531a2a72960")]
    [ClassInterface(ClassInterfaceType.None)]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class ConnectionInfo : IConnectionInfo
    {
        public string IpAddress { get; set; }
        public ushort Port { get; set; }
        public bool IsUsingDigest { get; set; }
        public bool IsHttpSecure { get; set; }
        public string Password { get; set; }
        public string UserName { get; set; }

        public ConnectionInfo()
        {
        }

        /// <summary>
        /// Copies every field from any IConnectionInfo, giving a separate object that later changes
        /// to other do not affect. The argument must not be null.
        /// </summary>
        public ConnectionInfo(IConnectionInfo other)
        {
            IpAddress = other.IpAddress;
            Port = other.Port;
            IsUsingDigest = other.IsUsingDigest;
            IsHttpSecure = other.IsHttpSecure;
            Password = other.Password;
            UserName = other.UserName;
        }
    }
}
