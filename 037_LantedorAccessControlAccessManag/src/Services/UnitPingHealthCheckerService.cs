/*
 * Runs a background loop on the injected thread pool that, about once a minute, pings each unit
 * last known to be reachable by IP address or hostname and files a ping health report for that
 * unit. A ping that does not succeed becomes a warning result. When ping diagnostics are off, the
 * pass removes the ping reports of all units instead. Dispose sets the flag that the loop checks,
 * so the loop stops at the top of its next pass.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Domain.Entities;
using Lantedor.AccessControl.Domain.Interfaces;
using Lantedor.AccessControl.Interfaces.AccessManager;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.AccessControl.DirectoryProxyBridge.Services;

namespace Lantedor.AccessControl.AccessManager.Services
{
	internal class UnitPingHealthCheckerService : IDisposable
	{
		private readonly EntityHealthService m_entityHealthService;

		private readonly IUnitRepository m_unitRepository;
		private readonly IPingDiagnosticsConfig m_pingConfig;
		private readonly IThreadPool m_threadPool;

		/// <summary>
		/// Dispose replaces this with the null logger, so the loop that is still running can keep
		/// logging without touching the disposed logger.
		/// </summary>
		private ILogger m_logger;
		private bool m_disposed;

		public UnitPingHealthCheckerService(
			EntityHealthService entityHealthService, IUnitRepository unitRepository,
			IPingDiagnosticsConfig pingConfig, IThreadPool threadPool)
		{
			m_entityHealthService = entityHealthService;
			m_unitRepository = unitRepository;
			m_pingConfig = pingConfig;
			m_logger = GlobalLogManager.GetClassLogger(typeof(UnitPingHealthCheckerService));
			m_threadPool = threadPool;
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

		private static bool IsPingable(IPAddress ipAddress)
		{
			if (ipAddress == null || ipAddress.Equals(IPAddress.Any) || ipAddress.Equals(IPAddress.Broadcast))
				return false;

			return true;
		}

		/// <summary>
		/// Returns null when the ping succeeds; otherwise returns the reply status name, such as
		/// TimedOut, or the exception message if sending throws.
		/// </summary>
		private static async Task<string> GetPingError(string ipAddress)
		{
			Result result = Result.Failed;
			string replyStatus = string.Empty;

			using (var p = new System.Net.NetworkInformation.Ping())
			{
				try
				{
					var reply = await p.SendPingAsync(ipAddress);
					if (reply != null)
					{
						if (reply.Status == System.Net.NetworkInformation.IPStatus.Success)
							result = Result.Success;
						replyStatus = reply.Status.ToString();
					}
				}
				catch (Exception e)
				{
					replyStatus = e.Message;
				}
			}

			return result == Result.Success ? null : replyStatus;
		}


		public void Start()
		{
			m_threadPool.QueueWorkItem(async () =>
			{
				// This loop go on with the service.  We won't break it.
				while (!m_disposed)
				{
					DateTime atStart = DateTime.UtcNow;
					// Built again on each pass, so units added or removed since the last pass are
					// picked up; GUIDs the repository can no longer resolve are dropped.
					var units = m_unitRepository.Units.Select(g => m_unitRepository.GetUnitByGuid(g)).Where(u => u != null);

					// A missing config counts as disabled.
					if (m_pingConfig?.PingDiagnosticsEnabled ?? false)
					{
						foreach (Unit unit in units)
						{
							// Each unit has its own try block, so an exception on one unit does
							// not stop the rest of the pass.
							try
							{
								UnitState state = unit.State;

									DateTime startTime = DateTime.UtcNow;
								// For units that should be reachable by name or IP
								if (state.LastKnownConnectionInfo is IReachableByIPUnitConnectionInfo)
								{
									m_logger.Debug?.Trace("Considering unit {0}", unit);

									var connInfo = (state.LastKnownConnectionInfo as IReachableByIPUnitConnectionInfo);

									// Get unit address
									string hostAddress = null;
									// Only the first listed address is tried; a hostname is used
									// as given, without the IsPingable check.
									var addressInfo = connInfo.Addresses.FirstOrDefault();
									if (addressInfo != null)
									{
										if (addressInfo is ReachableByIPUnitConnectionInfo.IpAddressUnitConnectionInfo)
										{
											IPAddress address =
												(addressInfo as
													ReachableByIPUnitConnectionInfo.IpAddressUnitConnectionInfo)
												.IPAddress;
											if (IsPingable(address))
												hostAddress = address.ToString();
										}
										else if (addressInfo is ReachableByIPUnitConnectionInfo.HostnameUnitConnectionInfo)
										{
											hostAddress =
												(addressInfo as
													ReachableByIPUnitConnectionInfo.HostnameUnitConnectionInfo).Hostname;
										}
									}

									// Units with no usable address get no report on this pass.
									if (!string.IsNullOrWhiteSpace(hostAddress))
									{
										m_logger.Debug?.Trace("Unit {0} should be reachable at {1}, attempting to ping it", unit, hostAddress);
										var error = await GetPingError(hostAddress);
										// A non-blank error turns the result into a warning and is
										// stored in the item alongside the address.
										m_entityHealthService.ProcessEntityHealthReport(new UnitPingTestReport()
										{
											EntityGuid = unit.EntityGuid,
											CompletionDateUtc = startTime,
											InitiationDateUtc = DateTime.UtcNow,
											SafetyInterval = TimeSpan.FromMinutes(5),
											Reason = "Unit pingability checker tick",
											VerificationResults = new[]
											{
												new UnitPingTestReport.UnitCanBePinged(hostAddress, error, VerificationResultItem.WarnIf(!string.IsNullOrWhiteSpace(error)))
											}
										});
									}
									hostAddress = null;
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
						}
					}
					else
					{
						// Clears earlier ping reports for every unit, so old results do not stay
						// while diagnostics are disabled.
						m_entityHealthService.RemoveReportOfType(m_unitRepository.Units, typeof(UnitPingTestReport));
					}

					var endTime = DateTime.UtcNow;
					var passed = (endTime - atStart).TotalSeconds;
					// Sleeps only for the rest of the minute, counted from the start of the pass:
					// a 12.5 s pass sleeps 47.5 s, and a pass of 60 s or more starts the next one
					// at once.
					var sleepTheRest = 60 - passed;
					if (sleepTheRest > 0)
						await Task.Delay(TimeSpan.FromSeconds(sleepTheRest));
				}
			});
		}
	}
}
