
namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    public interface IMainProxyWatch
    {
    }
}
