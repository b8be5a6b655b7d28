using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using MicroOrm.Pocos.SqlGenerator;

namespace Lantedor.ParkingManagement.Database.Repository
{
    /// <summary>
    /// Lets implementors abstract the specifics of the underlying DB.
    /// </summary>
    public interface IRepository<TEntity> where TEntity : BaseModel
    {
        /// <summary>
        /// Gets or sets the database transaction to use in this repository.
        /// </summary>
        IDbTransaction Transaction { get; set; }

        /// <summary>
        /// Asynchronously add an entity to the database.
        /// </summary>
        /// <param name="entity">Entity to be persisted.</param>
        Task AddAsync(TEntity entity);

        /// <summary>
        /// Asynchronously add entities to the database.
        /// </summary>
        /// <param name="entities">Entities to be persisted.</param>
        Task AddAsync(IEnumerable<TEntity> entities);

        /// <summary>
        /// Gets an entity from the database.
        /// </summary>
        /// <param name="id">The id for the entity to retrieve.</param>
        /// <returns>The entity with the requested id.</returns>
        Task<TEntity> GetAsync(Guid id);

        /// <summary>
        /// Gets all rows, or at most rowCount rows when it is given.
        /// </summary>
        Task<IEnumerable<TEntity>> GetAllAsync(int? rowCount = null);

        /// <summary>
        /// Asynchronously remove an entity from the database.
        /// </summary>
        /// <param name="id">The id for the entity to remove.</param>
        Task RemoveAsync(Guid id);

        /// <summary>
        /// Asynchronously remove entities from the database.
        /// </summary>
        /// <param name="ids">The ids for the entities to remove.</param>
        Task RemoveAsync(IEnumerable<Guid> ids);

        /// <summary>
        /// Asynchronously update an entity in the database. The corresponding entity must already exist in the database, otherwise an exception is thrown.
        /// </summary>
        /// <param name="entity">Entity to be updated.</param>
        Task UpdateAsync(TEntity entity);
    }
}
