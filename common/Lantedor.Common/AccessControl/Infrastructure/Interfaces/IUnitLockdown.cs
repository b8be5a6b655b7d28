
namespace Lantedor.AccessControl.Infrastructure.Interfaces
{
    /// <summary>Puts units in lockdown and takes them out of it.</summary>
    public interface IUnitLockdown
    {
    }
}
