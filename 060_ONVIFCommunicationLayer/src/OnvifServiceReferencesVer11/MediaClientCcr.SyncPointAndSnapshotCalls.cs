/*
 * Exposes two ONVIF media service calls, setting a synchronization point and fetching a snapshot
 * URI, as CCR operations that report through ports instead of blocking. Each public method creates
 * a two-type result port and schedules a SafeIterativeTask on DispatcherQueue that hands the
 * request, the port and its private iterator to CcrHelpers.InvokeWithRetry. The private iterator
 * issues the asynchronous Begin/End call on serviceChannel and posts either the response or the
 * exception to that same port.
 */
namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using Microsoft.Ccr.Core;
    using OnvifServicesVer11.OnvifServiceReferencesVer11;
    using System.ServiceModel.Channels;
    using UnitDriverBase;
    using Media = OnvifServicesVer11.OnvifServiceReferencesVer11.Media;

    public partial class MediaClientCcr : IDisposable
    {
        public PortSet<SetSynchronizationPointResponse, Exception> SetSynchronizationPointCcr(SetSynchronizationPointRequest request)
        {
            // The port exists before the work is scheduled, so the caller holds it even when the
            // outcome is posted later.
            var resultPort = new PortSet<SetSynchronizationPointResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                                                 CcrHelpers.InvokeWithRetry(request, resultPort, SetSynchronizationPointCcrInternal, DispatcherQueue)));

            // Returned before the service call completes; callers must receive on either the
            // response or the Exception side.
            return resultPort;
        }

        private IEnumerator<ITask> SetSynchronizationPointCcrInternal(SetSynchronizationPointRequest request, PortSet<SetSynchronizationPointResponse, Exception> resultPort)
        {
            var failed = false;
            // FromBeginEnd turns the Begin/End pair into a CCR task whose outcome is either the
            // response or the exception thrown by EndSetSynchronizationPoint.
            var task = Arbiter.FromBeginEnd(
                    (AsyncCallback callback) => ((Media)serviceChannel).BeginSetSynchronizationPoint(
                        request,
                        callback,
                        null),
                    (IAsyncResult ar) => ((Media)serviceChannel).EndSetSynchronizationPoint(ar));



            // Yielding the Choice suspends the iterator until the call finishes, and exactly one
            // of the two handlers runs, so one invocation posts one item.
            yield return Arbiter.Choice(
                task,
                (SetSynchronizationPointResponse result) => resultPort.Post(result),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }

        public PortSet<GetSnapshotUriResponse, Exception> GetSnapshotUriCcr(GetSnapshotUriRequest request)
        {
            var resultPort = new PortSet<GetSnapshotUriResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                                                 CcrHelpers.InvokeWithRetry(request, resultPort, GetSnapshotUriCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> GetSnapshotUriCcrInternal(GetSnapshotUriRequest request, PortSet<GetSnapshotUriResponse, Exception> resultPort)
        {
            var failed = false;
            // The same Begin/End wrapping, targeting the snapshot URI operation on the service
            // channel cast to Media.
            var task = Arbiter.FromBeginEnd(
                    (AsyncCallback callback) => ((Media)serviceChannel).BeginGetSnapshotUri(
                        request,
                        callback,
                        null),
                    (IAsyncResult ar) => ((Media)serviceChannel).EndGetSnapshotUri(ar));



            // On success the GetSnapshotUriResponse goes to the port; any exception from the End
            // call goes to its Exception side.
            yield return Arbiter.Choice(
                task,
                (GetSnapshotUriResponse result) => resultPort.Post(result),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    }
}
