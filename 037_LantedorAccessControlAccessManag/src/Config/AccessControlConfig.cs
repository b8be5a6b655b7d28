using Lantedor.Configuration;
using Lantedor.Synergis.Common.Enumerations;
using System;

namespace Lantedor.AccessControl.AccessManager.Config
{
	/// <summary>
	/// Configuration container for general access control configuration.
	/// </summary>
	[ConfigurationClass(DefaultName = "general")]
	public class AccessControlGeneralConfig
	{
		/// <summary>
		/// Gets or sets the default value for the custom event master role guid
		/// </summary>
		[ConfigurationProperty(Name = "customEventMasterRole", DefaultValue = "{00000000-0000-0000-0000-000000000000}", IsRequired = false)]
		public Guid CustomEventMasterRole { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether we try to connect to directory to get the first available Access Manager role
		/// </summary>
		[ConfigurationProperty(Name = "alternateAccessManagerRoleReconnection", DefaultValue = "false", IsRequired = false)]
		public bool AlternateAccessManagerRoleReconnection { get; set; }

		/// <summary>
		/// Gets or sets the access manager accessRequestThread timeout
		/// </summary>
		[ConfigurationProperty(Name = "accessRequestThreadTimeout", DefaultValue = "0:3:0", IsRequired = false)]
		public TimeSpan AccessRequestThreadTimeout { get; set; }

		/// <summary>
		/// Gets or sets the length of time a DoorOpenLock is used to keep a relay active.
		/// </summary>
		[ConfigurationProperty(Name = "doorOpenLockActiveInterval", DefaultValue = "0.0:0:0.5000000", IsRequired = false)]
		public TimeSpan DoorOpenLockActiveInterval { get; set; }

		/// <summary>
		/// Gets or sets the amount of time to wait after the AM is loaded until entity warnings are dispatched on area configuration change.
		/// </summary>
		[ConfigurationProperty(Name = "initialAreaWarningDelay", DefaultValue = "0:5:0", IsRequired = false)]
		public TimeSpan InitialAreaWarningDelay { get; set; }


		/// <summary>
		/// Gets or sets the amount of time to wait between each batch of alerts. This prevents a flood of alerts.
		/// </summary>
		[ConfigurationProperty(Name = "entityWarningBootBackoff", DefaultValue = "0:1:30", IsRequired = false)]
		public TimeSpan EntityWarningBootBackoff { get; set; }

		/// <summary>
		/// Gets or sets the access manager main thread timeout
		/// </summary>
		[ConfigurationProperty(Name = "MainThreadTimeout", DefaultValue = "0:1:30", IsRequired = false)]
		public TimeSpan MainThreadTimeout { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether we enable mixed mode unlock calculation.
		/// </summary>
		[ConfigurationProperty(Name = "enableMixedModeAccessValidation", DefaultValue = true, IsRequired = false)]
		public bool EnableMixedModeAccessValidation { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the unit's state should be saved. Default value is false.
		/// </summary>
		[ConfigurationProperty(Name = "SaveUnitState", DefaultValue = false, IsRequired = false)]
		public bool SaveUnitState { get; set; }

		/// <summary>
		/// Gets or sets the time span to consider Rex (input monitoring area) still active.
		/// If Rex is still active, any unlock request will not trigger an Egress Event.
		/// </summary>
		[ConfigurationProperty(Name = "ConsiderRexActiveTimespan", DefaultValue = "0:0:05", IsRequired = false)]
		public TimeSpan ConsiderRexActiveTimespan { get; set; }

		/// <summary>
		/// Gets or sets the reconnection timeout
		/// </summary>
		[ConfigurationProperty(Name = "reconnectionTimeout", DefaultValue = "00:00:30", IsRequired = false)]
		public TimeSpan ReconnectionTimeout { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the zone verification system should be disabled at AccessManagerRole startup.
		/// Default value is False.
		/// If this setting is in DirectoryManager.exe.config as well, the value in DirectoryManager.exe.config is used.
		/// </summary>
		[ConfigurationProperty(Name = "DisableStartupZoneVerification", DefaultValue = false, IsRequired = false)]
		public bool DisableStartupZoneVerification { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the AccessManagerRole should use System Thread Pool.
		/// Default value is False, which means that the AccessManagerRole will not be using the System Thread Pool.
		/// </summary>
		[ConfigurationProperty(Name = "UseSystemThreadPool", DefaultValue = false, IsRequired = false)]
		public bool UseSystemThreadPool { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether we try to log every time the work it about to be happening before a KeepAlive command is sent to an AM.
		/// </summary>
		[ConfigurationProperty(Name = "logWorkBeforeAccessManagerRoleSendsKeepAlive", DefaultValue = false, IsRequired = false)]
		public bool LogWorkBeforeAccessManagerRoleSendsKeepAlive { get; set; }

		/// <summary>
		/// Gets or sets the MaximumDelayToAcceptAManualOpenDoor
		/// </summary>
		[ConfigurationProperty(Name = "MaximumDelayToAcceptAManualOpenDoor", DefaultValue = "0:0:0", IsRequired = false)]
		public TimeSpan MaximumDelayToAcceptAManualOpenDoor { get; set; }

		/// <summary>
		/// Gets or sets the default offline synchronization mode when creating a new access unit
		/// </summary>
		[ConfigurationProperty(Name = "offlineSynchronizationModeOnUnitCreation", DefaultValue = OfflineSynchronizationMode.ProvisionOnReconnect, IsRequired = false)]
		public OfflineSynchronizationMode OfflineSynchronizationModeOnUnitCreation { get; set; }

		/// <summary>
		/// Gets or sets when to cut TCP connectiosn between AM and Access Control units.
		/// </summary>
		[ConfigurationProperty(Name = "cutTcpConnectionsToUnit", DefaultValue = CutTcpConnections.AfterTimeout, IsRequired = false)]
		public CutTcpConnections CutTcpConnections { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether SMC devices that are no longer enrolled with Directory should be removed.
		/// </summary>
		[ConfigurationProperty(Name = "CleanupRemovedSMCDevices", DefaultValue = true, IsRequired = false)]
		public bool CleanupRemovedSMCDevices { get; set; }

		/// <summary>
		/// Gets or sets the number of parallel functions the Access Manager will execute
		/// This is a Thread Pool, since it is used multiple times throughout the code.
		/// Rather than having 40 threads running related works independently,
		/// a thread pool will save memory.
		/// This really is a 'soft limit'; the code will decide if it should use more or less
		/// than this.
		/// Units in 'maximum unit connection thread pool size' do not count towards this.
		/// Additionally, this will not limit work items allocated to the environment thread pool
		/// (didn't want to risk an arbitrary large and intensive change).
		/// </summary>
		[ConfigurationProperty(Name = "MaximumThreadPoolSize", DefaultValue = 400, IsRequired = false)]
		public int MaximumThreadPoolSize { get; set; }

		/// <summary>
		/// Gets or sets the number of parallel unit connection functions the Access Manager will execute.
		/// This refers to number of access units that Access Manager will try to connect with at the same time when started.
		/// </summary>
		[ConfigurationProperty(Name = "MaximumUnitConnectionThreadPoolSize", DefaultValue = 25, IsRequired = false)]
		public int MaximumConnectingUnitsCount { get; set; }

		/// <summary>
		/// Gets or sets a flag that indicates whether the discovered Security Center controller should be auto enrolled or not.
		/// </summary>
		[ConfigurationProperty(Name = "AutoEnrollSMC", DefaultValue = true, IsRequired = false)]
		public bool AutoEnrollSMC { get; set; }

		/// <summary>
		/// Gets or sets a flag that indicates whether the discovered HID should be auto enrolled or not.
		/// </summary>
		[ConfigurationProperty(Name = "AutoEnrollHID", DefaultValue = false, IsRequired = false)]
		public bool AutoEnrollHID { get; set; }

		/// <summary>
		/// Gets or sets the instrumentation key for Application Insights.
		/// Empty or NULL means that Application Insights will be disabled in AM.
		/// </summary>
		/// <remarks>
		/// To understand instrumentation key see https://docs.microsoft.com/en-us/azure/application-insights/app-insights-nuget
		/// To get insights in Application Insights we should support 2 keys: One for testing ("development") and
		/// another for external use (installed as a service for production environment).
		/// Appignsights portal create a new dashboard for each key.
		/// </remarks>
		[ConfigurationProperty(Name = "ApplicationInsightsInstrumentationKey", DefaultValue = "",
			IsRequired = false)]
		public string ApplicationInsightsInstrumentationKey { get; set; }

		/// <summary>
		/// Gets or sets a flag that indicates if extensive diagnostics should be enabled.
		/// Default is to ping door controllers when encountering protocol handler problems.
		/// </summary>
		[ConfigurationProperty(Name = "enablePingDiagnostics", DefaultValue = true, IsRequired = false)]
		public bool EnablePingDiagnostics { get; set; }

		/// <summary>
		/// If set, it will be assume that all incoming expiration dates are in minutes.
		/// </summary>
		[ConfigurationProperty(Name = "expirationInMinutes", DefaultValue = false, IsRequired = false)]
		public bool ExpirationInMinutes { get; set; }

		/// <summary>
		/// Gets or sets the default safety interval for periodic health reports.
		/// Health reports can tell which units need to be re-checked, and by how much.  However, intervals can be up to infinity (TimeSpan.MaxValue), so this prevents that.
		/// </summary>
		[ConfigurationProperty(Name = "defaultHealthReportSafetyInterval", DefaultValue = "0:30:0", IsRequired = false)]
		public TimeSpan DefaultHealthReportSafetyInterval { get; set; }

		/// <summary>
		/// Gets or sets the local re-check interval (minimum _proportion_ of the interval at which a unit will be re-checked earlier than it has to).
		/// Set this to something between 0 and 1.  Larger is more conservative, e.g. for some minimum local re-check interval.  1 means no re-checks will ever be done early.
		/// </summary>
		[ConfigurationProperty(Name = "healthReportRecheckFraction", DefaultValue = "0.5", IsRequired = false)]
		public double HealthReportRecheckFraction { get; set; }

		/// <summary>
		/// Gets or sets an additional amount of randomness that can be used to stagger re-checks.
		/// This is a proportion of the re-check interval by which the interval can vary. For example, if it's set to 0.05, health reports might instead check resources
		/// at a random tine in the 1.95 - 2.05 hour interval. Alternatively, it could also influence the amount by which intervals can be re-checked early.
		/// This should be less than RecheckFraction, since if they're equal resources may _never_ be checked (due to intervals always being shortened beyond the safety factor).
		/// This rule must be ignored over extended periods of time, as it is unavoidable when a health report is updated and resources are checked during that update.
		/// </summary>
		[ConfigurationProperty(Name = "healthReportRecheckProportionRandomness", DefaultValue = "0.2", IsRequired = false)]
		public double HealthReportRecheckProportionRandomness { get; set; }
	}

	/// <summary>
	/// Configuration container for the offline synchronization mechanism.
	/// </summary>
	[ConfigurationClass(DefaultName = "offlineSynchronization")]
	public class AccessControlOfflineSyncConfig
	{
		/// <summary>
		/// Gets or sets the number of parallel functions the Access Manager offline synchronization function will execute.
		/// This is a Thread Pool, since it is used only for provisioning / offline synchronization.
		/// </summary>
		[ConfigurationProperty(Name = "maximumThreadPoolSize", DefaultValue = 50, IsRequired = false)]
		public int MaximumThreadPoolSize { get; set; }

		/// <summary>
		///  Gets or sets the maximum thread pool size for unit connection.
		/// </summary>
		[ConfigurationProperty(Name = "MaximumUnitConnectionThreadPoolSize", DefaultValue = int.MaxValue, IsRequired = false)]
		public int MaximumUnitConnectionThreadPoolSize { get; set; }

		/// <summary>
		/// Gets or sets the backoff parameter.
		/// </summary>
		[ConfigurationProperty(Name = "backoff", DefaultValue = "0:0:0", IsRequired = false)]
		public TimeSpan Backoff { get; set; }

		/// <summary>
		/// Gets or sets the main thread interval time-out.
		/// </summary>
		[ConfigurationProperty(Name = "threadTimeout", DefaultValue = "0:1:30", IsRequired = false)]
		public TimeSpan ThreadTimeout { get; set; }

		/// <summary>
		/// Gets or sets the grace period to debounce a sync request.
		/// </summary>
		[ConfigurationProperty(Name = "debounce", DefaultValue = "0:0:15", IsRequired = false)]
		public TimeSpan Debounce { get; set; }

		/// <summary>
		/// Gets or sets the grace period to debounce a SMC sync request.
		/// </summary>
		[ConfigurationProperty(Name = "SMCDebounce", DefaultValue = "0:0:1", IsRequired = false)]
		public TimeSpan SMCDebounce { get; set; }

		/// <summary>
		/// Gets or sets the grace period to debounce a Exempt AntiPassback Debounce request.
		/// </summary>
		[ConfigurationProperty(Name = "exemptAntipassbackDebounce", DefaultValue = "0:0:1", IsRequired = false)]
		public TimeSpan ExemptAntipassbackDebounce { get; set; }

		/// <summary>
		/// Gets or sets the grace period during which offline sync would be secure.
		/// </summary>
		/// <value>The grace period.</value>
		[ConfigurationProperty(Name = "gracePeriod", DefaultValue = "0:1:0", IsRequired = false)]
		public TimeSpan GracePeriod { get; set; }

		/// <summary>
		/// Gets or sets the offline alarm period.
		/// </summary>
		/// <value>The offline alarm period.</value>
		[ConfigurationProperty(Name = "offlineAlarmPeriod", DefaultValue = "3.00:00:00", IsRequired = false)]
		public TimeSpan OfflineAlarmPeriod { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to show offline alarm period events.
		/// </summary>
		/// <value>
		///   <c>true</c> if offline alarm period events should be displayed; otherwise, <c>false</c>.
		/// </value>
		[ConfigurationProperty(Name = "showOfflineAlarmPeriodEvents", DefaultValue = false, IsRequired = false)]
		public bool ShowOfflineAlarmPeriodEvents { get; set; }

		/// <summary>
		/// Gets or sets the UnlockSchedulingThreadTimeout period.
		/// </summary>
		[ConfigurationProperty(Name = "unlockSchedulingThreadTimeout", DefaultValue = "0:1:30", IsRequired = false)]
		public TimeSpan UnlockSchedulingThreadTimeout { get; set; }

		/// <summary>
		/// Gets or sets the PreferredSynchronizationTime
		/// </summary>
		[ConfigurationProperty(Name = "preferredSynchronizationTime", DefaultValue = "00:00:00", IsRequired = false)]
		public TimeSpan PreferredSynchronizationTime { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether Unit Syncs should be serialized
		/// </summary>
		[ConfigurationProperty(Name = "serializeUnitSyncs", DefaultValue = false, IsRequired = false)]
		public bool SerializeUnitSyncs { get; set; }
	}

	/// <summary>
	/// Configuration container for the unit discovery
	/// </summary>
	[ConfigurationClass(DefaultName = "unitDiscovery")]
	public class AccessControlUnitDiscoveryConfig
	{
		/// <summary>
		/// Indicates is the unit discovery is enabled
		/// </summary>
		[ConfigurationProperty(Name = "enabled", DefaultValue = true, IsRequired = false)]
		public bool Enabled { get; set; }

		/// <summary>
		/// Indicates whether the discovery timer is enabled
		/// </summary>
		[ConfigurationProperty(Name = "EnableDiscoveryTimer", DefaultValue = true, IsRequired = false)]
		public bool EnableDiscoveryTimer { get; set; }
	}
}
