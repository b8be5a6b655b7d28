/*
 * Exposes the ONVIF Imaging service's Begin/End channel operations as CCR calls that hand back a
 * PortSet carrying either the response body or an Exception. Each public method creates the result
 * port, schedules a SafeIterativeTask on the shared DispatcherQueue and returns the port at once.
 * That task passes a wrapped request, the port and a matching private iterator to
 * CcrHelpers.InvokeWithRetry. Each iterator opens a fresh channel from the single ChannelFactory
 * built in the constructor, waits for the asynchronous reply, posts the unwrapped body or the
 * failure, and then closes the channel. Dispose closes that shared factory, so it belongs after
 * outstanding calls have finished.
 */
using System;
using System.Collections.Generic;

using System.ServiceModel;
using Microsoft.Ccr.Core;

using UnitDriverBase;

using OnvifServicesLatest.Imaging;
using ONVIFCommunicationLayer.Common;
using ONVIFCommunicationLayer.Exceptions;
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer.Imaging
{
    /// <summary>
    /// Keeps no per-call state: the only members shared between calls are the queue, the factory
    /// and the disposal flag, while every channel lives only inside one iterator run.
    /// </summary>
    public class ImagingPortClientCcr : IDisposable
    {
        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose, or the finalizer after an explicit
        /// Dispose, does nothing more; the operation methods do not check it.
        /// </summary>
        private bool m_disposed = false;
        /// <summary>
        /// Read only by the constructor to build the factory, so assigning it later does not change
        /// the channels that calls create.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }

        /// <summary>
        /// Like ConnectParams, only the value given to the constructor reaches the factory;
        /// changing it afterwards does not redirect calls.
        /// </summary>
        public string ServiceAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Supplied by the caller; it runs every launching task and is also forwarded to
        /// InvokeWithRetry, so all work for this client is scheduled on it.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Built once and reused by every operation, each of which asks it for a new channel
        /// instead of keeping one open.
        /// </summary>
        private ChannelFactory<ImagingPortChannel> ImagingPortChannelFactory { get; set; }

        public ImagingPortClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            // useWSAddressing defaults to false and is only forwarded to ClientBuilder together
            // with the connect parameters and address.
            ImagingPortChannelFactory =
                ClientBuilder.BuildChannelFactory<ImagingPortChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        //Implement IDispose
        public void Dispose()
        {
            // Passing true lets the managed factory be closed; SuppressFinalize then keeps the
            // finalizer from making a second pass.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // The factory is closed only on an explicit Dispose; during finalization
                // (disposing false) it may already be finalized itself, so it is left alone.
                if (disposing && ImagingPortChannelFactory != null)
                    ImagingPortChannelFactory.Close();
            }
            // Set even when the block above was skipped, so repeated calls are no-ops.
            m_disposed = true;
        }

        ~ImagingPortClientCcr()
        {
            // Reached only when Dispose was never called, and then it releases nothing.
            Dispose(false);
        }

#region GetServiceCapabilities Method

        /// <summary>
        /// Returns before the request is sent; the caller must receive on the returned port to get
        /// the response or an Exception.
        /// </summary>
        public PortSet<GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(GetServiceCapabilities request)
        {
            var resultPort = new PortSet<GetServiceCapabilitiesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                             new SafeIterativeTask(
                    delegate
                    {
                        // The raw body is wrapped in the channel's request message type; the
                        // helper receives the port and the iterator below, which performs the
                        // actual exchange.
                        return CcrHelpers.InvokeWithRetry(new GetServiceCapabilitiesRequest(request),
                                    resultPort,
                                    GetServiceCapabilitiesCcrInternal,
                                    DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request,
            PortSet<GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // A new channel per iterator run, so a faulted channel is never reused and concurrent
            // calls never share one.
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            // Arbiter.Choice turns the Begin/End pair into a CCR receive: FromAsyncEndMethod
            // starts the call, one of the two handlers runs on completion, and the iterator then
            // resumes with the cleanup below.
            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                                               serviceChannel.BeginGetServiceCapabilities(request, callback, null),
                                           serviceChannel.EndGetServiceCapabilities),
                delegate(GetServiceCapabilitiesResponse1 result)
                {
                    // A null wrapper is posted as a null response, so receivers on the success
                    // branch must accept null; otherwise only the inner body is passed on.
                    resultPort.Post(result != null ? result.GetServiceCapabilitiesResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Recorded so the cleanup after the yield can decide whether to abort the
                    // channel.
                    failed = true;
                });

            // Cleanup runs after either handler, so the channel is released on success and failure
            // alike; Abort is added only when TryClose returns Closed and the call had failed.
            CloseStatus closeStatus = ((IClientChannel)serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel)serviceChannel).Abort();
        }

#endregion

#region GetImagingSettings Method

        /// <summary>
        /// Same flow as GetServiceCapabilitiesCcr; the port later receives a
        /// GetImagingSettingsResponse or an Exception.
        /// </summary>
        public PortSet<GetImagingSettingsResponse, Exception> GetImagingSettingsCcr(GetImagingSettings request)
        {
            var resultPort = new PortSet<GetImagingSettingsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry(new GetImagingSettingsRequest(request),
                            resultPort,
                            GetImagingSettingsCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> GetImagingSettingsCcrInternal(GetImagingSettingsRequest request,
            PortSet<GetImagingSettingsResponse, Exception> resultPort)
        {
            // Fresh channel again; nothing is shared with any other operation in flight.
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginGetImagingSettings(request, callback, null),
                    serviceChannel.EndGetImagingSettings),
                delegate(GetImagingSettingsResponse1 result)
                {
                    // As above, a null wrapper becomes a null GetImagingSettingsResponse on the
                    // success branch.
                    resultPort.Post(result != null ? result.GetImagingSettingsResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Same close-then-conditional-abort sequence as every other iterator; a change here
            // must be repeated in all of them to keep the operations consistent.
            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion

#region SetImagingSettings Method

        /// <summary>
        /// Same flow; a posted SetImagingSettingsResponse, even a null one, is the success signal
        /// and an Exception the failure signal.
        /// </summary>
        public PortSet<SetImagingSettingsResponse, Exception> SetImagingSettingsCcr(SetImagingSettings request)
        {
            var resultPort = new PortSet<SetImagingSettingsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The SetImagingSettings body travels inside SetImagingSettingsRequest,
                        // mirroring the wrapping done for the query operations.
                        return CcrHelpers.InvokeWithRetry(new SetImagingSettingsRequest(request),
                            resultPort,
                            SetImagingSettingsCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> SetImagingSettingsCcrInternal(SetImagingSettingsRequest request,
            PortSet<SetImagingSettingsResponse, Exception> resultPort)
        {
            // Each run gets its own channel, so a failed run does not leave a faulted channel
            // behind for the next one.
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginSetImagingSettings(request, callback, null),
                    serviceChannel.EndSetImagingSettings),
                delegate(SetImagingSettingsResponse1 result)
                {
                    resultPort.Post(result != null ? result.SetImagingSettingsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception object is posted unchanged; the caller sees the channel's
                    // failure type directly.
                    resultPort.Post(failureException);
                    failed = true;
                });

            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion

#region GetOptions Method

        /// <summary>
        /// Same flow; the returned port yields a GetOptionsResponse or an Exception.
        /// </summary>
        public PortSet<GetOptionsResponse, Exception> GetOptionsCcr(GetOptions request)
        {
            var resultPort = new PortSet<GetOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry(new GetOptionsRequest(request),
                            resultPort,
                            GetOptionsCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> GetOptionsCcrInternal(GetOptionsRequest request,
            PortSet<GetOptionsResponse, Exception> resultPort)
        {
            // New channel per run, created from the factory shared by all operations.
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginGetOptions(request, callback, null),
                    serviceChannel.EndGetOptions),
                delegate(GetOptionsResponse1 result)
                {
                    // Only the inner GetOptionsResponse is posted; the GetOptionsResponse1 wrapper
                    // never leaves this method.
                    resultPort.Post(result != null ? result.GetOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion

#region Move Method

        /// <summary>
        /// Same dispatch pattern; MoveCcrInternal below makes one Begin/End exchange per run.
        /// </summary>
        public PortSet<MoveResponse, Exception> MoveCcr(Move request)
        {
            var resultPort = new PortSet<MoveResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry(new MoveRequest(request),
                            resultPort,
                            MoveCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> MoveCcrInternal(MoveRequest request,
            PortSet<MoveResponse, Exception> resultPort)
        {
            // The channel is local to this run and is closed before the iterator ends.
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginMove(request, callback, null),
                    serviceChannel.EndMove),
                delegate(MoveResponse1 result)
                {
                    // A null MoveResponse1 reaches the caller as a null MoveResponse on the
                    // success branch, not as an Exception.
                    resultPort.Post(result != null ? result.MoveResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion

#region GetMoveOptions Method

        /// <summary>
        /// Same flow; the port receives a GetMoveOptionsResponse or an Exception.
        /// </summary>
        public PortSet<GetMoveOptionsResponse, Exception> GetMoveOptionsCcr(GetMoveOptions request)
        {
            var resultPort = new PortSet<GetMoveOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry(new GetMoveOptionsRequest(request),
                            resultPort,
                            GetMoveOptionsCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> GetMoveOptionsCcrInternal(GetMoveOptionsRequest request,
            PortSet<GetMoveOptionsResponse, Exception> resultPort)
        {
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginGetMoveOptions(request, callback, null),
                    serviceChannel.EndGetMoveOptions),
                delegate(GetMoveOptionsResponse1 result)
                {
                    // Unwraps GetMoveOptionsResponse1 to its inner body, or posts null when the
                    // wrapper is null.
                    resultPort.Post(result != null ? result.GetMoveOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion

#region Stop Method

        /// <summary>
        /// Same dispatch pattern; StopCcrInternal performs the exchange.
        /// </summary>
        public PortSet<StopResponse, Exception> StopCcr(Stop request)
        {
            var resultPort = new PortSet<StopResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry(new StopRequest(request),
                            resultPort,
                            StopCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> StopCcrInternal(StopRequest request,
            PortSet<StopResponse, Exception> resultPort)
        {
            // Fresh channel for each run, independent of any channel a concurrent Move is using.
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginStop(request, callback, null),
                    serviceChannel.EndStop),
                delegate(StopResponse1 result)
                {
                    resultPort.Post(result != null ? result.StopResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Only the failure handler sets this flag, so a successful Stop is never
                    // followed by Abort.
                    failed = true;
                });

            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion

#region GetStatus Method

        /// <summary>
        /// Same flow; the port receives a GetStatusResponse or an Exception.
        /// </summary>
        public PortSet<GetStatusResponse, Exception> GetStatusCcr(GetStatus request)
        {
            var resultPort = new PortSet<GetStatusResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry(new GetStatusRequest(request),
                            resultPort,
                            GetStatusCcrInternal,
                            DispatcherQueue);
                    }));
            return resultPort;
        }


        private IEnumerator<ITask> GetStatusCcrInternal(GetStatusRequest request,
            PortSet<GetStatusResponse, Exception> resultPort)
        {
            var serviceChannel = (ImagingPortChannel) ImagingPortChannelFactory.CreateChannel();
            var failed = false;

            // As in every iterator, exactly one of the two handlers below runs before execution
            // continues to the cleanup.
            yield return Arbiter.Choice(
                Arbiter.FromAsyncEndMethod(callback =>
                    serviceChannel.BeginGetStatus(request, callback, null),
                    serviceChannel.EndGetStatus),
                delegate(GetStatusResponse1 result)
                {
                    resultPort.Post(result != null ? result.GetStatusResponse : null);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // TryClose runs after both outcomes; Abort follows only for a failed call whose close
            // returned Closed.
            CloseStatus closeStatus = ((IClientChannel) serviceChannel).TryClose();
            if (closeStatus == CloseStatus.Closed && failed)
                ((IClientChannel) serviceChannel).Abort();
        }

#endregion
    }
}
