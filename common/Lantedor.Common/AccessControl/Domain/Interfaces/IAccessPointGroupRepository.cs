using System;
using System.Threading.Tasks;
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The access point groups of the role, whatever their kind.</summary>
    public interface IAccessPointGroupRepository
    {
        /// <summary>The group of the id, without taking the repositories' locks; null when none has it.</summary>
        IAccessPointGroup GetAccessPointGroupByGuidUnsafe(Guid guid);
        Task<IAccessPointGroup> GetAccessPointGroupByGuid(Guid guid);
    }
}
