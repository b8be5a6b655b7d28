using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using PelcoServicesSarix.PelcoServiceReferencesSarix;
using UnitDriverBase;
using CcrHelpers = UnitDriverBase.CcrHelpers;

namespace ZenlaTec.PelcoServiceReferencesSarix
{
    /// <summary>
    /// CCR client for the operations that are supported by the StreamDiscoveryPortType.
    /// </summary>
    public class StreamDiscoveryPortTypeClientCcr: System.IDisposable
    {
        #region Constructors
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dispatcherQueue">Dispatcher queue for scheduling CCR operations.</param>
        /// <param name="serviceAddress">Address of the service.</param>
        /// <param name="serviceBinding">Binding used to reach the service.</param>
        /// <param name="connectParams">Cridentials to use.</param>
        public StreamDiscoveryPortTypeClientCcr(DispatcherQueue dispatcherQueue, Uri serviceAddress, Binding serviceBinding, PelcoConnectParams connectParams)
        {
            DispatcherQueue = dispatcherQueue;
            // The factory is built once per client and shared by every call; each call opens its
            // own channel from it.
            StreamDiscoveryPortTypeChannelFactory = PelcoClientBuilder.BuildChannelFactory<StreamDiscoveryPortTypeChannel>(serviceBinding, serviceAddress, connectParams);
        }
        #endregion
        #region Public methods
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // Only an explicit Dispose closes the factory. The finalizer path skips it because
                // the factory may already have been finalized.
                if (disposing)
                {
                    if (StreamDiscoveryPortTypeChannelFactory != null)
                    {
                        StreamDiscoveryPortTypeChannelFactory.Close();
                    }
                }
            }
            // This is set on both paths, so any later Dispose call does nothing.
            m_disposed = true;
        }
    
    
        ~StreamDiscoveryPortTypeClientCcr()
        {
            Dispose(false);
        }
        
                 
        #endregion
        #region Public Operations
             
                
        /// <summary>
        /// Calls StreamQuery on the dispatcher queue, with retry.
        /// </summary>
        /// <param name="request">Request of StreamQuery (TC Client API style).</param>
        public PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryResponse, Exception> StreamQueryCcr(PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryRequest request)
        {
            PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryResponse, Exception> resultPort = new PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryResponse, Exception>(); 
            // The port is returned before the call runs. Callers must receive on it to get either
            // the response or the exception.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate()
            { return CcrHelpers.InvokeWithRetry<PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryRequest, PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryResponse>(request, resultPort, StreamQueryCcrInternal, DispatcherQueue); }));
            
            return resultPort;
            
        }
        #endregion
        #region Private operations

        /// <summary>
        /// Performs a single StreamQuery call.
        /// </summary>
        /// <param name="request">Request of StreamQuery (TC Client API style).</param>
        /// <param name="resultPort">Port that receives the response or the failure.</param>
        private IEnumerator<ITask> StreamQueryCcrInternal(PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryRequest request, PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.StreamQueryResponse, Exception> resultPort)
        {
            StreamDiscoveryPortTypeChannel serviceChannel = null;
            bool failed = false;
            IAsyncResult asyncResult = null;
            Port<IAsyncResult> asyncResultPort = new Port<IAsyncResult>();

            // This reads serviceChannel when it is invoked, not when it is created, so it must run
            // only after CreateChannel has assigned it.
            Action<AsyncCallback> beginOperation = delegate(AsyncCallback callback)
            {
                serviceChannel.BeginStreamQuery(request, callback, null);
            };
            Action<Exception> failureHandler = delegate(Exception failureException)
            {
                // send failure to port
                resultPort.Post(failureException);
                failed = true;
            };

            // start the call; the callback posts its result to asyncResultPort
            try
            {
                serviceChannel = StreamDiscoveryPortTypeChannelFactory.CreateChannel();
                beginOperation(asyncResultPort.Post);
            }
            catch (Exception exception)
            {
                failureHandler(exception);
            }
            // After a failed start nothing will ever reach asyncResultPort, so waiting on it would
            // suspend this iterator forever.
            if (failed)
            {
                CcrHelpers.SafeClose(serviceChannel);
                yield break;
            }

            // The receive is non-persistent: it takes exactly the one completion posted by the
            // callback, then resumes the iterator.
            yield return Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult result) { asyncResult = result; });

            // return either successful response or fault exception
            try
            {
                // End rethrows any fault or transport error from the call, and the catch posts it
                // to the port like a start failure.
                resultPort.Post(serviceChannel.EndStreamQuery(asyncResult));
            }
            catch (Exception exception)
            {
                failureHandler(exception);
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        #endregion
        #region Private attributes
        #pragma warning disable 0169
        private bool m_disposed;
        private DispatcherQueue DispatcherQueue { get; set; }  //for scheduling CCR operations
        private ChannelFactory<StreamDiscoveryPortTypeChannel> StreamDiscoveryPortTypeChannelFactory { get; set; }
        #pragma warning restore 0169
        #endregion
    }
}
