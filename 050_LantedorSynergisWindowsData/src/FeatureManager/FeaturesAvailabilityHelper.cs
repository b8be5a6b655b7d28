/*
 * Decides whether a feature, identified by its guid, should be offered to the user by combining
 * three sources: the per-feature flag held by FeatureAvailabilityManager, the license read from
 * the datastore's system configuration, and the logged-on user's privileges. Initialize must run
 * first; it stores the workspace and its proxy and hooks the workspace's Disconnected event so the
 * cached configuration and license are dropped and read again in the next session.
 * CheckAvailability runs a generic feature-flag test, then hands known guids to a dedicated
 * checker that may add license, privilege or dependency conditions, often by calling other
 * checkers. In compact mode the generic test rejects every guid outside a fixed list. Most license
 * and privilege tests pass when there is no workspace, proxy, logon or license to consult.
 */
namespace Lantedor.Synergis.Windows.Data.FeatureManager
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Sentinel.Common.Config;
    using Lantedor.Sentinel.Common.Interfaces.License;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Windows.Data.Configurations;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Security.Permissions;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

    /// <summary>
    /// Determines the availability of features based on the connection status and license.
    /// </summary>
    public class FeaturesAvailabilityHelper
    {
        #region Fields
        /// <summary>
        /// Cached license, filled on the first successful read of License from the system
        /// configuration and cleared by OnWorkspaceDisconnected.
        /// </summary>
        TLicenseInfo m_licenseInfo;

        /// <summary>
        /// Cached system configuration, taken from Proxy.EntityManager on the first successful read
        /// and cleared on disconnect so a later session reads its own.
        /// </summary>
        IBOSystemConfiguration m_systemConfiguration;

        /// <summary>
        ///  Mapping between the feature guid strings and their guid values.
        /// </summary>
        private static readonly Dictionary<string, Guid> s_featureGuids = new Dictionary<string, Guid>();

        /// <summary>
        /// Features that remain available when running Security Center Compact.
        /// </summary>
        private static readonly List<Guid> m_scOnlineFeatures = new List<Guid>
        {
            new Guid(FeaturesGuid.CONFIG_TOOL),
            new Guid(FeaturesGuid.MONITORING),
            new Guid(FeaturesGuid.NETWORK),
            new Guid("9DE81582-7A8F-4C4F-AF7A-9D44B947C502"),
            new Guid(FeaturesGuid.SECURITY_DESK),
            new Guid(FeaturesGuid.SYSTEM_CONFIG),
            new Guid(FeaturesGuid.UNIT_ENROLLMENT),
            new Guid("8501AB32-4592-4170-9E93-465C90955DF8"),
            new Guid("6DB1DA6C-ACBD-4429-AEBE-B5E2A2E02DC8"),
            new Guid(FeaturesGuid.OMNICAST),
            new Guid(FeaturesGuid.OMNICAST_LICENSE),
            new Guid(FeaturesGuid.ARCHIVING_EVENTS),
            new Guid(FeaturesGuid.HARDWARE_ACCELERATION),
            new Guid(FeaturesGuid.VIDEO_EXPORT_FORMAT_ASF),
            new Guid("{5D526C9C-ADD1-4588-8C95-64EB7235BC68}"),
            new Guid("{F8D1F181-B11C-4FFA-AA44-1B9BAB48F332}"),
            new Guid("{4B7ED598-C1C5-4132-8381-AA7CC58CA412}"),
            new Guid("{2B6D7A26-B470-4C17-B0A9-CEC8A2503651}"),
            new Guid("{5996BA57-16B0-4E6E-8A78-CE8735EFFAA2}"),
            new Guid("{675081E8-71EE-4C67-A7E9-9CEE5717DE40}"),
            new Guid("{A872581D-EDDD-43C2-B2E9-B5ACDBAACF01}"),
            new Guid("{15BB8977-FE47-434E-99C5-E205C36EA801}"),
            new Guid("{14391F0C-3A56-4D2E-8919-CF6AF3378718}"),
            new Guid("{E1D8B38C-B8AC-4A7F-AC96-9367784EDBBA}"),
            new Guid("{21B2367B-2FAD-431A-A8BD-D8F614B557A7}"),
            new Guid("{26BFE55B-F589-4B11-934B-81EC84EBD118}"),
            new Guid("{19171CF6-B8A3-4EB6-8ECB-C52A0A1C8EFE}"),
            new Guid("{8A8E6BD8-4F99-4126-A7C6-8001B29563AA}"),
            new Guid("{34C05B57-C33A-4eed-BA10-979E4D196765}"),
            new Guid("{509E0B9A-D91F-4BFD-8A7E-8E16FEBF48E7}"),
            new Guid("{76BE13E8-26AC-4796-99EB-30D731BF78E0}"),
            new Guid("{9C028DC1-DF45-40ED-8113-C308736AE068}"),
            new Guid("{CC16FFCD-EF37-4F16-895F-BBD10989437B}"),
            new Guid("{F57BBA25-9E99-4466-B392-74211C8097BD}"),
            new Guid("{00C420E8-80DF-4D49-BC96-316B8B0C75E5}"),
            new Guid("{3E951E0E-C6AC-4845-87DE-C9F5563088F5}"),
            new Guid("{F5F02CE9-E00A-43D6-A63D-8337BEAC6E45}"),
            new Guid("{240C426B-60AF-494F-997C-48391FEA9E5C}"),
            new Guid("{B7923837-A0E9-4A16-9A87-5E923A2DE9B2}"),
            new Guid("{25BF4AD6-303D-40F0-A061-9C470193DA7F}"),
            new Guid("{22E0A115-08DB-42B0-A49A-4E1DC2278389}"),
            new Guid("{1C1BA9A0-1E2F-4988-93A9-BE422A24C5D7}"),
            new Guid("{E77E3785-6E1C-477C-AD64-EAB38F16D819}"),
            new Guid("{B85051D3-16F6-401D-9F14-9ED26DC0D6D4}"),
            new Guid("{80E8608D-B2EA-4673-BEBF-D52EF82E976E}"),
            new Guid("{99AAE552-714E-4DCA-8EBA-3C6EF9EBDDCD}"),
            new Guid("{14D20507-EFCA-44E5-86EC-E4D1198A5BA2}"),
            new Guid("{49B62F83-8CC0-40B9-9A3B-3A5B965C4EA0}"),
        };
        #endregion

        #region Properties

        /// <summary>
        /// Returns the license information from the system configuration.
        /// </summary>
        TLicenseInfo License
        {
            // Lazily caches the license: the first read that finds a non-null configuration
            // license stores it, and later reads return the stored object until a disconnect
            // clears it.
            get
            {
                if (m_licenseInfo != null)
                {
                    return m_licenseInfo;
                }

                // A missing configuration and a configuration without a license are treated alike:
                // null is returned and nothing is cached, so the next read tries again.
                if (SystemConfiguration != null && SystemConfiguration.License != null)
                {
                    m_licenseInfo = SystemConfiguration.License;
                    return m_licenseInfo;
                }

                // A null license here is what makes most license checkers below fall back to true.
                return null;
            }
        }


        /// <summary>
        /// Gets the system configuration.
        /// </summary>
        IBOSystemConfiguration SystemConfiguration
        {
            // Same lazy pattern as License; a null result is not cached, so each read retries
            // until the entity manager returns a configuration.
            get
            {
                if (m_systemConfiguration != null)
                {
                    return m_systemConfiguration;
                }

                // Proxy is dereferenced here, so Initialize must have set it before License or
                // SystemConfiguration is read.
                if (Proxy.EntityManager.SystemConfiguration != null)
                {
                    m_systemConfiguration = Proxy.EntityManager.SystemConfiguration;
                    return m_systemConfiguration;
                }

                return null;
            }
        }

        /// <summary>
        /// The connection to the Synergis system.
        /// </summary>
        IDatastoreProxy Proxy
        {
            // Set only by Initialize, from the workspace; many checks treat a null proxy as
            // "cannot tell" and pass.
            get;
            set;
        }

        /// <summary>
        /// The current workspace.
        /// </summary>
        IWorkspace Workspace
        {
            // Set only by Initialize; while it is null, CheckAvailability returns true for every
            // guid without consulting anything.
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Initializes the static members of the <see cref="FeaturesAvailabilityHelper"/> class.
        /// </summary>
        static FeaturesAvailabilityHelper()
        {
            // Collects every public static const field of FeaturesGuid by reflection, so a
            // constant added there becomes a valid key below without changes to this class.
            IEnumerable<FieldInfo> fioFields = typeof(FeaturesGuid).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.IsLiteral);

            foreach (FieldInfo fiGuid in fioFields)
            {
                // Constants that are not strings give null from the as-cast and are skipped.
                string sGuid = fiGuid.GetValue(null) as string;
                if (sGuid != null)
                {
                    // Keyed by the exact constant text; Dictionary.Add throws on a repeated string
                    // and new Guid throws on text that is not a guid, and either would fail the
                    // type initializer and leave the class unusable.
                    s_featureGuids.Add(sGuid, new Guid(sGuid));
                }
            }
        }
        #region Methods


        /// <summary>
        /// Attached in Initialize; clearing both caches forces the License and SystemConfiguration
        /// getters to read from the proxy again on next use, so a later session does not reuse the
        /// previous license.
        /// </summary>
        private void OnWorkspaceDisconnected(object sender, LoggedOffEventArgs e)
        {
            m_systemConfiguration = null;
            m_licenseInfo = null;
        }

        /// <summary>
        /// Checks whether the feature identified by the given guid is available.
        /// </summary>
        /// <param name="guid">The guid of the feature.</param>
        /// <returns>True when the feature is available.</returns>
        public bool CheckAvailability(Guid guid)
        {
            // Starts true so that a call before Initialize, or with a null workspace, reports
            // every feature as available.
            bool bAvailable = true;
            if (Workspace != null)
            {
                // Generic gate: the compact-mode list plus the feature-manager flag. Only when it
                // passes are the feature-specific rules applied; a false here is returned
                // unchanged.
                bAvailable = IsAvailable(guid.ToString());

                if (bAvailable)
                {
                    // Each line compares against the guid parsed from a FeaturesGuid constant and
                    // returns the dedicated checker's answer, so the first match wins and later
                    // lines are skipped. Most checkers test their own flag again, which already
                    // passed above. Example: the REPORTING guid with its flag set goes to
                    // CheckReportingAvailability and yields false in compact mode.
                    if (guid == s_featureGuids[FeaturesGuid.REPORTING]) { bAvailable = CheckReportingAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ACTIVE_DIRECTORY]) { bAvailable = CheckActiveDirectoryAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ACTIVE_DIRECTORY_LICENSE]) { bAvailable = CheckActiveDirectoryLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ACTIVITY_TRALIS_REPORT]) { bAvailable = CheckActivityTrailsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ACTIVITY_TRAILS_REPORT]) { bAvailable = CheckActivityTrailsReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ALARM]) { bAvailable = CheckAlarmAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ALARM_MONITORING]) { bAvailable = CheckAlarmMonitoringAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ANALOG_MONITOR]) { bAvailable = CheckAnalogMonitorAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.APPLIANCE]) { bAvailable = CheckApplianceAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.APPLIANCE_INVERTED]) { bAvailable = CheckApplianceInvertedAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ARCHIVING_EVENTS]) { bAvailable = CheckArchivingEventsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUDIO]) { bAvailable = CheckAudioAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUDIO_CAMERA]) { bAvailable = CheckAudioCameraAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUDIT_TRAILS]) { bAvailable = CheckAuditTrailsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUDIT_TRAILS_REPORT]) { bAvailable = CheckAuditTrailsReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUTO_VU]) { bAvailable = CheckAutoVuAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUTO_VU_INVENTORY]) { bAvailable = CheckAutoVuInventoryAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUTO_VU_LICENSE]) { bAvailable = CheckAutoVuLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.AUTO_VU_MAPPING]) { bAvailable = CheckAutoVuMappingAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.BADGE]) { bAvailable = CheckBadgeAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.BADGE_LICENSE]) { bAvailable = CheckBadgeLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.CAMERA_BLOCKING]) { bAvailable = CheckCameraBlockingAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.CARD_REQUEST_FEATURE]) { bAvailable = CheckCardRequestAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.CONFIG_TOOL]) { bAvailable = CheckConfigToolAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.CUSTOM_FIELD]) { bAvailable = CheckCustomFieldAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ENTITY_MONITORING]) { bAvailable = CheckEntityMonitoringAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ENTITY_SYNCHRONIZERS]) { bAvailable = CheckEntitySynchronizersAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ENTITY_SYNCHRONIZERS_LICENSE]) { bAvailable = CheckEntitySynchronizersLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HARDWARE_ACCELERATION]) { bAvailable = CheckHardwareAccelerationAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HARDWARE_INVENTORY_REPORT]) { bAvailable = CheckHardwareInventoryReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HEALTH_EVENT_REPORT]) { bAvailable = CheckHealthEventReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HEALTH_MONITORING]) { bAvailable = CheckHealthMonitoringAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HEALTH_STATISTICS_REPORT]) { bAvailable = CheckHealthStatisticsReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HOT_ACTION]) { bAvailable = CheckHotActionAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HOT_LIST]) { bAvailable = CheckHotListAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.HOT_LIST_EDITOR]) { bAvailable = CheckHotListEditorAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.IMPORT_TOOL]) { bAvailable = CheckImportToolAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INCIDENT_CONFIGURATION]) { bAvailable = CheckIncidentConfigurationAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INCIDENT_MONITORING]) { bAvailable = CheckIncidentMonitoringAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INCIDENT_REPORT]) { bAvailable = CheckIncidentReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INCIDENT_REPORT_MC]) { bAvailable = CheckIncidentReportMCAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INCIDENTS]) { bAvailable = CheckIncidentsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INTRUSION_DETECTION]) { bAvailable = CheckIntrusionDetectionAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.INTRUSION_DETECTION_LICENSE]) { bAvailable = CheckIntrusionDetectionLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.LOGICAL_VIEW]) { bAvailable = CheckLogicalViewAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MISSION_CONTROL]) { bAvailable = CheckMissionControlIncidentsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MISSION_CONTROL_LICENSE]) { bAvailable = CheckMissionControlIncidentsLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MACRO]) { bAvailable = CheckMacroAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MACRO_LICENSE]) { bAvailable = CheckMacroLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MAP_DESIGNER]) { bAvailable = CheckMapDesignerAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MAP_MONITORING]) { bAvailable = CheckMapMonitoringAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MLPI]) { bAvailable = CheckMlpiAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.MONITORING]) { bAvailable = CheckMonitoringAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.NETWORK]) { bAvailable = CheckNetworkAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.OMNICAST]) { bAvailable = CheckOmnicastAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.OMNICAST_LICENSE]) { bAvailable = CheckOmnicastLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.OVERTIME]) { bAvailable = CheckOvertimeAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.OVERTIME_PARKING_LOT]) { bAvailable = CheckOvertimeParkingLotAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PARKING_MANAGEMENT]) { bAvailable = CheckParkingManagementAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PARTITION]) { bAvailable = CheckPartitionAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PERMIT]) { bAvailable = CheckPermitAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PLANMANAGER_ARCGIS_LICENSE]) { bAvailable = CheckMapArcGISLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PLANMANAGER_GIS_LICENSE]) { bAvailable = CheckMapAdvancedLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PLANMANAGER_LICENSE]) { bAvailable = CheckMapBasicLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PLANMANAGER_STANDARD_LICENSE]) { bAvailable = CheckMapStandardLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PERMIT_RESTRICTION]) { bAvailable = CheckPermitRestrictionAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PLUGIN]) { bAvailable = CheckPluginAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.REMOTE_SECURITY_DESK]) { bAvailable = CheckRemoteSecurityDeskAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.REMOTE_SECURITY_DESK_LICENSE]) { bAvailable = CheckRemoteSecurityDeskLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.REMOTING]) { bAvailable = CheckRemotingAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.SAVED_TASK]) { bAvailable = CheckSavedTasksAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.SECURITY_DESK]) { bAvailable = CheckSecurityDeskAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.SYNERGIS]) { bAvailable = CheckSynergisAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.SYNERGIS_LICENSE]) { bAvailable = CheckSynergisLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.SYSTEM_CONFIG]) { bAvailable = CheckSystemConfigAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.SYSTEM_STATUS]) { bAvailable = CheckSystemStatusAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.TARGET_POS_REPORT]) { bAvailable = CheckTargetPosReportAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.THREAT_LEVEL]) { bAvailable = CheckThreatLevelAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.THREAT_LEVEL_LICENSE]) { bAvailable = CheckThreatLevelLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.TIME_ZONE]) { bAvailable = CheckTimeZoneAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.UNIT_ENROLLMENT]) { bAvailable = CheckUnitEnrollmentAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.VIDEO_EXPORT_FORMAT_ASF]) { bAvailable = CheckVideoExportFormatAsfAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.VISITORS]) { bAvailable = CheckVisitorsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.VISITORS_LICENSE]) { bAvailable = CheckVisitorsLicenseAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.VISITOR_MANAGEMENT]) { bAvailable = CheckVisitorManagementAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.VIDEO_ANALYTICS]) { bAvailable = CheckVideoAnalyticsAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.VISUAL_TRACKING]) { bAvailable = CheckVisualTrackingAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.ZONE_MANAGER]) { bAvailable = CheckZoneManagerAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.FAST_ACCESS_CONTROL]) { bAvailable = CheckFastAccessControlAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.BLOCK_VIDEO]) { bAvailable = CheckBlockVideoAvailability(); return bAvailable; }
                    if (guid == s_featureGuids[FeaturesGuid.PROTECT_VIDEO]) { bAvailable = CheckProtectVideoAvailability(); return bAvailable; }
                }
            }

            // Guids with no dedicated line fall through with the generic gate's result alone; for
            // example a registered feature flagged available returns true.
            return bAvailable;
        }


        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // Must be called before the checks mean anything: until then Workspace is null and
            // every feature reads as available.
            Workspace = workspace;
            // A null workspace throws here when its Proxy is read.
            Proxy = workspace.Proxy;
            // Each call adds another subscription of the handler, so repeated calls make it run
            // once per call on disconnect.
            Workspace.Disconnected += OnWorkspaceDisconnected;
        }

        /// <summary>
        /// Besides the flag, reporting is refused whenever compact mode is on, even if the
        /// REPORTING guid were in the compact list.
        /// </summary>
        private bool CheckReportingAvailability()
        {
            return IsAvailable(s_featureGuids[FeaturesGuid.REPORTING]) && !FeatureAvailabilityManager.IsSecurityCenterCompact;
        }

        /// <summary>
        /// Needs the feature flag and a license that grants at least one Active Directory entry.
        /// </summary>
        private bool CheckActiveDirectoryAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ACTIVE_DIRECTORY]) &&
                CheckActiveDirectoryLicenseAvailability();
            return bAvailable;
        }

        /// <summary>
        /// Pattern shared by the license checkers below: start true and consult the license only
        /// when the proxy exists, is logged on and a license is loaded. Example:
        /// iNumOfActiveDirectories of 0 while logged on gives false; the same license while logged
        /// off gives true.
        /// </summary>
        private bool CheckActiveDirectoryLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                available = License.iNumOfActiveDirectories > 0;
            }

            return available;
        }

        /// <summary>
        /// Unlike the license checkers, this is false when there is no proxy or the user is logged
        /// off, and it also needs the last proxy flag in the condition to be false.
        /// </summary>
        private bool CheckActivityTrailsAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ACTIVITY_TRALIS_REPORT]) &&
                Proxy != null && Proxy.IsLoggedOn && !Proxy.ObfuscateEntityNames;
            return bAvailable;
        }

        /// <summary>
        /// Adds a privilege check, by a fixed guid rather than a Privilege member, on top of
        /// CheckActivityTrailsAvailability; HasPrivilege would pass when logged off, but the nested
        /// check already fails then.
        /// </summary>
        private bool CheckActivityTrailsReportAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ACTIVITY_TRAILS_REPORT]) &&
                CheckActivityTrailsAvailability() && HasPrivilege(new Guid("{D295C62B-031F-4022-B829-5BAF2EE29A6A}"));
            return bAvailable;
        }

        private bool CheckAlarmAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ALARM]);
            return bAvailable;
        }

        /// <summary>
        /// Also requires the ALARM flag through CheckAlarmAvailability and the AllowAlarmManagement
        /// privilege.
        /// </summary>
        private bool CheckAlarmMonitoringAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ALARM_MONITORING]) &&
                CheckAlarmAvailability() && HasPrivilege(Privilege.AllowAlarmManagement);
            return bAvailable;
        }

        /// <summary>
        /// Starts from the flag and CheckOmnicastAvailability; only when logged on with a license
        /// does it also need some camera count above zero. Example: 0 regular, 0 promotion and 2
        /// custom cameras keep true; all three at 0 turn it false.
        /// </summary>
        private bool CheckAnalogMonitorAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ANALOG_MONITOR]) &&
                CheckOmnicastAvailability();
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                // The &= keeps a false from the first part; this can only lower the result, never
                // raise it.
                bAvailable &= License.iNumOfCameras > 0 || License.NumberOfPromotionCameras > 0 || License.CustomCameras > 0;
            }
            return bAvailable;
        }

        private bool CheckApplianceAvailability()
        {
            return IsAvailable(s_featureGuids[FeaturesGuid.APPLIANCE]);
        }

        /// <summary>
        /// Returns the opposite of the APPLIANCE flag; CheckAvailability has already required the
        /// APPLIANCE_INVERTED flag, so the overall result needs that flag set and APPLIANCE unset.
        /// Example: APPLIANCE available gives false.
        /// </summary>
        private bool CheckApplianceInvertedAvailability()
        {
            bool bAvailable = !IsAvailable(s_featureGuids[FeaturesGuid.APPLIANCE]);
            return bAvailable;
        }

        private bool CheckArchivingEventsAvailability()
        {
            // Needs video support from CheckOmnicastAvailability in addition to its own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ARCHIVING_EVENTS]) && CheckOmnicastAvailability();
            return bAvailable;
        }

        private bool CheckAudioAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.AUDIO]);
            return bAvailable;
        }

        /// <summary>
        /// The AUDIO_CAMERA flag itself is tested by CheckAvailability's generic gate, not here;
        /// this adds the audio flag, video support and the audio license.
        /// </summary>
        private bool CheckAudioCameraAvailability()
        {
            bool bAvailable = CheckAudioAvailability() && CheckOmnicastAvailability() && CheckAudioCameraLicenseAvailability();
            return bAvailable;
        }

        private bool CheckAudioCameraLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                // Once logged on with a license, the CameraAudio flag alone decides the license
                // part.
                available = License.CameraAudio;
            }

            return available;
        }

        private bool CheckAuditTrailsAvailability()
        {
            // Same shape as CheckActivityTrailsAvailability: false with no proxy or when logged
            // off, and the last proxy flag must be false.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.AUDIT_TRAILS]) &&
                Proxy != null && Proxy.IsLoggedOn && !Proxy.ObfuscateEntityNames;
            return bAvailable;
        }

        private bool CheckAuditTrailsReportAvailability()
        {
            // Adds the AuditTrailsReport privilege on top of CheckAuditTrailsAvailability.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.AUDIT_TRAILS_REPORT]) &&
                CheckAuditTrailsAvailability() && HasPrivilege(Privilege.AuditTrailsReport);
            return bAvailable;
        }

        private bool CheckAutoVuInventoryAvailability()
        {
            // Chains the AutoVu flag and license, the MLPI flag with parking-facility support, and
            // the ReconcileInventories privilege; any one failing gives false.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.AUTO_VU_INVENTORY]) &&
                CheckAutoVuAvailability() && CheckMlpiAvailability() &&
                HasPrivilege(Privilege.ReconcileInventories);
            return bAvailable;
        }

        private bool CheckAutoVuLicenseAvailability()
        {
            bool available = true;
            // Proxy is used without a null test, so this relies on Initialize having set it;
            // logged off or no license passes.
            if (Proxy.IsLoggedOn && License != null)
            {
                available = License.AutoVuFeaturesEnabled;
            }

            return available;
        }

        private bool CheckAutoVuMappingAvailability()
        {
            // Only the license-based mapping test; the AUTO_VU_MAPPING flag itself is tested by
            // the generic gate in CheckAvailability.
            return IsAutoVuMappingSupported();
        }

        private bool CheckAutoVuAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.AUTO_VU]);
            // The &= still evaluates the license checker when the flag is already false; the
            // result is the conjunction of both.
            bAvailable &= CheckAutoVuLicenseAvailability();
            return bAvailable;
        }

        private bool CheckBadgeLicenseAvailability()
        {
            bool available = true;
            // Passes when logged off or no license is loaded; otherwise mirrors fBadge.
            if (Proxy.IsLoggedOn && License != null)
            {
                available = License.fBadge;
            }

            return available;
        }

        private bool CheckBadgeAvailability()
        {
            // The BADGE flag is not tested here, since the generic gate in CheckAvailability
            // covers it; this needs Synergis availability and, when logged on with a license,
            // fBadge.
            bool bAvailable = CheckSynergisAvailability();
            if (Proxy.IsLoggedOn && License != null)
            {
                bAvailable = bAvailable && License.fBadge;
            }

            return bAvailable;
        }

        private bool CheckCameraBlockingAvailability()
        {
            // Requires video support and the BlockUnblockVideo privilege besides its own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.CAMERA_BLOCKING]) &&
                CheckOmnicastAvailability() && HasPrivilege(Privilege.BlockUnblockVideo);
            return bAvailable;
        }

        private bool CheckCardRequestAvailability()
        {
            // The privilege is tested before CheckSynergisAvailability, so a missing privilege
            // skips the license lookup through short-circuit evaluation.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.CARD_REQUEST_FEATURE]) &&
                HasPrivilege(Privilege.CredentialManagement) && CheckSynergisAvailability();
            return bAvailable;
        }

        private bool CheckConfigToolAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.CONFIG_TOOL]);
            // The RunConfigTool privilege is required only when the workspace is connected and its
            // application type is SecurityCenter; for any other application type the flag alone
            // decides.
            if (Workspace != null && Workspace.IsConnected && Workspace.ApplicationType == ApplicationType.SecurityCenter)
            {
                bAvailable &= HasPrivilege(Privilege.RunConfigTool);
            }

            return bAvailable;
        }

        private bool CheckCustomFieldAvailability()
        {
            // IsCustomFieldSupported passes when workspace, proxy or license is missing; otherwise
            // it needs SupportsCustomFields and a nonzero iCustomField.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.CUSTOM_FIELD]) && IsCustomFieldSupported();
            return bAvailable;
        }

        private bool CheckEntityMonitoringAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ENTITY_MONITORING]);
            return bAvailable;
        }

        private bool CheckEntitySynchronizersLicenseAvailability()
        {
            bool available = true;
            if (Proxy.IsLoggedOn && License != null)
            {
                // Used only when CheckAvailability receives the entity-synchronizer license guid
                // itself; CheckEntitySynchronizersAvailability does not call it.
                available = License.EntitySyncronizers > 0;
            }

            return available;
        }

        private bool CheckEntitySynchronizersAvailability()
        {
            // Needs Synergis availability and the GlobalCardholderSynchronizerLogon privilege in
            // addition to the flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ENTITY_SYNCHRONIZERS]) &&
                CheckSynergisAvailability() && HasPrivilege(Privilege.GlobalCardholderSynchronizerLogon);
            return bAvailable;
        }

        private bool CheckHardwareAccelerationAvailability()
        {
            // Logged off gives true regardless of the flag; logged on needs the flag, video
            // support, a loaded license and HardwareAcceleration. Example: logged on with no
            // license loaded gives false, unlike most license checks.
            bool bAvailable = !Proxy.IsLoggedOn || (IsAvailable(s_featureGuids[FeaturesGuid.HARDWARE_ACCELERATION]) &&
                CheckOmnicastAvailability() && License != null && License.HardwareAcceleration);
            return bAvailable;
        }

        private bool CheckHardwareInventoryReportAvailability()
        {
            // First part: the flag and the UnitsConfigurationReport privilege.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HARDWARE_INVENTORY_REPORT]) &&
                HasPrivilege(Privilege.UnitsConfigurationReport);

            // Second part vetoes the result when none of the four product checks passes; they all
            // run even when the first part is already false. Example: Synergis and AutoVu false
            // but video true leaves the first result unchanged.
            if (!CheckSynergisAvailability() &&
                !CheckAutoVuAvailability() &&
                !CheckOmnicastAvailability() &&
                !CheckIntrusionDetectionAvailability())
            {
                bAvailable = false;
            }
            return bAvailable;
        }

        private bool CheckHealthEventReportAvailability()
        {
            // Both health reports share the HealthReport privilege and require the
            // HEALTH_MONITORING flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HEALTH_EVENT_REPORT]) &&
                HasPrivilege(Privilege.HealthReport) && CheckHealthMonitoringAvailability();
            return bAvailable;
        }

        private bool CheckHealthMonitoringAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HEALTH_MONITORING]);
            return bAvailable;
        }

        private bool CheckHealthStatisticsReportAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HEALTH_STATISTICS_REPORT]) &&
                HasPrivilege(Privilege.HealthReport) && CheckHealthMonitoringAvailability();
            return bAvailable;
        }

        private bool CheckHotActionAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HOT_ACTION]);
            return bAvailable;
        }

        private bool CheckHotListEditorAvailability()
        {
            // Requires AutoVu, the hot list flag and the HotlistAndPermitEditor privilege besides
            // its own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HOT_LIST_EDITOR]) && CheckAutoVuAvailability() &&
                CheckHotListAvailability() && HasPrivilege(Privilege.HotlistAndPermitEditor);
            return bAvailable;
        }

        private bool CheckHotListAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.HOT_LIST]);
            return bAvailable;
        }

        private bool CheckImportToolAvailability()
        {
            // Stricter than most checks: false with no proxy, when logged off or with no license,
            // and it needs fCSVImport; the license tests come before the flag tests.
            return Proxy != null && Proxy.IsLoggedOn && License != null && License.fCSVImport && CheckSynergisAvailability() && IsAvailable(s_featureGuids[FeaturesGuid.IMPORT_TOOL]);
        }

        private bool CheckIncidentConfigurationAvailability()
        {
            // Any one of three view privileges is enough; the || stops at the first one held.
            bool bAnyPrivilegeAvailable = HasPrivilege(Privilege.ViewIncidentAuditTrail) ||
                HasPrivilege(Privilege.ViewIncidentDocument) ||
                HasPrivilege(Privilege.ViewIncidentType);

            // Computed regardless of the privilege result. Example: only ViewIncidentType held,
            // MISSION_CONTROL flag set with a nonzero incident-manager count, and this flag set
            // gives true.
            bool bFeatureAvailable = CheckMissionControlIncidentsAvailability() && IsAvailable(s_featureGuids[FeaturesGuid.INCIDENT_CONFIGURATION]);

            return bAnyPrivilegeAvailable && bFeatureAvailable;
        }

        private bool CheckIncidentMonitoringAvailability()
        {
            // Mission Control availability, its own flag and the IncidentMonitoringTask privilege
            // must all hold.
            bool bAvailable = CheckMissionControlIncidentsAvailability() &&
                IsAvailable(s_featureGuids[FeaturesGuid.INCIDENT_MONITORING]) &&
                HasPrivilege(Privilege.IncidentMonitoringTask);
            return bAvailable;
        }

        private bool CheckIncidentReportAvailability()
        {
            // Uses the raw INCIDENTS flag rather than CheckIncidentsAvailability, so that method's
            // compact-mode refusal is not applied here, though the generic gate's compact list
            // still is.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.INCIDENTS]) &&
                IsAvailable(s_featureGuids[FeaturesGuid.INCIDENT_REPORT]) &&
                HasPrivilege(Privilege.IncidentsReport);
            return bAvailable;
        }

        private bool CheckIncidentReportMCAvailability()
        {
            // Same shape as incident monitoring, with the IncidentReportMC privilege.
            bool bAvailable = CheckMissionControlIncidentsAvailability() && IsAvailable(s_featureGuids[FeaturesGuid.INCIDENT_REPORT_MC]) &&
                HasPrivilege(Privilege.IncidentReportMC);
            return bAvailable;
        }

        private bool CheckIncidentsAvailability()
        {
            // In compact mode this is always false, whatever the flag says.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.INCIDENTS]) && !FeatureAvailabilityManager.IsSecurityCenterCompact;
            return bAvailable;
        }

        private bool CheckIntrusionDetectionAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.INTRUSION_DETECTION]) && CheckIntrusionDetectionLicenseAvailability();
            return bAvailable;
        }

        private bool CheckIntrusionDetectionLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                // Needs at least one intrusion unit in the license when logged on with a license
                // loaded.
                available = License.iNumOfIntrusionUnits > 0;
            }

            return available;
        }

        private bool CheckLogicalViewAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.LOGICAL_VIEW]) && HasPrivilege(Privilege.LogicalViewTask);
            return bAvailable;
        }

        private bool CheckMissionControlIncidentsAvailability()
        {
            // Both the flag and the incident-manager license must hold.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.MISSION_CONTROL]) && CheckMissionControlIncidentsLicenseAvailability();
            return bAvailable;
        }

        private bool CheckMissionControlIncidentsLicenseAvailability()
        {
            bool available = true;
            // Reads the proxy through Workspace rather than the Proxy property; any nonzero
            // NumberOfIncidentManagers passes.
            if (Workspace.Proxy.IsLoggedOn && License != null)
            {
                available = License.NumberOfIncidentManagers != 0;
            }

            return available;
        }

        private bool CheckMacroAvailability()
        {
            // Flag, the fMacro license and the ExecuteMacros privilege must all hold.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.MACRO]) && CheckMacroLicenseAvailability() && HasPrivilege(Privilege.ExecuteMacros);
            return bAvailable;
        }

        private bool CheckMacroLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                available = License.fMacro;
            }

            return available;
        }

        private bool CheckMapArcGISLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                // Each map-license checker mirrors one or more license flags once logged on with a
                // license loaded.
                available = License.PlanManagerArcGIS;
            }

            return available;
        }

        private bool CheckMapAdvancedLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                available = License.PlanManagerGIS;
            }

            return available;
        }

        private bool CheckMapBasicLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                // Basic map access is granted by any of three license flags. Example:
                // PlanManagerBasic false and PlanManagerGIS true gives true.
                available = License.PlanManagerBasic || License.PlanManagerAdvancedMap || License.PlanManagerGIS;
            }

            return available;
        }

        private bool CheckMapDesignerAvailability()
        {
            // The block has no condition and bAvailable starts true, so the result is exactly the
            // expression: flag, MapDesignerTask privilege and the basic map license.
            bool bAvailable = true;
            {
                bAvailable &= IsAvailable(s_featureGuids[FeaturesGuid.MAP_DESIGNER]) &&
                    HasPrivilege(Privilege.MapDesignerTask) && CheckMapBasicLicenseAvailability();
            }
            return bAvailable;
        }

        private bool CheckMapMonitoringAvailability()
        {
            // Same as the designer check, with the MapMonitoringTask privilege.
            bool bAvailable = true;
            {
                bAvailable &= IsAvailable(s_featureGuids[FeaturesGuid.MAP_MONITORING]) &&
                    HasPrivilege(Privilege.MapMonitoringTask) && CheckMapBasicLicenseAvailability();
            }
            return bAvailable;
        }

        private bool CheckMapStandardLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                // Needs the advanced-map or GIS flag; PlanManagerBasic alone is not enough.
                available = License.PlanManagerAdvancedMap || License.PlanManagerGIS;
            }

            return available;
        }

        private bool CheckMlpiAvailability()
        {
            // Parking-facility support needs AutoVu enabled and a nonzero
            // iNumAutoVuMlpiPatrollers, or passes when workspace, proxy or license is missing.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.MLPI]) &&
                IsParkingFacilitiesSupported();
            return bAvailable;
        }

        private bool CheckMonitoringAvailability()
        {
            // Requires the Surveillance privilege besides the flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.MONITORING]) && HasPrivilege(Privilege.Surveillance);
            return bAvailable;
        }

        private bool CheckNetworkAvailability()
        {
            // The NETWORK_SETTINGS flag goes through IsAvailable too, so in compact mode it is
            // also subject to the compact list.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.NETWORK]) && IsAvailable(s_featureGuids[FeaturesGuid.NETWORK_SETTINGS]);
            return bAvailable;
        }

        private bool CheckOmnicastLicenseAvailability()
        {
            bool available = true;
            // Proxy is used without a null test; logged off or no license passes.
            if (Proxy.IsLoggedOn && License != null)
            {
                available = License.OmnicastFeaturesEnabled;
            }

            return available;
        }

        private bool CheckOmnicastAvailability()
        {
            // Called by most video-related checks; combines the flag with OmnicastFeaturesEnabled
            // through CheckOmnicastLicenseAvailability.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.OMNICAST]);
            bAvailable &= CheckOmnicastLicenseAvailability();
            return bAvailable;
        }

        private bool CheckOvertimeParkingLotAvailability()
        {
            // Needs mapping support and either city or university enforcement. Example: mapping
            // enabled, city count 0, university count 3 and the flag set gives true.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.OVERTIME_PARKING_LOT]) &&
                IsAutoVuMappingSupported() && (IsPatrollerCitySupported() || IsPatrollerUniversitySupported());
            return bAvailable;
        }

        private bool CheckOvertimeAvailability()
        {
            // City or university enforcement support is enough alongside the flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.OVERTIME])
                && (IsPatrollerCitySupported() || IsPatrollerUniversitySupported());
            return bAvailable;
        }

        private bool CheckPartitionAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.PARTITION]);
            return bAvailable;
        }

        private bool CheckParkingManagementAvailability()
        {
            // Parking zones must be licensed when a license is loaded.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.PARKING_MANAGEMENT]) &&
                IsParkingManagementSupported();
            return bAvailable;
        }

        private bool CheckPermitRestrictionAvailability()
        {
            // Only university enforcement qualifies here, not city enforcement.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.PERMIT_RESTRICTION]) &&
                IsPatrollerUniversitySupported();
            return bAvailable;
        }

        private bool CheckPermitAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.PERMIT]) && (IsPatrollerCitySupported() || IsPatrollerUniversitySupported());
            return bAvailable;
        }

        private bool CheckPluginAvailability()
        {
            return IsAvailable(s_featureGuids[FeaturesGuid.PLUGIN]);
        }

        private bool CheckRemoteSecurityDeskAvailability()
        {
            // Flag plus the RemoteSecurityDesk license flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.REMOTE_SECURITY_DESK]) &&
                CheckRemoteSecurityDeskLicenseAvailability();
            return bAvailable;
        }

        private bool CheckRemoteSecurityDeskLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                available = License.RemoteSecurityDesk;
            }

            return available;
        }

        private bool CheckRemotingAvailability()
        {
            // Needs Remote Security Desk availability and the RemoteSecurityDeskTask privilege
            // besides its own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.REMOTING]) && CheckRemoteSecurityDeskAvailability() &&
                HasPrivilege(Privilege.RemoteSecurityDeskTask);
            return bAvailable;
        }

        private bool CheckSavedTasksAvailability()
        {
            return IsAvailable(s_featureGuids[FeaturesGuid.SAVED_TASK]);
        }

        private bool CheckSecurityDeskAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.SECURITY_DESK]);
            return bAvailable;
        }

        private bool CheckSynergisLicenseAvailability()
        {
            bool available = true;
            // Proxy is used without a null test; logged off or no license passes.
            if (Proxy.IsLoggedOn && License != null)
            {
                available = License.SynergisFeaturesEnabled;
            }

            return available;
        }

        private bool CheckSynergisAvailability()
        {
            // Called by the badge, card request, import, synchronizer and visitor checks; combines
            // the flag with SynergisFeaturesEnabled.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.SYNERGIS]);
            bAvailable &= CheckSynergisLicenseAvailability();
            return bAvailable;
        }

        private bool CheckSystemConfigAvailability()
        {
            // Requires the SystemTask privilege besides the flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.SYSTEM_CONFIG]) && HasPrivilege(Privilege.SystemTask);
            return bAvailable;
        }

        private bool CheckSystemStatusAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.SYSTEM_STATUS]) && HasPrivilege(Privilege.SystemStatusTask);
            return bAvailable;
        }

        private bool CheckTargetPosReportAvailability()
        {
            // Needs a nonzero cash-register count when a license is loaded, plus the
            // PointOfSaleReport privilege.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.TARGET_POS_REPORT]) &&
                IsCashRegisterSupported() && HasPrivilege(Privilege.PointOfSaleReport);
            return bAvailable;
        }

        private bool CheckThreatLevelAvailability()
        {
            // Flag plus the ThreatLevel license flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.THREAT_LEVEL]) && CheckThreatLevelLicenseAvailability();
            return bAvailable;
        }

        private bool CheckThreatLevelLicenseAvailability()
        {
            bool available = true;
            if (Proxy != null && Proxy.IsLoggedOn && License != null)
            {
                available = License.ThreatLevel;
            }

            return available;
        }

        private bool CheckTimeZoneAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.TIME_ZONE]);
            return bAvailable;
        }

        private bool CheckUnitEnrollmentAvailability()
        {
            // Flag and the UnitDiscoveryTool privilege come first.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.UNIT_ENROLLMENT]) && HasPrivilege(Privilege.UnitDiscoveryTool);
            // When the proxy's application type is SecurityCenter, a passing result is replaced by
            // the unit-enrollment setting or compact mode. Example: IsEnabledInSecurityDesk false
            // with compact off gives false; other application types keep true.
            if (bAvailable && Proxy.ApplicationType == ApplicationType.SecurityCenter)
            {
                bAvailable = UnitEnrollmentConfiguration.Default.IsEnabledInSecurityDesk ||
                             FeatureAvailabilityManager.IsSecurityCenterCompact;
            }

            return bAvailable;
        }

        private bool CheckVideoAnalyticsAvailability()
        {
            // Needs video support besides its own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.VIDEO_ANALYTICS]) &&
                CheckOmnicastAvailability();
            return bAvailable;
        }

        private bool CheckVideoExportFormatAsfAvailability()
        {
            // Requires the UseAsfFormat privilege besides the flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.VIDEO_EXPORT_FORMAT_ASF]) && HasPrivilege(Privilege.UseAsfFormat);
            return bAvailable;
        }

        private bool CheckVisitorManagementAvailability()
        {
            // Needs Synergis, the full CheckVisitorsAvailability and two privileges;
            // CheckSynergisAvailability runs twice along this path.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.VISITOR_MANAGEMENT]) && CheckSynergisAvailability() &&
                CheckVisitorsAvailability() && HasPrivilege(Privilege.AllowVisitorManagement) && HasPrivilege(Privilege.ViewVisitors);
            return bAvailable;
        }

        private bool CheckVisitorsLicenseAvailability()
        {
            bool available = true;
            // Passes when logged off or no license is loaded; otherwise mirrors fVisitors.
            if (Proxy.IsLoggedOn && License != null)
            {
                available = License.fVisitors;
            }

            return available;
        }

        private bool CheckVisitorsAvailability()
        {
            // Unlike CheckVisitorsLicenseAvailability, this returns false when logged off or with
            // no license; fVisitors is read last, after the flag and Synergis checks.
            return Proxy.IsLoggedOn && License != null && IsAvailable(s_featureGuids[FeaturesGuid.VISITORS]) && CheckSynergisAvailability() && License.fVisitors;
        }

        private bool CheckVisualTrackingAvailability()
        {
            // Needs video support besides its own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.VISUAL_TRACKING]) && CheckOmnicastAvailability();
            return bAvailable;
        }

        private bool CheckZoneManagerAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.ZONE_MANAGER]);
            return bAvailable;
        }

        private bool CheckFastAccessControlAvailability()
        {
            return IsAvailable(s_featureGuids[FeaturesGuid.FAST_ACCESS_CONTROL]);
        }

        private bool CheckBlockVideoAvailability()
        {
            // Both video-block and video-protect checks need video support besides their own flag.
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.BLOCK_VIDEO]) &&
                CheckOmnicastAvailability();
            return bAvailable;
        }

        private bool CheckProtectVideoAvailability()
        {
            bool bAvailable = IsAvailable(s_featureGuids[FeaturesGuid.PROTECT_VIDEO]) &&
                CheckOmnicastAvailability();
            return bAvailable;
        }

        /// <summary>
        /// Privileges are consulted only with a workspace, a proxy and a logged-on user; otherwise
        /// the answer is true. Example: a logged-off user passes any privilege guid.
        /// </summary>
        private bool HasPrivilege(Guid guid)
        {
            return
            Workspace == null ||
            Proxy == null ||
            (!Proxy.IsLoggedOn) ||
            Workspace.Privileges.HasPrivilege(guid);
        }

        /// <summary>
        /// The Is*Supported helpers share this shape: true when workspace, proxy or license is
        /// missing, otherwise specific license flags and counts decide.
        /// </summary>
        private bool IsAutoVuMappingSupported()
        {
            return
            (Workspace == null) ||
            (Proxy == null) ||
            (License == null) ||
            (License.AutoVuFeaturesEnabled && License.iAutoVuMapping != 0);
        }

        /// <summary>
        /// Any nonzero cash-register count passes.
        /// </summary>
        private bool IsCashRegisterSupported()
        {
            return
            (Workspace == null) ||
            (Proxy == null) ||
            (License == null) ||
            (License.iNumOfCashRegisters != 0);
        }

        private bool IsCustomFieldSupported()
        {
            return
            (Workspace == null) ||
            (Proxy == null) ||
            (License == null) ||
            (License.SupportsCustomFields && License.iCustomField != 0);
        }

        /// <summary>
        /// Tests Workspace.Proxy rather than Proxy; after Initialize both refer to the same object.
        /// </summary>
        private bool IsParkingFacilitiesSupported()
        {
            return
            (Workspace == null) ||
            (Workspace.Proxy == null) ||
            (License == null) ||
            (License.AutoVuFeaturesEnabled && License.iNumAutoVuMlpiPatrollers != 0);
        }

        private bool IsPatrollerCitySupported()
        {
            return
            (Workspace == null) ||
            (Proxy == null) ||
            (License == null) ||
            (License.AutoVuFeaturesEnabled && License.iNumAutoVuCityParkingEnforcement != 0);
        }

        private bool IsPatrollerUniversitySupported()
        {
            return
            (Workspace == null) ||
            (Proxy == null) ||
            (License == null) ||
            (License.AutoVuFeaturesEnabled && License.iNumAutoVuUniversityParkingEnforcement != 0);
        }

        private bool IsParkingManagementSupported()
        {
            return
            (Workspace == null) ||
            (Proxy == null) ||
            (License == null) ||
            (License.AutoVuFeaturesEnabled && License.iNumAutoVuParkingZones != 0);
        }

        /// <summary>
        /// Converts with Guid.ToString so both overloads use the same compact-list and
        /// feature-manager lookup.
        /// </summary>
        private bool IsAvailable(Guid guid) { return IsAvailable(guid.ToString()); }
        /// <summary>
        /// Two steps: compact-mode list first, then the feature manager. Example: compact on and
        /// the guid not listed gives false without asking the manager; compact off with no manager
        /// entry gives true.
        /// </summary>
        private bool IsAvailable(string guid)
        {
            // Every caller in this class passes Guid.ToString output, so the new Guid parse below
            // receives valid guid text.
            bool bAvailable = true;

            // Security Center Compact only supports online features.
            if (FeatureAvailabilityManager.IsSecurityCenterCompact && !m_scOnlineFeatures.Contains(new Guid(guid)))
            {
                return false;
            }

            // A feature unknown to the manager yields null and is treated as available.
            FeatureItem oFeature = FeatureAvailabilityManager.Instance.GetFeature(guid);

            if (oFeature != null)
            {
                bAvailable = oFeature.IsAvailable;
            }

            return bAvailable;
        }

        #endregion
    }
}
