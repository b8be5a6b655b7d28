/*
 * Exposes the ONVIF device service operations as asynchronous CCR calls that all share one WCF
 * channel factory. Each public ...Ccr method creates a result PortSet and activates a
 * SafeIterativeTask on the dispatcher queue. That task hands CcrHelpers.InvokeWithRetry a wrapped
 * request, the same port and the matching private iterator, and the method returns the port
 * without waiting for the device. Each iterator builds a delegate that opens a fresh channel,
 * makes one SOAP call and stores the reply in a CachedResponse. It then yields a Choice over a
 * CcrHelper's success and exception handlers, and on success it stamps the time and posts either
 * the whole response or one array taken from it. The factory is built once in the constructor and
 * closed by Dispose, so calls should finish before the client is disposed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.Device;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Device
{
    /// <summary>
    /// Implements all available device service functions the Ccr way.
    /// </summary>
    public partial class DeviceClientCcr : IDisposable
    {
        /// <summary>
        /// Becomes true after the first Dispose, so a second Dispose skips the cleanup branch and
        /// the factory is closed at most once.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// ONVIF connect params
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }

        /// <summary>
        /// Service address
        /// </summary>
        public string ServiceAddress { get; set; }

        /// <summary>
        /// CCR dispatcher queue
        /// </summary>
        public DispatcherQueue DispatcherQueue { get; private set; }

        /// <summary>
        /// WCF channel factory
        /// </summary>
        private ChannelFactory<DeviceChannel> DeviceChannelFactory { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ONVIFCommunicationLayer.Device.DeviceClientCcr"/> class.
        /// This only defines the device interface and creates a WCF ChannelFactory.
        /// </summary>
        /// <param name="dispatcherQueue">Ccr dispatcher queue.</param>
        /// <param name="connectParams">Onvif connect params including device URL and credentials.</param>
        /// <param name="serviceAddress">Service URL.</param>
        /// <param name="useWSAddressing">Turn WS addressing on/off</param>
        public DeviceClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams,
                                string serviceAddress, bool useWSAddressing = false)
        {
            // The same queue is later passed to Arbiter.Activate, InvokeWithRetry, CachedResponse
            // and CcrHelper in every operation, so all work for this client is scheduled through
            // it.
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            // The service URL is kept separately from ConnectParams because the factory below is
            // built from both.
            ServiceAddress = serviceAddress;

            // Built once and reused by every operation, which each create one short-lived channel
            // from it per request; the factory itself stays open until Dispose. With no fourth
            // argument, useWSAddressing is false.
            DeviceChannelFactory = ClientBuilder.BuildChannelFactory<DeviceChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        /// <summary>
        /// Required by IDisposable.
        /// </summary>
        public void Dispose()
        {
            // Runs the managed path, which is the only path that closes the channel factory.
            Dispose(true);
            // After explicit cleanup the finalizer has nothing left to do, so the object is
            // removed from the finalization queue.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Required by IDisposable.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        private void Dispose(bool disposing)
        {
            // Guard makes Dispose repeatable: a second call finds m_disposed already true and
            // closes nothing.
            if (!m_disposed)
            {
                // Only an explicit Dispose touches the factory; from the finalizer (disposing
                // false) other managed objects may already have been finalized, so they are left
                // alone.
                if (disposing)
                {
                    // The factory could be null if construction failed part way, so Close is
                    // skipped rather than throwing during cleanup.
                    if (DeviceChannelFactory != null)
                    {
                        // Closing the shared factory affects every later call, since each
                        // operation creates its channel from it.
                        DeviceChannelFactory.Close();
                    }
                }
            }

            // Set outside the guard so the flag ends up true on both the managed and the finalizer
            // path.
            m_disposed = true;
        }

        /// <summary>
        /// Fallback for a client that was never disposed; it passes false, so it never closes the
        /// factory.
        /// </summary>
        ~DeviceClientCcr()
        {
            Dispose(false);
        }

        /// <summary>
        /// This operation returns information about the services offered by the device.
        /// </summary>
        public PortSet<Service[], Exception> GetServicesCcr(GetServices request)
        {
            // Created before any work is scheduled so the caller gets it at once and can attach
            // receivers for either a Service array or an Exception.
            var resultPort = new PortSet<Service[], Exception>();
            // Activation only queues the iterative task on the dispatcher; this method does not
            // block on the device.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The raw GetServices message is wrapped in the request type the channel
                        // expects, and the internal iterator is passed as a method group together
                        // with the same resultPort, so whatever the iterator posts reaches the
                        // port returned below.
                        return CcrHelpers.InvokeWithRetry(
                                new GetServicesRequest(request),
                                resultPort,
                                GetServicesCcrInternal,
                                DispatcherQueue);
                    })
            );
            // Returned while the call is still pending; the caller learns the outcome only through
            // messages on this port.
            return resultPort;
        }

        /// <summary>
        /// CCR iterator: it yields once to wait for the remote call's outcome and resumes
        /// afterwards. Unlike most operations here it forwards only the Service array taken from
        /// the response, not the response object.
        /// </summary>
        private IEnumerator<ITask> GetServicesCcrInternal(GetServicesRequest request, PortSet<Service[], Exception> resultPort)
        {
            // Holder captured by the delegate below, so the reply written inside the delegate is
            // still reachable after the iterator resumes from its yield.
            var retObj = new CachedResponse<GetServicesResponse>(DispatcherQueue);
            // The delegate wraps the blocking SOAP call; it is handed to CcrHelper rather than
            // invoked here, so the helper decides when it runs.
            Func<GetServicesResponse> task = delegate
            {
                // A new channel per invocation, disposed as soon as the reply is read; the factory
                // is shared, but no channel outlives one call.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetServices(request);

                // Returns the same object it stored, so the helper and retObj refer to one reply.
                return retObj.Response;
            };

            // The helper is given the caller's result port as well as the delegate.
            var ccrHelper = new CcrHelper<GetServicesResponse>(DispatcherQueue, task, resultPort);
            // The using block spans only the yield: the Choice runs exactly one of its two
            // handlers, and the helper is disposed as soon as the iterator resumes.
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Two failure outcomes: if the helper reports the exception as handled the
                // iterator ends quietly without posting; otherwise a generic Exception naming this
                // operation is thrown from the iterator.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetServices was not completed successfully!");
            }

            // Reached only on success, so retObj.Response was assigned by the delegate; just its
            // Service array is extracted for the port.
            Service[] service = retObj.Response.Service;

            // Stamped only after a successful reply and in local time, so it marks when the
            // response was accepted.
            retObj.Timestamp = DateTime.Now;

            // Completes the operation for the caller; on the handled-failure path this line is
            // never reached.
            resultPort.Post(service);
        }

        /// <summary>
        /// This operation returns the capabilities of the device service.
        /// </summary>
        public PortSet<GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(GetServiceCapabilities request)
        {
            // Port carries the full capabilities response rather than an unwrapped array.
            var resultPort = new PortSet<GetServiceCapabilitiesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // Same shape as the other operations: the raw message is wrapped in
                        // GetServiceCapabilitiesRequest before InvokeWithRetry sees it.
                        return CcrHelpers.InvokeWithRetry(
                                new GetServiceCapabilitiesRequest(request),
                                resultPort,
                                GetServiceCapabilitiesCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Follows the common iterator pattern and posts the whole response object on success.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request, PortSet<GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // Typed on the response, which here matches the port's success type.
            var retObj = new CachedResponse<GetServiceCapabilitiesResponse>(DispatcherQueue);
            Func<GetServiceCapabilitiesResponse> task = delegate
            {
                // The channel is closed by the using statement before the delegate returns,
                // whether the call succeeded or threw.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetServiceCapabilities(request);

                return retObj.Response;
            };

            // The helper is bound to this response type and to the caller's port.
            var ccrHelper = new CcrHelper<GetServiceCapabilitiesResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // A handled exception ends the iterator with no post from here; an unhandled
                // failure becomes an exception whose message names GetServiceCapabilities.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetServiceCapabilities was not completed successfully!");
            }

            // Timestamp is written after the success check, so a failed call never gets one.
            retObj.Timestamp = DateTime.Now;

            // The response object itself is posted, so the caller sees every field the device
            // returned.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation gets basic device information from the device.
        /// The device shall provide the following information: manufacturer, model, firmware version, serial number, and hardware ID.
        /// </summary>
        /// <returns>
        /// A summary of device information.
        /// </returns>
        public PortSet<GetDeviceInformationResponse, Exception> GetDeviceInformationCcr(GetDeviceInformation request)
        {
            // Port for the device information summary or an Exception.
            var resultPort = new PortSet<GetDeviceInformationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The request is wrapped and passed on together with the port this method
                        // returns.
                        return CcrHelpers.InvokeWithRetry(
                                new GetDeviceInformationRequest(request),
                                resultPort,
                                GetDeviceInformationCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Posts the complete device information response on success; the fields it holds come from
        /// the device, not from this client.
        /// </summary>
        private IEnumerator<ITask> GetDeviceInformationCcrInternal(GetDeviceInformationRequest request, PortSet<GetDeviceInformationResponse, Exception> resultPort)
        {
            // Filled in by the delegate below and read again after the yield.
            var retObj = new CachedResponse<GetDeviceInformationResponse>(DispatcherQueue);
            Func<GetDeviceInformationResponse> task = delegate
            {
                // One channel per request, so concurrent calls on this client do not share a
                // channel.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetDeviceInformation(request);

                return retObj.Response;
            };

            // Bound to the dispatcher queue, the delegate and the caller's port, like the helpers
            // in the other operations.
            var ccrHelper = new CcrHelper<GetDeviceInformationResponse>(DispatcherQueue, task, resultPort);
            // The iterator is suspended here until the Choice has run one of the helper's
            // handlers.
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // The thrown message names GetDeviceInformation so a failure can be told apart
                // from the other operations.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetDeviceInformation was not completed successfully!");
            }

            // Recorded just before posting, so it marks when the client accepted the reply.
            retObj.Timestamp = DateTime.Now;

            // Whole response forwarded; nothing is unwrapped for this operation.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation sets the device system date and time. The device shall support the configuration of the
        /// daylight saving setting and of the manual system date and time (if the device does not have an internal
        /// clock that is accessible by the device) or indication of NTP time (if the device has an internal clock).
        /// When the system time and date are set manually the UTCDateTime field should be supplied, and optionally
        /// supply the TimeZone, whilst the UTCDateTime field shall not be supplied when the system is configured to use NTP.
        /// </summary>
        /// <returns>
        /// The set date and time response.
        /// </returns>
        public PortSet<SetSystemDateAndTimeResponse, Exception> SetSystemDateAndTimeCcr(SetSystemDateAndTime request)
        {
            // The request is passed through unchanged; this client does not check which date and
            // time fields it sets.
            var resultPort = new PortSet<SetSystemDateAndTimeResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // Wrapped into SetSystemDateAndTimeRequest before InvokeWithRetry hands it
                        // to the internal iterator.
                        return CcrHelpers.InvokeWithRetry(
                                new SetSystemDateAndTimeRequest(request),
                                resultPort,
                                SetSystemDateAndTimeCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Same pattern as the reading operations, but the remote call changes device state; the
        /// response is posted as is.
        /// </summary>
        private IEnumerator<ITask> SetSystemDateAndTimeCcrInternal(SetSystemDateAndTimeRequest request, PortSet<SetSystemDateAndTimeResponse, Exception> resultPort)
        {
            var retObj = new CachedResponse<SetSystemDateAndTimeResponse>(DispatcherQueue);
            Func<SetSystemDateAndTimeResponse> task = delegate
            {
                // A fresh channel from the shared factory carries this single request.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.SetSystemDateAndTime(request);

                return retObj.Response;
            };

            // The helper receives the delegate rather than a result, so the SOAP call does not
            // happen until the helper runs it.
            var ccrHelper = new CcrHelper<SetSystemDateAndTimeResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // On a handled exception nothing more is posted from here; otherwise the failure
                // surfaces as an exception from the iterator.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("SetSystemDateAndTime was not completed successfully!");
            }

            // Only successful replies reach this point and get a timestamp.
            retObj.Timestamp = DateTime.Now;

            // Posting the response is how the caller learns that the device accepted the new time.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation gets the device system date and time.
        /// </summary>
        /// <returns>
        /// The system date and time of the device.
        /// </returns>
        public PortSet<GetSystemDateAndTimeResponse, Exception> GetSystemDateAndTimeCcr(GetSystemDateAndTime request)
        {
            // Port for the device clock reading or an Exception.
            var resultPort = new PortSet<GetSystemDateAndTimeResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // Same flow as the setter above, but for the read-only request.
                        return CcrHelpers.InvokeWithRetry(
                                new GetSystemDateAndTimeRequest(request),
                                resultPort,
                                GetSystemDateAndTimeCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Reads the device clock and posts the whole response; no conversion of the returned time
        /// is done here.
        /// </summary>
        private IEnumerator<ITask> GetSystemDateAndTimeCcrInternal(GetSystemDateAndTimeRequest request, PortSet<GetSystemDateAndTimeResponse, Exception> resultPort)
        {
            // The holder is per call, so two concurrent reads each get their own reply and
            // timestamp.
            var retObj = new CachedResponse<GetSystemDateAndTimeResponse>(DispatcherQueue);
            Func<GetSystemDateAndTimeResponse> task = delegate
            {
                // The channel is disposed before the delegate returns the reply.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetSystemDateAndTime(request);

                return retObj.Response;
            };

            // Helper for this call only; it is disposed once the Choice has fired.
            var ccrHelper = new CcrHelper<GetSystemDateAndTimeResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Distinguishes a failure the helper has already dealt with from one it has not;
                // only the latter throws.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetSystemDateAndTime was not completed successfully!");
            }

            // Local time when the reply was accepted by this client.
            retObj.Timestamp = DateTime.Now;

            // Response posted unchanged to the caller's port.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation reloads the parameters on the device to their factory default values.
        /// Each service defines a set of parameters that shall not be changed by the Set Factory Default operation.
        /// </summary>
        /// <returns>
        /// The set factory default response.
        /// </returns>
        public PortSet<SetSystemFactoryDefaultResponse, Exception> SetSystemFactoryDefaultCcr(SetSystemFactoryDefault request)
        {
            // The factory reset is sent as one request; this method does not wait for it to
            // complete.
            var resultPort = new PortSet<SetSystemFactoryDefaultResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The wrapped request, the port and the iterator go to InvokeWithRetry
                        // together.
                        return CcrHelpers.InvokeWithRetry(
                                new SetSystemFactoryDefaultRequest(request),
                                resultPort,
                                SetSystemFactoryDefaultCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Same iterator pattern; the response is posted only once the device has answered.
        /// </summary>
        private IEnumerator<ITask> SetSystemFactoryDefaultCcrInternal(SetSystemFactoryDefaultRequest request, PortSet<SetSystemFactoryDefaultResponse, Exception> resultPort)
        {
            // Holds the reset response once the delegate has stored it.
            var retObj = new CachedResponse<SetSystemFactoryDefaultResponse>(DispatcherQueue);
            Func<SetSystemFactoryDefaultResponse> task = delegate
            {
                // A new channel carries the reset request and is closed as soon as the reply is
                // read.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.SetSystemFactoryDefault(request);

                return retObj.Response;
            };

            // Bound to the caller's port like the other helpers.
            var ccrHelper = new CcrHelper<SetSystemFactoryDefaultResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // A handled failure ends the iterator silently here; an unhandled one throws with
                // SetSystemFactoryDefault in the message.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("SetSystemFactoryDefault was not completed successfully!");
            }

            // Reached only after the reset call succeeded.
            retObj.Timestamp = DateTime.Now;

            // The response tells the caller the device accepted the reset.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation upgrades the device firmware.
        /// The device shall restart after the firmware is successfully updated, and the response message shall be returned before the upgrade is executed and the device is restarted.
        /// </summary>
        /// <returns>
        /// The firmware upgrade response.
        /// </returns>
        public PortSet<UpgradeSystemFirmwareResponse, Exception> UpgradeSystemFirmwareCcr(UpgradeSystemFirmware request)
        {
            // Port for the firmware upgrade response or an Exception.
            var resultPort = new PortSet<UpgradeSystemFirmwareResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The request, including its firmware payload, is wrapped without being
                        // inspected here.
                        return CcrHelpers.InvokeWithRetry(
                                new UpgradeSystemFirmwareRequest(request),
                                resultPort,
                                UpgradeSystemFirmwareCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Posts the upgrade response on success; anything the device does afterwards is outside
        /// this method.
        /// </summary>
        private IEnumerator<ITask> UpgradeSystemFirmwareCcrInternal(UpgradeSystemFirmwareRequest request, PortSet<UpgradeSystemFirmwareResponse, Exception> resultPort)
        {
            // Typed on UpgradeSystemFirmwareResponse, which is also the port's success type.
            var retObj = new CachedResponse<UpgradeSystemFirmwareResponse>(DispatcherQueue);
            Func<UpgradeSystemFirmwareResponse> task = delegate
            {
                // The request is sent on its own channel, closed once the reply arrives.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.UpgradeSystemFirmware(request);

                return retObj.Response;
            };

            // The delegate is run by the helper, not by this iterator.
            var ccrHelper = new CcrHelper<UpgradeSystemFirmwareResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Failure handling matches the other operations; the thrown message names
                // UpgradeSystemFirmware.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("UpgradeSystemFirmware was not completed successfully!");
            }

            // Time at which this client accepted the upgrade reply.
            retObj.Timestamp = DateTime.Now;

            // The reply is posted whole.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation reboots the device.
        /// </summary>
        /// <returns>
        /// The reboot response.
        /// </returns>
        public PortSet<SystemRebootResponse, Exception> SystemRebootCcr(SystemReboot request)
        {
            // The reboot request goes through the same scheduling path as every other operation.
            var resultPort = new PortSet<SystemRebootResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // Wrapped into SystemRebootRequest before being handed on.
                        return CcrHelpers.InvokeWithRetry(
                                new SystemRebootRequest(request),
                                resultPort,
                                SystemRebootCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Posts the reboot response once the device has answered.
        /// </summary>
        private IEnumerator<ITask> SystemRebootCcrInternal(SystemRebootRequest request, PortSet<SystemRebootResponse, Exception> resultPort)
        {
            // Holder shared with the delegate so the reply survives the yield.
            var retObj = new CachedResponse<SystemRebootResponse>(DispatcherQueue);
            Func<SystemRebootResponse> task = delegate
            {
                // One channel, one request: it is closed right after the reply is read.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.SystemReboot(request);

                return retObj.Response;
            };

            // Bound to this response type and to the caller's port.
            var ccrHelper = new CcrHelper<SystemRebootResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Unhandled failures throw with SystemReboot in the message; handled ones end the
                // iterator without a post.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("SystemReboot was not completed successfully!");
            }

            // Stamped only on the success path.
            retObj.Timestamp = DateTime.Now;

            // Response posted unchanged.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation restores system backup configuration files previously retrieved from the device.
        /// </summary>
        /// <returns>
        /// The restore response.
        /// </returns>
        public PortSet<RestoreSystemResponse, Exception> RestoreSystemCcr(BackupFile[] request)
        {
            // Takes the backup files directly instead of a message object; they are wrapped into
            // RestoreSystemRequest below.
            var resultPort = new PortSet<RestoreSystemResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // For example, an array of two BackupFile entries becomes one
                        // RestoreSystemRequest holding both, sent in a single call.
                        return CcrHelpers.InvokeWithRetry(
                                new RestoreSystemRequest(request),
                                resultPort,
                                RestoreSystemCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Uploads the files in one request and posts the whole response on success.
        /// </summary>
        private IEnumerator<ITask> RestoreSystemCcrInternal(RestoreSystemRequest request, PortSet<RestoreSystemResponse, Exception> resultPort)
        {
            // Holds the restore reply written by the delegate.
            var retObj = new CachedResponse<RestoreSystemResponse>(DispatcherQueue);
            Func<RestoreSystemResponse> task = delegate
            {
                // The restore call uses its own channel from the shared factory.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.RestoreSystem(request);

                return retObj.Response;
            };

            // The helper receives the delegate and the caller's port.
            var ccrHelper = new CcrHelper<RestoreSystemResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Handled failures end quietly; anything else throws with RestoreSystem in the
                // message.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("RestoreSystem was not completed successfully!");
            }

            // Set just before the post, after the success check.
            retObj.Timestamp = DateTime.Now;

            // The full response is forwarded.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation retrieves system backup configuration files from the device.
        /// </summary>
        /// <returns>
        /// The backup files.
        /// </returns>
        public PortSet<BackupFile[], Exception> GetSystemBackupCcr(GetSystemBackup request)
        {
            // The port's success type is a BackupFile array, not the response object, so callers
            // get the files directly.
            var resultPort = new PortSet<BackupFile[], Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The raw message is wrapped into GetSystemBackupRequest as in the other
                        // operations.
                        return CcrHelpers.InvokeWithRetry(
                                new GetSystemBackupRequest(request),
                                resultPort,
                                GetSystemBackupCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// The holder and helper are typed on GetSystemBackupResponse while the port carries
        /// BackupFile[]; the conversion happens only at the final post.
        /// </summary>
        private IEnumerator<ITask> GetSystemBackupCcrInternal(GetSystemBackupRequest request, PortSet<BackupFile[], Exception> resultPort)
        {
            // Keeps the full response even though only its files are forwarded.
            var retObj = new CachedResponse<GetSystemBackupResponse>(DispatcherQueue);
            Func<GetSystemBackupResponse> task = delegate
            {
                // One channel for the backup download, closed after the reply is read.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetSystemBackup(request);

                return retObj.Response;
            };

            // Helper typed on the response, not on the array the port receives.
            var ccrHelper = new CcrHelper<GetSystemBackupResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // A failure means no files are posted; the thrown message names GetSystemBackup.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetSystemBackup was not completed successfully!");
            }

            // The timestamp sits on the cached response object, which the caller never receives.
            retObj.Timestamp = DateTime.Now;

            // Only BackupFiles is posted; the other fields of the response stay in retObj.
            resultPort.Post(retObj.Response.BackupFiles);
        }

        /// <summary>
        /// This operation gets a system log from the device.
        /// </summary>
        /// <returns>
        /// The system log.
        /// </returns>
        public PortSet<GetSystemLogResponse, Exception> GetSystemLogCcr(GetSystemLog request)
        {
            // Port for the system log response or an Exception.
            var resultPort = new PortSet<GetSystemLogResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The log request, including whatever log type it names, is passed through
                        // unchanged.
                        return CcrHelpers.InvokeWithRetry(
                                new GetSystemLogRequest(request),
                                resultPort,
                                GetSystemLogCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Fetches the log in one call and posts the whole response.
        /// </summary>
        private IEnumerator<ITask> GetSystemLogCcrInternal(GetSystemLogRequest request, PortSet<GetSystemLogResponse, Exception> resultPort)
        {
            // Holds the log reply so it can be read after the yield.
            var retObj = new CachedResponse<GetSystemLogResponse>(DispatcherQueue);
            Func<GetSystemLogResponse> task = delegate
            {
                // The channel is created and closed around the single GetSystemLog call.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetSystemLog(request);

                return retObj.Response;
            };

            // Same helper setup as the other operations.
            var ccrHelper = new CcrHelper<GetSystemLogResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // A handled exception ends the iterator; otherwise an exception naming
                // GetSystemLog is thrown.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetSystemLog was not completed successfully!");
            }

            // Local time of acceptance, set only on success.
            retObj.Timestamp = DateTime.Now;

            // The log response is posted as received.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation gets diagnostic support information from the device.
        /// </summary>
        /// <returns>
        /// The support information.
        /// </returns>
        public PortSet<GetSystemSupportInformationResponse, Exception> GetSystemSupportInformationCcr(GetSystemSupportInformation request)
        {
            // Port for the support information response or an Exception.
            var resultPort = new PortSet<GetSystemSupportInformationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // Wrapped and handed on with the iterator and the port.
                        return CcrHelpers.InvokeWithRetry(
                                new GetSystemSupportInformationRequest(request),
                                resultPort,
                                GetSystemSupportInformationCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Same pattern; the whole support information response is posted.
        /// </summary>
        private IEnumerator<ITask> GetSystemSupportInformationCcrInternal(GetSystemSupportInformationRequest request, PortSet<GetSystemSupportInformationResponse, Exception> resultPort)
        {
            // Per-call holder for the reply.
            var retObj = new CachedResponse<GetSystemSupportInformationResponse>(DispatcherQueue);
            Func<GetSystemSupportInformationResponse> task = delegate
            {
                // One channel per request, closed once the reply is read.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetSystemSupportInformation(request);

                return retObj.Response;
            };

            // The helper decides when the delegate runs.
            var ccrHelper = new CcrHelper<GetSystemSupportInformationResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Handled failures end here without a post; unhandled ones throw with
                // GetSystemSupportInformation in the message.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetSystemSupportInformation was not completed successfully!");
            }

            // Stamped after the success check.
            retObj.Timestamp = DateTime.Now;

            // Response forwarded whole.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation gets the scope parameters of a device.
        /// The scope parameters are used in the device discovery as part of the scopes defined in the WS-Discovery protocol.
        /// </summary>
        /// <returns>
        /// The scope parameters.
        /// </returns>
        public PortSet<Scope[], Exception> GetScopesCcr(GetScopes request)
        {
            // The port's success type is a Scope array, so callers receive the scopes without the
            // response wrapper.
            var resultPort = new PortSet<Scope[], Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The request is wrapped into GetScopesRequest before the iterator sees
                        // it.
                        return CcrHelpers.InvokeWithRetry(
                                new GetScopesRequest(request),
                                resultPort,
                                GetScopesCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Like GetSystemBackup, the helper works on the response type while the port carries only
        /// the array extracted at the end.
        /// </summary>
        private IEnumerator<ITask> GetScopesCcrInternal(GetScopesRequest request, PortSet<Scope[], Exception> resultPort)
        {
            // Keeps the full GetScopes reply until the array is taken from it.
            var retObj = new CachedResponse<GetScopesResponse>(DispatcherQueue);
            Func<GetScopesResponse> task = delegate
            {
                // The scopes are fetched over a fresh channel that is closed right after.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.GetScopes(request);

                return retObj.Response;
            };

            // Typed on GetScopesResponse, not on Scope[].
            var ccrHelper = new CcrHelper<GetScopesResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // On failure no scopes are posted; the thrown message names GetScopes.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("GetScopes was not completed successfully!");
            }

            // The timestamp stays on the cached object, not on the posted array.
            retObj.Timestamp = DateTime.Now;

            // Only the Scopes array reaches the caller.
            resultPort.Post(retObj.Response.Scopes);
        }

        /// <summary>
        /// This operation sets the scope parameters of a device. The scope parameters are used in the device discovery as part of the scopes defined in the WS-Discovery protocol.
        /// </summary>
        /// <returns>
        /// The set scopes response.
        /// </returns>
        public PortSet<SetScopesResponse, Exception> SetScopesCcr(string[] request)
        {
            // Takes the scope strings directly and wraps them below; the array is passed through
            // unchanged.
            var resultPort = new PortSet<SetScopesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // For example, a two-string array becomes one SetScopesRequest carrying
                        // both strings.
                        return CcrHelpers.InvokeWithRetry(
                                new SetScopesRequest(request),
                                resultPort,
                                SetScopesCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Sends the scope list in one call and posts the whole response on success.
        /// </summary>
        private IEnumerator<ITask> SetScopesCcrInternal(SetScopesRequest request, PortSet<SetScopesResponse, Exception> resultPort)
        {
            // Holder for the SetScopes reply.
            var retObj = new CachedResponse<SetScopesResponse>(DispatcherQueue);
            Func<SetScopesResponse> task = delegate
            {
                // One channel for the request, closed after the reply is read.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.SetScopes(request);

                return retObj.Response;
            };

            // Bound to the caller's port as in the other operations.
            var ccrHelper = new CcrHelper<SetScopesResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Handled failures end quietly; otherwise an exception naming SetScopes is thrown.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("SetScopes was not completed successfully!");
            }

            // Stamped only once the device has accepted the scopes.
            retObj.Timestamp = DateTime.Now;

            // The response object is posted unchanged.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation adds new configurable scope parameters to a device. The scope parameters are used in the device discovery as part of the scopes defined in the WS-Discovery protocol.
        /// </summary>
        /// <returns>
        /// The add scopes response.
        /// </returns>
        public PortSet<AddScopesResponse, Exception> AddScopesCcr(string[] request)
        {
            // Like SetScopesCcr, it takes plain strings; they are wrapped into AddScopesRequest
            // below.
            var resultPort = new PortSet<AddScopesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // All given strings travel in a single AddScopesRequest, so two new scopes
                        // mean one remote call.
                        return CcrHelpers.InvokeWithRetry(
                                new AddScopesRequest(request),
                                resultPort,
                                AddScopesCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Adds the scopes in one call and posts the whole response on success.
        /// </summary>
        private IEnumerator<ITask> AddScopesCcrInternal(AddScopesRequest request, PortSet<AddScopesResponse, Exception> resultPort)
        {
            // Holds the AddScopes reply for use after the yield.
            var retObj = new CachedResponse<AddScopesResponse>(DispatcherQueue);
            Func<AddScopesResponse> task = delegate
            {
                // A fresh channel from the shared factory carries this one call.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.AddScopes(request);

                return retObj.Response;
            };

            // Helper typed on AddScopesResponse, the same type the port carries.
            var ccrHelper = new CcrHelper<AddScopesResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // Handled failures end here; unhandled ones throw with AddScopes in the message.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("AddScopes was not completed successfully!");
            }

            // Recorded just before the post.
            retObj.Timestamp = DateTime.Now;

            // Response forwarded whole.
            resultPort.Post(retObj.Response);
        }

        /// <summary>
        /// This operation removes configurable scope parameters from a device. The scope parameters are used in the device discovery as part of the scopes defined in the WS-Discovery protocol.
        /// </summary>
        /// <returns>
        /// The removed scopes.
        /// </returns>
        public PortSet<string[], Exception> RemoveScopesCcr(string[] request)
        {
            // The port's success type is a string array: the scope items returned by the device,
            // not the response object.
            var resultPort = new PortSet<string[], Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The strings to remove are wrapped into one RemoveScopesRequest.
                        return CcrHelpers.InvokeWithRetry(
                                new RemoveScopesRequest(request),
                                resultPort,
                                RemoveScopesCcrInternal,
                                DispatcherQueue);
                    })
            );
            return resultPort;
        }

        /// <summary>
        /// Converts at the end like GetScopes: the helper works on RemoveScopesResponse and only
        /// its ScopeItem array is posted.
        /// </summary>
        private IEnumerator<ITask> RemoveScopesCcrInternal(RemoveScopesRequest request, PortSet<string[], Exception> resultPort)
        {
            // Keeps the full reply until ScopeItem is extracted.
            var retObj = new CachedResponse<RemoveScopesResponse>(DispatcherQueue);
            Func<RemoveScopesResponse> task = delegate
            {
                // The removal is sent on its own channel, closed after the reply is read.
                using (var channel = DeviceChannelFactory.CreateChannel())
                    retObj.Response = channel.RemoveScopes(request);

                return retObj.Response;
            };

            // Typed on the response, while the port receives string[].
            var ccrHelper = new CcrHelper<RemoveScopesResponse>(DispatcherQueue, task, resultPort);
            using (ccrHelper)
                yield return new Choice(ccrHelper.HelperHandler, ccrHelper.HelperExceptionHandler);

            // Was the call successful?
            if (!ccrHelper.IsSuccessful)
            {
                // On failure no strings are posted; the thrown message names RemoveScopes.
                if (ccrHelper.WasExceptionHandled)
                    yield break;
                else
                    throw new Exception("RemoveScopes was not completed successfully!");
            }

            // The timestamp stays on the cached object and is not visible to the caller.
            retObj.Timestamp = DateTime.Now;

            // Only the ScopeItem array is posted; for example, a request naming two scopes yields
            // whatever strings the device lists in ScopeItem.
            resultPort.Post(retObj.Response.ScopeItem);
        }
    }
}
