namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>The watch on the role's main Directory connection: long work keeps it alive.</summary>
    public interface IMainProxyWatch
    {
        void KeepAlive();
    }
}
