/*
 * Implements the ONVIF Profile S unit driver. The constructor loads the driver and unit XML
 * configuration and applies its WCF limits to process-wide ServicePointManager and ClientBuilder
 * settings. Connect then establishes an ONVIF session, derives a unit GUID from the device's
 * network interfaces and hands the result to ProcessConnectResponse. Units are created by
 * CreateUnit as OnvifProfileSUnit instances that share the driver's COM adapter and dispatcher
 * queue.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using OnvifCommon;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using ErrorCode = UnitDriverCommon.StatusCode;

namespace OnvifProfileSUnitDriver {
    public class OnvifProfileSUnitDriver : AbstractUnitDriver {

        // The OnvifProfileSUnitDriver name
        public const string UnitDriverName = "OnvifProfileS";

        public OnvifProfileSUnitDriverConfiguration DriverConfig { get; set; }

        public OnvifProfileSUnitDriver() {
            // Driver configuration is loaded first because the checks below read DriverConfig; a
            // missing or unreadable file leaves a default configuration rather than null.
            LoadDriverConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "OnvifProfileSUnitDriverConfiguration.xml"));
            base.LoadUnitsConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "OnvifProfileSUnitConfiguration.xml"));
            // The process-wide connection limit is only raised here, so a higher limit already set
            // elsewhere in the process is kept.
            if (DriverConfig.WCFConnectionLimit > ServicePointManager.DefaultConnectionLimit) {
                ServicePointManager.DefaultConnectionLimit = (int)DriverConfig.WCFConnectionLimit;
            }

            // The idle time is only shortened; a configured value larger than the current setting
            // is ignored.
            if (DriverConfig.WCFMaxServicePointIdleTime < ServicePointManager.MaxServicePointIdleTime) {
                ServicePointManager.MaxServicePointIdleTime = DriverConfig.WCFMaxServicePointIdleTime;
            }

            // Zero or negative seconds keep ClientBuilder's existing send timeout; for example, a
            // value of 30 becomes a 30-second TimeSpan.
            if (DriverConfig.WCFSendTimeout > 0) {
                ClientBuilder.OnvifWCFSendTimeout = TimeSpan.FromSeconds(DriverConfig.WCFSendTimeout);
            }
        }

        /// <summary>
        /// Get the plateform specific file path
        /// </summary>
        /// <returns> string containing the plateform specific file path</returns>
        protected sealed override string GetSpecificDriverAssemblyPath() {
            return base.GetCallingAssemblyPath();
        }

        #region IUnitDriverImpl Specific Methods

        /// <summary>
        /// This value is passed to both GUID generators in Connect, so changing it changes the GUID
        /// of every unit this driver connects.
        /// </summary>
        protected override UInt32 GetDriverGuidDisambiguator() {
            return 78;
        }

        /// <summary>
        /// Gets the name of the driver
        /// </summary>
        public override string DriverName {
            get {
                return UnitDriverName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this driver creates caps.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [driver creates caps]; otherwise, <c>false</c>.
        /// </value>
        public override bool DriverCreatesCaps {
            get { return false; }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal) {
            return new OnvifProfileSUnit(connectParams, this.m_comAdapter, this.m_dispatcherQueue);
        }


        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg) {
            DebugTrace.Info(this.DriverName, unitGuid, "Connect: Entry.");
            OnvifConnectParams onvifConnectParams = new OnvifConnectParams(connectParams);
            OnvifServicesLatest.NetworkInterface[] networkInterfaces = null;
            // The callback captures the network interfaces returned by the device, and they are
            // only read after this task has completed.
            yield return new SafeIterativeTask(() => OnvifCommonHelpers.EstablishConnection(this.m_dispatcherQueue, onvifConnectParams, responseMsg, results => { networkInterfaces = results; }));
            if (responseMsg.IsOk()) {
                // Just get the mac address from the first interface that has a valid one.
                if (networkInterfaces != null && networkInterfaces.Any()) {
                    Guid newUnitGuid;
                    // Null entries, entries without Info, and entries with an empty or invalid
                    // hardware address are skipped, and the first remaining interface wins.
                    OnvifServicesLatest.NetworkInterface macAddressableInterface = networkInterfaces.FirstOrDefault(nic => nic != null && nic.Info != null && !string.IsNullOrEmpty(nic.Info.HwAddress) && CommonGuidHelpers.IsValidMac(nic.Info.HwAddress));
                    if (macAddressableInterface != null) {
                        newUnitGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(this.GetDriverGuidDisambiguator(), macAddressableInterface.Info.HwAddress);
                        DebugTrace.Info(this.DriverName, newUnitGuid, "MAC address: " + macAddressableInterface.Info.HwAddress);
                        DebugTrace.Info(this.DriverName, newUnitGuid, "Guid: " + newUnitGuid);
                    }
                    else {
                        // Without a usable MAC address the GUID comes from the IPv4 address and
                        // control port, so the same device reached at another address gets a
                        // different GUID.
                        newUnitGuid = CommonGuidHelpers.GenerateGuidFromIpAddrAndPort(this.GetDriverGuidDisambiguator(), IPAddress.Parse(onvifConnectParams.IPv4), onvifConnectParams.ControlPort);
                        DebugTrace.Warning(this.DriverName, newUnitGuid, "No MAC address could be found.");
                        DebugTrace.Info(this.DriverName, newUnitGuid, "Guid: " + newUnitGuid);
                    }

                    // Both the caller's unitGuid and the derived newUnitGuid are passed on,
                    // together with the model name from the connect parameters.
                    yield return new SafeIterativeTask(() => this.ProcessConnectResponse(unitGuid, onvifConnectParams, responseMsg, newUnitGuid, onvifConnectParams.ModelName));
                }
                else {
                    // A null or empty interface list counts as a connection failure even though
                    // EstablishConnection reported success.
                    responseMsg.SetErrorInfo(ErrorCode.UnitConnectionFailure, "No network interface returned from " + onvifConnectParams.IPv4);
                }
            }
            DebugTrace.Info(this.DriverName, unitGuid, "Connect: Exit.");
        }

        #endregion

        #region Device Specific Methods

        /// <summary>
        /// Method LoadDriverConfiguration
        /// Called at the beginning in order to load the driver configuration from XML file
        /// </summary>
        /// <param name="xmlFileName"></param>
        /// <returns> boolean : indicate if the action was successful</returns>
        private bool LoadDriverConfiguration(string xmlFileName) {
            // Any read or deserialisation failure is caught: DriverConfig gets a
            // default-constructed configuration and false is returned, which the constructor does
            // not check.
            try {
                string xmlDocument = File.ReadAllText(xmlFileName);
                this.DriverConfig = (OnvifProfileSUnitDriverConfiguration)XmlInterfaceHelpers.XMLDeSerializeObject(xmlDocument, typeof(OnvifProfileSUnitDriverConfiguration));
            }
            catch (Exception) {
                this.DriverConfig = new OnvifProfileSUnitDriverConfiguration();
                return false;
            }
            return true;
        }
        #endregion
    }
}
