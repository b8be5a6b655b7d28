namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>
    /// The secure-mode cipher an extension hands to its communication client. The extension's own
    /// class fetches the key from the platform's encryption service; the client here keeps it with
    /// the connection parameters.
    /// </summary>
    public interface IVertexCrypto
    {
    }
}
