/*
 * Exposes ONVIF device operations for firmware upgrade, system restore and storage configurations
 * as asynchronous calls that report through CCR ports, plus an internal iterator for the system
 * URIs request. Each public method creates a result PortSet and schedules a SafeIterativeTask on
 * DispatcherQueue. That task passes the wrapped request, the port and the matching internal
 * iterator to CcrHelpers.InvokeWithRetry. The public method returns the port at once. Each
 * internal iterator opens its own device channel, starts the call through an APM wrapper and waits
 * for it to finish. It then posts either the reply's inner response or the exception to the port
 * and closes the channel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Device;
using UnitDriverBase;
using System.ServiceModel;
using System.Security;



namespace ONVIFCommunicationLayer.Device
{
    public partial class DeviceClientCcr : IDisposable
    {

        

        /// <summary>
        /// Gives each invocation a new channel, starts the APM call, and suspends until the wrapper
        /// has run either end or fail.
        /// </summary>
        private IEnumerator<ITask> GetSystemUrisCcrInternal(GetSystemUrisRequest request, PortSet<GetSystemUrisResponse, Exception> resultPort) 
        {
            // A new channel per run means no channel is shared between concurrent or repeated
            // invocations, and this iterator alone closes it.
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            // Captured by the fail lambda and set only after the exception has been posted, so it
            // records failure of this run only.
            bool failed = false;
        
            // Casts the channel to the Device contract to reach its Begin method; the wrapper
            // supplies the callback, and no state object is passed.
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginGetSystemUris(request, callback, null);

            // Unwraps the reply envelope; if the reply itself is null, null is what gets posted as
            // the result, not an exception.
            Action<GetSystemUrisResponse1> end = result => resultPort.Post(result?.GetSystemUrisResponse);

            // Faults go to the Exception side of the port, so callers receive them as messages
            // rather than as thrown exceptions.
            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            // ExecuteToCompletion holds this iterator here until the wrapped call completes, so
            // the channel below is not closed while the request is still outstanding.
            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<GetSystemUrisRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            // Reached after end or fail has posted, so the channel is released on both the success
            // and the failure path.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// The caller gets the port before any network work starts, and the response or exception
        /// arrives on it later. The request is placed inside a StartFirmwareUpgradeRequest, the
        /// envelope type the channel's Begin method accepts.
        /// </summary>
        public PortSet<StartFirmwareUpgradeResponse, Exception> StartFirmwareUpgradeCcr(StartFirmwareUpgrade request)
        {

            PortSet<StartFirmwareUpgradeResponse, Exception> resultPort = new PortSet<StartFirmwareUpgradeResponse, Exception>();
            // InvokeWithRetry receives the same resultPort that is returned, so whatever
            // StartFirmwareUpgradeCcrInternal posts reaches the caller directly.
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new StartFirmwareUpgradeRequest(request), resultPort, StartFirmwareUpgradeCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Follows the same channel-per-call sequence as GetSystemUrisCcrInternal: open, begin,
        /// wait, post, close.
        /// </summary>
        private IEnumerator<ITask> StartFirmwareUpgradeCcrInternal(StartFirmwareUpgradeRequest request, PortSet<StartFirmwareUpgradeResponse, Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginStartFirmwareUpgrade(request, callback, null);

            // Posts only the inner StartFirmwareUpgradeResponse taken from the generated envelope.
            Action<StartFirmwareUpgradeResponse1> end = result => resultPort.Post(result?.StartFirmwareUpgradeResponse);

            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<StartFirmwareUpgradeRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            // The channel is closed only after the call has completed, never before
            // ExecuteToCompletion returns.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// Returns the port immediately; the restore request is wrapped and executed by a task
        /// scheduled on DispatcherQueue.
        /// </summary>
        public PortSet<StartSystemRestoreResponse, Exception> StartSystemRestoreCcr(StartSystemRestore request)
        {

            PortSet<StartSystemRestoreResponse, Exception> resultPort = new PortSet<StartSystemRestoreResponse, Exception>();
            // The internal iterator passed here is the method that InvokeWithRetry invokes with
            // the wrapped request and this port.
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new StartSystemRestoreRequest(request), resultPort, StartSystemRestoreCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Opens a dedicated channel, starts the restore call, posts its outcome to resultPort,
        /// then closes the channel.
        /// </summary>
        private IEnumerator<ITask> StartSystemRestoreCcrInternal(StartSystemRestoreRequest request, PortSet<StartSystemRestoreResponse, Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginStartSystemRestore(request, callback, null);

            // A null envelope results in null being posted as the success value.
            Action<StartSystemRestoreResponse1> end = result => resultPort.Post(result?.StartSystemRestoreResponse);

            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<StartSystemRestoreRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// Unlike the other calls, the port carries the configuration array itself rather than a
        /// response object.
        /// </summary>
        public PortSet<StorageConfiguration[], Exception> GetStorageConfigurationsCcr(GetStorageConfigurations request)
        {

            PortSet<StorageConfiguration[], Exception> resultPort = new PortSet<StorageConfiguration[], Exception>();
            // The wrapped request and the array-typed port are handed to InvokeWithRetry together
            // with GetStorageConfigurationsCcrInternal.
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetStorageConfigurationsRequest(request), resultPort, GetStorageConfigurationsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Same sequence as the other internal iterators, except that what it posts on success is
        /// an array.
        /// </summary>
        private IEnumerator<ITask> GetStorageConfigurationsCcrInternal(GetStorageConfigurationsRequest request, PortSet<StorageConfiguration[], Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginGetStorageConfigurations(request, callback, null);

            // The envelope's inner member is already a StorageConfiguration array, so callers need
            // no further unwrapping; a null envelope posts null.
            Action<GetStorageConfigurationsResponse1> end = result => resultPort.Post(result?.GetStorageConfigurationsResponse);

            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<GetStorageConfigurationsRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// Returns the port at once; the create request runs on DispatcherQueue via
        /// InvokeWithRetry.
        /// </summary>
        public PortSet<CreateStorageConfigurationResponse, Exception> CreateStorageConfigurationCcr(CreateStorageConfiguration request)
        {

            PortSet<CreateStorageConfigurationResponse, Exception> resultPort = new PortSet<CreateStorageConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new CreateStorageConfigurationRequest(request), resultPort, CreateStorageConfigurationCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Creates a channel, issues the create call, posts the response or fault, and closes the
        /// channel once the call completes.
        /// </summary>
        private IEnumerator<ITask> CreateStorageConfigurationCcrInternal(CreateStorageConfigurationRequest request, PortSet<CreateStorageConfigurationResponse, Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginCreateStorageConfiguration(request, callback, null);

            // Only the inner CreateStorageConfigurationResponse is posted; the outer envelope is
            // dropped.
            Action<CreateStorageConfigurationResponse1> end = result => resultPort.Post(result?.CreateStorageConfigurationResponse);

            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<CreateStorageConfigurationRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// Returns the port immediately; the lookup of a single storage configuration runs later on
        /// DispatcherQueue.
        /// </summary>
        public PortSet<GetStorageConfigurationResponse, Exception> GetStorageConfigurationCcr(GetStorageConfiguration request)
        {

            PortSet<GetStorageConfigurationResponse, Exception> resultPort = new PortSet<GetStorageConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetStorageConfigurationRequest(request), resultPort, GetStorageConfigurationCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Same open, begin, wait, post, close sequence as the other calls, for a single
        /// configuration.
        /// </summary>
        private IEnumerator<ITask> GetStorageConfigurationCcrInternal(GetStorageConfigurationRequest request, PortSet<GetStorageConfigurationResponse, Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginGetStorageConfiguration(request, callback, null);

            // A null envelope posts null as the response.
            Action<GetStorageConfigurationResponse1> end = result => resultPort.Post(result?.GetStorageConfigurationResponse);

            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<GetStorageConfigurationRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// Returns the port at once; the update request runs on DispatcherQueue through
        /// InvokeWithRetry.
        /// </summary>
        public PortSet<SetStorageConfigurationResponse, Exception> SetStorageConfigurationCcr(SetStorageConfiguration request)
        {

            PortSet<SetStorageConfigurationResponse, Exception> resultPort = new PortSet<SetStorageConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new SetStorageConfigurationRequest(request), resultPort, SetStorageConfigurationCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Opens its own channel for the update call and closes it after the response or fault has
        /// been posted.
        /// </summary>
        private IEnumerator<ITask> SetStorageConfigurationCcrInternal(SetStorageConfigurationRequest request, PortSet<SetStorageConfigurationResponse, Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginSetStorageConfiguration(request, callback, null);

            Action<SetStorageConfigurationResponse1> end = result => resultPort.Post(result?.SetStorageConfigurationResponse);

            // The fault reaches the caller through the port, and the flag records it for this run.
            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<SetStorageConfigurationRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }

        /// <summary>
        /// Returns the port immediately; the delete request runs later on DispatcherQueue.
        /// </summary>
        public PortSet<DeleteStorageConfigurationResponse, Exception> DeleteStorageConfigurationCcr(DeleteStorageConfiguration request)
        {

            PortSet<DeleteStorageConfigurationResponse, Exception> resultPort = new PortSet<DeleteStorageConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new DeleteStorageConfigurationRequest(request), resultPort, DeleteStorageConfigurationCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Same sequence as the other storage calls: new channel, begin the delete, wait for
        /// completion, post the outcome, close.
        /// </summary>
        private IEnumerator<ITask> DeleteStorageConfigurationCcrInternal(DeleteStorageConfigurationRequest request, PortSet<DeleteStorageConfigurationResponse, Exception> resultPort) 
        {
            OnvifServicesLatest.Device.DeviceChannel serviceChannel = CreateChannel();

            bool failed = false;
        
            Func<AsyncCallback, IAsyncResult> begin = callback => ((OnvifServicesLatest.Device.Device)(serviceChannel)).BeginDeleteStorageConfiguration(request, callback, null);

            // Posts the inner DeleteStorageConfigurationResponse taken from the envelope, or null
            // if the envelope is null.
            Action<DeleteStorageConfigurationResponse1> end = result => resultPort.Post(result?.DeleteStorageConfigurationResponse);

            Action<Exception> fail = (Exception failureException) => {resultPort.Post(failureException);failed = true;};

            yield return Arbiter.ExecuteToCompletion(DispatcherQueue, Iterator<DeleteStorageConfigurationRequest>.Wrap(request, Wrapper.WrapApm(end, begin, fail)));
            // Closing comes after the outcome has been posted, so the caller may see the result
            // before the channel is released.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            if (failed)
            {
                yield break;
            }

        }
    }
}
