namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    using Microsoft.Ccr.Core;
    using OnvifServicesVer11.OnvifServiceReferencesVer11;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Security.Cryptography.X509Certificates;
    using UnitDriverBase;
    using static UnitDriverBase.CcrHelpers;
    
    /// <summary>
    /// Supports CCR Operations
    /// </summary>
    public class CreatePullPointClientCcr : IDisposable 
    {
        /// <summary>
        /// Member that let's me know if Dispose(Boolean) has already been called.
        /// </summary>
        private Boolean m_disposed;
    
        /// <summary>
        /// Connection Parameters
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }

        /// <summary>
        /// Service Address
        /// </summary>
        public String ServiceAddress { get; set;  }
    
        /// <summary>
        /// Dispatcher Queue
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Channel Factory
        /// </summary>
        private ChannelFactory<CreatePullPointChannel> CreatePullPointChannelFactory { get; set; }
            
        /// <summary>
        /// Constructor that takes the dispatcher queue, connect parameters, and a service address.
        /// </summary>
        /// <param name="dispatcherQueue"></param>
        /// <param name="connectParams"></param>
        /// <param name="serviceAddress"></param>
        /// <param name="useWSAddressing"></param>
        public CreatePullPointClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, Boolean useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Closing this factory in Dispose ends all later calls, since every invocation creates
            // its channel from it.
            CreatePullPointChannelFactory = ONVIFCommunicationLayer.ServiceWrappers.ClientBuilder.BuildChannelFactory<CreatePullPointChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing = true, the method has been called directly or indirectly by a user's code. Managed and unmanaged resources can be disposed.
        /// If disposing = false, the method has been called by the runtime from inside the finalizer and you should not reference other objects.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(Boolean disposing)
        {
            if (!this.m_disposed)
            {
                if (disposing)
                {
                    if ( CreatePullPointChannelFactory != null ) { CreatePullPointChannelFactory.Close(); }
                }
            }

            // Set even on the finalizer path, where the factory is not closed because it is a
            // managed object that may already have been finalized.
            m_disposed = true;
        }

        /// <summary>
        /// destructor.
        /// </summary>
        ~CreatePullPointClientCcr()
        {
            Dispose(false);
        }

        /// <summary>
        /// CCR call backed service operation.
        /// </summary>
        /// <param name="request"></param>
        public PortSet <CreatePullPointResponse1, Exception> CreatePullPointCcr( CreatePullPointRequest request )
        {
            PortSet<CreatePullPointResponse1, Exception> resultPort = new PortSet<CreatePullPointResponse1, Exception>();
            Arbiter.Activate(
            DispatcherQueue,
            new ITask[]
            {
            new SafeIterativeTask(
               delegate()
              {
                   return InvokeWithRetry<CreatePullPointRequest, CreatePullPointResponse1>(request, resultPort, CreatePullPointCcrInternal, DispatcherQueue);
              })
            });
            // Returned at once, before the queued task runs; the response or an Exception arrives
            // on it later.
            return resultPort;
        }

       /// <summary>
        /// CCR iterated service operation. It does not have to be invoked directly.It is used by CreatePullPointCcr to mask
        /// failed async CCR operations.
        /// </summary>
        /// <param name="request">Only request object is expected.</param>
        /// <param name="resultPort">Result port is expected becauese CCR iterator cannot return values. </param>
        /// <returns>CCR Iterator</returns>
        private IEnumerator<ITask> CreatePullPointCcrInternal( CreatePullPointRequest request, PortSet<CreatePullPointResponse1, Exception> resultPort )
        {
            // A fresh channel per invocation, all built from the one factory created in the
            // constructor.
            CreatePullPointChannel serviceChannel = CreatePullPointChannelFactory.CreateChannel();

            Boolean failed = false;

            IAsyncResult asyncResult = null;

            PortSet<IAsyncResult, Exception> beginPort = new PortSet<IAsyncResult, Exception>();

            try
            {
                // BeginCreatePullPoint can throw before any callback runs; posting that exception
                // to beginPort lets the Choice below treat a synchronous failure the same as an
                // asynchronous one.
                serviceChannel.BeginCreatePullPoint(request, delegate( IAsyncResult ar ) { beginPort.Post( ar ); }, null);
            }
            catch ( Exception beginException )
            {
                beginPort.Post( beginException );
            }

            // Suspends this iterator until beginPort holds exactly one message: the completed
            // IAsyncResult or an exception.
            yield return Arbiter.Choice(
                beginPort,
                    delegate( IAsyncResult ar ) { asyncResult = ar; },
                        delegate( Exception failureException )
                            {
                                resultPort.Post( failureException );
                                // Skips EndCreatePullPoint, since asyncResult is still null on
                                // this path.
                                failed = true;
                            }
             );

             if ( failed == false )
             {

                try
                {
                    // The callback fires only once the call has completed, so End returns without
                    // waiting; service faults it rethrows are posted to resultPort instead of
                    // escaping the iterator.
                    resultPort.Post( serviceChannel.EndCreatePullPoint( asyncResult ) );
                }
                catch ( Exception endException )
                {
                    resultPort.Post( endException );
                }

             }

            CcrServiceHelpers.CloseServiceChannel( serviceChannel );

            yield break;
        }

    }
}
