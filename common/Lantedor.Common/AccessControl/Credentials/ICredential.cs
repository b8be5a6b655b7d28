namespace Lantedor.AccessControl.Credentials
{
    /// <summary>A credential presented at a reader.</summary>
    public interface ICredential
    {
        /// <summary>The credential's id as units know it, in text (039's pages find a credential's duplicates by it).</summary>
        string UniqueID { get; }

        /// <summary>How the credential is presented (a card, a PIN, a plate, raw Wiegand bits).</summary>
        Lantedor.Sentinel.Common.Interfaces.Credentials.CredentialType CredentialType { get; }
    }
}
