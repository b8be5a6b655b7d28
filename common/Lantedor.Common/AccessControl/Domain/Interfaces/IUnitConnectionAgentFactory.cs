
namespace Lantedor.AccessControl.Domain.Interfaces
{
    public interface IUnitConnectionAgentFactory
    {
    }
}
