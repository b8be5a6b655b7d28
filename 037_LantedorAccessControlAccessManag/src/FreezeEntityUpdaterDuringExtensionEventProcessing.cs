#pragma warning disable CA1062 // Validate arguments of public methods

using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.UnitManagement.Services;
using System;

namespace Lantedor.AccessControl.AccessManager
{
	/// <summary>
	/// De-duplicate proxy data updates by freezing the <see cref="IProxyEntityUpdaterService"/> for all events generated in 
	/// the course of processing a batch of extension events.
	/// </summary>
	public class FreezeEntityUpdaterDuringExtensionEventProcessing : IExtensionsEventBatchAware
	{
		private readonly IFreezable m_proxyEntityUpdater;

		private Guid m_activeTransaction;

		/// <summary>
		/// Primary constuctor.
		/// </summary>
		/// <param name="entityUpdater"><see cref="IProxyEntityUpdaterService"/> to temporarily freeze in the course of processing a batch of events.</param>
		public FreezeEntityUpdaterDuringExtensionEventProcessing(IProxyEntityUpdaterService entityUpdater)
		{
			m_proxyEntityUpdater = entityUpdater as IFreezable ?? new NotFreezable();
		}

		/// <inheritdoc />
		public Guid BegunTransaction()
		{
			var transactionGuid = Guid.NewGuid();
			// Only one transaction is tracked; beginning another replaces the stored guid, so the
			// earlier cookie will then fail to complete.
			m_activeTransaction = transactionGuid;
			m_proxyEntityUpdater.Freeze(transactionGuid, "Event processing service batch");
			return transactionGuid;
		}

		/// <inheritdoc />
		public void CompletedTransaction(Guid cookie)
		{
			// A wrong or repeated cookie throws before Thaw, so the updater stays frozen.
			if (cookie != m_activeTransaction)
				throw new ArgumentException("Cookie does not match active transaction");
			m_proxyEntityUpdater.Thaw(cookie);
			// Reset after thawing so a second completion with the same cookie throws.
			m_activeTransaction = Guid.Empty;
		}

		private class NotFreezable : IFreezable
		{
			public void Freeze(Guid reasonId, string reason)
			{ }

			public void Thaw(Guid reasonId)
			{ }
		}
	}
}
