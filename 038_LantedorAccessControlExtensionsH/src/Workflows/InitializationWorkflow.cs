/*
 * Runs the initialization of a connected VertX gateway unit through a configuration manager and
 * reports the outcome through the Completed event. Start first checks the connection. If
 * GatewayDiscovered has subscribers, it reads gateway info, validates the firmware and board type,
 * queries or rediscovers interface boards under the IO linker lock, and can reflash them. It then
 * stores the board type and interfaces on the manager, adjusts the EdgeEvo operation mode and
 * raises GatewayDiscovered. Configuration retrieval and ReadersDiscovered follow. Every exit,
 * including early returns, passes through the finally block, which syncs time zone and clock on
 * success and then raises Completed.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using EtwLog;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations.Interfaces;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Responses;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Workflows;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure.Interop;
using Lantedor.Diagnostics.Logging;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Workflows
{
    /// <summary>
    /// Holds no workflow state between calls; each Start reads and writes its results through the
    /// shared configuration manager.
    /// </summary>
    public class InitializationWorkflow
    {
        /// <summary>
        /// Raised from the finally block of Start with the final success flag, message and
        /// enrollment error code, after any early return or exception.
        /// </summary>
        public event VoidDelegate<bool, string, VertXManualEnrollmentErrors> Completed;
        /// <summary>
        /// Raised only after configuration retrieval returned NoError, and only when it has
        /// subscribers.
        /// </summary>
        public event VoidDelegate ReadersDiscovered;
        /// <summary>
        /// Having a subscriber is what enables the whole gateway, firmware, interface and operation
        /// mode phase of Start; without one, Start goes straight to configuration retrieval. The
        /// event is raised with a null sender.
        /// </summary>
        public event EventHandler<DiscoverGatewayEventArgs> GatewayDiscovered;

        private readonly ConfigurationManagerBase m_oConfigManager;
        private readonly ILogger                  m_logger;
        /// <summary>
        /// Casts the manager's extension to this assembly's Extension type; the cast throws if the
        /// manager holds a different extension type.
        /// </summary>
        private Extension Extension => (Extension)m_oConfigManager.Extension;

        /// <summary>
        /// Both the manager and its Proxy must be non-null, otherwise construction fails before any
        /// field is set.
        /// </summary>
        public InitializationWorkflow(ConfigurationManagerBase configurationManager)
        {
            if (configurationManager == null)
                throw new ArgumentNullException(nameof(configurationManager));
            if(configurationManager.Proxy==null)
                throw new InvalidOperationException("Cannot initialize the workflow if the ConfigurationManager's proxy is null.");

            m_oConfigManager = configurationManager;
            // The logger is tagged with the VertXManager, cast to IMacAddressProvider, so that
            // cast must succeed for construction to complete.
            m_logger = LogManager.CreateInstanceLogger(this, VertXLogger.Log, (IMacAddressProvider)m_oConfigManager.VertXManager);
        }

        /// <summary>
        /// The progress callback is invoked here for the interface discovery step and is also
        /// passed on to RetrieveConfiguration. When triggerDiscovery and updateInterfaces are both
        /// false, known interfaces are only queried. When either is true, caches are cleared and
        /// interfaces are rebuilt. When updateInterfaces is true, each interface is also reflashed.
        /// </summary>
        public void Start(VoidDelegate<bool, int, string[]> pfProgressCallback, bool triggerDiscovery, bool updateInterfaces)
        {
            m_logger.TraceDebug( "IC: wfconn: start" );

            // These three locals carry the outcome to the finally block; every early return sets
            // the message or code first and leaves bRet false.
            bool bRet = false;
            VertXManualEnrollmentErrors eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.NoError;
            string strMessage = string.Empty;

            try
            {
                m_logger.TraceDebug("IC: wfconn: VertXManager IsConnected ?");
                // When the manager is not connected, nothing is queried and Completed reports
                // UnitNotConnected.
                if (m_oConfigManager.VertXManager.IsConnected)
                {
                    m_logger.TraceDebug("IC: wfconn: connected");
                    try
                    {
                        if (GatewayDiscovered != null)
                        {
                            // Query the gateway information
                            m_logger.TraceDebug("IC: wfconn: Query Gateway Information");
                            // A failed gateway info query is reported as WrongBoardTypeUsed, the
                            // same code used for a rejected board type below.
                            if (!m_oConfigManager.VertXManager.QueryGatewayInformation(out GatewayInfo oGtwInfo))
                            {
                                strMessage = "Could not get GatewayInfo";
                                eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.WrongBoardTypeUsed;
                                return;
                            }

                            // Firmware verification
                            m_logger.TraceDebug("IC: wfconn: Get Firmware Version");
                            Version firmwareVersion = m_oConfigManager.GetFirmwareVersion();
                            m_logger.TraceDebug("IC: wfconn: Is Minimum Firmware Requirement Valid");
                            // When the manager returns no firmware version, the minimum firmware
                            // check is skipped entirely and initialization continues.
                            if (firmwareVersion != null && !Extension.IsMinimumFirmwareRequirementValid(oGtwInfo.BoardType, firmwareVersion, out Version minimalFirmwareVersion))
                            {
                                strMessage = $"Cannot enroll a unit having a firmware version less than {minimalFirmwareVersion}";
                                eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.InvalidUnitFirmware;
                                return;
                            }

                            // Validate the BoardType before continuing.
                            m_logger.TraceDebug("IC: wfconn: check board type");
                            // Interface, Unknown, VertX100 and VertX300 boards are refused here;
                            // every other board type proceeds to interface discovery.
                            if (oGtwInfo.BoardType == BoardType.Interface 
                                || oGtwInfo.BoardType == BoardType.Unknown 
                                || oGtwInfo.BoardType == BoardType.VertX100 
                                || oGtwInfo.BoardType == BoardType.VertX300)
                            {
                                strMessage = $"Error in GatewayInfo: wrong board type: {oGtwInfo.BoardType}";
                                eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.WrongBoardTypeUsed;
                                return;
                            }

                            // Interfaces discovery
                            DiscoverInterfaces oDiscoverInterfaces;
                            VertXApiBase.VertXError oError;

                            // Interface queries and rebuilds run under the shared IO linker lock
                            // so other users of that lock do not modify interface data at the same
                            // time.
                            lock (m_oConfigManager.IOLinkerModificationLock)
                            {
                                // Query existing interfaces (including offline ones)
                                if (!triggerDiscovery && !updateInterfaces)
                                {
                                    m_logger.TraceDebug("Querying known interface boards for their online status.");
                                    if (!m_oConfigManager.VertXManager.QueryExistingInterfaces(oGtwInfo, out oDiscoverInterfaces, out oError))
                                    {
                                        strMessage = oError.ErrorMessage;
                                        eVertXManualEnrollmentErrors = oError.ErrorCode;
                                        return;
                                    }
                                }
                                else
                                {
                                    m_logger.TraceDebug( "IC: wfconn: STE_VERTX_ENROLLMENT_DISCOVERING_INTERFACES" );
                                    // Reports the interface discovery step to the caller as not
                                    // final, with no message arguments.
                                    pfProgressCallback(false, 2375, null);
                                    m_logger.TraceDebug( "IC: wfconn: end STE_VERTX_ENROLLMENT_DISCOVERING_INTERFACES" );

                                    // Launch interface discovery
                                    m_logger.TraceDebug("IC: wfconn: Build Interfaces");

                                    //Invalidate interfaces cache locally
                                    string ioBoardsFullPath = Path.Combine(m_oConfigManager.FileCache.LocalFilePath, "mnt\\flash\\TaskConfig\\InterfaceBoards");
                                    string readersFullPath = Path.Combine(m_oConfigManager.FileCache.LocalFilePath, "mnt\\flash\\TaskConfig\\Readers");
                                    if (File.Exists(ioBoardsFullPath))
                                    {
                                        m_logger.TraceDebug("Invalidating InterfaceBoards cache...");
                                        File.Delete(ioBoardsFullPath);
                                    }

                                    if (File.Exists(readersFullPath))
                                    {
                                        m_logger.TraceDebug("Invalidating Readers file cache...");
                                        File.Delete(readersFullPath);
                                    }

                                    // Called after the cache files are removed and before
                                    // BuildInterfaces runs.
                                    Extension.TriggerAddUnconfigured();

                                    //Build interfaces
                                    if (!m_oConfigManager.VertXManager.BuildInterfaces(oGtwInfo, out oDiscoverInterfaces, out oError))
                                    {
                                        strMessage = oError.ErrorMessage;
                                        eVertXManualEnrollmentErrors = oError.ErrorCode;
                                        return;
                                    }

                                    // prevent the catalog version validation from updating the unit it synced by itself
                                    if (m_oConfigManager.Extension.UnitGuid != null)
                                    {
                                        m_oConfigManager.Extension.IsRequestedOfflineSync = true;
                                    }
                                }
                            }

                            // The lock is released and taken again, so other lock holders may run
                            // between discovery and reflashing.
                            lock (m_oConfigManager.IOLinkerModificationLock)
                            {
                                // For each discovered interface, DownloadInterfaceCode is called
                                // with true and, on success, again with false after a 2 second
                                // pause. Failures are only logged and the loop moves on to the
                                // next interface, so reflash errors never fail the workflow.
                                if (updateInterfaces)
                                {
                                    var delay = TimeSpan.FromSeconds(2);
                                    m_logger.TraceDebug("Interface update started (post firmware upgrade).");
                                    // The interface list comes from the oDiscoverInterfaces result
                                    // filled by BuildInterfaces in the first locked section.
                                    foreach (var oInterface in oDiscoverInterfaces.InterfaceBoards.Select(x => x.InterfaceID))
                                    {
                                        var response = m_oConfigManager.VertXManager.DownloadInterfaceCode(oInterface, true);
                                        if (response == (int)VertXErrorCodes.NoErrorCode)
                                        {
                                            m_logger.TraceDebug($"Interface {oInterface} updated successfully. Waiting 2s then updating EEPROM...");
                                            Thread.Sleep(delay);
                                            if (m_oConfigManager.VertXManager.DownloadInterfaceCode(oInterface, false) == (int)VertXErrorCodes.NoErrorCode)
                                            {
                                                m_logger.TraceDebug($"Interface {oInterface}'s EEPROM refreshed successfully.");
                                            }
                                            else
                                            {
                                                m_logger.TraceInformation($"Error: Interface {oInterface}'s EEPROM failed to refresh.");
                                            }
                                        }
                                        else
                                        {
                                            m_logger.TraceInformation($"Error: Interface {oInterface} failed to update. Response: {(VertXErrorCodes)response}");
                                        }
                                    }
                                }
                            }

                            // Raise the event when the discovery of gateway and interfaces ends.
                            m_logger.TraceDebug("IC: wfconn: new DiscoverGatewayEventArgs");
                            // The event arguments are built before the operation mode check, so
                            // they hold the discovery results as gathered above.
                            DiscoverGatewayEventArgs e = new DiscoverGatewayEventArgs(oDiscoverInterfaces, oGtwInfo);

                            // Save discovered board type information to avoid calling device twice in workflow stack
                            m_oConfigManager.ControllerType = oGtwInfo.BoardType;

                            if(oDiscoverInterfaces != null)
                            {
                                // Stored only when discovery produced a result; the as cast stores
                                // null if Clone returns something other than DiscoverInterfaces.
                                m_oConfigManager.DiscoveredInterfaces = oDiscoverInterfaces.Clone() as DiscoverInterfaces;
                            }

                            // Verify the EH400's operational mode
                            m_logger.TraceDebug("IC: wfconn: verify edge operational mode");
                            var eDesiredHiOMode = VertXConfiguration.Config.EdgeEvoOperationMode;
                            // The mode check applies only to EdgeEvo controllers and only when the
                            // configured mode is something other than NoChange; other boards skip
                            // straight to raising GatewayDiscovered.
                            if (m_oConfigManager.ControllerType == BoardType.EdgeEvo && eDesiredHiOMode != HiOOperationMode.NoChange)
                            {
                                var stateMachine = m_oConfigManager.VertXManager.HiOOperationModeStateMachine;
                                var eCurrentHiOMode = stateMachine.CurrentMode;

                                m_logger.TraceDebug("IC: wfconn: check op mode");

                                if (eDesiredHiOMode == HiOOperationMode.NoChange)
                                {
                                    m_logger.TraceDebug($"User did not specify a desired HiOOperationMode. Leaving it at its current {eCurrentHiOMode} mode");
                                }
                                else
                                {
                                    m_logger.TraceDebug( "IC: wfconn: opmode {0}", eDesiredHiOMode.ToString() );
                                    HiOOperationModeTransitionStateMachine.HiOOperationModeTransitionResult transition;
                                    // An Unknown current mode is given up to 5 minutes to settle
                                    // before any transition is attempted.
                                    if (eCurrentHiOMode == HiOOperationMode.Unknown)
                                    {
                                        m_logger.TraceDebug("IC: wfconn: WaitForModeToBecomeValid");
                                        TimeSpan TimeoutToAssessIfCurrentModeIsUnknown = TimeSpan.FromMinutes(5);
                                        m_logger.TraceInformation($"Warning: Operation mode is currently set to {HiOOperationMode.Unknown}. Waiting {TimeoutToAssessIfCurrentModeIsUnknown} for it to stabilize.");
                                        if (!stateMachine.WaitForModeToBecomeValid(TimeoutToAssessIfCurrentModeIsUnknown))
                                        {
                                            m_logger.TraceInformation($"Operation mode seems to be stuck to {HiOOperationMode.Unknown}.");
                                            strMessage = $"Hi-O Operation Mode stuck at {HiOOperationMode.Unknown}";
                                            // This return sets only the message, so Completed
                                            // reports failure with the error code still at
                                            // NoError; the same applies to a failed transition
                                            // below.
                                            return;
                                        }
                                    }

                                    m_logger.TraceDebug("IC: wfconn: fsm.TransitionTo");
                                    // TransitionTo moves the unit from its current mode to the
                                    // configured one; when it reports failure, the initialization
                                    // stops without raising GatewayDiscovered.
                                    if (!stateMachine.TransitionTo(eDesiredHiOMode, out transition))
                                    {
                                        m_logger.TraceInformation($"EH400 [{oGtwInfo.MacAddress}]: Transition from {eCurrentHiOMode} to {eDesiredHiOMode} mode failed. Cannot continue with the initialization of this unit.");
                                        strMessage = $"Hi-O Operation Mode transition failed";
                                        return;
                                    }
                                }
                            }

                            m_logger.TraceDebug("IC: wfconn: GatewayDiscovered");
                            // Raised only after board checks, interface discovery and any mode
                            // transition have all succeeded.
                            GatewayDiscovered(null, e);
                        }

                        // Retrieve eCF from the gateway
                        m_logger.TraceDebug("IC: wfconn: RetrieveConfiguration");
                        // Runs whether or not the gateway phase ran, and receives the same
                        // progress callback; any error code it returns other than NoError becomes
                        // the workflow result.
                        VertXManualEnrollmentErrors manualEnrollmentError = m_oConfigManager.RetrieveConfiguration(pfProgressCallback);
                        if (manualEnrollmentError != VertXManualEnrollmentErrors.NoError)
                        {
                            strMessage = "Retrieve configuration failed";
                            eVertXManualEnrollmentErrors = manualEnrollmentError;
                            return;
                        }

                        // Raise the event when the discovery of sub-devices ends.
                        if (ReadersDiscovered != null)
                        {
                            m_logger.TraceDebug("IC: wfconn: ReadersDiscovered");
                            ReadersDiscovered();
                        }

                        m_logger.TraceDebug("IC: wfconn: end");
                        bRet = true;
                    }
                    catch (VertXException ex)
                    {
                        strMessage = ex.ErrorCode.ToString();
                        eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.ErrorRetrievingGatewayInformation;
                    }
                }
                else
                {
                    strMessage = "Not connected";
                    eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.UnitNotConnected;
                }
            }
            catch (Exception ex)
            {
                // Any other exception is only logged; the message and code keep whatever was set
                // before it, and bRet stays false.
                m_logger.TraceInformation(ex, "Error: initialization workflow");
            }
            finally
            {
                // The as cast yields null when the manager is not a VertXApiWrapper; the wrapper
                // is used only when the workflow succeeded.
                var apiInterface = m_oConfigManager.VertXManager as VertXApiWrapper;

                // Syncing time zone first so the clock won't be off while syncing the hw clock afterwards
                if (bRet)
                {
                    // Because of the short-circuit, SetTime runs only if setting the time zone
                    // succeeded. Either failure turns a successful run into UnitTimeInvalid with
                    // an empty message.
                    if (VertXApi.SetSystemTimeZone(apiInterface.Extension) != (int) VertXErrorCodes.NoErrorCode || apiInterface.SetTime() != (int) VertXErrorCodes.NoErrorCode)
                    {
                        bRet = false;
                        strMessage = string.Empty;
                        eVertXManualEnrollmentErrors = VertXManualEnrollmentErrors.UnitTimeInvalid;
                    }
                }

                // Invoked on every path through Start, including early returns and caught
                // exceptions, with the final values of the three outcome locals.
                Completed(bRet, strMessage, eVertXManualEnrollmentErrors);
            }
        }
    }
}
