using Lantedor.AccessControl.Credentials;

// Written from its callers (040's credential status report, 039's manual credential entry): a keypad PIN credential.
namespace Lantedor.Sentinel.Credentials
{
    public class TKeypad : ICredential
    {
        public TKeypad(string code)
        {
            Code = code;
        }

        public string Code { get; private set; }

        /// <summary>A PIN is known by its code.</summary>
        public string UniqueID => Code;

        public override string ToString()
        {
            return Code;
        }

        public Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType => Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType.Keypad;
    }
}
