/*
 * Wraps the device service's Begin/End calls for reboot, restore, backup, logs, support
 * information, scopes, discovery modes and discovery-proxy addresses as CCR iterator tasks. Each
 * task reads ServiceChannel once, starts the call through InvokeServiceChannel, and yields an
 * Arbiter.Choice that waits for either the wrapped response or an exception. The handler that
 * fires forwards one message to the caller's resultPort: the unwrapped body on success, or the
 * exception on failure. The tasks keep no state of their own beyond the channel they read, and the
 * outcome is visible only to code that receives on resultPort.
 */
#pragma warning disable 1591

namespace ONVIFCommunicationLayer.Device {
    using System;
    using System.Xml.Serialization;
    using OnvifServicesLatest;
    using OnvifServicesLatest.Device;
    using System.ServiceModel.Discovery;
    using Microsoft.Ccr.Core;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Cameras.Common;
    
    
    public partial class DeviceClientCcr : IDisposable {
        
        /// <summary>
        /// Posts one message to resultPort: the SystemRebootResponse body taken from the
        /// SystemRebootResponse1 wrapper, or the exception from the call. Because this is an
        /// iterator method, calling it only builds the enumerator; the device is contacted only
        /// when the CCR steps the iterator.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> SystemRebootTask(OnvifServicesLatest.Device.SystemRebootRequest request, PortSet<SystemRebootResponse, Exception> resultPort) {
            // Copying the property into a local binds both the Begin lambda and the
            // EndSystemReboot method group to the same channel object, read once at the first step
            // of the iteration.
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            // Yielding the Choice suspends the iterator until one of its two handlers runs. Choice
            // runs only the handler for whichever message arrives first, so this task posts at
            // most one message to resultPort.
            yield return Arbiter.Choice(
                InvokeServiceChannel<SystemRebootResponse1>(callback => serviceChannel.BeginSystemReboot(request, callback, null), serviceChannel.EndSystemReboot),
                result => resultPort.Post(result != null ? result.SystemRebootResponse : null),
                failureException => {
                    // The exception is forwarded as it arrived on the invocation port, on the
                    // Exception side of resultPort.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// RestoreSystemResponse1 is the wrapper and RestoreSystemResponse the body forwarded. The
        /// conditional expression has the body's static type, so the compiler picks the
        /// success-side Post overload of the PortSet even when the value is null; a bare null
        /// literal would match both overloads and fail to compile.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> RestoreSystemTask(OnvifServicesLatest.Device.RestoreSystemRequest request, PortSet<RestoreSystemResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<RestoreSystemResponse1>(callback => serviceChannel.BeginRestoreSystem(request, callback, null), serviceChannel.EndRestoreSystem),
                result => resultPort.Post(result != null ? result.RestoreSystemResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// The naming is reversed here: GetSystemBackupResponse is the wrapper and its
        /// GetSystemBackupResponse1 member is the BackupFile array posted. A null wrapper yields a
        /// null array on the success side rather than an exception, so a receiver that indexes the
        /// array needs a null check.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetSystemBackupTask(OnvifServicesLatest.Device.GetSystemBackupRequest request, PortSet<BackupFile[], Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetSystemBackupResponse>(callback => serviceChannel.BeginGetSystemBackup(request, callback, null), serviceChannel.EndGetSystemBackup),
                result => resultPort.Post(result != null ? result.GetSystemBackupResponse1 : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Forwards the GetSystemLogResponse body from its GetSystemLogResponse1 wrapper. The
        /// request goes to BeginGetSystemLog as given, with no checks in this method, and a null
        /// async state.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetSystemLogTask(OnvifServicesLatest.Device.GetSystemLogRequest request, PortSet<GetSystemLogResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetSystemLogResponse1>(callback => serviceChannel.BeginGetSystemLog(request, callback, null), serviceChannel.EndGetSystemLog),
                result => resultPort.Post(result != null ? result.GetSystemLogResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Success and failure travel through the same resultPort, so a receiver should listen for
        /// both GetSystemSupportInformationResponse and Exception, for example with its own Choice;
        /// otherwise a failed call goes unnoticed.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetSystemSupportInformationTask(OnvifServicesLatest.Device.GetSystemSupportInformationRequest request, PortSet<GetSystemSupportInformationResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetSystemSupportInformationResponse1>(callback => serviceChannel.BeginGetSystemSupportInformation(request, callback, null), serviceChannel.EndGetSystemSupportInformation),
                result => resultPort.Post(result != null ? result.GetSystemSupportInformationResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// GetScopesResponse is the wrapper and its GetScopesResponse1 member is the Scope array.
        /// For example, if the wrapper comes back null, resultPort gets a null Scope[] on the
        /// success side.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetScopesTask(OnvifServicesLatest.Device.GetScopesRequest request, PortSet<Scope[], Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetScopesResponse>(callback => serviceChannel.BeginGetScopes(request, callback, null), serviceChannel.EndGetScopes),
                result => resultPort.Post(result != null ? result.GetScopesResponse1 : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// The SetScopesRequest goes to the device unchanged. Completion is signalled by posting
        /// the SetScopesResponse body, or null when the SetScopesResponse1 wrapper is null.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> SetScopesTask(OnvifServicesLatest.Device.SetScopesRequest request, PortSet<SetScopesResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<SetScopesResponse1>(callback => serviceChannel.BeginSetScopes(request, callback, null), serviceChannel.EndSetScopes),
                result => resultPort.Post(result != null ? result.SetScopesResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// The handlers run as CCR tasks, possibly on a different dispatcher thread from the one
        /// that started this iterator. Code receiving the AddScopesResponse on resultPort therefore
        /// should not depend on the starting thread.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> AddScopesTask(OnvifServicesLatest.Device.AddScopesRequest request, PortSet<AddScopesResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<AddScopesResponse1>(callback => serviceChannel.BeginAddScopes(request, callback, null), serviceChannel.EndAddScopes),
                result => resultPort.Post(result != null ? result.AddScopesResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// RemoveScopesResponse is the wrapper and RemoveScopesResponse1 is a string array, so
        /// resultPort carries plain strings rather than a typed response object.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> RemoveScopesTask(OnvifServicesLatest.Device.RemoveScopesRequest request, PortSet<string[], Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<RemoveScopesResponse>(callback => serviceChannel.BeginRemoveScopes(request, callback, null), serviceChannel.EndRemoveScopes),
                result => resultPort.Post(result != null ? result.RemoveScopesResponse1 : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Reads the discovery mode. The body GetDiscoveryModeResponse is unwrapped from
        /// GetDiscoveryModeResponse1 before posting, so receivers never see the wrapper type.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetDiscoveryModeTask(OnvifServicesLatest.Device.GetDiscoveryModeRequest request, PortSet<GetDiscoveryModeResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetDiscoveryModeResponse1>(callback => serviceChannel.BeginGetDiscoveryMode(request, callback, null), serviceChannel.EndGetDiscoveryMode),
                result => resultPort.Post(result != null ? result.GetDiscoveryModeResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Sends the new discovery mode. A fresh local copy of ServiceChannel is taken here,
        /// separately from any other running task, so concurrent tasks each keep the channel they
        /// first read.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> SetDiscoveryModeTask(OnvifServicesLatest.Device.SetDiscoveryModeRequest request, PortSet<SetDiscoveryModeResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<SetDiscoveryModeResponse1>(callback => serviceChannel.BeginSetDiscoveryMode(request, callback, null), serviceChannel.EndSetDiscoveryMode),
                result => resultPort.Post(result != null ? result.SetDiscoveryModeResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Same flow for the remote discovery mode: the GetRemoteDiscoveryModeResponse body is
        /// taken from GetRemoteDiscoveryModeResponse1, or null is posted when no wrapper arrives.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetRemoteDiscoveryModeTask(OnvifServicesLatest.Device.GetRemoteDiscoveryModeRequest request, PortSet<GetRemoteDiscoveryModeResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetRemoteDiscoveryModeResponse1>(callback => serviceChannel.BeginGetRemoteDiscoveryMode(request, callback, null), serviceChannel.EndGetRemoteDiscoveryMode),
                result => resultPort.Post(result != null ? result.GetRemoteDiscoveryModeResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Writes the remote discovery mode. An exception from BeginSetRemoteDiscoveryMode or
        /// EndSetRemoteDiscoveryMode reaches the caller only if InvokeServiceChannel delivers it to
        /// the failure branch of the Choice.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> SetRemoteDiscoveryModeTask(OnvifServicesLatest.Device.SetRemoteDiscoveryModeRequest request, PortSet<SetRemoteDiscoveryModeResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<SetRemoteDiscoveryModeResponse1>(callback => serviceChannel.BeginSetRemoteDiscoveryMode(request, callback, null), serviceChannel.EndSetRemoteDiscoveryMode),
                result => resultPort.Post(result != null ? result.SetRemoteDiscoveryModeResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// GetDPAddressesResponse is the wrapper and its GetDPAddressesResponse1 member is the
        /// NetworkHost array of discovery-proxy addresses posted to resultPort.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> GetDPAddressesTask(OnvifServicesLatest.Device.GetDPAddressesRequest request, PortSet<NetworkHost[], Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<GetDPAddressesResponse>(callback => serviceChannel.BeginGetDPAddresses(request, callback, null), serviceChannel.EndGetDPAddresses),
                result => resultPort.Post(result != null ? result.GetDPAddressesResponse1 : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
        /// <summary>
        /// Sets the discovery-proxy addresses and posts the SetDPAddressesResponse body from its
        /// SetDPAddressesResponse1 wrapper, or the exception, following the same single-message
        /// rule as the other tasks.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ITask> SetDPAddressesTask(OnvifServicesLatest.Device.SetDPAddressesRequest request, PortSet<SetDPAddressesResponse, Exception> resultPort) {
            DeviceChannel serviceChannel = ServiceChannel;
            bool failed = false;
            yield return Arbiter.Choice(
                InvokeServiceChannel<SetDPAddressesResponse1>(callback => serviceChannel.BeginSetDPAddresses(request, callback, null), serviceChannel.EndSetDPAddresses),
                result => resultPort.Post(result != null ? result.SetDPAddressesResponse : null),
                failureException => {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
        
    }
}
