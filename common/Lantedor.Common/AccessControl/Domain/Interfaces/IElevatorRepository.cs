
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The elevators of the role's units.</summary>
    public interface IElevatorRepository
    {
    }
}
