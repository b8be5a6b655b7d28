/*
 * Calls GetServices with IncludeCapability set. From the reply it builds a namespace-to-address
 * map and decodes the embedded capability XML of each known service into typed objects. The
 * decoded values go into a RetrievedCapabilities object created fresh for this instance. A failed
 * request leaves in responseMsg whatever the fault handler recorded. Exceptions while decoding are
 * only logged as warnings. The filled object can then be handed to LegacyCapabilitiesRetriever's
 * constructor to be added to.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifCommon;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using OnvifServicesLatest.DeviceIO;
using OnvifServicesLatest.Media2;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.CapabilitiesHelpers
{
    internal class PreferredCapabilitiesRetriever: ICapabilitiesRetriever
    {
        private readonly DeviceClientCcr m_deviceClient;
        private readonly RetrievedCapabilities m_retrievedCapabilities;
        private readonly System.Guid m_unitGuid;

        public RetrievedCapabilities RetrievedCapabilities
        {
            get { return m_retrievedCapabilities; }
        }

        public PreferredCapabilitiesRetriever(DeviceClientCcr deviceClient, System.Guid unitGuid)
        {
            m_deviceClient = deviceClient;
            m_unitGuid = unitGuid;
            // Always starts empty, unlike the legacy retriever, which can take an existing
            // container.
            m_retrievedCapabilities = new RetrievedCapabilities();
        }

        public IEnumerator<ITask> RetrieveCapabilities(ResponseMsg responseMsg)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "PreferredCapabilitiesRetriever::RetrieveCapabilities: Entry.");
            // Clears an earlier error so the IsOk check after the request judges only this
            // request.
            if (!responseMsg.IsOk())
            {
                responseMsg.ResetToOkStatus();
                DebugTrace.Info("ONVIF", m_unitGuid, "PreferredCapabilitiesRetriever::RetrieveCapabilities: resetting responseMsg to ok.");
            }

            Service[] services = null;
            // IncludeCapability asks the device to embed each service's capabilities XML, which
            // ProcessGetServices then decodes.
            yield return m_deviceClient.GetServicesCcr(new GetServices {IncludeCapability = true}).Choice(
                (result) => services = result,
                (exception) => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            if (services != null && responseMsg.IsOk())
            {
                try
                {
                    ProcessGetServices(services);
                }
                catch (System.Exception exception)
                {
                    // Parse errors are only logged, and the status stays OK. Entries written
                    // before the exception remain in the container.
                    DebugTrace.Warning("ONVIF", m_unitGuid, "PreferredCapabilitiesRetriever::RetrieveCapabilities: something is wrong with GetServicesResponse. Exception: " + exception.Message);
                }
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "PreferredCapabilitiesRetriever::RetrieveCapabilities: Exit.");
        }

        /// <summary>
        /// Declared internal rather than private, so it can be called directly with a Service array
        /// without making the request.
        /// </summary>
        internal void ProcessGetServices(Service[] services)
        {
            // Only services with both an address and capabilities are decoded. A duplicate or null
            // Namespace makes ToDictionary throw, which the caller's catch turns into a warning.
            var supportedServices = (from s in services where s != null && (!string.IsNullOrEmpty(s.XAddr) && s.Capabilities != null) select s).ToDictionary(s => s.Namespace, s => s);
            // Replaces the address map as a whole rather than merging into it. Services without
            // capabilities still get an address here.
            m_retrievedCapabilities.XAddresses = (from s in services where s != null && !string.IsNullOrEmpty(s.XAddr) select s).ToDictionary(s => s.Namespace, s => s.XAddr);
            
            if (supportedServices.ContainsKey("http://www.onvif.org/ver10/media/wsdl"))
            {
                OnvifServicesLatest.Media.Capabilities capabilities;
                // When decoding yields null, the media entry is simply not stored.
                OnvifCommonHelpers.RetrieveObject(supportedServices["http://www.onvif.org/ver10/media/wsdl"].Capabilities.Any.OuterXml, out capabilities);
                if (capabilities != null)
                {
                    m_retrievedCapabilities.SupportedMediaServices["http://www.onvif.org/ver10/media/wsdl"] = capabilities;
                }
            }
            if (supportedServices.ContainsKey("http://www.onvif.org/ver20/media/wsdl"))
            {
                Service service = supportedServices["http://www.onvif.org/ver20/media/wsdl"];
                Capabilities2 capabilities;
                OnvifCommonHelpers.RetrieveObject(service.Capabilities.Any.OuterXml, out capabilities);
                // When the first decode yields null, a second attempt passes the Media2 namespace
                // explicitly.
                if (capabilities == null)
                {
                    OnvifCommonHelpers.RetrieveObject(service.Capabilities.Any.OuterXml, out capabilities, "http://www.onvif.org/ver20/media/wsdl");
                }
                if (capabilities != null)
                {
                    m_retrievedCapabilities.SupportedMediaServices["http://www.onvif.org/ver20/media/wsdl"] = capabilities;
                }
            }
            if (supportedServices.ContainsKey("http://www.onvif.org/ver10/device/wsdl"))
            {
                DeviceServiceCapabilities capabilities;
                OnvifCommonHelpers.RetrieveObject(supportedServices["http://www.onvif.org/ver10/device/wsdl"].Capabilities.Any.OuterXml, out capabilities);
                if (capabilities != null)
                {
                    if (capabilities.Misc != null)
                    {
                        // Auxiliary commands are replaced only by a non-empty list.
                        if (capabilities.Misc.AuxiliaryCommands != null && capabilities.Misc.AuxiliaryCommands.Any())
                        {
                            m_retrievedCapabilities.AuxiliaryCommands = capabilities.Misc.AuxiliaryCommands;
                        }
                    }
                    if (capabilities.System != null && capabilities.System.HttpFirmwareUpgradeSpecified)
                    {
                        // The firmware-upgrade flag is added only when it is specified and true. A
                        // false value writes nothing.
                        if (capabilities.System.HttpFirmwareUpgrade)
                        {
                            // Goes into the user-facing Capabilities container, while the PTZ flag
                            // below goes into InternalCapabilities.
                            m_retrievedCapabilities.Capabilities.UpdateOrAdd(ParameterType.CamPluginSendCommandFirmwareUpgrade, true);
                        }
                    }
                }
            }

            if (supportedServices.ContainsKey("http://www.onvif.org/ver10/deviceIO/wsdl"))
            {
                Capabilities1 capabilities;
                OnvifCommonHelpers.RetrieveObject(supportedServices["http://www.onvif.org/ver10/deviceIO/wsdl"].Capabilities.Any.OuterXml, out capabilities);
                if (capabilities != null)
                {
                    // DeviceIO counts overwrite unconditionally, unlike the legacy retriever,
                    // which only raises them. A device reporting 0 relays therefore stores 0.
                    m_retrievedCapabilities.NumberOfInstances[EntityType.OutputPin] = capabilities.RelayOutputs;
                    m_retrievedCapabilities.NumberOfInstances[EntityType.InputPin] = capabilities.DigitalInputs;
                }
            }


            if (supportedServices.ContainsKey("http://www.onvif.org/ver20/ptz/wsdl"))
            {
                OnvifServicesLatest.PTZ.Capabilities capabilities;
                OnvifCommonHelpers.RetrieveObject(supportedServices["http://www.onvif.org/ver20/ptz/wsdl"].Capabilities.Any.OuterXml, out capabilities);
                if (capabilities != null)
                {
                    // Both the Specified flag and the value must be true. An absent field adds
                    // nothing.
                    if (capabilities.GetCompatibleConfigurationsSpecified && capabilities.GetCompatibleConfigurations)
                    {
                        m_retrievedCapabilities.InternalCapabilities.UpdateOrAdd(ParameterType.PtzGetCompatibleConfigurationsSupported, true);
                    }
                }
            }
        }
    }
}
