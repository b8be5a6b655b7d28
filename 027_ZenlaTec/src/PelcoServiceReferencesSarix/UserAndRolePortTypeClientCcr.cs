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
    /// CCR client for the operations that are supported by the UserAndRolePortType.
    /// </summary>
    public class UserAndRolePortTypeClientCcr: System.IDisposable
    {
        #region Constructors
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dispatcherQueue">Dispatcher queue for scheduling CCR operations.</param>
        /// <param name="serviceAddress">Address of the service.</param>
        /// <param name="serviceBinding">Binding used to reach the service.</param>
        /// <param name="connectParams">Cridentials to use.</param>
        public UserAndRolePortTypeClientCcr(DispatcherQueue dispatcherQueue, Uri serviceAddress, Binding serviceBinding, PelcoConnectParams connectParams)
        {
            DispatcherQueue = dispatcherQueue;
            // One factory per client is shared by login and logout, and every call opens a fresh
            // channel from it.
            UserAndRolePortTypeChannelFactory = PelcoClientBuilder.BuildChannelFactory<UserAndRolePortTypeChannel>(serviceBinding, serviceAddress, connectParams);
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
                // The factory is closed only from Dispose. A finalizer must not touch it, since it
                // may already have been finalized.
                if (disposing)
                {
                    if (UserAndRolePortTypeChannelFactory != null)
                    {
                        UserAndRolePortTypeChannelFactory.Close();
                    }
                }
            }
            // This marks disposal on both paths, so a second Dispose or the finalizer does nothing
            // further.
            m_disposed = true;
        }
    
    
        ~UserAndRolePortTypeClientCcr()
        {
            Dispose(false);
        }
        
                 
        #endregion
        #region Public Operations
             
                
        /// <summary>
        /// Calls UserLogin on the dispatcher queue, with retry.
        /// </summary>
        /// <param name="request">Request of UserLogin (TC Client API style).</param>
        public PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginResponse, Exception> UserLoginCcr(PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginRequest request)
        {
            PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginResponse, Exception> resultPort = new PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginResponse, Exception>(); 
            // This runs on the dispatcher queue, and the returned port receives either the
            // UserLoginResponse or the exception.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate()
            { return CcrHelpers.InvokeWithRetry<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginRequest, PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginResponse>(request, resultPort, UserLoginCcrInternal, DispatcherQueue); }));
            
            return resultPort;
            
        }
         
                
        /// <summary>
        /// Calls UserLogout on the dispatcher queue, with retry.
        /// </summary>
        /// <param name="request">Request of UserLogout (TC Client API style).</param>
        public PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutResponse, Exception> UserLogoutCcr(PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutRequest request)
        {
            PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutResponse, Exception> resultPort = new PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutResponse, Exception>(); 
            // Same pattern as login: the port is handed back at once and filled later by the
            // retried call.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate()
            { return CcrHelpers.InvokeWithRetry<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutRequest, PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutResponse>(request, resultPort, UserLogoutCcrInternal, DispatcherQueue); }));
            
            return resultPort;
            
        }
        #endregion
        #region Private operations

        /// <summary>
        /// Performs a single UserLogin call.
        /// </summary>
        /// <param name="request">Request of UserLogin (TC Client API style).</param>
        /// <param name="resultPort">Port that receives the response or the failure.</param>
        private IEnumerator<ITask> UserLoginCcrInternal(PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginRequest request, PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLoginResponse, Exception> resultPort)
        {
            UserAndRolePortTypeChannel serviceChannel = null;
            bool failed = false;
            IAsyncResult asyncResult = null;
            Port<IAsyncResult> asyncResultPort = new Port<IAsyncResult>();

            Action<AsyncCallback> beginOperation = delegate(AsyncCallback callback)
            {
                // serviceChannel is captured, not copied, so this must run only after
                // CreateChannel has set it.
                serviceChannel.BeginUserLogin(request, callback, null);
            };
            // Every failure, whether at start or at End, goes to resultPort as an Exception
            // message.
            Action<Exception> failureHandler = delegate(Exception failureException)
            {
                // send failure to port
                resultPort.Post(failureException);
                failed = true;
            };

            // start the call; the callback posts its result to asyncResultPort
            try
            {
                serviceChannel = UserAndRolePortTypeChannelFactory.CreateChannel();
                beginOperation(asyncResultPort.Post);
            }
            catch (Exception exception)
            {
                failureHandler(exception);
            }
            // Skip the wait when the start failed, because no completion would ever be posted and
            // the iterator would hang.
            if (failed)
            {
                CcrHelpers.SafeClose(serviceChannel);
                yield break;
            }

            // This suspends until the callback posts its IAsyncResult, and the single-shot
            // receiver consumes just that one message.
            yield return Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult result) { asyncResult = result; });

            // return either successful response or fault exception
            try
            {
                // EndUserLogin throws any server fault or channel error, which the catch below
                // forwards instead.
                resultPort.Post(serviceChannel.EndUserLogin(asyncResult));
            }
            catch (Exception exception)
            {
                failureHandler(exception);
            }
            CcrHelpers.SafeClose(serviceChannel);
        }
    
        /// <summary>
        /// Performs a single UserLogout call.
        /// </summary>
        /// <param name="request">Request of UserLogout (TC Client API style).</param>
        /// <param name="resultPort">Port that receives the response or the failure.</param>
        private IEnumerator<ITask> UserLogoutCcrInternal(PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutRequest request, PortSet<PelcoServicesSarix.PelcoServiceReferencesSarix.UserLogoutResponse, Exception> resultPort)
        {
            UserAndRolePortTypeChannel serviceChannel = null;
            bool failed = false;
            IAsyncResult asyncResult = null;
            Port<IAsyncResult> asyncResultPort = new Port<IAsyncResult>();

            Action<AsyncCallback> beginOperation = delegate(AsyncCallback callback)
            {
                // This needs the channel created just below, before it is invoked; calling it
                // earlier would dereference null.
                serviceChannel.BeginUserLogout(request, callback, null);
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
                serviceChannel = UserAndRolePortTypeChannelFactory.CreateChannel();
                beginOperation(asyncResultPort.Post);
            }
            catch (Exception exception)
            {
                failureHandler(exception);
            }
            // A failed start has already posted its exception, and leaving now avoids waiting on a
            // port that stays empty.
            if (failed)
            {
                CcrHelpers.SafeClose(serviceChannel);
                yield break;
            }

            yield return Arbiter.Receive(false, asyncResultPort, delegate(IAsyncResult result) { asyncResult = result; });

            // return either successful response or fault exception
            try
            {
                // Faults raised by EndUserLogout are posted to resultPort by the catch, not thrown
                // to the caller.
                resultPort.Post(serviceChannel.EndUserLogout(asyncResult));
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
        private ChannelFactory<UserAndRolePortTypeChannel> UserAndRolePortTypeChannelFactory { get; set; }
        #pragma warning restore 0169
        #endregion
    }
}
