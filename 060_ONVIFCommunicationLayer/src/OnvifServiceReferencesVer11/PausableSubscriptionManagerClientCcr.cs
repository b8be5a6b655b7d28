#pragma warning disable CA2007
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.OnvifData;
using ONVIFCommunicationLayer.OnvifDiscovery;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    /// <summary>
    ///     CCR async wrapper around .NET WCF service client PausableSubscriptionManagerClient.
    /// </summary>
    public class PausableSubscriptionManagerClientCcr : IDisposable
    {
        #region Properties

        /// <summary>
        ///     Properties passed to OnvifConnect constructor to set epr-address and uri-address.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }

        /// <summary>
        ///     Address of a device service.
        ///     This property is used as:
        ///         "to" address in EPR for WCF calls,
        ///         "UriAddress" for creating a channel factory endpoint.
        /// </summary>
        public string ServiceAddress { get; set; }

        /// <summary>
        ///     A DispatcherQueue instance that will be used to invoke callback functions in wrapper methods.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        ///     WCF ChannelFactory instance with a settings for a given WCF service (binding, service address).
        /// </summary>
        private ChannelFactory<PausableSubscriptionManagerChannel> PausableSubscriptionManagerChannelFactory { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        ///     CCR wrapper around .NET WCF service client class. Constructor does not take TimeSpan timeout
        ///     param, please set timeout within WCF binding config.
        /// </summary>
        /// <param name="dispatcherQueue">DispatcherQueue instance that will be used in CCR wrapper methods.</param>
        /// <param name="connectParams">
        ///     Additional connection params, which are used to build the channel factory.
        /// </param>
        /// <param name="serviceAddress">
        ///     Device service address .e.g: http://127.0.0.1:80/onvif/device_service.
        /// </param>
        /// <param name="useWSAddressing">
        ///     For Axis M1011 use WSAddressingAug2004.
        /// </param>
        public PausableSubscriptionManagerClientCcr(DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string serviceAddress,
            bool useWSAddressing = false)
        {
            // Set a Dispatcher Queue that is used to
            // execute async calls
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The factory is built only once, here. Later changes to ServiceAddress or
            // ConnectParams do not move the endpoint, but ConnectParams.ConnectTimeout is read
            // again on every call.
            PausableSubscriptionManagerChannelFactory =
                ClientBuilder.BuildChannelFactory<PausableSubscriptionManagerChannel>(ConnectParams, ServiceAddress,
                    useWSAddressing);
        }

        #endregion

        #region Dispose

        /// <summary>
        ///     Class instance can be disposed only once.
        ///     This flag is used to check, if the instance has already been disposed.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        ///     Dispose method of PausableSubscriptionManagerClientCcr closes the WCF channel factory.
        /// </summary>
        public void Dispose()
        {
            //Dispose the class very gracefully as in CA1063
            Dispose(true);
            // After an explicit Dispose the finalizer has nothing left to do, so it is kept from
            // running.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     Private dispose method of PausableSubscriptionManagerClientCcr.
        /// </summary>
        /// <param name="disposing">Indicator whether dispose was called from IDisposable or finalyzed to clean up.</param>
        private void Dispose(bool disposing)
        {
            //Only dispose disposable class objects once. Do not bother throwing exceptions if
            //this code does not execute because this is a private method.
            if (!m_disposed)
            {
                // On the finalizer path the factory is left alone, because another managed object
                // may already have been finalized and must not be touched there.
                if (disposing)
                {
                    // Skips closing when no factory was assigned.
                    if (PausableSubscriptionManagerChannelFactory != null)
                        PausableSubscriptionManagerChannelFactory.Close();
                }
            }

            // Set whether or not work was done, so a second Dispose call or a later finalizer run
            // does nothing.
            m_disposed = true;
        }

        /// <summary>
        ///     PausableSubscriptionManagerClientCcr destructor.
        /// </summary>
        ~PausableSubscriptionManagerClientCcr()
        {
            //Dispose public and protected objects
            Dispose(false);
        }

        #endregion

        #region PausableSubscriptionManager

        #region PausableSubscriptionManager.Renew

        /// <summary>
        ///     CCR wrapper for the Renew call.
        /// </summary>
        /// <param name="request">OnvifServicesVer11.OnvifServiceReferencesVer11.RenewRequest class instance.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.RenewResponse1, Exception> RenewCcr(
            OnvifServicesVer11.OnvifServiceReferencesVer11.RenewRequest request)
        {
            // The port is created before the task is queued and returned at once. The caller must
            // receive on it to get either the response or an Exception.
            var resultPort = new PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.RenewResponse1, Exception>();

            // The request is queued to the dispatcher and not run on the caller's thread.
            // RenewCcrInternal is passed to InvokeWithRetry as the body that is run for each
            // attempt with the same request and result port.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                        CcrHelpers
                            .InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.RenewRequest,
                                OnvifServicesVer11.OnvifServiceReferencesVer11.RenewResponse1>(
                                request,
                                resultPort,
                                RenewCcrInternal,
                                DispatcherQueue)));
            // Returns before the call has started; no result has been posted yet.
            return resultPort;
        }

        /// <summary>
        ///     Async wrapper that opens a service channel and calls Renew async method.
        ///     Results of the service are routed to the response port.
        /// </summary>
        /// <param name="request">
        ///     OnvifServicesVer11.OnvifServiceReferencesVer11.RenewRequest class instance.
        /// </param>
        /// <param name="resultPort">
        ///     PortSet of RenewResponse and Exception where the result is to be sent.
        /// </param>
        /// <returns>IEnumerator of ITask.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private IEnumerator<ITask> RenewCcrInternal(OnvifServicesVer11.OnvifServiceReferencesVer11.RenewRequest request,
            PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.RenewResponse1, Exception> resultPort)
        {
            // Written by whichever Choice branch runs. It is read only after the yield, once that
            // branch's handler has finished.
            var failed = false;
            // A new channel is created for every attempt, because a channel that has been aborted
            // or closed cannot be used again. The shared factory stays open until Dispose.
            var serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            // The WCF completion callback only posts the IAsyncResult. EndRenew then runs in the
            // CCR handler below on the dispatcher queue, not on the WCF I/O thread.
            serviceChannel.BeginRenew(request, asyncResultPort.Post, null);

            // Choice runs exactly one branch, the first port to receive a message: either the
            // service completes or the timeout fires. Once the choice is made, a later message on
            // the other port is not handled by this task.
            yield return Arbiter.Choice(
                Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult asyncResult)
                {
                    try
                    {
                        // EndRenew rethrows any fault or communication error raised by the call,
                        // so a failed service call ends up in the catch below and not in the
                        // response branch.
                        resultPort.Post(serviceChannel.EndRenew(asyncResult));
                    }
                    catch (Exception failureException)
                    {
                        // Every outcome, success, error or timeout, posts exactly one message to
                        // resultPort.
                        resultPort.Post(failureException);
                        failed = true;
                    }
                }),
                Arbiter.Receive(false,
                    ConnectInitializer.TimeOutPort(DispatcherQueue, ConnectParams.ConnectTimeout, "Renew timed out."),
                    delegate(Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }));
            // abort the channel on failure, close it otherwise
            if (failed)
            {
                // A faulted channel throws on Close, and after a timeout Close would wait for the
                // call that is still outstanding. Abort drops the channel at once.
                serviceChannel.Abort();
            }
            else
            {
                // Close is used only after a successful EndRenew, so the channel is not faulted at
                // this point.
                serviceChannel.Close();
            }
        }

        #endregion

        #region PausableSubscriptionManager.Unsubscribe

        /// <summary>
        ///     CCR wrapper for the Unsubscribe call.
        /// </summary>
        /// <param name="request">OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeRequest class instance.</param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeResponse1, Exception> UnsubscribeCcr(
            OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeRequest request)
        {
            // Same pattern as RenewCcr: the port is returned before the Unsubscribe call starts.
            var resultPort =
                new PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeResponse1, Exception>();

            // UnsubscribeCcrInternal is the body run for each attempt.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                        CcrHelpers
                            .InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeRequest,
                                OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeResponse1>(
                                request,
                                resultPort,
                                UnsubscribeCcrInternal,
                                DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        ///     Async wrapper that opens a service channel and calls Unsubscribe async method.
        ///     Results of the service are routed to the response port.
        /// </summary>
        /// <param name="request">
        ///     OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeRequest class instance.
        /// </param>
        /// <param name="resultPort">
        ///     PortSet of UnsubscribeResponse and Exception where the result is to be sent.
        /// </param>
        /// <returns>IEnumerator of ITask.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private IEnumerator<ITask> UnsubscribeCcrInternal(
            OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeRequest request,
            PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.UnsubscribeResponse1, Exception> resultPort)
        {
            // Set only by the branch that failed, and read after the Choice has finished.
            var failed = false;
            // A new channel is created for every attempt, for the same reason as in Renew.
            var serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            serviceChannel.BeginUnsubscribe(request, asyncResultPort.Post, null);

            // Only one branch runs: the first of completion or timeout.
            yield return Arbiter.Choice(
                Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult asyncResult)
                {
                    try
                    {
                        // A service fault is rethrown by EndUnsubscribe and sent to the Exception
                        // branch.
                        resultPort.Post(serviceChannel.EndUnsubscribe(asyncResult));
                    }
                    catch (Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
                }),
                Arbiter.Receive(false,
                    ConnectInitializer.TimeOutPort(DispatcherQueue, ConnectParams.ConnectTimeout,
                        "Unsubscribe timed out."),
                    delegate(Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }));
            // abort the channel on failure, close it otherwise
            if (failed)
            {
                // Abort, not Close, after an error or timeout. Close would throw on a faulted
                // channel or wait for the outstanding call.
                serviceChannel.Abort();
            }
            else
            {
                serviceChannel.Close();
            }
        }

        #endregion

        #region PausableSubscriptionManager.PauseSubscription

        /// <summary>
        ///     CCR wrapper for the PauseSubscription call.
        /// </summary>
        /// <param name="request">
        ///     OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionRequest class instance.
        /// </param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionResponse1, Exception>
            PauseSubscriptionCcr(
                OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionRequest request)
        {
            // Same pattern as RenewCcr: the port is returned before PauseSubscription starts.
            var resultPort =
                new PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionResponse1, Exception>();

            // PauseSubscriptionCcrInternal is the body run for each attempt.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                        CcrHelpers
                            .InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionRequest,
                                OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionResponse1>(
                                request,
                                resultPort,
                                PauseSubscriptionCcrInternal,
                                DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        ///     Async wrapper that opens a service channel and calls PauseSubscription async method.
        ///     Results of the service are routed to the response port.
        /// </summary>
        /// <param name="request">
        ///     OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionRequest class instance.
        /// </param>
        /// <param name="resultPort">
        ///     PortSet of PauseSubscriptionResponse and Exception where the result is to be sent.
        /// </param>
        /// <returns>IEnumerator of ITask.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private IEnumerator<ITask> PauseSubscriptionCcrInternal(
            OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionRequest request,
            PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.PauseSubscriptionResponse1, Exception> resultPort)
        {
            // Set only by the branch that failed, and read after the Choice has finished.
            var failed = false;
            // A new channel is created for every attempt, because an aborted channel cannot be
            // reused.
            var serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            serviceChannel.BeginPauseSubscription(request, asyncResultPort.Post, null);

            // Only one branch runs: the first of completion or timeout.
            yield return Arbiter.Choice(
                Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult asyncResult)
                {
                    try
                    {
                        // A service fault is rethrown by EndPauseSubscription and sent to the
                        // Exception branch.
                        resultPort.Post(serviceChannel.EndPauseSubscription(asyncResult));
                    }
                    catch (Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
                }),
                Arbiter.Receive(false,
                    ConnectInitializer.TimeOutPort(DispatcherQueue, ConnectParams.ConnectTimeout,
                        "PauseSubscription timed out."),
                    delegate(Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }));
            // abort the channel on failure, close it otherwise
            if (failed)
            {
                // Abort after an error or timeout, for the same reason as in Renew.
                serviceChannel.Abort();
            }
            else
            {
                serviceChannel.Close();
            }
        }

        #endregion

        #region PausableSubscriptionManager.ResumeSubscription

        /// <summary>
        ///     CCR wrapper for the ResumeSubscription call.
        /// </summary>
        /// <param name="request">
        ///     OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionRequest class instance.
        /// </param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionResponse1, Exception>
            ResumeSubscriptionCcr(
                OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionRequest request)
        {
            // Same pattern as RenewCcr: the port is returned before ResumeSubscription starts.
            var resultPort =
                new
                    PortSet
                    <OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionResponse1, Exception>();

            // ResumeSubscriptionCcrInternal is the body run for each attempt.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                        CcrHelpers
                            .InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionRequest,
                                OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionResponse1>(
                                request,
                                resultPort,
                                ResumeSubscriptionCcrInternal,
                                DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        ///     Async wrapper that opens a service channel and calls ResumeSubscription async method.
        ///     Results of the service are routed to the response port.
        /// </summary>
        /// <param name="request">
        ///     OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionRequest class instance.
        /// </param>
        /// <param name="resultPort">
        ///     PortSet of ResumeSubscriptionResponse and Exception where the result is to be sent.
        /// </param>
        /// <returns>IEnumerator of ITask.</returns>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private IEnumerator<ITask> ResumeSubscriptionCcrInternal(
            OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionRequest request,
            PortSet<OnvifServicesVer11.OnvifServiceReferencesVer11.ResumeSubscriptionResponse1, Exception> resultPort)
        {
            // Set only by the branch that failed, and read after the Choice has finished.
            var failed = false;
            // A new channel is created for every attempt, because an aborted channel cannot be
            // reused.
            var serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            serviceChannel.BeginResumeSubscription(request, asyncResultPort.Post, null);

            // Only one branch runs: the first of completion or timeout.
            yield return Arbiter.Choice(
                Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult asyncResult)
                {
                    try
                    {
                        // A service fault is rethrown by EndResumeSubscription and sent to the
                        // Exception branch.
                        resultPort.Post(serviceChannel.EndResumeSubscription(asyncResult));
                    }
                    catch (Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
                }),
                Arbiter.Receive(false,
                    ConnectInitializer.TimeOutPort(DispatcherQueue, ConnectParams.ConnectTimeout,
                        "ResumeSubscription timed out."),
                    delegate(Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }));
            // abort the channel on failure, close it otherwise
            if (failed)
            {
                // Abort after an error or timeout, for the same reason as in Renew.
                serviceChannel.Abort();
            }
            else
            {
                serviceChannel.Close();
            }
        }

        #endregion

        #endregion
    }
}
