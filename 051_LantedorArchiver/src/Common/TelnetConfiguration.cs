// Written from its callers (OmnicastArchiverConfig, GxArchiverConfig): the recording engine's
// telnet console settings.
using System;
using Lantedor.Configuration;

namespace Lantedor.Archiver.Common
{
    /// <summary>Whether the engine's telnet console is on, its port, password and greeting; equal when all four are.</summary>
    [Serializable]
    public class TelnetConfiguration : IEquatable<TelnetConfiguration>
    {
        public TelnetConfiguration()
        {
            TelnetEncryptedPassword = new EncryptedPassword();
            GreetingMessage = string.Empty;
        }

        public bool Enabled { get; set; }
        public int Port { get; set; }
        public EncryptedPassword TelnetEncryptedPassword { get; set; }
        public string GreetingMessage { get; set; }

        public bool Equals(TelnetConfiguration other)
        {
            return other != null && Enabled == other.Enabled && Port == other.Port && GreetingMessage == other.GreetingMessage &&
                   (TelnetEncryptedPassword == null ? other.TelnetEncryptedPassword == null
                       : other.TelnetEncryptedPassword != null && TelnetEncryptedPassword.DecryptedPassword == other.TelnetEncryptedPassword.DecryptedPassword);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TelnetConfiguration);
        }

        public override int GetHashCode()
        {
            return Port ^ (Enabled ? 1 : 0);
        }
    }
}
