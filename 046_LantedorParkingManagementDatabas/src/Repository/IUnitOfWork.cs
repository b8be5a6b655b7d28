using System;
using Lantedor.ParkingManagement.Database.Repository;

namespace Lantedor.ParkingManagement.Database.Repository
{
    /// <summary>
    /// Lets implementors abstract the specifics of the underlying DB.
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Gets the repository of the specified type.
        /// </summary>
        /// <typeparam name="TModel">Model type.</typeparam>
        /// <returns>Repository of specified type.</returns>
        IRepository<TModel> GetGenericRepository<TModel>() where TModel : BaseModel, new();

        /// <summary>
        /// Gets the specific repository using the specified type.
        /// </summary>
        /// <typeparam name="TModel">Model type.</typeparam>
        /// <typeparam name="TInterface">Interface type.</typeparam>
        /// <typeparam name="TSpecific">Specific type.</typeparam>
        /// <returns>Repository of specified type.</returns>
        TInterface GetSpecificRepository<TModel, TInterface, TSpecific>()
            where TModel : BaseModel, new()
            where TInterface : IRepository<TModel>
            where TSpecific : Repository<TModel>, TInterface, new();

        /// <summary>
        /// Commits all operations done through the repositories
        /// Not all operations (queries) require this method to be implemented
        /// </summary>
        void Commit();
    }
}
