/*
 * Exposes each device-service operation as a CCR message-passing call. Each public method creates
 * a PortSet that will receive either the response or an Exception, schedules a task on the shared
 * DispatcherQueue, and returns the port at once. The scheduled task hands the request, that port
 * and a private iterator to CcrHelpers.InvokeWithRetry. The iterator calls the matching Do method
 * with the service address, connection parameters, queue and channel factory, waits on
 * Arbiter.Choice for whichever outcome arrives first, and forwards it. The channel factory is
 * built once in the constructor and shared by every call until Dispose closes it.
 */
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    using System;
    using OnvifServicesVer11.OnvifServiceReferencesVer11;
    using System.ServiceModel;
    using Microsoft.Ccr.Core;
    using UnitDriverBase;

    public partial class DeviceClientCcr : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call, whether from Dispose() or the finalizer, so later calls
        /// skip the cleanup branch.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Passed to every Do method on each call, so changing it affects only calls whose iterator
        /// starts after the change; the channel factory was already built from the value given to
        /// the constructor.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Read again on every call and handed to the Do methods, while the factory keeps the
        /// address it was built with.
        /// </summary>
        public string ServiceAddress { get; set; }

        /// <summary>
        /// The queue that runs the scheduled tasks and is passed on to InvokeWithRetry and the Do
        /// methods, so all work for this client shares its threads.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once and shared by all operations; it is closed only on an explicit Dispose, not
        /// from the finalizer.
        /// </summary>
        private ChannelFactory<DeviceChannel> DeviceChannelFactory { get; set; }

        public DeviceClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The factory is built from the properties just assigned, so the assignment order
            // matters: ConnectParams and ServiceAddress must be set before this line or the
            // factory would get null values.
            DeviceChannelFactory = ClientBuilder.BuildChannelFactory<DeviceChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        /// <summary>
        /// SuppressFinalize runs after the cleanup, so the finalizer does not repeat the work once
        /// the factory has been closed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// disposing is true only when called from Dispose(); from the finalizer the factory is
        /// left alone because other managed objects may already have been finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // ReSharper disable once InvertIf
                if (disposing)
                    if (DeviceChannelFactory != null) DeviceChannelFactory.Close();
            }
            // Set outside the check, so a Dispose(false) from the finalizer also marks the object
            // disposed; a second Dispose() then closes nothing.
            m_disposed = true;
        }
        ~DeviceClientCcr()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns before any network work starts; the caller must receive on the returned port to
        /// get the response or the Exception, and exactly one of the two is expected per call.
        /// </summary>
        public PortSet<GetDeviceInformationResponse, Exception> GetDeviceInformationCcr(GetDeviceInformationRequest request)
        {
            // A fresh port per call keeps results from concurrent calls apart; it is captured by
            // the lambda below and later by the iterator's handlers.
            var resultPort = new PortSet<GetDeviceInformationResponse, Exception>();

            // Activate only queues the task, so control returns to the caller at once; the lambda
            // is evaluated on a dispatcher thread, where InvokeWithRetry receives the request, the
            // port and the iterator method to run.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<GetDeviceInformationRequest, GetDeviceInformationResponse>(
                        request,
                        resultPort,
                        GetDeviceInformationCcrInternal,
                        DispatcherQueue)));

            // The port may still be empty here; its single message arrives later from the handlers
            // in the iterator.
            return resultPort;
        }
        /// <summary>
        /// Called through InvokeWithRetry with the same request and port; its one yield suspends
        /// the iterator until the port from DoGetDeviceInformation receives a message.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetDeviceInformationCcrInternal(GetDeviceInformationRequest request, PortSet<GetDeviceInformationResponse, Exception> resultPort)
        {
            // Choice fires one handler for the first message on either side and then stops
            // listening, so a success and an error are never both forwarded from one attempt.
            yield return Arbiter.Choice(
                DoGetDeviceInformation(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (GetDeviceInformationResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Same scheduling path as GetDeviceInformationCcr; the request object is captured by the
        /// lambda, so changes the caller makes to it before the task runs are visible to the call.
        /// </summary>
        public PortSet<SetSystemDateAndTimeResponse, Exception> SetSystemDateAndTimeCcr(SetSystemDateAndTimeRequest request)
        {
            var resultPort = new PortSet<SetSystemDateAndTimeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<SetSystemDateAndTimeRequest, SetSystemDateAndTimeResponse>(
                        request,
                        resultPort,
                        SetSystemDateAndTimeCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Forwards whichever message DoSetSystemDateAndTime posts first; an Exception reaches the
        /// caller as a message on the port, not as a thrown exception.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> SetSystemDateAndTimeCcrInternal(SetSystemDateAndTimeRequest request, PortSet<SetSystemDateAndTimeResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoSetSystemDateAndTime(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (SetSystemDateAndTimeResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Returns the port immediately; a caller that never receives on it simply leaves the
        /// result unread in the port.
        /// </summary>
        public PortSet<GetSystemDateAndTimeResponse, Exception> GetSystemDateAndTimeCcr(GetSystemDateAndTimeRequest request)
        {
            var resultPort = new PortSet<GetSystemDateAndTimeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<GetSystemDateAndTimeRequest, GetSystemDateAndTimeResponse>(
                        request,
                        resultPort,
                        GetSystemDateAndTimeCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Like the other iterators, it yields once, so it ends as soon as either handler has
        /// posted to the result port.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetSystemDateAndTimeCcrInternal(GetSystemDateAndTimeRequest request, PortSet<GetSystemDateAndTimeResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoGetSystemDateAndTime(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (GetSystemDateAndTimeResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Scheduled on the same DispatcherQueue as every other call, so it competes with them for
        /// the queue's threads.
        /// </summary>
        public PortSet<SetSystemFactoryDefaultResponse, Exception> SetSystemFactoryDefaultCcr(SetSystemFactoryDefaultRequest request)
        {
            var resultPort = new PortSet<SetSystemFactoryDefaultResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<SetSystemFactoryDefaultRequest, SetSystemFactoryDefaultResponse>(
                        request,
                        resultPort,
                        SetSystemFactoryDefaultCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Any Exception posted by DoSetSystemFactoryDefault is forwarded as-is, keeping its
        /// original type for the caller to inspect.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> SetSystemFactoryDefaultCcrInternal(SetSystemFactoryDefaultRequest request, PortSet<SetSystemFactoryDefaultResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoSetSystemFactoryDefault(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (SetSystemFactoryDefaultResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// The caller receives only the final response or Exception; nothing else is posted to the
        /// returned port by this class.
        /// </summary>
        public PortSet<UpgradeSystemFirmwareResponse, Exception> UpgradeSystemFirmwareCcr(UpgradeSystemFirmwareRequest request)
        {
            var resultPort = new PortSet<UpgradeSystemFirmwareResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<UpgradeSystemFirmwareRequest, UpgradeSystemFirmwareResponse>(
                        request,
                        resultPort,
                        UpgradeSystemFirmwareCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Passes the shared channel factory, so this call fails if Dispose has already closed it,
        /// and that failure comes back through the Exception side.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> UpgradeSystemFirmwareCcrInternal(UpgradeSystemFirmwareRequest request, PortSet<UpgradeSystemFirmwareResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoUpgradeSystemFirmware(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (UpgradeSystemFirmwareResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Same pattern as the other operations: create the port, queue the task, return the port
        /// before the request is sent.
        /// </summary>
        public PortSet<SystemRebootResponse, Exception> SystemRebootCcr(SystemRebootRequest request)
        {
            var resultPort = new PortSet<SystemRebootResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<SystemRebootRequest, SystemRebootResponse>(
                        request,
                        resultPort,
                        SystemRebootCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Forwards exactly one message from DoSystemReboot's port to the caller's port, then the
        /// iterator finishes.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> SystemRebootCcrInternal(SystemRebootRequest request, PortSet<SystemRebootResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoSystemReboot(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (SystemRebootResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// The request is passed by reference through the lambda and InvokeWithRetry to the
        /// iterator, so it must not be reused by the caller for another call while this one is
        /// pending.
        /// </summary>
        public PortSet<RestoreSystemResponse, Exception> RestoreSystemCcr(RestoreSystemRequest request)
        {
            var resultPort = new PortSet<RestoreSystemResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<RestoreSystemRequest, RestoreSystemResponse>(
                        request,
                        resultPort,
                        RestoreSystemCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Success and error handlers both post to the same resultPort, which the caller
        /// distinguishes by message type.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> RestoreSystemCcrInternal(RestoreSystemRequest request, PortSet<RestoreSystemResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoRestoreSystem(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (RestoreSystemResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Returns the port immediately; the response type carried on success is
        /// GetSystemBackupResponse.
        /// </summary>
        public PortSet<GetSystemBackupResponse, Exception> GetSystemBackupCcr(GetSystemBackupRequest request)
        {
            var resultPort = new PortSet<GetSystemBackupResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<GetSystemBackupRequest, GetSystemBackupResponse>(
                        request,
                        resultPort,
                        GetSystemBackupCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Uses the current ServiceAddress and ConnectParams at the moment the iterator runs, not
        /// at the moment GetSystemBackupCcr was called.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetSystemBackupCcrInternal(GetSystemBackupRequest request, PortSet<GetSystemBackupResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoGetSystemBackup(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (GetSystemBackupResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Same flow as the other public methods; only the request and response types differ.
        /// </summary>
        public PortSet<GetSystemLogResponse, Exception> GetSystemLogCcr(GetSystemLogRequest request)
        {
            var resultPort = new PortSet<GetSystemLogResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<GetSystemLogRequest, GetSystemLogResponse>(
                        request,
                        resultPort,
                        GetSystemLogCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// One yield on Choice means the iterator holds no thread while waiting for DoGetSystemLog
        /// to answer.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetSystemLogCcrInternal(GetSystemLogRequest request, PortSet<GetSystemLogResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoGetSystemLog(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (GetSystemLogResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// The port is generic over the response type, so a receiver must register for
        /// GetSystemSupportInformationResponse and Exception.
        /// </summary>
        public PortSet<GetSystemSupportInformationResponse, Exception> GetSystemSupportInformationCcr(GetSystemSupportInformationRequest request)
        {
            var resultPort = new PortSet<GetSystemSupportInformationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<GetSystemSupportInformationRequest, GetSystemSupportInformationResponse>(
                        request,
                        resultPort,
                        GetSystemSupportInformationCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Forwards the first message from DoGetSystemSupportInformation and ignores nothing else
        /// because Choice accepts only one.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetSystemSupportInformationCcrInternal(GetSystemSupportInformationRequest request, PortSet<GetSystemSupportInformationResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoGetSystemSupportInformation(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (GetSystemSupportInformationResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Queues the call and returns its port; results from several concurrent calls arrive on
        /// separate ports.
        /// </summary>
        public PortSet<GetScopesResponse, Exception> GetScopesCcr(GetScopesRequest request)
        {
            var resultPort = new PortSet<GetScopesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<GetScopesRequest, GetScopesResponse>(
                        request,
                        resultPort,
                        GetScopesCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Forwards the DoGetScopes outcome; an Exception arrives as a message, so the caller must
        /// handle both branches.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetScopesCcrInternal(GetScopesRequest request, PortSet<GetScopesResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoGetScopes(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (GetScopesResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Same scheduling as GetScopesCcr, using the shared queue and the factory built in the
        /// constructor.
        /// </summary>
        public PortSet<SetScopesResponse, Exception> SetScopesCcr(SetScopesRequest request)
        {
            var resultPort = new PortSet<SetScopesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<SetScopesRequest, SetScopesResponse>(
                        request,
                        resultPort,
                        SetScopesCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Each attempt driven by InvokeWithRetry runs this iterator, which posts to resultPort
        /// only when DoSetScopes answers.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> SetScopesCcrInternal(SetScopesRequest request, PortSet<SetScopesResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoSetScopes(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (SetScopesResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Returns before the request is sent; the caller gets AddScopesResponse or an Exception on
        /// the port.
        /// </summary>
        public PortSet<AddScopesResponse, Exception> AddScopesCcr(AddScopesRequest request)
        {
            var resultPort = new PortSet<AddScopesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<AddScopesRequest, AddScopesResponse>(
                        request,
                        resultPort,
                        AddScopesCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Forwards whichever message DoAddScopes posts first to the caller's port.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> AddScopesCcrInternal(AddScopesRequest request, PortSet<AddScopesResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoAddScopes(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (AddScopesResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

        /// <summary>
        /// Same pattern as the other scope methods: new port, queued task, immediate return.
        /// </summary>
        public PortSet<RemoveScopesResponse, Exception> RemoveScopesCcr(RemoveScopesRequest request)
        {
            var resultPort = new PortSet<RemoveScopesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry<RemoveScopesRequest, RemoveScopesResponse>(
                        request,
                        resultPort,
                        RemoveScopesCcrInternal,
                        DispatcherQueue)));

            return resultPort;
        }
        /// <summary>
        /// Posts the DoRemoveScopes result or Exception to the caller's port, ending after that
        /// single forward.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> RemoveScopesCcrInternal(RemoveScopesRequest request, PortSet<RemoveScopesResponse, Exception> resultPort)
        {
            yield return Arbiter.Choice(
                DoRemoveScopes(request, ServiceAddress, ConnectParams, DispatcherQueue, DeviceChannelFactory),
                delegate (RemoveScopesResponse success) { resultPort.Post(success); },
                delegate (Exception ex) { resultPort.Post(ex); });
        }

    }
}
