/*
 * Connects to ONVIF devices, starts their firmware upgrades and forwards their event notifications
 * to the matching units. The constructor reads the driver and unit XML configuration and applies
 * the connection limits and timeouts to the whole process. Connect sets up the session and then
 * derives a stable unit GUID from the first valid MAC address, or from the IP address and port
 * when no MAC is found. CreateUnit starts the shared event manager before each unit is built, so
 * device notifications arrive through OnInternalEvent and are queued on the dispatcher for that
 * unit. FirmwareUpgrade tries HTTP digest first, then retries with a username token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using IPAddress = System.Net.IPAddress;
using System.Xml;

using Microsoft.Ccr.Core;

using UnitDriverBase;
using ONVIFCommunicationLayer;

using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesSoap;

using ONVIFCommunicationLayer.Device;
using ONVIFUnitDriver.Events;
using UnitDriverCommon;

namespace ONVIFUnitDriver
{
    public class OnvifUnitDriver : AbstractUnitDriver, IEventCallBack
    {
        /// <summary>
        /// Static, so every driver instance shares this lock, while the initialization flag it
        /// guards belongs to each instance.
        /// </summary>
        private static readonly object _InitializationLockObj = new object();

        /// <summary>
        /// Fallback event server port, used only when the driver configuration file fails to load.
        /// </summary>
        private const ushort ListeningHttpPort = 8082;
        /// <summary>
        /// Set only from the event manager's Initialize result, so a failed initialization is
        /// attempted again on the next CreateUnit.
        /// </summary>
        private bool m_eventManagerInitialized;
        private OnvifDriverConfiguration m_driverConfig;
        /// <summary>
        /// Holds only the engine from the latest FirmwareUpgrade call, and Dispose releases that
        /// one.
        /// </summary>
        private OnvifFirmwareUpgradeEngine m_firmwareUpgradeEngine;

        public const string UnitDriverName = "ONVIF";

        private bool m_isDisposed;

        public OnvifDriverConfiguration DriverConfig
        {
            get { return m_driverConfig; }
        }

        #region Constructors

        public OnvifUnitDriver()
        {
            // When loading fails, the configuration object is kept as it comes back and only its
            // event port is given the default.
            if (!LoadDriverConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "ONVIFDriverConfiguration.xml"),
                                         out m_driverConfig))
            {
                m_driverConfig.EventServerPort = ListeningHttpPort;
            }

            LoadUnitsConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "ONVIFUnitConfiguration.xml"));

            // Only raises the process-wide connection limit and never lowers it; for example, a
            // configured 50 against a current 10 sets 50, while 5 leaves 10.
            if (m_driverConfig.WCFConnectionLimit > ServicePointManager.DefaultConnectionLimit)
                ServicePointManager.DefaultConnectionLimit = (int)m_driverConfig.WCFConnectionLimit;
            
            // Only shortens the process-wide idle time, so a larger configured value is ignored.
            if (m_driverConfig.WCFMaxServicePointIdleTime < ServicePointManager.MaxServicePointIdleTime)
                ServicePointManager.MaxServicePointIdleTime = m_driverConfig.WCFMaxServicePointIdleTime;

            // Zero or a negative value leaves the client builder's send timeout as it is.
            if (m_driverConfig.WCFSendTimeout > 0)
                ONVIFCommunicationLayer.ServiceWrappers.ClientBuilder.OnvifWCFSendTimeout = TimeSpan.FromSeconds(m_driverConfig.WCFSendTimeout);

            // Converts minutes to milliseconds, for example 5 gives 5*60*1000 = 300000; values of
            // 1 or less keep the base class period.
            if (m_driverConfig.CleanUpExpiredUnitsPeriodInMinutes > 1)
                UnitExpiredPeriod = m_driverConfig.CleanUpExpiredUnitsPeriodInMinutes*60*1000;
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose call, so the engine and the base class are released
            // only once.
            if (!m_isDisposed)
            {
                if (disposing && (m_firmwareUpgradeEngine != null))
                    m_firmwareUpgradeEngine.Dispose();

                m_isDisposed = true;

                base.Dispose(disposing);
            }
        }

        #endregion

        #region Overrides of AbstractUnitDriver

        protected sealed override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        /// <summary>
        /// Stamped into the GUIDs this driver generates; Connect uses it to recognise GUIDs that
        /// belong to this driver.
        /// </summary>
        protected override UInt32 GetDriverGuidDisambiguator()
        {
            return 7;
        }

        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        public override bool DriverCreatesCaps
        {
            get { return false; }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // The event manager must be running before the unit exists, so the archiver address is
            // given to it here; later calls return at once once the flag is set.
            InitializeEventManager(connectParams.ArchiverIPv4);
            return new OnvifUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // A GUID made by another driver, whose disambiguator is not 7, is dropped, and the
            // unit is handled as new.
            if (CommonGuidHelpers.GetDisambiguator(unitGuid) != GetDriverGuidDisambiguator())
                unitGuid = Guid.Empty;

            DebugTrace.Info(DriverName, unitGuid, "Connect: Entry.");

            OnvifConnectParams onvifConnectParams = new OnvifConnectParams(connectParams);
            NetworkInterface[] networkInterfaces = null;

            // Waits until the connection attempt completes; the callback stores the device's
            // network interfaces, which stay null if it never runs.
            yield return new SafeIterativeTask(() => OnvifCommonHelpers.EstablishConnection(m_dispatcherQueue, onvifConnectParams, responseMsg, results =>
            {
                networkInterfaces = results;
            }));

            // at this point, we know if we need to upgrade the authentication scheme (for those who can)
            if (responseMsg.IsOk())
            {
                // Only runs when the runtime type is exactly this class, as set by
                // UsesOnvifAuthenticationExclusively.
                if (UsesOnvifAuthenticationExclusively)
                    UpgradeAuthSchemeIfNeeded(OnvifCommonHelpers.AuthenticationMethodToScheme(onvifConnectParams.AuthMethod), onvifConnectParams, responseMsg);

                if ((networkInterfaces != null) && (networkInterfaces.Count() > 0))
                {
                    Guid newUnitGuid;
                    // Picks the first interface whose hardware address is present and valid, so a
                    // GUID from the MAC stays the same when the IP changes.
                    NetworkInterface networkInterface =
                        networkInterfaces.FirstOrDefault(
                            nic =>
                            nic != null && nic.Info != null && !String.IsNullOrEmpty(nic.Info.HwAddress) &&
                            CommonGuidHelpers.IsValidMac(nic.Info.HwAddress));

                    if (networkInterface != null)
                    {
                        newUnitGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(),
                                                                                networkInterface.Info.HwAddress);
                        DebugTrace.Info(DriverName, newUnitGuid, "MAC address: " + networkInterface.Info.HwAddress);
                        DebugTrace.Info(DriverName, newUnitGuid, "Guid: " + newUnitGuid);
                    }
                    else
                    {
                        // IPAddress.Parse throws FormatException when IP is not an address
                        // literal, so this fallback needs the connection to use a numeric address.
                        uint port = onvifConnectParams.ControlPort;
                        IPAddress ip = IPAddress.Parse(onvifConnectParams.IP);

                        newUnitGuid = CommonGuidHelpers.GenerateGuidFromIpAddrAndPort(GetDriverGuidDisambiguator(), ip,
                                                                                      port);
                        DebugTrace.Warning(DriverName, newUnitGuid, "No MAC address could be found.");
                        DebugTrace.Info(DriverName, newUnitGuid, "Guid: " + newUnitGuid);
                    }

                    // Hands the new GUID and the manufacturer-plus-model configuration key to the
                    // base class, which finishes the connection and writes the result into
                    // responseMsg.
                    yield return new SafeIterativeTask(
                        delegate
                        {
                            return
                                ProcessConnectResponse(
                                    unitGuid,
                                    onvifConnectParams,
                                    responseMsg,
                                    newUnitGuid,
                                    GenerateConfigurationKey(connectParams.Manufacturer, connectParams.ModelName),
                                    null);
                        }
                        );
                }
                else
                    responseMsg.SetErrorInfo(StatusCode.UnknownError,
                                             "No network interface returned from " + onvifConnectParams.IP);
            }

            DebugTrace.Info(DriverName, unitGuid, "Connect: Exit.");
        }

        public override IEnumerator<ITask> FirmwareUpgrade(FirmwareUpgradeParams firmwareUpgradeParams, ResponseMsg responseMsg)
        {
            // Each guard fails fast with FirmwareUpgradeError before any device call is made.
            if (firmwareUpgradeParams == null)
            {
                DebugTrace.Error(DriverName, Guid.Empty, "Firmware upgrade params are empty!");
                responseMsg.SetErrorInfo(StatusCode.FirmwareUpgradeError, "Firmware upgrade params are empty!");
            }
            else if (!File.Exists(firmwareUpgradeParams.FirmwarePath))
            {
                DebugTrace.Error(DriverName, Guid.Empty, "Firmware upgrade cannot proceed. File does not exist.");
                responseMsg.SetErrorInfo(StatusCode.FirmwareUpgradeError, "Firmware file does not exist!");
            }
            else
            {
                OnvifConnectParams connectParams = new OnvifConnectParams()
                {
                    IPv4 = firmwareUpgradeParams.IPv4,
                    ControlPort = firmwareUpgradeParams.ControlPort,
                    UserName = firmwareUpgradeParams.UserName,
                    Password = firmwareUpgradeParams.Password,
                    RefuseUnsecureAuth = firmwareUpgradeParams.RefuseBasicAuthentication,
                    AuthMethod = AuthenticationMethod.HttpDigest
                };
                
                // Connect parameters are built from the upgrade request alone, without any unit
                // that is already connected.
                string serviceAddress = OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams);

                OnvifServicesLatest.Device.StartFirmwareUpgradeResponse startFirmwareUpgradeResponse = null;

                // The client is disposed as soon as the call ends; a fault is turned into error
                // status on responseMsg rather than thrown.
                using (DeviceClientCcr deviceClient = new DeviceClientCcr(m_dispatcherQueue, connectParams, serviceAddress, false))
                {
                    yield return
                        deviceClient.StartFirmwareUpgradeCcr(new OnvifServicesLatest.Device.StartFirmwareUpgrade()).Choice(
                            (result) =>
                            {
                                startFirmwareUpgradeResponse = result;
                            },
                            exception =>
                            {
                                ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(
                                    responseMsg, exception);
                            });
                }

                // A failed digest attempt is cleared, and the same request is sent again with
                // WS-Security username token authentication; the second result decides the
                // outcome.
                if (!responseMsg.IsOk())
                {
                    responseMsg.ResetToOkStatus();
                    connectParams.AuthMethod = AuthenticationMethod.UsernameToken;

                    using (DeviceClientCcr deviceClient = new DeviceClientCcr(m_dispatcherQueue, connectParams, serviceAddress, false))
                    {
                        yield return
                            deviceClient.StartFirmwareUpgradeCcr(new OnvifServicesLatest.Device.StartFirmwareUpgrade()).Choice(
                                (result) =>
                                {
                                    startFirmwareUpgradeResponse = result;
                                },
                                exception =>
                                {
                                    ONVIFCommunicationLayer.ServiceWrappers.SoapFaultHelper.HandleServiceException(
                                        responseMsg, exception);
                                });
                    }
                }

                // After this comes a check that the reply carries a non-empty upload URI, because
                // the engine needs somewhere to send the firmware.
                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error(DriverName, Guid.Empty, "Firmware upgrade cannot proceed. StartFirmwareUpgrade call failed.");
                    responseMsg.SetErrorInfo(StatusCode.FirmwareUpgradeError, "StartFirmwareUpgrade call failed.");
                }
                else if (startFirmwareUpgradeResponse == null || startFirmwareUpgradeResponse.UploadUri == null || startFirmwareUpgradeResponse.UploadUri.Length <= 0)
                {
                    DebugTrace.Error(DriverName, Guid.Empty, "Firmware upgrade cannot proceed. Not enough information in StartFirmwareUpgradeResponse.");
                    responseMsg.SetErrorInfo(StatusCode.FirmwareUpgradeError, "Not enough information in StartFirmwareUpgradeResponse.");
                }
                else
                {
                    // UploadDelay and ExpectedDownTime are xs:duration strings; for example,
                    // "PT1M30S" becomes 90 seconds. A missing or malformed value is logged and
                    // left at 0.
                    double uploadDelaySec = 0;
                    if (startFirmwareUpgradeResponse.UploadDelay != null)
                    {
                        try
                        {
                            uploadDelaySec = XmlConvert.ToTimeSpan(startFirmwareUpgradeResponse.UploadDelay).TotalSeconds;
                        }
                        catch (System.Exception exception)
                        {
                            DebugTrace.Info(DriverName, Guid.Empty, "Bad time format for UploadDelay: " + exception.Message);
                        }
                    }
                    else
                    {
                        DebugTrace.Info(DriverName, Guid.Empty, "UploadDelay absent from unit reply.");
                    }

                    double expectedDownTimeSec = 0.0;
                    if (startFirmwareUpgradeResponse.ExpectedDownTime != null)
                    {
                        try
                        {
                            expectedDownTimeSec = XmlConvert.ToTimeSpan(startFirmwareUpgradeResponse.ExpectedDownTime).TotalSeconds;
                        }
                        catch (System.Exception exception)
                        {
                            DebugTrace.Info(DriverName, Guid.Empty, "Bad time format for ExpectedDownTime: " + exception.Message);
                        }
                    }
                    else
                    {
                        DebugTrace.Info(DriverName, Guid.Empty, "ExpectedDownTime absent StartFirmwareUpgradeResponse.");
                    }

                    // Replaces any earlier engine; the device connect parameters go with it so the
                    // engine can reach the device after the upload.
                    m_firmwareUpgradeEngine = new OnvifFirmwareUpgradeEngine(DriverName,
                                                                             m_comAdapter,
                                                                             firmwareUpgradeParams.FirmwarePath,
                                                                             startFirmwareUpgradeResponse.UploadUri,
                                                                             uploadDelaySec,
                                                                             expectedDownTimeSec,
                                                                             connectParams);

                    m_firmwareUpgradeEngine.UpgradeFirmware();
                }
            }
        }

        /// <summary>
        /// Joins the two names with no separator, for example "Maker" and "X1" give "MakerX1".
        /// </summary>
        protected override string GenerateConfigurationKey(string manufacturerName, string modelName)
        {
            return manufacturerName + modelName;
        }

        #endregion

        #region IEventCallBack

        public void OnInternalEvent(Guid unitGuid, OnvifServicesSoap.OnvifServiceReferencesSoap.NotificationMessageHolderType notification)
        {
            // The cast assumes every unit this driver holds is an OnvifUnit, since CreateUnit only
            // builds that type.
            OnvifUnit unit = (OnvifUnit)GetUnit(unitGuid);

            // A notification for an unknown GUID is dropped; a known one is processed later as a
            // task on the dispatcher queue, so this callback returns without waiting.
            if (unit != null)
            {
                Arbiter.Activate(m_dispatcherQueue,
                                 new SafeIterativeTask(() => unit.ProcessEvent(notification))
                    );
            }
        }

        public void OnInternalEvent(Guid unitGuid, string eventString, HttpListenerRequest eventRequest)
        {
        }

        /// <summary>
        /// Errors are passed to the trace listener and tagged with the driver name instead of going
        /// to a unit.
        /// </summary>
        public void OnInternalError(Guid unitGuid, ResponseParams responseParams)
        {
            DebugTrace.NotifyListener(unitGuid, responseParams, UnitDriverName);
        }

        #endregion

        #region Protected methods.

        protected void InitializeEventManager(string archiverAddress)
        {
            // Double-checked locking: the outer test skips the lock once the manager is running,
            // and the inner test stops two threads from both initializing it.
            if (!m_eventManagerInitialized)
            {
                lock (_InitializationLockObj)
                {
                    if (!m_eventManagerInitialized)
                    {
                        // The local machine's name, resolved as the network names it (Mono's
                        // GetHostEntry(string.Empty) gives an empty HostName). Cameras are told to
                        // send notifications to this machine's name.
                        var localHostName = Dns.GetHostEntry(Dns.GetHostName()).HostName;
                        Uri notificationListenerAddress = OnvifEventHelpers.CreateEventUri(localHostName,
                                                                                          m_driverConfig.EventServerPort);
                        
                        // The archiver address and the local machine name both use the configured
                        // event port.
                        Uri consumerFilterAddress = OnvifEventHelpers.CreateEventUri(archiverAddress,
                                                                                    m_driverConfig.EventServerPort);

                        // The singleton manager receives this driver as its callback target, so
                        // notifications come back through OnInternalEvent.
                        m_eventManagerInitialized =
                            OnvifBaseNotificationEventManager.Instance.Initialize(notificationListenerAddress,
                                                                                  consumerFilterAddress, this,
                                                                                  m_dispatcherQueue);
                        // Runs on every attempt inside the lock, even when the event manager
                        // reported failure.
                        OnvifEventParserGenerator.Instance.Initialize(m_driverConfig.EventDefinitions);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Derived drivers get false unless they override this, which skips the authentication
        /// upgrade in Connect.
        /// </summary>
        protected virtual bool UsesOnvifAuthenticationExclusively
        {
            get { return GetType() == typeof(OnvifUnitDriver); }
        }
    }
}
