/*
 * Wraps device-service operations for scopes, discovery mode, remote discovery mode, DP addresses,
 * users and the WSDL URL as CCR iterator tasks. Each one wraps a single Begin/End asynchronous
 * call pair on a channel from GetChannel. Every method takes the same path: open a channel, start
 * the call with a private completion port as its callback, and yield until that port receives the
 * IAsyncResult. It then finishes the call and posts either the response or the caught exception to
 * the caller's result port. Each run uses its own channel and port, closing the channel after
 * success and aborting it after any caught failure.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public partial class DeviceClientCcr : System.IDisposable
    {
        #region SetScopes
        /// <summary>
        /// The body runs only as a CCR dispatcher advances the enumerator, so calling SetScopes
        /// alone does nothing. The caller listens on resultPort, where either a SetScopesResponse
        /// or an Exception arrives.
        /// </summary>
        public IEnumerator<ITask> SetScopes(PortSet<SetScopesResponse, Exception> resultPort, SetScopesRequest request)
        {
            // Records whether any step threw. It decides both whether the wait is skipped and
            // whether the channel is aborted or closed at the end.
            bool failed = false;
            // Declared outside the try so that the final cleanup still sees a channel that was
            // opened even when starting the call then failed.
            DeviceChannel serviceChannel = null;
            // A new port for every run. Passing its Post method as the AsyncCallback turns
            // completion of the asynchronous call into a message the iterator can wait on.
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                // If GetChannel throws, serviceChannel stays null and no cleanup happens. If
                // GetChannel succeeds but BeginSetScopes throws, the channel is non-null and is
                // aborted below.
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginSetScopes(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                // Failures are posted rather than rethrown, so the caller sees them on the same
                // port it watches for the response.
                resultPort.Post(failureException);
                failed = true;
            }
            // The wait is skipped after a start failure, because the completion port then has no
            // reason to receive a message and the iterator would stay suspended.
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // A one-time receiver. The lambda copies the result into a local because a yield
                // return cannot hand a value back into the iterator. Execution continues on the
                // next line once the callback has posted.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    // Any error from the completed call surfaces in EndSetScopes, so it has its
                    // own try and is reported the same way as a start failure.
                    SetScopesResponse resp = ((Device)serviceChannel).EndSetScopes(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            // Null only when GetChannel itself threw, in which case there is nothing to release.
            if (serviceChannel != null)
            {
                // Any caught exception leads to Abort, including one thrown by the Post of the
                // response. Close is reached only when the whole sequence ran without a catch.
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region AddScopes
        /// <summary>
        /// Same sequence for adding scopes. Trace of a start failure: GetChannel succeeds,
        /// BeginAddScopes throws, and the exception is posted. Then failed becomes true, the
        /// receive is skipped and the open channel is aborted.
        /// </summary>
        public IEnumerator<ITask> AddScopes(PortSet<AddScopesResponse, Exception> resultPort, AddScopesRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginAddScopes(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // Nothing is posted to resultPort before this point unless the start failed, so
                // the caller receives exactly the outcome of EndAddScopes or the start error.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    AddScopesResponse resp = ((Device)serviceChannel).EndAddScopes(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region RemoveScopes
        /// <summary>
        /// Same sequence for removing scopes. Trace of success: the callback posts the
        /// IAsyncResult, the receiver stores it and EndRemoveScopes returns a response. That
        /// response is posted, failed stays false and the channel is closed.
        /// </summary>
        public IEnumerator<ITask> RemoveScopes(PortSet<RemoveScopesResponse, Exception> resultPort, RemoveScopesRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginRemoveScopes(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // While the device answers, the iterator is suspended and holds no thread. The
                // dispatcher resumes it as a new task when the completion message arrives.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    RemoveScopesResponse resp = ((Device)serviceChannel).EndRemoveScopes(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                // The channel is not reused; every call to any method in this class opens a new
                // one through GetChannel.
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region GetDiscoveryMode
        /// <summary>
        /// Query of the discovery mode. Because failures arrive as an Exception on resultPort
        /// instead of being thrown, the caller has to branch on the message type, for example with
        /// Arbiter.Choice.
        /// </summary>
        public IEnumerator<ITask> GetDiscoveryMode(PortSet<GetDiscoveryModeResponse, Exception> resultPort, GetDiscoveryModeRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginGetDiscoveryMode(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // The false argument makes the receiver fire once and then unregister, which
                // matches the single completion each Begin call produces.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    // The End call must be given the same IAsyncResult that the completion
                    // delivered, which is why asyncResult is captured above.
                    GetDiscoveryModeResponse resp = ((Device)serviceChannel).EndGetDiscoveryMode(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region SetDiscoveryMode
        /// <summary>
        /// Setting the discovery mode follows the identical open, start, wait, finish and release
        /// steps. Only the request, response and Begin/End pair differ.
        /// </summary>
        public IEnumerator<ITask> SetDiscoveryMode(PortSet<SetDiscoveryModeResponse, Exception> resultPort, SetDiscoveryModeRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginSetDiscoveryMode(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    SetDiscoveryModeResponse resp = ((Device)serviceChannel).EndSetDiscoveryMode(asyncResult);
                    // Posting the response happens before the channel is closed, so the caller may
                    // react while cleanup is still running.
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                // Abort discards the channel immediately. Close lets it finish, and is chosen only
                // when no exception was caught.
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region GetRemoteDiscoveryMode
        /// <summary>
        /// Query of the remote discovery mode. If GetChannel throws, the exception is the only
        /// message posted and the iterator ends without waiting.
        /// </summary>
        public IEnumerator<ITask> GetRemoteDiscoveryMode(PortSet<GetRemoteDiscoveryModeResponse, Exception> resultPort, GetRemoteDiscoveryModeRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginGetRemoteDiscoveryMode(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // Completion may be posted from a thread-pool thread of the asynchronous call. The
                // port hands it over to the dispatcher, so the code after the yield runs as a CCR
                // task.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    GetRemoteDiscoveryModeResponse resp = ((Device)serviceChannel).EndGetRemoteDiscoveryMode(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region SetRemoteDiscoveryMode
        /// <summary>
        /// Sets the remote discovery mode. A failure in either the start or the finish step is
        /// reported as one Exception message, and the channel is then aborted.
        /// </summary>
        public IEnumerator<ITask> SetRemoteDiscoveryMode(PortSet<SetRemoteDiscoveryModeResponse, Exception> resultPort, SetRemoteDiscoveryModeRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginSetRemoteDiscoveryMode(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // Both failure branches set failed, so the cleanup below treats a start failure
                // and a finish failure the same way.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    SetRemoteDiscoveryModeResponse resp = ((Device)serviceChannel).EndSetRemoteDiscoveryMode(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region GetDPAddresses
        /// <summary>
        /// Reads the DP addresses. The response object from EndGetDPAddresses is posted as
        /// returned, without copying or inspection.
        /// </summary>
        public IEnumerator<ITask> GetDPAddresses(PortSet<GetDPAddressesResponse, Exception> resultPort, GetDPAddressesRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginGetDPAddresses(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    // Reached only after the completion port delivered a result; on the
                    // start-failure path this block is skipped entirely.
                    GetDPAddressesResponse resp = ((Device)serviceChannel).EndGetDPAddresses(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region SetDPAddresses
        /// <summary>
        /// Writes DP addresses using the same pattern. Success is signalled only by the
        /// SetDPAddressesResponse message on resultPort.
        /// </summary>
        public IEnumerator<ITask> SetDPAddresses(PortSet<SetDPAddressesResponse, Exception> resultPort, SetDPAddressesRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginSetDPAddresses(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // If the completion never arrives, the iterator stays suspended here, since this
                // receive has no time limit of its own.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    SetDPAddressesResponse resp = ((Device)serviceChannel).EndSetDPAddresses(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region GetUsers
        /// <summary>
        /// Lists users. Like the other methods, it keeps no state after the enumerator finishes;
        /// everything lives in locals of this run.
        /// </summary>
        public IEnumerator<ITask> GetUsers(PortSet<GetUsersResponse, Exception> resultPort, GetUsersRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginGetUsers(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    // A failure here still leaves serviceChannel non-null, so the cleanup below
                    // aborts it.
                    GetUsersResponse resp = ((Device)serviceChannel).EndGetUsers(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region CreateUsers
        /// <summary>
        /// Creates users through the same wrapper. The request is forwarded as given, and any
        /// outcome reaches the caller only through resultPort.
        /// </summary>
        public IEnumerator<ITask> CreateUsers(PortSet<CreateUsersResponse, Exception> resultPort, CreateUsersRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginCreateUsers(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // completionPort is local to this run, so concurrent CreateUsers calls cannot
                // receive each other's completions.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    CreateUsersResponse resp = ((Device)serviceChannel).EndCreateUsers(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region DeleteUsers
        /// <summary>
        /// Deletes users. Trace of a finish failure: BeginDeleteUsers starts, the completion is
        /// received, and EndDeleteUsers throws. That exception is posted, failed is set and the
        /// channel is aborted.
        /// </summary>
        public IEnumerator<ITask> DeleteUsers(PortSet<DeleteUsersResponse, Exception> resultPort, DeleteUsersRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginDeleteUsers(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    DeleteUsersResponse resp = ((Device)serviceChannel).EndDeleteUsers(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                // Cleanup runs after the result is posted, once per run, whichever branch was
                // taken.
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region SetUser
        /// <summary>
        /// Updates a user. The channel is cast to Device only to reach the Begin/End pair; the
        /// DeviceChannel reference is kept for the Abort or Close at the end.
        /// </summary>
        public IEnumerator<ITask> SetUser(PortSet<SetUserResponse, Exception> resultPort, SetUserRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginSetUser(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // The iterator resumes here only after the callback has posted, so asyncResult is
                // set when the End call below runs.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    SetUserResponse resp = ((Device)serviceChannel).EndSetUser(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion

        #region GetWsdlUrl
        /// <summary>
        /// Gets the WSDL URL with the same open, start, wait, finish and release sequence. The
        /// response is posted as a GetWsdlUrlResponse.
        /// </summary>
        public IEnumerator<ITask> GetWsdlUrl(PortSet<GetWsdlUrlResponse, Exception> resultPort, GetWsdlUrlRequest request)
        {
            bool failed = false;
            DeviceChannel serviceChannel = null;
            Port<IAsyncResult> completionPort = new Port<IAsyncResult>();
            try
            {
                serviceChannel = this.GetChannel();
                ((Device)serviceChannel).BeginGetWsdlUrl(request, completionPort.Post, (object)null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // As in every method here, this is the only yield, so each run suspends at most
                // once.
                yield return Arbiter.Receive(false, completionPort, (IAsyncResult result) => { asyncResult = result; });
                try
                {
                    GetWsdlUrlResponse resp = ((Device)serviceChannel).EndGetWsdlUrl(asyncResult);
                    resultPort.Post(resp);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }
            if (serviceChannel != null)
            {
                // After this line the enumerator completes, and the caller learns of success or
                // failure solely from what was posted to resultPort.
                if (failed) serviceChannel.Abort(); else serviceChannel.Close();
            }
        }
        #endregion
    }
}
