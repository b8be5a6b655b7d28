namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>
    /// The secure-mode cipher an extension hands to its communication client (the extension's own
    /// class fetches the key from the platform's encryption service).
    /// </summary>
    public interface IVertexCrypto
    {
    }
}
