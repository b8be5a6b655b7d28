namespace Lantedor.Synergis.Services
{
    /// <summary>The platform service ("VertXEncryptionService") that keeps the key of the units' secure channel.</summary>
    public interface IVertXEncryption
    {
        /// <summary>The key for a unit, from the message that names it and the unit's shared seed.</summary>
        byte[] GetKey(string message, string seed);

        byte[] EncryptSecure(byte[] message, byte[] key);

        byte[] DecryptSecure(byte[] message, byte[] key);
    }
}
