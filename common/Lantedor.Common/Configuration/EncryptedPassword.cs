namespace Lantedor.Configuration
{
    /// <summary>A password kept in a configuration; empty until one is set.</summary>
    public sealed class EncryptedPassword
    {
        public EncryptedPassword()
            : this(string.Empty)
        {
        }

        public EncryptedPassword(string decryptedPassword)
        {
            DecryptedPassword = decryptedPassword ?? string.Empty;
        }

        public string DecryptedPassword { get; private set; }
    }
}
