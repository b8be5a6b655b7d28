namespace Lantedor.IntrusionDetection.Ddk.AccessControl
{
    /// <summary>
    /// Represents a Credential plugin format.
    /// </summary>
    public interface ICredentialFormat
    {
        /// <summary>
        /// Gets the credential format number of bits.
        /// </summary>
        int BitLength { get; }

        /// <summary>
        /// Gets the Credential type associated with this format.
        /// </summary>
        CredentialType Type { get; }

        /// <summary>
        /// Gets the credential format credential type The raw data.
        /// </summary>
        string RawData { get; }

        /// <summary>
        /// Gets the credential name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the id of this credential format.
        /// </summary>
        System.Guid FormatId { get; }

        /// <summary>
        /// Gets credential format code.
        /// </summary>
        string Code { get; }

        /// <summary>
        /// Serializes a format into string.
        /// </summary>
        /// <returns>Serialized format.</returns>
        string Serialize();
    }
}
