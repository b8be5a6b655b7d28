/*
 * Immutable host and port of the PbP sync server with value equality, so ConfigurationManager
 * reports a change only when either part differs. ToString renders it as host:port.
 */
namespace Lantedor.ParkingManagement.Configuration
{
    public class PbpSyncServerConfiguration
    {
        public string Host { get; }
        public int Port { get; }
        public PbpSyncServerConfiguration(int port, string host)
        {
            Port = port;
            Host = host;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PbpSyncServerConfiguration)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null host hashes as 0; the host hash is then weighted by 397 and XORed with
                // the port.
                return ((Host?.GetHashCode() ?? 0) * 397) ^ Port;
            }
        }

        protected bool Equals(PbpSyncServerConfiguration other)
        {
            // The host comparison is ordinal and case-sensitive, so host names that differ only in
            // case count as different.
            return string.Equals(Host, other.Host) && Port == other.Port;
        }

        public override string ToString()
        {
            // A null host prints as nothing, leaving just ":port", for example ":8080".
            return $"{Host}:{Port}";
        }
    }
}
