/*
 * Wraps the pull-point SOAP operations GetMessages, DestroyPullPoint and Notify, and, in a second
 * class, CreatePullPoint, as CCR port-based calls on a given dispatcher queue. Every public method
 * creates a result port and schedules a task that passes the request, the port and a matching
 * private iterator to CcrHelpers.InvokeWithRetry. It then returns the port, which later carries
 * either a response or an Exception. Each iterator opens a new channel from its class's single
 * factory, waits for the asynchronous Begin/End pair through Arbiter.Choice, posts the outcome,
 * closes the channel and throws if the call failed. Each class owns its own factory and closes it
 * in Dispose.
 */
using System;
using Microsoft.Ccr.Core;
using OnvifServicesSoap;
using OnvifServicesSoap.OnvifServiceReferencesSoap;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesSoap
{
    public class PullPointClientCcr : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call by either path, so later calls to Dispose skip the close.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Used only in the constructor to build the factory; later assignments have no effect on
        /// calls.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        public String ServiceAddress { get; set; }
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Created once in the constructor and shared by every operation of this instance; each
        /// call derives its own channel from it.
        /// </summary>
        private System.ServiceModel.ChannelFactory<PullPointChannel> PullPointChannelFactory { get; set; }


        /// <summary>
        /// The service address is the pull point's own endpoint; useWSAddressing defaults to false
        /// and is passed straight to the factory builder.
        /// </summary>
        public PullPointClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            PullPointChannelFactory = ONVIFCommunicationLayer.ServiceWrappers.ClientBuilder.BuildChannelFactory<PullPointChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The factory is closed only when disposing is true; on the finalizer path the managed
        /// factory is left untouched.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (PullPointChannelFactory != null)
                        PullPointChannelFactory.Close();


                }
            }
            m_disposed = true;
        }

        ~PullPointClientCcr()
        {
            Dispose(false);
        }
        #endregion


        #region GetMessages
        /// <summary>
        /// Returns the port immediately; the response or exception is posted once the scheduled
        /// iterator completes.
        /// </summary>
        public PortSet<GetMessagesResponse1, Exception> GetMessagesCcr(GetMessagesRequest request)
        {
            var resultPort = new PortSet<GetMessagesResponse1, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                delegate()
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, GetMessagesCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }
        /// <summary>
        /// The yield suspends this iterator until FromIAsyncResult posts either the EndGetMessages
        /// result or the exception it throws; Choice then runs the single matching handler.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetMessagesCcrInternal(GetMessagesRequest request, PortSet<GetMessagesResponse1, Exception> resultPort)
        {
            #region local function variables
            // A new channel on each run keeps a later run from reusing a channel faulted by an
            // earlier one.
            var serviceChannel = PullPointChannelFactory.CreateChannel();
            var failed = false;
            #endregion

            yield return Arbiter.Choice(
                //Begin call
                Arbiter.FromIAsyncResult(callback => ((PullPoint)serviceChannel).BeginGetMessages(request, callback, null), asyncResult => ((PullPoint)serviceChannel).EndGetMessages(asyncResult)),
                //Success
                delegate(GetMessagesResponse1 response)
                {
                    resultPort.Post(response);
                },
                //Failure
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Reached after either handler ran, so the channel is closed on success and on failure
            // before any throw.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            //failed at some point, throw exception to abort the retry loop.
            if (failed)
                throw new Exception("Failure in task.");
        }
        #endregion

        #region DestroyPullPoint
        /// <summary>
        /// Same pattern as GetMessagesCcr, for DestroyPullPoint.
        /// </summary>
        public PortSet<DestroyPullPointResponse1, Exception> DestroyPullPointCcr(DestroyPullPointRequest request)
        {
            var resultPort = new PortSet<DestroyPullPointResponse1, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                delegate()
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, DestroyPullPointCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }
        /// <summary>
        /// Like GetMessagesCcrInternal, it posts a failure to resultPort before throwing, so the
        /// caller still sees the exception when the task stops.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> DestroyPullPointCcrInternal(DestroyPullPointRequest request, PortSet<DestroyPullPointResponse1, Exception> resultPort)
        {
            #region local function variables
            var serviceChannel = PullPointChannelFactory.CreateChannel();
            var failed = false;
            #endregion

            yield return Arbiter.Choice(
                //Begin call
                Arbiter.FromIAsyncResult(callback => ((PullPoint)serviceChannel).BeginDestroyPullPoint(request, callback, null), asyncResult => ((PullPoint)serviceChannel).EndDestroyPullPoint(asyncResult)),
                //Success
                delegate(DestroyPullPointResponse1 response)
                {
                    resultPort.Post(response);
                },
                //Failure
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            //failed at some point, throw exception to abort the retry loop.
            if (failed)
                throw new Exception("Failure in task.");
        }
        #endregion

        #region Notify
        /// <summary>
        /// Notify has no response message, so success is signalled by an EmptyValue on the port
        /// rather than a response object.
        /// </summary>
        public PortSet<EmptyValue, Exception> NotifyCcr(Notify1 request)
        {
            var resultPort = new PortSet<EmptyValue, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                delegate()
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, NotifyCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }
        private System.Collections.Generic.IEnumerator<ITask> NotifyCcrInternal(Notify1 request, PortSet<EmptyValue, Exception> resultPort)
        {
            #region local function variables
            var serviceChannel = PullPointChannelFactory.CreateChannel();
            var failed = false;
            #endregion

            // The end delegate is EmptyValue.FromIAsyncResult rather than an End call on the
            // channel; the exception branch is still taken when the call fails.
            yield return Arbiter.Choice(
                //Begin call
                Arbiter.FromIAsyncResult(callback => ((PullPoint)serviceChannel).BeginNotify(request, callback, null), EmptyValue.FromIAsyncResult),
                //Success
                delegate(EmptyValue response)
                {
                    resultPort.Post(response);
                },
                //Failure
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            //failed at some point, throw exception to abort the retry loop.
            if (failed)
                throw new Exception("Failure in task.");
        }
        #endregion

    }

    /// <summary>
    /// Separate client for the CreatePullPoint operation, with its own factory, dispose state and
    /// lifetime, independent of PullPointClientCcr.
    /// </summary>
    public class CreatePullPointClientCcr : IDisposable
    {
        private bool m_disposed;

        public OnvifConnectParams ConnectParams { get; set; }
        public String ServiceAddress { get; set; }
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Typed on CreatePullPointChannel, but channels from it are cast to ICreatePullPoint to
        /// reach the asynchronous method pair.
        /// </summary>
        private System.ServiceModel.ChannelFactory<CreatePullPointChannel> CreatePullPointChannelFactory { get; set; }
        
        /// <summary>
        /// serviceAddress is the endpoint that creates pull points, not a pull point's own address;
        /// useWSAddressing defaults to false.
        /// </summary>
        public CreatePullPointClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            CreatePullPointChannelFactory = ONVIFCommunicationLayer.ServiceWrappers.ClientBuilder.BuildChannelFactory<CreatePullPointChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// As in the other clients, only an explicit Dispose closes the factory, and only the first
        /// time.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (CreatePullPointChannelFactory != null)
                        CreatePullPointChannelFactory.Close();

                }
            }
            m_disposed = true;
        }

        ~CreatePullPointClientCcr()
        {
            Dispose(false);
        }
        #endregion


        #region CreatePullPoint
        /// <summary>
        /// Returns the port at once; a CreatePullPointResponse1 or an Exception is posted to it
        /// later.
        /// </summary>
        public PortSet<CreatePullPointResponse1, Exception> CreatePullPointCcr(CreatePullPointRequest request)
        {
            var resultPort = new PortSet<CreatePullPointResponse1, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                delegate()
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, CreatePullPointCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }
        /// <summary>
        /// Same flow as the PullPoint iterators: one channel per run, one Choice handler per
        /// outcome, and the channel closed before a failure is rethrown.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> CreatePullPointCcrInternal(CreatePullPointRequest request, PortSet<CreatePullPointResponse1, Exception> resultPort)
        {
            #region local function variables
            var serviceChannel = CreatePullPointChannelFactory.CreateChannel();
            var failed = false;
            #endregion

            yield return Arbiter.Choice(
                //Begin call
                Arbiter.FromIAsyncResult(callback => ((ICreatePullPoint)serviceChannel).BeginCreatePullPoint(request, callback, null), asyncResult => ((ICreatePullPoint)serviceChannel).EndCreatePullPoint(asyncResult)),
                //Success
                delegate(CreatePullPointResponse1 response)
                {
                    resultPort.Post(response);
                },
                //Failure
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Closed after whichever handler ran and before the throw, so a failed run does not
            // leave the channel open.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            //failed at some point, throw exception to abort the retry loop.
            if (failed)
                throw new Exception("Failure in task.");
        }
        #endregion

       
    }
}
