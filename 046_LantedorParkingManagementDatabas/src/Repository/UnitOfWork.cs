/*
 * Wraps a connection and one current transaction, and hands that transaction to the repositories
 * it creates so their work is committed together. Commit ends the current transaction and begins a
 * new one on the same connection, so the object stays usable until Dispose. Dispose releases the
 * transaction and then the connection, only once.
 */
using System;
using System.Data;

namespace Lantedor.ParkingManagement.Database.Repository
{
	public class UnitOfWork : IUnitOfWork
	{
		public UnitOfWork(IDbConnection connection)
		{
			m_connection = connection;
			// The connection must already be open for BeginTransaction to succeed.
			m_transaction = m_connection.BeginTransaction();
		}

		public UnitOfWork(IDbConnection connection, IDbTransaction transaction)
		{
			m_connection = connection;
			m_transaction = transaction;
		}

		public void Dispose()
		{
			if (m_disposed)
				return;

			m_transaction?.Dispose();
			m_connection?.Dispose();
			m_disposed = true;
		}

		public void Commit()
		{
			try
			{
				// A transaction whose Connection is null is not committed.
				if (m_transaction.Connection != null)
				{
					m_transaction.Commit();
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.Message);
				// On failure the transaction is rolled back and the exception rethrown, but the
				// finally block still replaces the transaction.
				m_transaction.Rollback();
				throw;
			}
			finally
			{
				m_transaction.Dispose();
				// Repositories created earlier keep the previous transaction object, so obtain new
				// ones after Commit.
				m_transaction = m_connection.BeginTransaction();
			}
		}

		public IRepository<TModel> GetGenericRepository<TModel>() where TModel : BaseModel, new()
		{
			return new Repository<TModel>(m_transaction);
		}

		public TInterface GetSpecificRepository<TModel, TInterface, TSpecific>() where TModel : BaseModel, new()
			where TInterface : IRepository<TModel>
			where TSpecific : Repository<TModel>, TInterface, new()
		{
			// Activator picks the TSpecific constructor that accepts the transaction argument.
			return (TInterface) Activator.CreateInstance(typeof (TSpecific), m_transaction);
		}

		private readonly IDbConnection m_connection;
		private bool m_disposed;
		private IDbTransaction m_transaction;
	}
}
