/*
 * Runs the preferred capabilities retriever against a device as a CCR iterator, reports the
 * outcome on a port, and copies what it found into another capabilities object.
 * GetServiceCapabilities stores the retriever's result in a DeviceServiceAvailability once the
 * iterator ends. ParseDeviceServiceCapabilities reads that stored result, so it must run only
 * after the port has fired.
 */
using System;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.Device;
using UnitDriverBase;

namespace ONVIFUnitDriver.CapabilitiesHelpers
{
    /// <summary>
    /// What the device's GetServices reply told of its services (read by the preferred retriever).
    /// </summary>
    public class DeviceServiceAvailability
    {
        public bool CanSupport { get; internal set; }

        internal RetrievedCapabilities RetrievedCapabilities { get; set; }
    }

    public static class CapabilitiesParsingHelpers
    {
        /// <summary>
        /// Reads the device's services into the availability; the port gets true, or the fault of the
        /// GetServices call.
        /// </summary>
        public static PortSet<bool, Exception> GetServiceCapabilities(this DeviceClientCcr deviceClient, DeviceServiceAvailability availability)
        {
            var resultPort = new PortSet<bool, Exception>();
            // Guid.Empty is passed as the retriever's id, so no unit's id is tied to this run.
            var retriever = new PreferredCapabilitiesRetriever(deviceClient, Guid.Empty);
            var response = new ResponseMsg();
            var done = new Port<EmptyValue>();
            // ExecuteToCompletion posts to done once the iterator ends, whether it succeeded or
            // failed. The non-persistent receive (false) handles that single post.
            Arbiter.ExecuteToCompletion(deviceClient.DispatcherQueue, new SafeIterativeTask(() => retriever.RetrieveCapabilities(response)), done);
            Arbiter.Activate(deviceClient.DispatcherQueue, Arbiter.Receive(false, done, _ =>
            {
                availability.RetrievedCapabilities = retriever.RetrievedCapabilities;
                // CanSupport is true only when the retriever found at least one service address.
                availability.CanSupport = retriever.RetrievedCapabilities.XAddresses.Count > 0;
                if (response.IsOk())
                    resultPort.Post(true);
                else
                    resultPort.Post(response.Exception ?? new Exception(response.ResponseParams.StatusDetails));
            }));
            return resultPort;
        }

        public static void ParseDeviceServiceCapabilities(DeviceServiceAvailability availability, RetrievedCapabilities retrievedCapabilities)
        {
            // XAddresses and AuxiliaryCommands are replaced by the source's references. Dictionary
            // entries are merged key by key, with the source winning. Capability lists are
            // appended, so running this twice on one target duplicates them.
            RetrievedCapabilities source = availability.RetrievedCapabilities;
            retrievedCapabilities.XAddresses = source.XAddresses;
            retrievedCapabilities.AuxiliaryCommands = source.AuxiliaryCommands;
            foreach (var pair in source.NumberOfInstances)
                retrievedCapabilities.NumberOfInstances[pair.Key] = pair.Value;
            foreach (var pair in source.SupportedMediaServices)
                retrievedCapabilities.SupportedMediaServices[pair.Key] = pair.Value;
            retrievedCapabilities.Capabilities.AddRange(source.Capabilities);
            retrievedCapabilities.InternalCapabilities.AddRange(source.InternalCapabilities);
        }
    }
}
