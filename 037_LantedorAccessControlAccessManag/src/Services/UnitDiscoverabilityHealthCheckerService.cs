using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.DirectoryProxyBridge.Services;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.AccessManager.Services
{
	/// <summary>
	/// Asks the discovery manager whether each unit's device extension can discover it, and files a
	/// warning report for each unit that cannot.
	/// </summary>
	internal class UnitDiscoverabilityHealthCheckerService : IDisposable
	{
		private readonly EntityHealthService m_entityHealthService;

		private readonly IUnitDiscoveryManager m_unitDiscoveryManager;

		private readonly IUnitRepository m_unitRepository;

		private ILogger m_logger;
		private bool m_disposed;

		public UnitDiscoverabilityHealthCheckerService(
			EntityHealthService entityHealthService, IUnitDiscoveryManager unitDiscoveryManager,
			IUnitRepository unitRepository)
		{
			m_entityHealthService = entityHealthService;
			m_unitDiscoveryManager = unitDiscoveryManager;
			m_unitRepository = unitRepository;
			m_logger = GlobalLogManager.GetClassLogger(typeof(UnitDiscoverabilityHealthCheckerService));
		}

		#region IDisposable implementation

		public void Dispose()
		{
			if (m_disposed)
				return;
			m_logger.SafeDispose();
			m_logger = GlobalLogManager.NullLogger;
			m_disposed = true;
		}

		#endregion

		public void Start()
		{
			Task.Run(async () =>
			{
				// This loop go on with the service.  We won't break it.
				while (!m_disposed)
				{
					// One try block covers the whole pass, and each unit has its own try block so an
					// exception on one unit does not skip the remaining units.
					try
					{
						var units = m_unitRepository.Units.Select(g => m_unitRepository.GetUnitByGuid(g)).Where(u => u != null);

						// For each unit in the list
						foreach (Unit unit in units)
						{
							try
							{
							// State of the discoverability, warning by default
							bool UnitIsDiscoverable = false;

							// For this check we want to initialize the Device extension and ask if that device extension can discover something
							var descriptor =
								Sentinel.DeviceExtension.DeviceExtensionManager.Instance.GetDescriptor(
									unit.Configuration.ExtensionType, unit.Configuration.ExtensionXml);

							DateTime startTime = DateTime.UtcNow;

							UnitIsDiscoverable = m_unitDiscoveryManager.CanDiscover(descriptor, out string reason);

							DateTime endTime = DateTime.UtcNow;

							m_entityHealthService.ProcessEntityHealthReport(new UnitDiscoverabilityTestReport
							{
									EntityGuid = unit.EntityGuid,
									CompletionDateUtc = startTime,
								InitiationDateUtc = endTime,
								Reason = "Unit discoverability checker tick",
								VerificationResults =
									new[] { new UnitDiscoverabilityTestReport.UnitIsDiscoverable(reason ?? string.Empty, VerificationResultItem.WarnIf(!UnitIsDiscoverable)) },
							});
							}
							catch (Exception ex)
							{
								m_logger.TraceInformation(ex, "In unit discoverability checker: {0}", ex.Message);
							}
						}
					}
					catch (ThreadAbortException ex)
					{
						m_logger.TraceDebug(ex, "In unit discoverability checker, thread aborted: {0}", ex.Message);
					}
					catch (Exception ex)
					{
						m_logger.TraceInformation(ex, "In unit discoverability checker: {0}", ex.Message);
					}

					// Wait until the start of the next minute
					await Task.Delay(TimeSpan.FromSeconds(60 - DateTime.UtcNow.Second));
				}
			});
		}
	}
}
