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
    public class SubscriptionManagerClientCcr : IDisposable 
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
        private ChannelFactory<SubscriptionManagerChannel> SubscriptionManagerChannelFactory { get; set; }
            
        /// <summary>
        /// Constructor that takes the dispatcher queue, connect parameters, and a service address.
        /// </summary>
        /// <param name="dispatcherQueue"></param>
        /// <param name="connectParams"></param>
        /// <param name="serviceAddress"></param>
        /// <param name="useWSAddressing"></param>
        public SubscriptionManagerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, Boolean useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Renew and Unsubscribe both create their channels from this one factory, so closing
            // it in Dispose ends both operations.
            SubscriptionManagerChannelFactory = ONVIFCommunicationLayer.ServiceWrappers.ClientBuilder.BuildChannelFactory<SubscriptionManagerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Prevents the finalizer from running Dispose(false) again once the factory has been
            // closed.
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
                    if ( SubscriptionManagerChannelFactory != null ) { SubscriptionManagerChannelFactory.Close(); }
                }
            }

            // Set on both paths; the finalizer path never closes the factory, because that managed
            // object may already have been finalized.
            m_disposed = true;
        }

        /// <summary>
        /// destructor.
        /// </summary>
        ~SubscriptionManagerClientCcr()
        {
            Dispose(false);
        }

        /// <summary>
        /// CCR call backed service operation.
        /// </summary>
        /// <param name="request"></param>
        public PortSet <RenewResponse1, Exception> RenewCcr( RenewRequest request )
        {
            PortSet<RenewResponse1, Exception> resultPort = new PortSet<RenewResponse1, Exception>();
            Arbiter.Activate(
            DispatcherQueue,
            new ITask[]
            {
            new SafeIterativeTask(
               delegate()
              {
                   return InvokeWithRetry<RenewRequest, RenewResponse1>(request, resultPort, RenewCcrInternal, DispatcherQueue);
              })
            });
            // Returned before the queued task runs; the RenewResponse1 or an Exception is posted
            // to it later.
            return resultPort;
        }

       /// <summary>
        /// CCR iterated service operation. It does not have to be invoked directly.It is used by RenewCcr to mask
        /// failed async CCR operations.
        /// </summary>
        /// <param name="request">Only request object is expected.</param>
        /// <param name="resultPort">Result port is expected becauese CCR iterator cannot return values. </param>
        /// <returns>CCR Iterator</returns>
        private IEnumerator<ITask> RenewCcrInternal( RenewRequest request, PortSet<RenewResponse1, Exception> resultPort )
        {
            // Each invocation opens a new channel from the shared factory rather than reusing one
            // from an earlier attempt.
            SubscriptionManagerChannel serviceChannel = SubscriptionManagerChannelFactory.CreateChannel();

            Boolean failed = false;

            IAsyncResult asyncResult = null;

            PortSet<IAsyncResult, Exception> beginPort = new PortSet<IAsyncResult, Exception>();

            try
            {
                // A synchronous throw from BeginRenew is posted to beginPort, so the Choice below
                // handles it like an asynchronous failure.
                serviceChannel.BeginRenew(request, delegate( IAsyncResult ar ) { beginPort.Post( ar ); }, null);
            }
            catch ( Exception beginException )
            {
                beginPort.Post( beginException );
            }

            // Waits for exactly one message on beginPort: the completed IAsyncResult or an
            // exception.
            yield return Arbiter.Choice(
                beginPort,
                    delegate( IAsyncResult ar ) { asyncResult = ar; },
                        delegate( Exception failureException )
                            {
                                resultPort.Post( failureException );
                                // Keeps EndRenew from running with a null asyncResult.
                                failed = true;
                            }
             );

             if ( failed == false )
             {

                try
                {
                    // The callback fires only after the call has completed, so EndRenew does not
                    // block; faults it rethrows go to resultPort rather than out of the iterator.
                    resultPort.Post( serviceChannel.EndRenew( asyncResult ) );
                }
                catch ( Exception endException )
                {
                    resultPort.Post( endException );
                }

             }

            // The result has been posted, so this attempt's channel is no longer needed.
            CcrServiceHelpers.CloseServiceChannel( serviceChannel );

            yield break;
        }
        /// <summary>
        /// CCR call backed service operation.
        /// </summary>
        /// <param name="request"></param>
        public PortSet <UnsubscribeResponse1, Exception> UnsubscribeCcr( UnsubscribeRequest request )
        {
            PortSet<UnsubscribeResponse1, Exception> resultPort = new PortSet<UnsubscribeResponse1, Exception>();
            Arbiter.Activate(
            DispatcherQueue,
            new ITask[]
            {
            new SafeIterativeTask(
               delegate()
              {
                   return InvokeWithRetry<UnsubscribeRequest, UnsubscribeResponse1>(request, resultPort, UnsubscribeCcrInternal, DispatcherQueue);
              })
            });
            // Returned immediately; the UnsubscribeResponse1 or an Exception arrives on it once
            // the queued task has run.
            return resultPort;
        }

       /// <summary>
        /// CCR iterated service operation. It does not have to be invoked directly.It is used by UnsubscribeCcr to mask
        /// failed async CCR operations.
        /// </summary>
        /// <param name="request">Only request object is expected.</param>
        /// <param name="resultPort">Result port is expected becauese CCR iterator cannot return values. </param>
        /// <returns>CCR Iterator</returns>
        private IEnumerator<ITask> UnsubscribeCcrInternal( UnsubscribeRequest request, PortSet<UnsubscribeResponse1, Exception> resultPort )
        {
            SubscriptionManagerChannel serviceChannel = SubscriptionManagerChannelFactory.CreateChannel();

            Boolean failed = false;

            IAsyncResult asyncResult = null;

            PortSet<IAsyncResult, Exception> beginPort = new PortSet<IAsyncResult, Exception>();

            try
            {
                // Synchronous failures from BeginUnsubscribe reach the Choice below through
                // beginPort, the same path as asynchronous ones.
                serviceChannel.BeginUnsubscribe(request, delegate( IAsyncResult ar ) { beginPort.Post( ar ); }, null);
            }
            catch ( Exception beginException )
            {
                beginPort.Post( beginException );
            }

            yield return Arbiter.Choice(
                beginPort,
                    delegate( IAsyncResult ar ) { asyncResult = ar; },
                        delegate( Exception failureException )
                            {
                                resultPort.Post( failureException );
                                // Skips EndUnsubscribe, because asyncResult was never assigned on
                                // this path.
                                failed = true;
                            }
             );

             if ( failed == false )
             {

                try
                {
                    // Any fault rethrown by EndUnsubscribe is posted as an Exception, so
                    // resultPort receives exactly one message per attempt either way.
                    resultPort.Post( serviceChannel.EndUnsubscribe( asyncResult ) );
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
