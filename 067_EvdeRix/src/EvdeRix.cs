/*
 * Connects units by treating the camera's ONVIF service URI as a shared server. Connect takes a
 * CCR lock kept for each URI, then builds and caches a DallabexServer for that URI on first use.
 * It refreshes the server, finds the camera by unit Guid and accepts the connect only when that
 * camera is online. Both dictionaries are keyed by the same generated URI, and CreateUnit hands a
 * unit a null server unless Connect has cached one for that URI.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Ccr.Core;
using OnvifCommon;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvdeRix
{
    /// <summary>
    /// Driver that treats each camera server as the unit host: one DallabexServer and one CCR lock
    /// per service URI, shared by every camera on that server.
    /// </summary>
    public class EvdeRix : AbstractUnitDriver
    {
        public const string UnitDriverName = "Dallabex";

        /// <summary>
        /// Holds one lock port per service URI, so cameras on different servers connect in parallel
        /// while cameras on the same server take turns.
        /// </summary>
        private readonly ConcurrentDictionary<Uri, ILockPort> m_dallabexServerLocks;
        private readonly ConcurrentDictionary<Uri, DallabexServer> m_dallabexServers;

        public EvdeRix()
        {
            // The unit configuration is read from the driver assembly's folder before either cache
            // exists.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "DallabexUnitConfiguration.xml"));

            m_dallabexServerLocks = new ConcurrentDictionary<Uri, ILockPort>();
            m_dallabexServers = new ConcurrentDictionary<Uri, DallabexServer>();
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // The same value is passed to every DallabexServer built in AddDallabexServer.
            return 122;
        }

        public override string DriverName
        {
            get { return UnitDriverName; }
        }
        public override bool DriverCreatesCaps { get { return false; } }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object camera)
        {
            var server = GetServer(connectParams);

            return new DallabexUnit(connectParams, m_comAdapter, m_dispatcherQueue, camera as DallabexCamera, server);
        }

        private DallabexServer GetServer(ConnectParams connectParams)
        {
            if (connectParams == null)
            {
                return null;
            }

            // The URI is rebuilt from connectParams on each call, so it must match the key Connect
            // and AddDallabexServer used for the same parameters.
            var serviceUri = new Uri(DallabexHelpers.GenerateServiceUriString(connectParams));
            DallabexServer server = null;
            if (!m_dallabexServers.TryGetValue(serviceUri, out server))
            {
                return null;
            }

            return server;
        }

        //connect server, unit for onvif driver is onvif server
        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var serviceUri = new Uri(DallabexHelpers.GenerateServiceUriString(connectParams));
            // TryAdd builds a lock port on every call but keeps only the first per URI, and the
            // following lookup makes each caller use the stored one.
            m_dallabexServerLocks.TryAdd(serviceUri, CcrLock.BuildLockPort());
            ILockPort dallabexServerLock;
            m_dallabexServerLocks.TryGetValue(serviceUri, out dallabexServerLock);

            DallabexCamera camera = null;

            using (var dallabexServerLocker = new CcrLock(dallabexServerLock))
            {
                DallabexServer server = null;

                // Waiting here before the lookup-and-add keeps concurrent connects for the same
                // server from each building a DallabexServer.
                yield return dallabexServerLocker.Lock();

                if (!m_dallabexServers.TryGetValue(serviceUri, out server))
                {
                    yield return new SafeIterativeTask(() => AddDallabexServer(connectParams, responseMsg));

                    // Errors from the add are cleared here, so a failed add ends only as the
                    // generic connection failure set below when no camera is found.
                    responseMsg.ResetToOkStatus();

                    m_dallabexServers.TryGetValue(serviceUri, out server);
                }

                if (server != null)
                {
                    // The refresh runs on every connect, for cached servers too, before the camera
                    // is looked up by unitGuid.
                    yield return new SafeIterativeTask(() => server.Refresh(responseMsg));

                    camera = server.GetCamera(unitGuid);
                }
            }

            // A camera the server knows but reports offline is rejected the same way as one that
            // is missing.
            if (camera != null && camera.IsOnline)
            {
                yield return new SafeIterativeTask(() =>
                    ProcessConnectResponse(unitGuid, connectParams, responseMsg, unitGuid, UnitDriverName, camera));
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Unit is not present on the server.");
            }
        }

        private IEnumerator<ITask> AddDallabexServer(ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // If the server is already cached, it returns without touching responseMsg.
            if (GetServer(connectParams) != null)
            {
                System.Diagnostics.Trace.TraceError("Server already exists.");
                yield break;
            }

            var onvifConnectParams = new OnvifConnectParams(connectParams);

            NetworkInterface[] networkInterfaces = null;
            // The callback copies out the interfaces found while establishing the ONVIF
            // connection, and it stays null if none are reported.
            yield return new SafeIterativeTask(() =>
                OnvifCommonHelpers.EstablishConnection(m_dispatcherQueue, onvifConnectParams, responseMsg,
                    results => networkInterfaces = results));

            // The server is built only when the connection succeeded and reported at least one
            // network interface.
            if (responseMsg.IsOk() &&
                networkInterfaces != null &&
                networkInterfaces.Any())
            {
                var deviceClient = new DeviceClientCcr(m_dispatcherQueue, onvifConnectParams,
                    OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams), true);

                Capabilities capabilities = null;
                // The request carries one default-valued CapabilityCategory. On a fault,
                // responseMsg takes the error and capabilities stays null, so no server is cached.
                yield return deviceClient.GetCapabilitiesCcr(new CapabilityCategory[1])
                    .Choice(
                        result =>
                        {
                            capabilities = result != null ? result.Capabilities : null;
                        },
                        exception =>
                        {
                            SoapFaultHelper.HandleServiceException(responseMsg, exception);
                        });

                if (capabilities != null)
                {
                    // Media calls go to the media service address reported in the device
                    // capabilities, not to the device service address.
                    var mediaClient =
                        new MediaClientCcr(m_dispatcherQueue, onvifConnectParams, capabilities.Media.XAddr);

                    var server = new DallabexServer(connectParams, mediaClient, capabilities, GetDriverGuidDisambiguator());
                    var serviceUri = new Uri(DallabexHelpers.GenerateServiceUriString(connectParams));

                    // If another entry already holds this URI, TryAdd leaves it in place and this
                    // server is dropped.
                    m_dallabexServers.TryAdd(serviceUri, server);
                }
            }
        }
    }
}
