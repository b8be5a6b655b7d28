using System.Net;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.VertXInfo
{
    /// <summary>A VertX unit to enrol: its endpoint, MAC address, web admin account, the seed of its secure channel,
    /// the host address it calls back on through a NAT, and whether it runs in secure mode (039's enroller reads and copies it).</summary>
    public class VertXAddUnitInfo : AddUnitInfo
    {
        public VertXAddUnitInfo(IPEndPoint unitEndpoint, string macAddress, string username, string password, string sharedSeed, string translatedHostIP, bool secureMode)
        {
            UnitEndpoint = unitEndpoint;
            MacAddress = macAddress;
            Username = username;
            Password = password;
            SharedSeed = sharedSeed;
            TranslatedHostIP = translatedHostIP;
            SecureMode = secureMode;
            if (unitEndpoint != null)
            {
                Address = unitEndpoint.Address.ToString();
                Port = unitEndpoint.Port;
            }
        }

        public IPEndPoint UnitEndpoint { get; private set; }
        public string MacAddress { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        public string SharedSeed { get; private set; }
        public string TranslatedHostIP { get; private set; }
        public bool SecureMode { get; private set; }
    }
}
