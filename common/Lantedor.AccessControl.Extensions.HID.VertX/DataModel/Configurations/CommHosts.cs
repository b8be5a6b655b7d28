/*
 * Keeps the reporting hosts as an ordered list of Host records, each parsed from one
 * comma-separated value under a key that starts with "Host". Read rebuilds the list from those
 * keys. Write numbers the list again from Host1, so a host's key follows its list position, not
 * the key it was read from.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>The hosts the unit reports to (CommHosts): "id,retries,timeout,user,password,host,port kind,key,seed" a host.</summary>
    public class CommHosts : ConfigFileBase
    {
        public class Host
        {
            public Host(int id, int retries, int timeout, string user, string password, string hostName, int portKind, string key, string sharedSeed)
            {
                Id = id;
                Retries = retries;
                Timeout = timeout;
                User = user;
                Password = password;
                HostName = hostName;
                PortKind = portKind;
                Key = key;
                SharedSeed = sharedSeed;
            }

            public int Id { get; private set; }
            public int Retries { get; private set; }
            public int Timeout { get; private set; }
            public string User { get; private set; }
            public string Password { get; private set; }
            public string HostName { get; private set; }
            public int PortKind { get; private set; }
            public string Key { get; private set; }
            public string SharedSeed { get; private set; }

            /// <summary>
            /// Writes the nine fields in the order Parse reads them, so ToString and Parse
            /// round-trip. Nothing quotes the fields, so none may contain a comma.
            /// </summary>
            public override string ToString()
            {
                return string.Join(",", Id, Retries, Timeout, User, Password, HostName, PortKind, Key, SharedSeed);
            }

            public static Host Parse(string text)
            {
                var f = text.Split(',');
                // Needs at least eight fields, or indexing throws. A non-numeric id, retry count,
                // timeout or port kind makes int.Parse throw. A missing ninth field gives an empty
                // seed, as in "1,3,30,u,p,h,2,k".
                return new Host(int.Parse(f[0]), int.Parse(f[1]), int.Parse(f[2]), f[3], f[4], f[5], int.Parse(f[6]), f[7], f.Length > 8 ? f[8] : string.Empty);
            }
        }

        public CommHosts(ConfigurationManagerBase configManager)
            : base(configManager, "/mnt/flash/TaskConfig/CommHosts", Common.Enumerations.GatewayTask.TCP_SOCKET_MONITOR)
        {
            Hosts = new List<Host>();
        }

        public List<Host> Hosts { get; private set; }

        protected override void Read(IDictionary<string, string> values)
        {
            // Keys are sorted as text, so Host1, Host10 and Host2 come in that order. A value that
            // fails to parse throws out of Read.
            Hosts = values.Keys.Where(k => k.StartsWith("Host")).OrderBy(k => k).Select(k => Host.Parse(values[k])).ToList();
        }

        protected override IEnumerable<KeyValuePair<string, string>> Write()
        {
            return Hosts.Select((h, i) => Pair("Host" + (i + 1), h));
        }
    }
}
