using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Diagnostics;
using System.Runtime.Serialization.Diagnostics;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.MsmqIntegration;
using System.ServiceModel.PeerResolvers;

using Microsoft.Ccr.Core;

using UnitDriverBase;

namespace ONVIFCommunicationLayer.Event
{
    // Custom non-generated code
    public class PullPointSubscriptionClientCcr : IDisposable
    {
        #region Protected, Private Members

        // Handle for tracking disposal state
        private bool m_disposed;

        // ConnectParams object needed for communication
        public OnvifConnectParams ConnectParams { get; set; }

        // Service address to use for communication
        public string ServiceAddress { get; set; }

        // Custom timeout on all operations for this client
        public TimeSpan OperationTimeout { get; set; }

        // DispatcherQueue for CCR work
        private DispatcherQueue DispatcherQueue { get; set; }

        // Channel factory used to generate channels created in this client
        private ChannelFactory<OnvifServicesLatest.Event.PullPointSubscriptionChannel> PullPointSubscriptionChannelFactory { get; set; }

        #endregion
        #region Public Constructors


        /// <summary>
        /// Built like EventPortTypeClientCcr, but the factory produces PullPointSubscription
        /// channels for the given address. OperationTimeout starts at TimeSpan.Zero.
        /// </summary>
        public PullPointSubscriptionClientCcr(
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string serviceAddress,
            ServiceWrappers.ICustomHeaderElements customHeaderElements,
            bool useWSAddressing = false)
        {
            OperationTimeout = TimeSpan.Zero;
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The factory is built once, from the values assigned just above. Later changes to
            // ConnectParams or ServiceAddress do not reach it.
            PullPointSubscriptionChannelFactory = ServiceWrappers.ClientBuilder.BuildChannelFactory<OnvifServicesLatest.Event.PullPointSubscriptionChannel>(ConnectParams, ServiceAddress, customHeaderElements, useWSAddressing);
        }

        #endregion Public Constructors

        #region Protected, Private Methods

        #region Disposable members

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.m_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    if (PullPointSubscriptionChannelFactory != null)
                    {
                        // The factory is closed only on the disposing path, because a finalizer
                        // must not touch other managed objects. m_disposed makes a second Dispose
                        // call do nothing.
                        PullPointSubscriptionChannelFactory.Close();
                    }

                    

                }

                // Call the appropriate methods to clean up
                // unmanaged resources here.
                // If disposing is false,
                // only the following code is executed.



                // Note disposing has been done.
                m_disposed = true;

            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~PullPointSubscriptionClientCcr()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(disposing=false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion Disposable members


        #region Operations

        // CCRified version of PullMessages, called once without the retry wrapper
        public PortSet<OnvifServicesLatest.Event.PullMessagesResponse, Exception> PullMessagesCcr(
            OnvifServicesLatest.Event.PullMessages request)
        {
            var resultPort = new PortSet<OnvifServicesLatest.Event.PullMessagesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask
                (() =>
                    {
                        // The iterator is activated directly, not through
                        // CcrHelpers.InvokeWithRetry, so there is exactly one attempt. Whatever
                        // that single call produces, response or exception, is what the caller
                        // receives on the port.
                        return PullMessagesCcrInternal(
                                new OnvifServicesLatest.Event.PullMessagesRequest(request),
                                resultPort
                            );
                    }
                )
            );
            return resultPort;
        }

        // Internal call for CCR PullMessages
        private IEnumerator<ITask> PullMessagesCcrInternal(
            OnvifServicesLatest.Event.PullMessagesRequest request,
            PortSet<OnvifServicesLatest.Event.PullMessagesResponse, Exception> resultPort)
        {
            // One channel per call, created here and passed to ProcessCommunicationResult below.
            var serviceChannel = PullPointSubscriptionChannelFactory.CreateChannel();
            bool failed = false;

            // The yield suspends the iterator until the invoke completes. Only then is the channel
            // handed on below.
            yield return serviceChannel.CcrInvoke<OnvifServicesLatest.Event.PullMessagesRequest, OnvifServicesLatest.Event.PullMessagesResponse1, OnvifServicesLatest.Event.PullPointSubscription>(
                delegate(AsyncCallback callback)
                {
                    serviceChannel.BeginPullMessages(
                        request,
                        callback,
                        null
                    );

                },
                delegate(OnvifServicesLatest.Event.PullMessagesResponse1 result)
                {
                    // A null wrapper is posted as a null response on the success side, so
                    // receivers must allow null messages.
                    resultPort.Post(result == null ? null : result.PullMessagesResponse);
                },
                delegate(Exception failureException)
                {
                    // Posted before the flag is set, in the same handler, so the flag is true only
                    // when an exception reached the port.
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // Runs on both the success and the failure path, with the flag telling which one
            // occurred.
            CcrServiceHelpers.ProcessCommunicationResult<PullPointSubscriptionClientCcr>(serviceChannel, failed);

        }

        // CCRified version of SetSynchronizationPoint
        public PortSet<OnvifServicesLatest.Event.SetSynchronizationPointResponse, Exception> SetSynchronizationPointCcr(
            OnvifServicesLatest.Event.SetSynchronizationPoint request)
        {
            var resultPort = new PortSet<OnvifServicesLatest.Event.SetSynchronizationPointResponse, Exception>();
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask
                (() =>
                    {
                        // Unlike PullMessagesCcr, this operation goes through
                        // CcrHelpers.InvokeWithRetry with the queue and the same result port.
                        return CcrHelpers.InvokeWithRetry<OnvifServicesLatest.Event.SetSynchronizationPointRequest, OnvifServicesLatest.Event.SetSynchronizationPointResponse>
                            (
                                new OnvifServicesLatest.Event.SetSynchronizationPointRequest(request),
                                resultPort,
                                SetSynchronizationPointCcrInternal,
                                DispatcherQueue
                            );
                    }
                )
            );
            return resultPort;
        }

        // Internal call for the retry wrapper for CCR SetSynchronizationPoint
        private IEnumerator<ITask> SetSynchronizationPointCcrInternal(
            OnvifServicesLatest.Event.SetSynchronizationPointRequest request,
            PortSet<OnvifServicesLatest.Event.SetSynchronizationPointResponse, Exception> resultPort)
        {
            // A new channel per run, so no run reuses the channel of an earlier run.
            var serviceChannel = PullPointSubscriptionChannelFactory.CreateChannel();
            bool failed = false;

            yield return serviceChannel.CcrInvoke<OnvifServicesLatest.Event.SetSynchronizationPointRequest, OnvifServicesLatest.Event.SetSynchronizationPointResponse1, OnvifServicesLatest.Event.PullPointSubscription>(
                delegate(AsyncCallback callback)
                {
                    serviceChannel.BeginSetSynchronizationPoint(
                        request,
                        callback,
                        null
                    );

                },
                delegate(OnvifServicesLatest.Event.SetSynchronizationPointResponse1 result)
                {
                    // A null wrapper becomes a null response, not an exception.
                    resultPort.Post(result == null ? null : result.SetSynchronizationPointResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // Runs on both outcomes, after the yielded invoke, with the flag set by the failure
            // handler.
            CcrServiceHelpers.ProcessCommunicationResult<PullPointSubscriptionClientCcr>(serviceChannel, failed);

        }

        #endregion Operations
        #endregion Protected, Private Methods
    }
}
