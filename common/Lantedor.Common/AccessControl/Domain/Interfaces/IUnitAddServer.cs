
namespace Lantedor.AccessControl.Domain.Interfaces
{
    public interface IUnitAddServer
    {
    }
}
