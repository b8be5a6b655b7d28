/*
 * Implements the B-Cam unit driver: it creates units, links each unit's Guid to a device id
 * string, and hosts the web and upload services that devices call. The first successful Connect
 * starts both service hosts under a lock, at addresses built from the archiver address and the
 * configured port, and stores the upload address in the shared connection manager. The services
 * call back through the dispatcher methods here. Those methods resolve a device id to its unit by
 * a search of the id map that ignores case, then forward imports, paths and names to that unit.
 * Dispose releases the connection manager and closes both hosts.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;
using UnitDriversInterfaces;
using BCamUnitDriver.BCamServer;

namespace BCamUnitDriver
{
    public class BCamUnitDriver : AbstractUnitDriver, IBCamDeviceOwnershipTracker, IBCamDriverResquestDispatcher
    {
        /// <summary>
        /// Maps a unit Guid to a device id; UpdateDeviceId keeps a non-empty id from being linked
        /// to two units.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, string> m_dicBcamDeviceIds;
        private readonly BCamServer.BCamConnectionsManager m_connectionManager = new BCamServer.BCamConnectionsManager();
        private readonly BCamWebService m_bCamWebService;
        private readonly BCamFileUploadService m_bCamFileUploadService;
        private readonly BCamDriverConfiguration m_driverConfig;
        private bool m_areServicesStarted;
        private bool m_isDisposed;
        private object m_lock = new object();
        /// <summary>
        /// Root folder for imported files, set by StartServices and null until then.
        /// </summary>
        private string m_BCamFileImportPath;

        // ReSharper disable once InconsistentNaming
        public const string UnitDriverName = "BCam";
        private ServiceHost m_webServicesServiceHost;
        private ServiceHost m_uploadServiceHost;

        public BCamUnitDriver()
        {
            LoadUnitsConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "BCamUnitConfiguration.xml"));
            LoadDriverConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "BCamDriverConfiguration.xml"), out m_driverConfig);
            m_dicBcamDeviceIds = new ConcurrentDictionary<Guid, string>();

            // Both services get the same files manager and the same connection manager, so they
            // see one set of tokens and file records.
            var filesManager = new FilesManager();
            m_bCamWebService = new BCamWebService( filesManager, this, m_connectionManager);
            m_bCamFileUploadService = new BCamFileUploadService( filesManager, this, m_connectionManager);
        }

        protected sealed override string GetSpecificDriverAssemblyPath() => GetCallingAssemblyPath();

        /// <summary>
        /// Passed, together with the user name, to the Guid generation in Connect.
        /// </summary>
        protected override uint GetDriverGuidDisambiguator() => 140;

        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    m_connectionManager?.Dispose();
                    CloseServices();
                }
            }
            m_isDisposed = true;//Prevents multiple disposing
        }

        public override string DriverName => UnitDriverName;

        public override bool DriverCreatesCaps => true;

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            return new BCamUnit(connectParams, m_comAdapter, m_dispatcherQueue, this, m_driverConfig);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // The unit Guid is derived from the user name, so an empty name is rejected before
            // anything else.
            if (string.IsNullOrEmpty(connectParams.UserName))
            {
                DebugTrace.Error(UnitDriverName, unitGuid, "Bcam username is empty, cannot add unit");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Bcam username is empty");
                yield break;
            }

            // A failed start closes any host that was already opened, so the next Connect starts
            // over with new hosts.
            if ( !EnsureServicesStarted(connectParams.ArchiverIPv4))
            {
                DebugTrace.Error(UnitDriverName, unitGuid, "Bcam services cannot be launch, cannot add unit");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Bcam services cannot be launch");
                CloseServices();
                yield break;
            }

            // The unit Guid comes from the user name and the driver disambiguator, not from
            // unitGuid.
            var generatedGuid = CommonGuidHelpers.GenerateGuidFromString(connectParams.UserName, GetDriverGuidDisambiguator());

            if (responseMsg.IsOk())
            {
                yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName));
            }

            // The unit lookup uses generatedGuid and runs only while responseMsg still reports
            // success after the connect step.
            if (responseMsg.IsOk())
            {
                var unit = GetUnit(generatedGuid) as BCamUnit;
                if (unit != null)
                {
                    unit.Caps.Params.UpdateOrAdd(ParameterType.BCD_USERNAME, connectParams.UserName);

                    unit.UserName = connectParams.UserName;
                }
            }

            yield break;
        }
        
        public bool UpdateDeviceId(Guid deviceGuid, string bCamDeviceId)
        {
            var guidBCamDevice = GetUnitGuid(bCamDeviceId);

            // Refuses when the id already belongs to another unit; relinking the same unit, or
            // storing an empty id, is allowed. Example: with "A1" linked to G1, a call for G2 with
            // "a1" returns false because the match ignores case.
            if (guidBCamDevice != Guid.Empty && guidBCamDevice != deviceGuid && !string.IsNullOrEmpty(bCamDeviceId))
            {
                return false;
            }

            m_dicBcamDeviceIds.UpdateOrAdd(deviceGuid, bCamDeviceId);

            return true;
        }

        public void RemoveDeviceId(Guid deviceGuid)
        {
            m_dicBcamDeviceIds.TryRemove(deviceGuid, out _);
        }

        public void ImportFile(string filePath, string bCamDeviceId)
        {
            if (!File.Exists(filePath))
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Unable to import specified file {0} invalid file", filePath);
                return;
            }

            // The membership test ignores case, the same way GetUnitGuid matches.
            if (!m_dicBcamDeviceIds.Values.Contains(bCamDeviceId, StringComparer.InvariantCultureIgnoreCase))
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Unable to import specified file {0} invalid bCamDeviceId {1­}", filePath, bCamDeviceId);
                return;
            }

            var unitGuid = GetUnitGuid(bCamDeviceId);

            if (GetUnit(unitGuid) is BCamUnit unit)
            {
                unit.ImportFile(filePath);
                return;
            }

            DebugTrace.Error(UnitDriverName, Guid.Empty, "Unable to import specified file {0} invalid unit {1­} for device {2}", filePath,unitGuid.ToString(),bCamDeviceId);
        }

        public Guid GetUnitGuid(string bCamDeviceId)
        {
            // An unlinked id yields the default pair, whose key is Guid.Empty; callers treat
            // Guid.Empty as "not linked".
            var res = m_dicBcamDeviceIds.FirstOrDefault(x => x.Value.Equals(bCamDeviceId, StringComparison.InvariantCultureIgnoreCase));

            return res.Key;
        }

        public bool IsDeviceLinked(string bCamDeviceId)
        {
            var isDeviceLinked = (GetUnitGuid(bCamDeviceId) != Guid.Empty);
            if (!isDeviceLinked)
            {
                DebugTrace.Warning(UnitDriverName, Guid.Empty, "Invalid deviceId: ", bCamDeviceId, " is not linked to any B-Cam unit");
            }
            return isDeviceLinked;
        }

        public string GetUserName(string bCamDeviceId)
        {
            var bCamUserName = string.Empty;
            var deviceGuid = GetUnitGuid(bCamDeviceId);

            if (GetUnit(deviceGuid) is BCamUnit camDevice)
            {
                bCamUserName = camDevice.UserName;
            }

            return bCamUserName;
        }

        public string GetFileTransferPath(string bCamDeviceId)
        {
            var deviceGuid = GetUnitGuid(bCamDeviceId);

            // An unknown device id gives an empty string, which the upload service's folder check
            // resolves against the current directory.
            return GetUnit(deviceGuid) is BCamUnit device ? device.FileTransferPath : string.Empty;
        }

        public string GetUnitName(string bCamDeviceId)
        {
            var deviceGuid = GetUnitGuid(bCamDeviceId);

            // Returns the unit's user name, the same value GetUserName gives.
            return GetUnit(deviceGuid) is BCamUnit device ? device.UserName : string.Empty;
        }

        public string GetDefaultImportPath(string deviceName)
        {
            var name = deviceName;
            try
            {
                var invalidNameChars = Regex.Escape(new string(Path.GetInvalidPathChars()));
                // The first alternative turns trailing dots, along with any invalid characters
                // before them, into one underscore; the second turns each run of invalid path
                // characters into one underscore. Example: "Cam.." becomes "Cam_".
                var invalidNameCharsRegex = string.Format(@"([{0}]*\.+$)|([{0}]+)",
                    invalidNameChars);
                name = Regex.Replace(name, invalidNameCharsRegex, "_");
                // Before StartServices sets the root, Path.Combine throws on the null root and the
                // catch returns that null root; any other failure also falls back to the root
                // itself.
                var path = Path.Combine(m_BCamFileImportPath, name);
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception)
            {
                return m_BCamFileImportPath;
            }
        }

        private bool StartServices( Uri bCamWebServiceAddress, Uri bCamUploadServiceAddress)
        {
            var appDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The import root sits under the current user's local application data folder.
            m_BCamFileImportPath = Path.Combine(appDir, "ExampleVendor", "BCamFileTransfer");
            try
            {
                Directory.CreateDirectory(m_BCamFileImportPath);
            }
            catch (Exception exc)
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Error creating directory ", m_BCamFileImportPath, " :", exc.Message);
                return false;
            }

            m_webServicesServiceHost = new ServiceHost(m_bCamWebService, bCamWebServiceAddress);
            // Both hosts read their binding from the same BCamServerBindings path, selected by the
            // names WebServer and FileUpload.
            var webServiceSrvHostBinding = Path.Combine(GetSpecificDriverAssemblyPath(), "BCamServerBindings");
            if (!BCamLoadConfigurationHelpers.LoadBinding(webServiceSrvHostBinding, "WebServer", m_driverConfig, false, UnitDriverName, out var webServiceSrvHostSvcBinding))
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Error loading BCam Services bindings");
                return false;
            }

            m_webServicesServiceHost.AddServiceEndpoint(typeof(BCamWebServiceSoap), webServiceSrvHostSvcBinding, string.Empty);

            try
            {
                // Any false return after this point leaves the web host open; Connect then calls
                // CloseServices to shut it.
                m_webServicesServiceHost.Open();
            }
            catch (Exception exc)
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Error creating WebServicesHost ", exc.Message);
                return false;
            }

            m_uploadServiceHost = new ServiceHost(m_bCamFileUploadService, bCamUploadServiceAddress);
            var uploadServiceSrvHostBinding = Path.Combine(GetSpecificDriverAssemblyPath(), "BCamServerBindings");
            if (!BCamLoadConfigurationHelpers.LoadBinding(uploadServiceSrvHostBinding, "FileUpload", m_driverConfig, false, UnitDriverName, out var uploadServiceSrvHostSvcBinding))
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Error loading BCam Upload bindings");
                return false;
            }

            m_uploadServiceHost.AddServiceEndpoint(typeof(IFileUploadService), uploadServiceSrvHostSvcBinding, string.Empty);

            try
            {
                m_uploadServiceHost.Open();
            }
            catch (Exception exc)
            {
                DebugTrace.Error(UnitDriverName, Guid.Empty, "Error creating UploadServicesHost: ", exc.Message);
                return false;
            }
            return true;
        }

        private bool EnsureServicesStarted(string archiverIPv4Address)
        {
            if (!m_areServicesStarted)
            {
                // Double-checked: the outer test skips the lock once the services are started, and
                // the inner test stops two concurrent Connects from both opening hosts.
                lock (m_lock)
                {
                    if (!m_areServicesStarted)
                    {
                        // Both addresses use http with the archiver address and PortNumber,
                        // differing only in the path /api/bcamwebservice.asmx versus
                        // /api/FileUploadService.svc. Once the services are started, later calls
                        // ignore their address argument; a failed start leaves the flag false, so
                        // the next Connect tries again.
                        var bCamWebServiceAddress = new Uri($"http://{archiverIPv4Address}:{m_driverConfig.PortNumber}/api/bcamwebservice.asmx");
                        m_connectionManager.TransferURL = $"http://{archiverIPv4Address}:{m_driverConfig.PortNumber}/api/FileUploadService.svc";
                        var bCamUploadServiceAddress = new Uri(m_connectionManager.TransferURL);
                        m_areServicesStarted = StartServices(bCamWebServiceAddress, bCamUploadServiceAddress);
                    }
                }
            }

            return m_areServicesStarted;
        }

        private void CloseServices()
        {
            if (null != m_webServicesServiceHost)
            {
                // A faulted host is aborted, because Close on a faulted communication object
                // throws.
                if (m_webServicesServiceHost.State == CommunicationState.Faulted) m_webServicesServiceHost.Abort(); else m_webServicesServiceHost.Close();
            }
            if (null != m_uploadServiceHost)
            {
                if (m_uploadServiceHost.State == CommunicationState.Faulted) m_uploadServiceHost.Abort(); else m_uploadServiceHost.Close();
            }
        }
    }
}
