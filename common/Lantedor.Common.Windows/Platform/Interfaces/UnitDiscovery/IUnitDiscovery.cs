// Written from its callers in 054 (the initial configuration wizard's camera security): a manufacturer's discovery of
// units on the network, which logs on to the units it finds with the credentials given.
using System.Security;

namespace Lantedor.Platform.Interfaces.UnitDiscovery
{
    public interface IUnitDiscovery
    {
        /// <summary>The user and password the discovery logs on to the units with, and whether it reaches them over HTTPS.</summary>
        void ChangeUsernameAndPassword(string username, SecureString password, bool usesHttps);

        /// <summary>The same with the password as typed (039's initial configuration page for access-control units).</summary>
        void ChangeUsernameAndPassword(string username, string password, bool usesHttps);
    }
}
