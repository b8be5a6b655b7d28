/*
 * Asks the device for all capability categories through the older GetCapabilities call in a CCR
 * iterator, then copies the results into a RetrievedCapabilities object. Copied results are media
 * capabilities, service addresses keyed by namespace, I/O pin counts and auxiliary commands. The
 * constructor can take an existing RetrievedCapabilities object, so results gathered elsewhere are
 * added to rather than replaced. Addresses and media entries overwrite the key they target. Pin
 * counts are only ever raised. A failed or empty request sets a UnitError on the response and ends
 * the iterator before anything is copied.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriverCommon;
using Capabilities = OnvifServicesLatest.Capabilities;

namespace ONVIFUnitDriver.CapabilitiesHelpers
{
    internal class LegacyCapabilitiesRetriever : ICapabilitiesRetriever
    {
        private readonly DeviceClientCcr m_deviceClient;
        private readonly RetrievedCapabilities m_retrievedCapabilities;
        private readonly System.Guid m_unitGuid;

        public RetrievedCapabilities RetrievedCapabilities
        {
            get { return m_retrievedCapabilities; }
        }

        public LegacyCapabilitiesRetriever(DeviceClientCcr deviceClient, System.Guid unitGuid, RetrievedCapabilities retrievedCapabilities)
        {
            m_deviceClient = deviceClient;
            m_unitGuid = unitGuid;
            // A null argument gets a fresh, empty container. A non-null one is shared with the
            // caller and changed in place.
            m_retrievedCapabilities = retrievedCapabilities ?? new RetrievedCapabilities();
        }

        public IEnumerator<ITask> RetrieveCapabilities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "LegacyCapabilitiesRetriever::RetrieveCapabilities: Entry.");

            // Clears any earlier error on the same message, so the IsOk check after the request
            // reflects only this request.
            responseMsg.ResetToOkStatus();
            Capabilities capabilities = null;
            // Choice runs exactly one handler. Success keeps the Capabilities, or null when the
            // response itself is null. Failure records the exception in responseMsg. The yield
            // suspends the iterator until one of them has run.
            yield return m_deviceClient.GetCapabilitiesCcr(new [] { CapabilityCategory.All }).Choice(
                (result) => capabilities = result == null ? null : result.Capabilities,
                (exception) => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // A null result and a recorded fault both lead to the error branch below.
            if (capabilities != null && responseMsg.IsOk())
            {
                try
                {
                    ProcessGetCapabilities(capabilities);
                }
                catch (System.Exception exception)
                {
                    SoapFaultHelper.HandleServiceException(responseMsg, exception);
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "LegacyCapabilitiesRetriever::RetrieveCapabilities: There was a problem with GetCapabilities request.");
                DebugTrace.Error("ONVIF", m_unitGuid, "LegacyCapabilitiesRetriever::RetrieveCapabilities: There was a problem with GetCapabilities request.");
                // Ends the iterator with the UnitError status still set, skipping the reset and
                // exit trace below.
                yield break;
            }

            // On this path the caller sees OK status, including after the catch above has recorded
            // an exception.
            responseMsg.ResetToOkStatus();


            DebugTrace.Info("ONVIF", m_unitGuid, "LegacyCapabilitiesRetriever::RetrieveCapabilities: Exit.");
        }

        /// <summary>
        /// Writes straight into the shared container. If a step throws, the entries written before
        /// it stay in place.
        /// </summary>
        private void ProcessGetCapabilities(Capabilities capabilities)
        {

            if (capabilities.Media != null)
            {
                // The media capabilities are stored as an object under the version 1.0 media
                // namespace. PreferredCapabilitiesRetriever uses the same key, so consumers can
                // look them up the same way.
                m_retrievedCapabilities.SupportedMediaServices["http://www.onvif.org/ver10/media/wsdl"] = capabilities.Media;
            }

            // An address is recorded only when it is non-empty, so a blank XAddr never replaces
            // one already in the map.
            if (capabilities.Events != null && !string.IsNullOrEmpty(capabilities.Events.XAddr))
            {
                m_retrievedCapabilities.XAddresses["http://www.onvif.org/ver10/events/wsdl"] = capabilities.Events.XAddr;
            }

            if (capabilities.Imaging != null && !string.IsNullOrEmpty(capabilities.Imaging.XAddr))
            {
                m_retrievedCapabilities.XAddresses["http://www.onvif.org/ver20/imaging/wsdl"] = capabilities.Imaging.XAddr;
            }

            if (capabilities.Device != null && capabilities.Device.IO != null)
            {
                int currentNumberOfInstances;
                // Pin counts only grow. If OutputPin already holds 4, a reported 2 leaves it at 4
                // and a reported 8 sets it to 8. When no entry exists, the reported value is
                // stored.
                bool foundCapability = m_retrievedCapabilities.NumberOfInstances.TryGetValue(EntityType.OutputPin, out currentNumberOfInstances);
                if (capabilities.Device.IO.RelayOutputsSpecified)
                {
                    if ((foundCapability && currentNumberOfInstances < capabilities.Device.IO.RelayOutputs) || (!foundCapability))
                    {
                        m_retrievedCapabilities.NumberOfInstances[EntityType.OutputPin] = capabilities.Device.IO.RelayOutputs;
                    }
                }

                // When the key is missing, TryGetValue sets currentNumberOfInstances to 0, and the
                // !foundCapability branch stores the reported value.
                foundCapability = m_retrievedCapabilities.NumberOfInstances.TryGetValue(EntityType.InputPin, out currentNumberOfInstances);
                if (capabilities.Device.IO.InputConnectorsSpecified)
                {
                    if ((foundCapability && currentNumberOfInstances < capabilities.Device.IO.InputConnectors) || (!foundCapability))
                    {
                        m_retrievedCapabilities.NumberOfInstances[EntityType.InputPin] = capabilities.Device.IO.InputConnectors;
                    }
                }

                // The DeviceIO address is only considered inside the Device.IO block, so a device
                // that reports no IO section never registers it here.
                if (capabilities.Extension != null && capabilities.Extension.DeviceIO != null && !string.IsNullOrEmpty(capabilities.Extension.DeviceIO.XAddr))
                {
                    m_retrievedCapabilities.XAddresses["http://www.onvif.org/ver10/deviceIO/wsdl"] = capabilities.Extension.DeviceIO.XAddr;
                }

                // Auxiliary commands are replaced only when the Auxiliary flag is set and the list
                // has at least one entry. Otherwise any earlier list is kept.
                if (capabilities.Device.IO.Extension != null && capabilities.Device.IO.Extension.Auxiliary && capabilities.Device.IO.Extension.AuxiliaryCommands != null && capabilities.Device.IO.Extension.AuxiliaryCommands.Any())
                {
                    m_retrievedCapabilities.AuxiliaryCommands = capabilities.Device.IO.Extension.AuxiliaryCommands;
                }
            }

            if (capabilities.PTZ != null && !string.IsNullOrEmpty(capabilities.PTZ.XAddr))
            {
                m_retrievedCapabilities.XAddresses["http://www.onvif.org/ver20/ptz/wsdl"] = capabilities.PTZ.XAddr;
            }
        }
    }
}
