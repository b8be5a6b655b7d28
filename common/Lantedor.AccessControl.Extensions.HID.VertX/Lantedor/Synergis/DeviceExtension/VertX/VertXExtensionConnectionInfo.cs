using System.Net;
using Lantedor.Synergis.Common.Interfaces.DeviceExtension;

namespace Lantedor.Synergis.DeviceExtension.VertX
{
    /// <summary>Where and how a VertX unit is reached: its command port, web admin account and the seed its secure channel uses.</summary>
    public class VertXExtensionConnectionInfo : DeviceExtensionConnectionInfo
    {
        public VertXExtensionConnectionInfo(IPEndPoint endPoint, string username, string password, string sharedSeed, string translatedHostIP, bool secureMode)
            : base(endPoint)
        {
            Username = username;
            Password = password;
            SharedSeed = sharedSeed;
            TranslatedHostIP = translatedHostIP;
            SecureMode = secureMode;
        }

        public string Username { get; set; }

        public string Password { get; set; }

        public string SharedSeed { get; set; }

        /// <summary>The host address the unit is to call back on, when a NAT stands between them.</summary>
        public string TranslatedHostIP { get; set; }

        public bool SecureMode { get; set; }

        public override string ToString()
        {
            return $"{EndPoint} as {Username} (secure: {SecureMode})";
        }
    }
}
