/*
 * Discovers the cameras behind one server for a unit driver. StartDiscovery reads the connection
 * settings from the command, queues DiscoverCameras on the dispatcher and answers OK straight
 * away, so results arrive later as events. DiscoverCameras connects, asks the device service for
 * its capabilities, then asks the media service for its profiles. It groups the profiles per
 * camera through the helper's UpdateProfileDict and sends one UnitDiscovered event per camera,
 * then DiscoveryCompleted. Any failed step leaves the profile list empty, which still ends in
 * DiscoveryCompleted.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifCommon;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.Media;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;

namespace EvdeRix.Discovery
{
    /// <summary>
    /// Lists the cameras of one server. StartDiscovery names the server (IPv4,
    /// UnitSpecific_ControlPort, UserName, UserPassword); every camera, the profiles of one video
    /// source, is reported under the GUID the driver connects it by, then DiscoveryCompleted. A
    /// server that does not answer or refuses the login gives no camera.
    /// </summary>
    public class EvdeRixDiscovery : AbstractUnitDriverDiscovery
    {
        // The driver's GUID disambiguator (EvdeRix.GetDriverGuidDisambiguator).
        private const uint DriverGuidDisambiguator = 122;

        public override string DiscoveryName
        {
            get { return "Dallabex Discovery"; }
        }

        public override void Dispose()
        {
        }

        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
        }

        /// <summary>
        /// Advertises that this discovery accepts Start and Stop commands.
        /// </summary>
        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            caps = new OnDiscoveryGetCaps();
            caps.Params.Add(new ParamValuePair(ParameterType.StartStopCommands, true));
        }

        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            // A null command yields a null switch value, which lands in the default branch as
            // NotImplemented.
            switch (command?.DiscoveryCommandType)
            {
                case DiscoveryCommandType.StartDiscovery:
                    var connectParams = new OnvifConnectParams(GetConnectParams(command.Params));
                    // Activate does not wait, so the OK below is returned before any camera has
                    // been found.
                    Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(() => DiscoverCameras(connectParams)));
                    responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                    break;
                case DiscoveryCommandType.StopDiscovery:
                    // Nothing is cancelled here. A DiscoverCameras run that was already queued
                    // still finishes and reports.
                    responseMsg.ResponseParams.StatusCode = StatusCode.OK;
                    break;
                default:
                    responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
                    break;
            }
            yield break;
        }

        public override IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }

        private IEnumerator<ITask> DiscoverCameras(OnvifConnectParams connectParams)
        {
            var responseMsg = new ResponseMsg();
            // The connection result is written into the local responseMsg. The network-interface
            // callback is ignored.
            yield return new SafeIterativeTask(() => OnvifCommonHelpers.EstablishConnection(m_dispatcherQueue, connectParams, responseMsg, nics => { }));

            Capabilities capabilities = null;
            Profile[] profiles = null;
            if (responseMsg.IsOk())
            {
                using (var device = new DeviceClientCcr(m_dispatcherQueue, connectParams, OnvifCommonHelpers.BuildDeviceServiceAddress(connectParams)))
                {
                    // An error from the capability query is swallowed, leaving capabilities null,
                    // which skips the profile query below.
                    yield return device.GetCapabilitiesCcr(new CapabilityCategory[1]).Choice(result => capabilities = result?.Capabilities, exception => { });
                }
            }
            // With no media service address there are no profiles, and only DiscoveryCompleted is
            // sent.
            if (capabilities?.Media != null)
            {
                using (var media = new MediaClientCcr(m_dispatcherQueue, connectParams, capabilities.Media.XAddr))
                {
                    yield return media.GetProfilesCcr(new OnvifServicesLatest.Media.GetProfiles()).Choice(result => profiles = result, exception => { });
                }
            }

            // Each entry's key makes the camera GUID, and the first profile in its list supplies
            // the unit name.
            foreach (var camera in DallabexHelpers.UpdateProfileDict(profiles ?? new Profile[0]))
            {
                // The same GUID value is used as the event's target and, in braces (format "B"),
                // as the OnDiscovered_UnitGuid parameter.
                var guid = DallabexHelpers.GenerateGuidFromToken(camera.Key, DriverGuidDisambiguator);
                var discovered = new OnDiscoveryEvent { DiscoveryEventType = DiscoveryEventType.UnitDiscovered };
                discovered.Params.Add(new ParamValuePair(ParameterType.OnConnect_DriverName, EvdeRix.UnitDriverName));
                discovered.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitGuid, guid.ToString("B")));
                discovered.Params.Add(new ParamValuePair(ParameterType.OnDiscovered_UnitName, camera.Value[0].Name));
                discovered.Params.Add(new ParamValuePair(ParameterType.UnitAddress, connectParams.IP));
                // Passed as a double so the numeric ParamValuePair overload is used.
                discovered.Params.Add(new ParamValuePair(ParameterType.OnConnect_UnitPort, (double)connectParams.ControlPort));
                m_comAdapter.SendBackDiscoveryEvent(guid, discovered);
            }
            // Always sent, whether or not any camera was found or any step failed, under
            // Guid.Empty rather than a unit GUID.
            m_comAdapter.SendBackDiscoveryEvent(Guid.Empty, new OnDiscoveryEvent(DiscoveryEventType.DiscoveryCompleted));
        }
    }
}
