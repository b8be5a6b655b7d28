using Lantedor.Network;
using System.Net;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Some actions with the database after the upgrade as finished 
    /// as it outside the "normal" upgrade process
    /// </summary>
    public class DBIntegrityValidator
    {
        /// <summary>
        /// Execute all the updates that should be done after a version 
        /// by checking if the value before the update is valid
        /// </summary>
        /// <param name="dataAccesss">The data access.</param>
        public static void RunIntegrityValidation(IDataAccess dataAccesss)
        {
            // New post-upgrade checks are added here; each one reads and writes the data itself.
            ValidateLantedorServerPrivateAddresses(dataAccesss);
        }

        /// <summary>
        /// In some cases, a public address can be possibly parse as an address 
        /// and a port during the upgrade. When the upgrade is executed, some of 
        /// those addresses plus port won't be valid. 
        /// This function verify and fixes the addresses affected
        /// </summary>
        /// <param name="dataAccesss"></param>
        private static void ValidateLantedorServerPrivateAddresses(IDataAccess dataAccesss)
        {
            var lantedorServers = dataAccesss.LantedorServer.GetAll();
            foreach (var lantedorServer in lantedorServers)
            {
                string address;
                int port;
                IPAddress validatedIpAddress;
                // Only entries that split into an address plus a nonzero port whose address part
                // parses as an IP are rewritten. Anything else is left exactly as stored.
                if (EndPointHelper.SplitAddress(lantedorServer.PrivateAddresses, out address, out port))
                    if (port != default(int))
                        if (IPAddress.TryParse(address, out validatedIpAddress))
                        {
                            // Moves the port out of the address field, so an entry holding address
                            // and port together ends up as the bare address with the port in
                            // PrivatePort.
                            lantedorServer.PrivateAddresses = address;
                            lantedorServer.PrivatePort = port;
                        }
            }
            // Every server is written back, including those that were not changed.
            dataAccesss.LantedorServer.Update(lantedorServers);
        }
    }
}
