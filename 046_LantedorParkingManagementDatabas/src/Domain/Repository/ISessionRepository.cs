using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
    /// <summary>
    /// Represents a repository of <see cref="Session"/>.
    /// </summary>
    public interface ISessionRepository : IRepository<Session>
    {
        /// <summary>
        /// Gets all sessions matching the filters
        /// Internal
        /// </summary>
        /// <param name="filters">Filters matching sessions.</param>
        /// <returns>All sessions matching the filters.</returns>
        Task<IEnumerable<Session>> GetAsync(SessionQuery filters);

        /// <summary>
        /// Gets one session by its id.
        /// </summary>
        Task<Session> GetAsync(Guid sessionId);
        /// <summary>
        /// Gets several sessions at once by their ids.
        /// </summary>
        Task<IEnumerable<Session>> GetAsync(IEnumerable<Guid> sessionIds);

        /// <summary>
        /// Updates the RuleId of the session
        /// </summary>
        /// <param name="sessionId">The session id to update.</param>
        /// <param name="ruleId">The rule id to update.</param>
        /// <returns>The task.</returns>
        Task<int> UpdateRuleAsync(Guid sessionId, Guid ruleId);
    }
}
