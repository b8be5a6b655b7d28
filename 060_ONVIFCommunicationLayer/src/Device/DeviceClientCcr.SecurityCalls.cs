/*
 * Wraps the device client's Begin/End calls for IP address filters, access policy, certificates,
 * client certificate mode and relay outputs as operations that return a CCR PortSet at once. Each
 * public method creates a result port and schedules a SafeIterativeTask on DispatcherQueue. That
 * task wraps the caller's message in a request object and hands it, with the port and a private
 * iterator method, to CcrHelpers.InvokeWithRetry. The private method feeds _innerClient's Begin
 * and End pair to CreateCancellableTaskFromApm, so the device reply or an exception reaches the
 * same port the caller holds. The class state this code uses is DispatcherQueue and _innerClient.
 */
using System;
using System.Collections.Generic;
using OnvifServicesLatest;
using Microsoft.Ccr.Core;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Device
{
    public partial class DeviceClientCcr : IDisposable
    {
        #region GetIPAddressFilter implementation

        /// <summary>
        /// Returns a port that later carries either the device's GetIPAddressFilterResponse or an
        /// Exception, so callers must attach a receiver, for example a Choice over both branches,
        /// rather than expect a value. The method itself never waits on the network, and every
        /// other public method in this file follows the same steps.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.GetIPAddressFilterResponse, System.Exception> GetIPAddressFilterCcr(OnvifServicesLatest.Device.GetIPAddressFilter request)
        {
            // The port is created before the task is activated so that the scheduled closure and
            // the caller share one instance. CCR ports queue posted items until a receiver takes
            // them, so a receiver attached after this method returns still sees the outcome.
            PortSet<OnvifServicesLatest.Device.GetIPAddressFilterResponse, System.Exception> resultPort = new PortSet<OnvifServicesLatest.Device.GetIPAddressFilterResponse, System.Exception>();
            // Arbiter.Activate only enqueues the iterative task on DispatcherQueue and returns, so
            // the work runs on that queue's threads and not on the caller's thread.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // This delegate runs when the task starts, not when the method is called.
                        // It wraps the caller's message in the request type, then passes that
                        // request, the shared port and the private method as a method group, so
                        // InvokeWithRetry can start the device call with them and post into the
                        // same port.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetIPAddressFilterRequest,
                                    OnvifServicesLatest.Device.GetIPAddressFilterResponse>(
                                        new OnvifServicesLatest.Device.GetIPAddressFilterRequest(request),
                                        resultPort,
                                        GetIPAddressFilterCcrInternal,
                                        DispatcherQueue);
                    }));
            // At this point nothing has been sent to the device yet; the caller holds the port
            // while the queued task does the work.
            return resultPort;
        }

        /// <summary>
        /// Turns one Begin/End call on _innerClient into a CCR iterator whose outcome is posted to
        /// resultPort. It takes the wrapped request rather than the caller's message, because that
        /// is the form InvokeWithRetry passes back to it.
        /// </summary>
        private IEnumerator<ITask> GetIPAddressFilterCcrInternal(
            OnvifServicesLatest.Device.GetIPAddressFilterRequest request,
            PortSet<OnvifServicesLatest.Device.GetIPAddressFilterResponse, System.Exception>
                resultPort)
        {
            // The lambda captures request, so CreateCancellableTaskFromApm only has to supply the
            // AsyncCallback and state for the Begin call. The End method group then turns the
            // completed IAsyncResult into the response that goes to resultPort.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginGetIPAddressFilter(
                    request,
                    callback,
                    state),
                _innerClient.EndGetIPAddressFilter,
                resultPort);
        }

        #endregion


        #region SetIPAddressFilter implementation

        /// <summary>
        /// Same shape as GetIPAddressFilterCcr, for sending a new address filter. The outcome
        /// arrives on the returned port as a SetIPAddressFilterResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.SetIPAddressFilterResponse, System.Exception>
            SetIPAddressFilterCcr(OnvifServicesLatest.Device.SetIPAddressFilter request)
        {
            // The port's first type must match the response type given to InvokeWithRetry below,
            // because the same port object is passed through to the private method.
            PortSet<OnvifServicesLatest.Device.SetIPAddressFilterResponse, System.Exception> resultPort =
                new PortSet
                <OnvifServicesLatest.Device.SetIPAddressFilterResponse, System.Exception>();
            // Scheduling happens before the port is returned, so even a quick failure is posted to
            // a port the caller already holds.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The caller's SetIPAddressFilter message is wrapped in
                        // SetIPAddressFilterRequest here; the private method receives only this
                        // wrapped form.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.SetIPAddressFilterRequest,
                                    OnvifServicesLatest.Device.SetIPAddressFilterResponse>(
                                        new OnvifServicesLatest.Device.SetIPAddressFilterRequest(
                                            request),
                                        resultPort,
                                        SetIPAddressFilterCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned without waiting; a caller that needs ordering, such as reading the filter
            // after setting it, must wait on this port before issuing the next call.
            return resultPort;
        }

        /// <summary>
        /// Adapts BeginSetIPAddressFilter and EndSetIPAddressFilter for the CCR iterator that
        /// InvokeWithRetry drives.
        /// </summary>
        private IEnumerator<ITask> SetIPAddressFilterCcrInternal(
            OnvifServicesLatest.Device.SetIPAddressFilterRequest request,
            PortSet<OnvifServicesLatest.Device.SetIPAddressFilterResponse, System.Exception>
                resultPort)
        {
            // The whole wrapped request goes to the Begin call, as it does for the filter and
            // access-policy operations in this file.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginSetIPAddressFilter(
                    request,
                    callback,
                    state),
                _innerClient.EndSetIPAddressFilter,
                resultPort);
        }

        #endregion


        #region AddIPAddressFilter implementation

        /// <summary>
        /// Adds to the device's IP address filter using the same port-returning pattern. The caller
        /// gets an AddIPAddressFilterResponse or an Exception on the returned port.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.AddIPAddressFilterResponse, System.Exception>
            AddIPAddressFilterCcr(OnvifServicesLatest.Device.AddIPAddressFilter request)
        {
            // Shared by the scheduled task and the caller, so it must exist before
            // Arbiter.Activate runs.
            PortSet<OnvifServicesLatest.Device.AddIPAddressFilterResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.AddIPAddressFilterResponse, System.Exception>();
            // Queues the work on DispatcherQueue, so this method itself never blocks.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Wraps the caller's message in AddIPAddressFilterRequest and hands the
                        // port and AddIPAddressFilterCcrInternal to InvokeWithRetry.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.AddIPAddressFilterRequest,
                                    OnvifServicesLatest.Device.AddIPAddressFilterResponse>(
                                        new OnvifServicesLatest.Device.AddIPAddressFilterRequest(
                                            request),
                                        resultPort,
                                        AddIPAddressFilterCcrInternal,
                                        DispatcherQueue);
                    }));
            // The caller receives the port straight away; the outcome is posted to it later by the
            // task.
            return resultPort;
        }

        /// <summary>
        /// Connects BeginAddIPAddressFilter and EndAddIPAddressFilter to
        /// CreateCancellableTaskFromApm.
        /// </summary>
        private IEnumerator<ITask> AddIPAddressFilterCcrInternal(
            OnvifServicesLatest.Device.AddIPAddressFilterRequest request,
            PortSet<OnvifServicesLatest.Device.AddIPAddressFilterResponse, System.Exception>
                resultPort)
        {
            // The request is captured by the lambda; only the callback and state come from
            // CreateCancellableTaskFromApm.
            return CreateCancellableTaskFromApm(
                (callback, state) => _innerClient.BeginAddIPAddressFilter(request, callback, state),
                _innerClient.EndAddIPAddressFilter,
                resultPort);
        }

        #endregion


        #region RemoveIPAddressFilter implementation

        /// <summary>
        /// Removes entries from the device's IP address filter. The returned port carries either a
        /// RemoveIPAddressFilterResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.RemoveIPAddressFilterResponse, System.Exception>
            RemoveIPAddressFilterCcr(OnvifServicesLatest.Device.RemoveIPAddressFilter request)
        {
            // The generic arguments here must match those given to InvokeWithRetry, because this
            // same object is threaded through to the private method.
            PortSet<OnvifServicesLatest.Device.RemoveIPAddressFilterResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.RemoveIPAddressFilterResponse, System.Exception
                        >();
            // Work is deferred to DispatcherQueue; the caller's thread only builds the port and
            // schedules the task.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The wrapped RemoveIPAddressFilterRequest is created inside the delegate,
                        // so it is built when the task runs and not when the method is called.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.RemoveIPAddressFilterRequest,
                                    OnvifServicesLatest.Device.RemoveIPAddressFilterResponse>(
                                        new OnvifServicesLatest.Device.RemoveIPAddressFilterRequest
                                            (request),
                                        resultPort,
                                        RemoveIPAddressFilterCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned before the device is contacted.
            return resultPort;
        }

        /// <summary>
        /// Adapts BeginRemoveIPAddressFilter and EndRemoveIPAddressFilter into the iterator form.
        /// </summary>
        private IEnumerator<ITask> RemoveIPAddressFilterCcrInternal(
            OnvifServicesLatest.Device.RemoveIPAddressFilterRequest request,
            PortSet<OnvifServicesLatest.Device.RemoveIPAddressFilterResponse, System.Exception>
                resultPort)
        {
            // The Begin call receives the whole wrapped request, so its shape must match the
            // proxy's Begin signature.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginRemoveIPAddressFilter(
                    request,
                    callback,
                    state),
                _innerClient.EndRemoveIPAddressFilter,
                resultPort);
        }

        #endregion


        #region GetAccessPolicy implementation

        /// <summary>
        /// Reads the device's access policy. The outcome arrives as a GetAccessPolicyResponse or an
        /// Exception on the returned port.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.GetAccessPolicyResponse, System.Exception>
            GetAccessPolicyCcr(OnvifServicesLatest.Device.GetAccessPolicy request)
        {
            // One port per call; separate calls never share a port, so their results cannot mix.
            PortSet<OnvifServicesLatest.Device.GetAccessPolicyResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.GetAccessPolicyResponse, System.Exception>();
            // Enqueues the iterative task and returns without waiting for it.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Builds GetAccessPolicyRequest from the caller's message and passes it on
                        // with GetAccessPolicyCcrInternal.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetAccessPolicyRequest,
                                    OnvifServicesLatest.Device.GetAccessPolicyResponse>(
                                        new OnvifServicesLatest.Device.GetAccessPolicyRequest(
                                            request),
                                        resultPort,
                                        GetAccessPolicyCcrInternal,
                                        DispatcherQueue);
                    }));
            // The caller must receive on this port to learn the policy or the failure.
            return resultPort;
        }

        /// <summary>
        /// Connects BeginGetAccessPolicy and EndGetAccessPolicy to the CCR iterator machinery.
        /// </summary>
        private IEnumerator<ITask> GetAccessPolicyCcrInternal(OnvifServicesLatest.Device.GetAccessPolicyRequest request, PortSet<OnvifServicesLatest.Device.GetAccessPolicyResponse, System.Exception> resultPort)
        {
            // The End method group converts the completed async result into the value posted to
            // resultPort.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginGetAccessPolicy(
                    request,
                    callback,
                    state),
                _innerClient.EndGetAccessPolicy,
                resultPort);
        }

        #endregion


        #region SetAccessPolicy implementation

        /// <summary>
        /// Sends a new access policy to the device. The returned port carries a
        /// SetAccessPolicyResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.SetAccessPolicyResponse, System.Exception> SetAccessPolicyCcr(OnvifServicesLatest.Device.SetAccessPolicy request)
        {
            // Created before scheduling so the task's closure can capture it.
            PortSet<OnvifServicesLatest.Device.SetAccessPolicyResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.SetAccessPolicyResponse, System.Exception>();
            // Runs the call on DispatcherQueue rather than on the caller's thread.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Wraps the caller's SetAccessPolicy message and passes the port and
                        // SetAccessPolicyCcrInternal to InvokeWithRetry.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.SetAccessPolicyRequest,
                                    OnvifServicesLatest.Device.SetAccessPolicyResponse>(
                                        new OnvifServicesLatest.Device.SetAccessPolicyRequest(
                                            request),
                                        resultPort,
                                        SetAccessPolicyCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned at once; the policy change is not applied by the time this returns.
            return resultPort;
        }

        /// <summary>
        /// Adapts BeginSetAccessPolicy and EndSetAccessPolicy for the iterator.
        /// </summary>
        private IEnumerator<ITask> SetAccessPolicyCcrInternal(OnvifServicesLatest.Device.SetAccessPolicyRequest request, PortSet<OnvifServicesLatest.Device.SetAccessPolicyResponse, System.Exception> resultPort)
        {
            // The full wrapped request is forwarded to the Begin call.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginSetAccessPolicy(
                    request,
                    callback,
                    state),
                _innerClient.EndSetAccessPolicy,
                resultPort);
        }

        #endregion


        #region CreateCertificate implementation

        /// <summary>
        /// Asks the device to create a certificate. The returned port carries a
        /// CreateCertificateResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.CreateCertificateResponse, System.Exception>
            CreateCertificateCcr(OnvifServicesLatest.Device.CreateCertificate request)
        {
            // The port is the only channel back to the caller for this operation.
            PortSet<OnvifServicesLatest.Device.CreateCertificateResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.CreateCertificateResponse, System.Exception>();
            // Schedules the call on DispatcherQueue and does not wait for it.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Builds CreateCertificateRequest from the caller's message when the task
                        // starts.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.CreateCertificateRequest,
                                    OnvifServicesLatest.Device.CreateCertificateResponse>(
                                        new OnvifServicesLatest.Device.CreateCertificateRequest(
                                            request),
                                        resultPort,
                                        CreateCertificateCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned before the device has been asked to create anything.
            return resultPort;
        }

        /// <summary>
        /// Connects BeginCreateCertificate and EndCreateCertificate to
        /// CreateCancellableTaskFromApm.
        /// </summary>
        private IEnumerator<ITask> CreateCertificateCcrInternal(OnvifServicesLatest.Device.CreateCertificateRequest request, PortSet<OnvifServicesLatest.Device.CreateCertificateResponse, System.Exception> resultPort)
        {
            // The whole wrapped request goes to the Begin call.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginCreateCertificate(
                    request,
                    callback,
                    state),
                _innerClient.EndCreateCertificate,
                resultPort);
        }

        #endregion


        #region GetCertificates implementation

        /// <summary>
        /// Unlike the calls above, the port's value type is the Certificate array itself, so
        /// receivers get the array directly and not a response wrapper.
        /// </summary>
        public PortSet<OnvifServicesLatest.Certificate[], System.Exception> GetCertificatesCcr(
            OnvifServicesLatest.Device.GetCertificates request)
        {
            // Its first type, Certificate[], must match the result type named in the
            // InvokeWithRetry call below.
            PortSet<OnvifServicesLatest.Certificate[], System.Exception> resultPort =
                new PortSet<OnvifServicesLatest.Certificate[], System.Exception>();
            // Queues the task on DispatcherQueue, the same as the other operations.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The generic arguments pair GetCertificatesRequest with Certificate[], so
                        // the array flows to the port unchanged.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetCertificatesRequest,
                                    OnvifServicesLatest.Certificate[]>(
                                        new OnvifServicesLatest.Device.GetCertificatesRequest(
                                            request),
                                        resultPort,
                                        GetCertificatesCcrInternal,
                                        DispatcherQueue);
                    }));
            // The caller receives the certificate array, or an Exception, from this port.
            return resultPort;
        }

        /// <summary>
        /// Adapts the Begin/End pair for certificate listing, whose End result is posted to a port
        /// typed as an array.
        /// </summary>
        private IEnumerator<ITask> GetCertificatesCcrInternal(OnvifServicesLatest.Device.GetCertificatesRequest request, PortSet<OnvifServicesLatest.Certificate[], System.Exception> resultPort)
        {
            // Only the request's Certificate member is handed to the Begin call, not the wrapper
            // itself.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginGetCertificates(
                    request.Certificate,
                    callback,
                    state),
                _innerClient.EndGetCertificates,
                resultPort);
        }

        #endregion


        #region GetCertificatesStatus implementation

        /// <summary>
        /// The port's value type is a CertificateStatus array, so receivers get the statuses
        /// directly.
        /// </summary>
        public PortSet<OnvifServicesLatest.CertificateStatus[], System.Exception> GetCertificatesStatusCcr(OnvifServicesLatest.Device.GetCertificatesStatus request)
        {
            // Must match the CertificateStatus[] type given to InvokeWithRetry, since the same
            // port object is passed through.
            PortSet<OnvifServicesLatest.CertificateStatus[], System.Exception> resultPort =
                new PortSet<OnvifServicesLatest.CertificateStatus[], System.Exception>();
            // Schedules the work and returns without waiting.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The caller's message is still wrapped in GetCertificatesStatusRequest,
                        // because InvokeWithRetry is given a request type for every operation.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetCertificatesStatusRequest,
                                    OnvifServicesLatest.CertificateStatus[]>(
                                        new OnvifServicesLatest.Device.GetCertificatesStatusRequest
                                            (request),
                                        resultPort,
                                        GetCertificatesStatusCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned at once; the statuses arrive later.
            return resultPort;
        }

        /// <summary>
        /// BeginGetCertificatesStatus takes no request data, so the contents of the wrapped request
        /// do not reach the device call.
        /// </summary>
        private IEnumerator<ITask> GetCertificatesStatusCcrInternal(OnvifServicesLatest.Device.GetCertificatesStatusRequest request, PortSet<OnvifServicesLatest.CertificateStatus[], System.Exception> resultPort)
        {
            // Only the callback and state are passed to the Begin call; the End call yields the
            // status array.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginGetCertificatesStatus(
                    callback,
                    state),
                _innerClient.EndGetCertificatesStatus,
                resultPort);
        }

        #endregion


        #region SetCertificatesStatus implementation

        /// <summary>
        /// Takes the status array directly instead of a message object and wraps it into
        /// SetCertificatesStatusRequest before the call.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.SetCertificatesStatusResponse, System.Exception>
            SetCertificatesStatusCcr(OnvifServicesLatest.CertificateStatus[] request)
        {
            // The port carries a SetCertificatesStatusResponse or an Exception.
            PortSet<OnvifServicesLatest.Device.SetCertificatesStatusResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.SetCertificatesStatusResponse, System.Exception>(
                        );
            // The call runs on DispatcherQueue, so this method returns before any status is
            // changed.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The status array is wrapped here, and the private method later reads it
                        // back from the request's CertificateStatus member.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.SetCertificatesStatusRequest,
                                    OnvifServicesLatest.Device.SetCertificatesStatusResponse>(
                                        new OnvifServicesLatest.Device.SetCertificatesStatusRequest
                                            (request),
                                        resultPort,
                                        SetCertificatesStatusCcrInternal,
                                        DispatcherQueue);
                    }));
            // The caller must wait on this port to know whether the statuses were applied.
            return resultPort;
        }

        /// <summary>
        /// Connects BeginSetCertificatesStatus and EndSetCertificatesStatus to the iterator.
        /// </summary>
        private IEnumerator<ITask> SetCertificatesStatusCcrInternal(OnvifServicesLatest.Device.SetCertificatesStatusRequest request, PortSet<OnvifServicesLatest.Device.SetCertificatesStatusResponse, System.Exception> resultPort)
        {
            // Passes only the request's CertificateStatus member to the Begin call.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginSetCertificatesStatus(
                    request.CertificateStatus,
                    callback,
                    state),
                _innerClient.EndSetCertificatesStatus,
                resultPort);
        }

        #endregion


        #region DeleteCertificates implementation

        /// <summary>
        /// Takes the certificate IDs as a plain string array and wraps them into
        /// DeleteCertificatesRequest before the call.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.DeleteCertificatesResponse, System.Exception>
            DeleteCertificatesCcr(string[] request)
        {
            // The port carries a DeleteCertificatesResponse or an Exception.
            PortSet<OnvifServicesLatest.Device.DeleteCertificatesResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.DeleteCertificatesResponse, System.Exception>();
            // Queues the deletion on DispatcherQueue rather than running it inline.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Wraps the ID array in DeleteCertificatesRequest; the private method
                        // reads it back from the CertificateID member.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.DeleteCertificatesRequest,
                                    OnvifServicesLatest.Device.DeleteCertificatesResponse>(
                                        new OnvifServicesLatest.Device.DeleteCertificatesRequest(
                                            request),
                                        resultPort,
                                        DeleteCertificatesCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned before any certificate is deleted.
            return resultPort;
        }

        /// <summary>
        /// Adapts BeginDeleteCertificates and EndDeleteCertificates into the CCR iterator form.
        /// </summary>
        private IEnumerator<ITask> DeleteCertificatesCcrInternal(OnvifServicesLatest.Device.DeleteCertificatesRequest request, PortSet<OnvifServicesLatest.Device.DeleteCertificatesResponse, System.Exception> resultPort)
        {
            // Only the CertificateID array from the wrapped request is sent.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginDeleteCertificates(
                    request.CertificateID,
                    callback,
                    state),
                _innerClient.EndDeleteCertificates,
                resultPort);
        }

        #endregion


        #region GetPkcs10Request implementation

        /// <summary>
        /// Requests a PKCS#10 certificate signing request from the device. The returned port
        /// carries a GetPkcs10RequestResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.GetPkcs10RequestResponse, System.Exception>
            GetPkcs10RequestCcr(OnvifServicesLatest.Device.GetPkcs10Request request)
        {
            // The caller and the scheduled task share this port.
            PortSet<OnvifServicesLatest.Device.GetPkcs10RequestResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.GetPkcs10RequestResponse, System.Exception>();
            // The call runs on DispatcherQueue without blocking the caller.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Wraps the caller's message in GetPkcs10RequestRequest, whose fields the
                        // private method unpacks.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetPkcs10RequestRequest,
                                    OnvifServicesLatest.Device.GetPkcs10RequestResponse>(
                                        new OnvifServicesLatest.Device.GetPkcs10RequestRequest(
                                            request),
                                        resultPort,
                                        GetPkcs10RequestCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned at once; the signing request arrives later on the port.
            return resultPort;
        }

        /// <summary>
        /// The Begin call for this operation takes three separate arguments, so this method unpacks
        /// them from the wrapped request.
        /// </summary>
        private IEnumerator<ITask> GetPkcs10RequestCcrInternal(OnvifServicesLatest.Device.GetPkcs10RequestRequest request, PortSet<OnvifServicesLatest.Device.GetPkcs10RequestResponse, System.Exception> resultPort)
        {
            // CertificateID, Subject and Attributes are passed in that order, followed by the
            // callback and state from CreateCancellableTaskFromApm.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                    _innerClient.BeginGetPkcs10Request(
                        request.CertificateID,
                        request.Subject,
                        request.Attributes,
                        callback,
                        state),
                _innerClient.EndGetPkcs10Request,
                resultPort);
        }

        #endregion


        #region LoadCertificates implementation
        /// <summary>
        /// Takes the certificates as an array instead of a message object and wraps them into
        /// LoadCertificatesRequest.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.LoadCertificatesResponse, System.Exception>
            LoadCertificatesCcr(OnvifServicesLatest.Certificate[] request)
        {
            // The port carries a LoadCertificatesResponse or an Exception.
            PortSet<OnvifServicesLatest.Device.LoadCertificatesResponse, System.Exception>
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.LoadCertificatesResponse, System.Exception>();
            // Schedules the upload on DispatcherQueue.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The certificate array is wrapped here, and the private method reads it
                        // back through the NVTCertificate member.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.LoadCertificatesRequest,
                                    OnvifServicesLatest.Device.LoadCertificatesResponse>(
                                        new OnvifServicesLatest.Device.LoadCertificatesRequest(
                                            request),
                                        resultPort,
                                        LoadCertificatesCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned before the certificates are sent to the device.
            return resultPort;
        }

        /// <summary>
        /// Connects BeginLoadCertificates and EndLoadCertificates to CreateCancellableTaskFromApm.
        /// </summary>
        private IEnumerator<ITask> LoadCertificatesCcrInternal(OnvifServicesLatest.Device.LoadCertificatesRequest request, PortSet<OnvifServicesLatest.Device.LoadCertificatesResponse, System.Exception> resultPort)
        {
            // Only the request's NVTCertificate member is passed to the Begin call.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginLoadCertificates(
                    request.NVTCertificate,
                    callback,
                    state),
                _innerClient.EndLoadCertificates,
                resultPort);
        }

        #endregion


        #region GetClientCertificateMode implementation

        /// <summary>
        /// Reads the device's client certificate mode. The returned port carries a
        /// GetClientCertificateModeResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.GetClientCertificateModeResponse, System.Exception>
            GetClientCertificateModeCcr(OnvifServicesLatest.Device.GetClientCertificateMode request
            )
        {
            // Created before scheduling so the closure and the caller share it.
            PortSet<OnvifServicesLatest.Device.GetClientCertificateModeResponse, System.Exception
                >
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.GetClientCertificateModeResponse,
                        System.Exception>();
            // Enqueues the task and returns straight away.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Wraps the caller's message even though the device call takes no request
                        // data.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetClientCertificateModeRequest,
                                    OnvifServicesLatest.Device.GetClientCertificateModeResponse>(
                                        new OnvifServicesLatest.Device.GetClientCertificateModeRequest
                                            (request),
                                        resultPort,
                                        GetClientCertificateModeCcrInternal,
                                        DispatcherQueue);
                    }));
            // The caller receives the mode, or an Exception, from this port.
            return resultPort;
        }

        /// <summary>
        /// BeginGetClientCertificateMode takes only the callback and state, so nothing from the
        /// wrapped request is sent.
        /// </summary>
        private IEnumerator<ITask> GetClientCertificateModeCcrInternal(OnvifServicesLatest.Device.GetClientCertificateModeRequest request, PortSet<OnvifServicesLatest.Device.GetClientCertificateModeResponse, System.Exception> resultPort)
        {
            // The End call's result is what reaches resultPort.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginGetClientCertificateMode(
                    callback,
                    state),
                _innerClient.EndGetClientCertificateMode,
                resultPort);
        }

        #endregion


        #region SetClientCertificateMode implementation

        /// <summary>
        /// Changes the device's client certificate mode. The returned port carries a
        /// SetClientCertificateModeResponse or an Exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Device.SetClientCertificateModeResponse, System.Exception>
            SetClientCertificateModeCcr(OnvifServicesLatest.Device.SetClientCertificateMode request
            )
        {
            // Its generic arguments must match those given to InvokeWithRetry below.
            PortSet<OnvifServicesLatest.Device.SetClientCertificateModeResponse, System.Exception
                >
                resultPort =
                    new PortSet
                    <OnvifServicesLatest.Device.SetClientCertificateModeResponse,
                        System.Exception>();
            // Runs the change on DispatcherQueue rather than on the caller's thread.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // Wraps the caller's message; the private method reads its Enabled member.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.SetClientCertificateModeRequest,
                                    OnvifServicesLatest.Device.SetClientCertificateModeResponse>(
                                        new OnvifServicesLatest.Device.SetClientCertificateModeRequest
                                            (request),
                                        resultPort,
                                        SetClientCertificateModeCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned before the mode is changed on the device.
            return resultPort;
        }

        /// <summary>
        /// Unpacks the single setting from the wrapped request and passes it to the Begin call.
        /// </summary>
        private IEnumerator<ITask> SetClientCertificateModeCcrInternal(OnvifServicesLatest.Device.SetClientCertificateModeRequest request, PortSet<OnvifServicesLatest.Device.SetClientCertificateModeResponse, System.Exception> resultPort)
        {
            // Only request.Enabled is sent, along with the callback and state.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginSetClientCertificateMode(
                    request.Enabled,
                    callback,
                    state),
                _innerClient.EndSetClientCertificateMode,
                resultPort);
        }

        #endregion


        #region GetRelayOutputs implementation

        /// <summary>
        /// The port's value type is a RelayOutput array, so receivers get the outputs directly,
        /// with no response wrapper.
        /// </summary>
        public PortSet<OnvifServicesLatest.RelayOutput[], System.Exception> GetRelayOutputsCcr(
            OnvifServicesLatest.Device.GetRelayOutputs request)
        {
            // Must match the RelayOutput[] type named in the InvokeWithRetry call below.
            PortSet<OnvifServicesLatest.RelayOutput[], System.Exception> resultPort =
                new PortSet<OnvifServicesLatest.RelayOutput[], System.Exception>();
            // Schedules the query on DispatcherQueue without waiting.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The request is wrapped for InvokeWithRetry even though the device call
                        // uses none of its contents.
                        return
                            CcrHelpers
                                .InvokeWithRetry
                                <OnvifServicesLatest.Device.GetRelayOutputsRequest,
                                    OnvifServicesLatest.RelayOutput[]>(
                                        new OnvifServicesLatest.Device.GetRelayOutputsRequest(
                                            request),
                                        resultPort,
                                        GetRelayOutputsCcrInternal,
                                        DispatcherQueue);
                    }));
            // Returned at once; the relay outputs or an Exception arrive later.
            return resultPort;
        }

        /// <summary>
        /// BeginGetRelayOutputs takes no request data, so the wrapped request does not affect what
        /// is sent.
        /// </summary>
        private IEnumerator<ITask> GetRelayOutputsCcrInternal(OnvifServicesLatest.Device.GetRelayOutputsRequest request, PortSet<OnvifServicesLatest.RelayOutput[], System.Exception> resultPort)
        {
            // Only the callback and state go to the Begin call, and the End call supplies the
            // array posted to resultPort.
            return CreateCancellableTaskFromApm(
                (callback, state) =>
                _innerClient.BeginGetRelayOutputs(
                    callback,
                    state),
                _innerClient.EndGetRelayOutputs,
                resultPort);
        }

        #endregion
    }
}
