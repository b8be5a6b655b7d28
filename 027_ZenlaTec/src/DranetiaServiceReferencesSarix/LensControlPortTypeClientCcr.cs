namespace ZenlaTec.DranetiaServiceReferencesSarix {
    using System.Collections.Generic;
    using System.ServiceModel;
    using Microsoft.Ccr.Core;
    using DranetiaServicesSarix.DranetiaServiceReferencesSarix;
    using UnitDriverBase;


    /// <summary>
    /// Wraps the lens control service for CCR callers. One channel factory is built per instance
    /// and shared by every operation. Each operation creates its own channel and reports on a new
    /// PortSet, which receives either the typed response or an exception.
    /// </summary>
    public class LensControlPortTypeClientCcr : System.IDisposable
    {
        /// <summary>
        /// Set by the first completed Dispose, whether from Dispose() or the finalizer.
        /// </summary>
        bool m_disposed;

        /// <summary>
        /// CCR DQ that enqueues new CCR tasks
        /// </summary>
        DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Cached channel factory instance
        /// </summary>
        ChannelFactory<LensControlPortTypeChannel> LensControlPortTypeChannelFactory { get; set; }

        /// <summary>
        /// Constructs a client for posting CCR requests to this web service
        /// </summary>
        /// <param name="dispatcherQueue">CCR DQ that enqueues new CCR tasks</param>
        /// <param name="serviceAddress">address to construct the channel to</param>
        /// <param name="serviceBinding">binding to construct the channel with</param>
        /// <param name="connectParams">additional parameters for connecting to the device</param>
        public LensControlPortTypeClientCcr(DispatcherQueue dispatcherQueue, System.Uri serviceAddress,
                                              System.ServiceModel.Channels.Binding serviceBinding,
                                              DranetiaConnectParams connectParams)
        {
            // Stored as given. Every operation activates its work on this queue, so it must stay
            // usable for the client's lifetime.
            DispatcherQueue = dispatcherQueue;

            // Built once and cached. Operations only call CreateChannel on it, so the binding,
            // address and connect parameters are fixed for this client.
            LensControlPortTypeChannelFactory = DranetiaClientBuilder.BuildChannelFactory<LensControlPortTypeChannel>(
                                                    serviceBinding, serviceAddress, connectParams);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
            System.GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // Only an explicit Dispose closes the factory. On the finalizer path the factory
                // may already have been finalized, so it is left alone.
                if (disposing)
                {
                    // Dispose managed resources here
                    if (LensControlPortTypeChannelFactory != null)
                    {
                        // Close throws if the factory has faulted. The exception then leaves
                        // Dispose before the flag below is set, so a later Dispose calls Close
                        // again.
                        LensControlPortTypeChannelFactory.Close();
                    }
                }
            }
            // Set outside the check, so repeated calls do nothing more.
            m_disposed = true;
        }

        ~LensControlPortTypeClientCcr()
        {
            // Passes false so that no managed objects are touched from the finalizer thread.
            Dispose(false);
        }

        /// <summary>
        /// CCR port operation for calling AutoFocus() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<AutoFocusResponse, System.Exception> AutoFocusCcr(AutoFocusRequest request) {
            // A fresh port per call keeps the results of concurrent operations apart.
            PortSet<AutoFocusResponse, System.Exception> resultPort = new PortSet<AutoFocusResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AutoFocusCcrInternal, DispatcherQueue)));

            // The caller must receive on this port. Nothing is posted to it until the queued task
            // runs.
            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> AutoFocusCcrInternal(
            AutoFocusRequest request,
            PortSet<AutoFocusResponse, System.Exception> resultPort) {
            // Stays null if CreateChannel throws. The failed flag keeps it from being used.
            LensControlPortTypeChannel serviceChannel = null;
            // Checked after channel creation to decide whether the service call is made at all.
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                // Each call gets a new channel from the cached factory. Creation throws once
                // Dispose has closed the factory, and that exception is then posted below.
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                // The exception becomes the call's result, so the caller sees it on the port and
                // the task does not fault.
                resultPort.Post(channelCreationException);
                // With no channel, the iterator ends without yielding and nothing else is posted.
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                // The yield suspends the iterator until the Begin/End pair completes. Any
                // exception from the call goes to the trap handler below and is not thrown out of
                // the iterator.
                yield return Arbiter.FromAsyncCallback<AutoFocusResponse>(callback => serviceChannel.BeginAutoFocus(request, callback, null), serviceChannel.EndAutoFocus, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    // The caller receives the service or transport failure as the port's Exception
                    // item.
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling AutoIris() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<AutoIrisResponse, System.Exception> AutoIrisCcr(AutoIrisRequest request) {
            // Same pattern as AutoFocusCcr: fresh port, work queued on DispatcherQueue, port
            // returned before the call runs.
            PortSet<AutoIrisResponse, System.Exception> resultPort = new PortSet<AutoIrisResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AutoIrisCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> AutoIrisCcrInternal(
            AutoIrisRequest request,
            PortSet<AutoIrisResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A channel creation failure is posted and ends
            // the iterator; otherwise AutoIris exceptions are posted through the trap.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<AutoIrisResponse>(callback => serviceChannel.BeginAutoIris(request, callback, null), serviceChannel.EndAutoIris, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling Focus() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<FocusResponse, System.Exception> FocusCcr(FocusRequest request) {
            // Same pattern as AutoFocusCcr, for Focus.
            PortSet<FocusResponse, System.Exception> resultPort = new PortSet<FocusResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, FocusCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> FocusCcrInternal(
            FocusRequest request,
            PortSet<FocusResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. Creation and call failures both arrive on the
            // port as exceptions.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<FocusResponse>(callback => serviceChannel.BeginFocus(request, callback, null), serviceChannel.EndFocus, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling GetMag() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<GetMagResponse, System.Exception> GetMagCcr(GetMagRequest request) {
            // Same pattern as AutoFocusCcr, for GetMag.
            PortSet<GetMagResponse, System.Exception> resultPort = new PortSet<GetMagResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetMagCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> GetMagCcrInternal(
            GetMagRequest request,
            PortSet<GetMagResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means GetMag is never
            // sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<GetMagResponse>(callback => serviceChannel.BeginGetMag(request, callback, null), serviceChannel.EndGetMag, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling GetMaxAOV() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<GetMaxAOVResponse, System.Exception> GetMaxAOVCcr(GetMaxAOVRequest request) {
            // Same pattern as AutoFocusCcr, for GetMaxAOV.
            PortSet<GetMaxAOVResponse, System.Exception> resultPort = new PortSet<GetMaxAOVResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetMaxAOVCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> GetMaxAOVCcrInternal(
            GetMaxAOVRequest request,
            PortSet<GetMaxAOVResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means GetMaxAOV is
            // never sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<GetMaxAOVResponse>(callback => serviceChannel.BeginGetMaxAOV(request, callback, null), serviceChannel.EndGetMaxAOV, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling GetMaxDigitalMag() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<GetMaxDigitalMagResponse, System.Exception> GetMaxDigitalMagCcr(GetMaxDigitalMagRequest request) {
            // Same pattern as AutoFocusCcr, for GetMaxDigitalMag.
            PortSet<GetMaxDigitalMagResponse, System.Exception> resultPort = new PortSet<GetMaxDigitalMagResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetMaxDigitalMagCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> GetMaxDigitalMagCcrInternal(
            GetMaxDigitalMagRequest request,
            PortSet<GetMaxDigitalMagResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means GetMaxDigitalMag
            // is never sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<GetMaxDigitalMagResponse>(callback => serviceChannel.BeginGetMaxDigitalMag(request, callback, null), serviceChannel.EndGetMaxDigitalMag, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling GetMaxMag() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<GetMaxMagResponse, System.Exception> GetMaxMagCcr(GetMaxMagRequest request) {
            // Same pattern as AutoFocusCcr, for GetMaxMag.
            PortSet<GetMaxMagResponse, System.Exception> resultPort = new PortSet<GetMaxMagResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetMaxMagCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> GetMaxMagCcrInternal(
            GetMaxMagRequest request,
            PortSet<GetMaxMagResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means GetMaxMag is
            // never sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<GetMaxMagResponse>(callback => serviceChannel.BeginGetMaxMag(request, callback, null), serviceChannel.EndGetMaxMag, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling GetMaxOpticalMag() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<GetMaxOpticalMagResponse, System.Exception> GetMaxOpticalMagCcr(GetMaxOpticalMagRequest request) {
            // Same pattern as AutoFocusCcr, for GetMaxOpticalMag.
            PortSet<GetMaxOpticalMagResponse, System.Exception> resultPort = new PortSet<GetMaxOpticalMagResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetMaxOpticalMagCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> GetMaxOpticalMagCcrInternal(
            GetMaxOpticalMagRequest request,
            PortSet<GetMaxOpticalMagResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means GetMaxOpticalMag
            // is never sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<GetMaxOpticalMagResponse>(callback => serviceChannel.BeginGetMaxOpticalMag(request, callback, null), serviceChannel.EndGetMaxOpticalMag, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling Iris() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<IrisResponse, System.Exception> IrisCcr(IrisRequest request) {
            // Same pattern as AutoFocusCcr, for Iris.
            PortSet<IrisResponse, System.Exception> resultPort = new PortSet<IrisResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, IrisCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> IrisCcrInternal(
            IrisRequest request,
            PortSet<IrisResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means Iris is never
            // sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<IrisResponse>(callback => serviceChannel.BeginIris(request, callback, null), serviceChannel.EndIris, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling SetMag() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<SetMagResponse, System.Exception> SetMagCcr(SetMagRequest request) {
            // Same pattern as AutoFocusCcr, for SetMag.
            PortSet<SetMagResponse, System.Exception> resultPort = new PortSet<SetMagResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetMagCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> SetMagCcrInternal(
            SetMagRequest request,
            PortSet<SetMagResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means SetMag is never
            // sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<SetMagResponse>(callback => serviceChannel.BeginSetMag(request, callback, null), serviceChannel.EndSetMag, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling Stop() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<StopResponse, System.Exception> StopCcr(StopRequest request) {
            // Same pattern as AutoFocusCcr. Stop is queued on DispatcherQueue like any other
            // operation, so it runs only when the queue schedules it.
            PortSet<StopResponse, System.Exception> resultPort = new PortSet<StopResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, StopCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> StopCcrInternal(
            StopRequest request,
            PortSet<StopResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means Stop is never
            // sent and the caller gets only the exception.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<StopResponse>(callback => serviceChannel.BeginStop(request, callback, null), serviceChannel.EndStop, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }

        /// <summary>
        /// CCR port operation for calling Zoom() on the web service
        /// </summary>
        /// <param name="request">request message</param>
        /// <returns>port for indicating operation status</returns>
        public PortSet<ZoomResponse, System.Exception> ZoomCcr(ZoomRequest request) {
            // Same pattern as AutoFocusCcr, for Zoom.
            PortSet<ZoomResponse, System.Exception> resultPort = new PortSet<ZoomResponse, System.Exception>();

            // This activates a task on the CCR (DQ), so the call executes asynchronously.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, ZoomCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// CCR iterator that calls the service asynchronously
        /// </summary>
        /// <param name="request">request message</param>
        /// <param name="resultPort">port for indicating operation status</param>
        /// <returns>enumerator on a sequence of CCR tasks</returns>
        IEnumerator<ITask> ZoomCcrInternal(
            ZoomRequest request,
            PortSet<ZoomResponse, System.Exception> resultPort) {
            // Same steps as AutoFocusCcrInternal. A failed channel creation means Zoom is never
            // sent.
            LensControlPortTypeChannel serviceChannel = null;
            bool failed = false;

            // trap an error here and post to the return port, so the CCR doesn't log it
            try {
                serviceChannel = LensControlPortTypeChannelFactory.CreateChannel();
            } catch (System.Exception channelCreationException) {
                resultPort.Post(channelCreationException);
                failed = true;
            }

            // we'll post a CCR exception if the service back end threw one
            if (!failed) {
                yield return Arbiter.FromAsyncCallback<ZoomResponse>(callback => serviceChannel.BeginZoom(request, callback, null), serviceChannel.EndZoom, resultPort.Post, Arbiter.Trap<System.Exception>(delegate(System.Exception failureException) {
                    resultPort.Post(failureException);
                    failed = true;
                }));
                CcrHelpers.HandleCommunicationState(serviceChannel, failed);
            } // if
        }
    }
} // namespace
