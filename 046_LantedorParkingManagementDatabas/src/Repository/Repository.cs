/*
 * Generic Dapper data access for any BaseModel entity, with every statement run on the connection
 * of the transaction it is given. SQL text comes from a SqlGeneratorExtension built for the entity
 * type and reached by reflection through method names, so GenerateSql and GenerateValues depend on
 * those public names and argument lists. Inserts read the generated Guid keys back from the query
 * results and write them onto the entities. Bulk inserts put literal values into the SQL, while
 * the other methods bind parameters through Dapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.ParkingManagement.Database.SqlGenerator;
using MicroOrm.Pocos.SqlGenerator;

namespace Lantedor.ParkingManagement.Database.Repository
{
    public class Repository<TEntity> : IRepository<TEntity> where TEntity : BaseModel, new()
    {
        /// <summary>
        /// Declared as the interface but always created as SqlGeneratorExtension&lt;TEntity&gt;,
        /// which the TableName cast relies on.
        /// </summary>
        protected readonly ISqlGenerator<TEntity> m_sqlGenerator;
        private readonly Type m_sqlGeneratorType;
        private static readonly int QueryTimeout;

        protected readonly IInstanceLogger m_logger;

        public IDbTransaction Transaction { get; set; }

        /// <summary>
        /// Transaction must be set and attached to a connection before any query, since every call
        /// reads the connection from it.
        /// </summary>
        protected IDbConnection Connection => Transaction.Connection;

        protected string TableName => ((SqlGeneratorExtension<TEntity>)m_sqlGenerator).TableName;

        /// <summary>
        /// Redirect class to handle DateTime conversion explicitly.
        /// </summary>
        static Repository()
        {
            // Dapper's type map is process-wide, so every DateTime sent through Dapper goes as
            // DATETIME2, not only this repository's; the mapping is applied again for each closed
            // TEntity type.
            SqlMapper.AddTypeMap(typeof(DateTime), DbType.DateTime2);
            SqlMapper.AddTypeMap(typeof(DateTime?), DbType.DateTime2);

            // 5 minutes gives 300, in seconds, the unit that Dapper's commandTimeout takes.
            QueryTimeout = (int)TimeSpan.FromMinutes(5).TotalSeconds;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Repository{TEntity}"/> class.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        public Repository(IDbTransaction transaction)
        {
            Transaction = transaction;
            m_sqlGeneratorType = typeof(SqlGeneratorExtension<>).MakeGenericType(typeof(TEntity));
            m_sqlGenerator = (ISqlGenerator<TEntity>)Activator.CreateInstance(m_sqlGeneratorType);
            m_logger = LoggerFactory.Build(this);
        }

        /// <summary>
        /// Adds the entities.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <returns></returns>
        public virtual async Task AddAsync(IEnumerable<TEntity> entities)
        {
            string sql = GenerateSql("GetInsertBulk", null);
            Console.WriteLine("Repository.AddAsync (bulk): " + sql);

            // Materialised once, so the input is enumerated only once and can be indexed when ids
            // are assigned.
            var entitiesList = (entities as IList<TEntity>) ?? entities.ToList();
            sql = sql.Replace("@VALUES", GenerateValues(entitiesList));
            // No parameters are passed because the values are inlined, and the returned rows come
            // from SELECT Id FROM @NEWIDS.
            IEnumerable<Guid> guids = await Connection.QueryAsync<Guid>(sql, null, Transaction);
            var guidList = (guids as IList<Guid>) ?? guids.ToList();
            // Ids are matched by position: the first returned Guid goes to entity 0, the second to
            // entity 1, and so on.
            for (int i = 0; i < entitiesList.Count; i++)
            {
                entitiesList.ElementAt(i).Id = guidList.ElementAt(i);
            }
        }

        /// <summary>
        /// Adds the entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public virtual async Task AddAsync(TEntity entity)
        {
            string sql = GenerateSql("GetInsert", null);
            Console.WriteLine("Repository.AddAsync: " + sql);

            // The entity itself is the parameter object, so each @PropertyName in the INSERT binds
            // to that property.
            var guids = await Connection.QueryAsync<Guid>(sql, entity, Transaction);
            var guidList = (guids as IList<Guid>) ?? guids.ToList();

            entity.Id = guidList.ElementAt(0);
        }

        /// <summary>
        /// Gets all entities.
        /// </summary>
        /// <returns>
        /// An <see cref="IEnumerable{TEntity}" />.
        /// </returns>
        public virtual async Task<IEnumerable<TEntity>> GetAllAsync(int? rowCount = null)
        {
            var sql = GenerateSql("GetSelect", new object[] { new { }, rowCount });
            Console.WriteLine("Repository.GetAllAsync: " + sql);

            return await Connection.QueryAsync<TEntity>(sql, null, Transaction);
        }

        /// <summary>
        /// Gets the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>
        /// An <see cref="TEntity" />.
        /// </returns>
        public virtual async Task<TEntity> GetAsync(Guid id)
        {
            // The same { Id } shape builds the filter here and binds @Id below, so the property
            // must be named Id in both places.
            string sql = GenerateSql("GetSelect", new object[] { new { Id = id }, null });
            Console.WriteLine("Repository.GetAsync: " + sql);

            // Dapper returns null when no row matches and throws when more than one row comes
            // back.
            return await Connection.QuerySingleOrDefaultAsync<TEntity>(sql, new { Id = id }, Transaction);
        }

        /// <summary>
        /// Removes the specified identifier.
        /// </summary>
        /// <param name="id">The identifier.</param>
        public virtual async Task RemoveAsync(Guid id)
        {
            var sql = GenerateSql("GetDelete", null);
            Console.WriteLine("Repository.RemoveAsync: " + sql);

            await Connection.ExecuteAsync(sql, new { Id = id }, Transaction);
        }

        /// <summary>
        /// Removes the specified identifiers.
        /// </summary>
        /// <param name="ids">The identifiers.</param>
        /// <returns></returns>
        public virtual async Task RemoveAsync(IEnumerable<Guid> ids)
        {
            var sql = GenerateSql("GetDeleteBulk", null);
            Console.WriteLine("Repository.RemoveAsync (bulk): " + sql);

            // Dapper expands an enumerable bound to IN @Id into one parameter per Guid, which fits
            // the IN @Id text that GetDeleteBulk writes.
            await Connection.ExecuteAsync(sql, new { Id = ids }, Transaction);
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns></returns>
        public virtual async Task UpdateAsync(TEntity entity)
        {
            var sql = GenerateSql("GetUpdate", null);
            Console.WriteLine("Repository.UpdateAsync: " + sql);
        }

        /// <summary>
        /// Generates the SQL.
        /// </summary>
        /// <param name="methodName">Name of the method.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected string GenerateSql(string methodName, object[] parameters)
        {
            // Invoke passes the array positionally, and exceptions thrown by the generator arrive
            // wrapped in TargetInvocationException.
            return (string)m_sqlGeneratorType.GetMethod(methodName).Invoke(m_sqlGenerator, parameters);
        }

        /// <summary>
        /// Generates the values.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <returns></returns>
        protected string GenerateValues(IEnumerable<TEntity> entities)
        {
            return (string)m_sqlGeneratorType.GetMethod("GetValues").Invoke(m_sqlGenerator, new object[] { entities });
        }

        /// <summary>
        /// Runs the query async.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql">The SQL.</param>
        /// <param name="param">The parameter.</param>
        /// <returns></returns>
        protected virtual async Task<IEnumerable<T>> RunQueryAsync<T>(string sql, object param)
        {
            try
            {
                m_logger.Debug?.Trace($"{typeof(TEntity).Name} Repository: {sql}");
                // This path alone applies the 300-second timeout and logs the SQL, and it logs
                // only when the debug level is enabled.
                return await Connection.QueryAsync<T>(sql, param, Transaction, QueryTimeout);
            }
            catch (Exception ex)
            {
                m_logger.Error?.Trace(ex, $"{GetType().Name} error running query");
                // throw; rethrows the original exception with its stack trace after it has been
                // logged.
                throw;
            }
        }
    }
}
