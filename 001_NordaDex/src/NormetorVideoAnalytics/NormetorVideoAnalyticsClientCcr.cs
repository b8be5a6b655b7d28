/*
 * Exposes each video analytics configuration operation of a remote SOAP service as a CCR call that
 * returns a port, which later receives either the unwrapped response or an exception. A single WCF
 * channel factory, built from the connection parameters in the constructor, is shared by every
 * operation. Each public method schedules a task on the dispatcher queue that hands a wrapped
 * request, the result port and the matching private iterator to CcrHelpers.InvokeWithRetry. The
 * iterator opens a fresh channel, runs the asynchronous Begin/End pair and posts the outcome to
 * the port. It then closes or aborts that channel. Dispose closes the shared factory.
 */
using System;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;
using ServiceModel = System.ServiceModel;
// ReSharper disable once CheckNamespace
namespace NordaDex.NormetorVideoAnalytics
{
    public class NormetorVideoAnalyticsClientCcr : IDisposable
    {
        /// <summary>
        /// Only read by the constructor to build the factory, so assigning a new value afterwards
        /// does not change the endpoint or credentials used by later calls.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Like ConnectParams, this is used only when the factory is built; changing it later has
        /// no effect on calls.
        /// </summary>
        public string ServiceAddress { get; set; }
        /// <summary>
        /// Guards Dispose(bool) so the factory is closed at most once, even if Dispose is called
        /// again or the finalizer runs later.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Queue on which every operation's task is activated; it is also handed to InvokeWithRetry
        /// for the work it schedules.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Shared by all operations; each call creates its own channel from it, so concurrent calls
        /// never share a channel instance.
        /// </summary>
        private ServiceModel.ChannelFactory<NormetorVideoAnalyticsChannel> NormetorVideoAnalyticsChannelFactory { get; set; }
        
        /// <summary>
        /// The factory is built eagerly here, so any exception from
        /// ClientBuilder.BuildChannelFactory is thrown by the constructor, before any operation can
        /// run; useWSAddressing is passed through unchanged.
        /// </summary>
        public NormetorVideoAnalyticsClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            NormetorVideoAnalyticsChannelFactory = ClientBuilder.BuildChannelFactory<NormetorVideoAnalyticsChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }
        /// <summary>
        /// Standard dispose pattern: do the managed cleanup, then suppress the finalizer, because
        /// nothing is left for it to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The factory is closed only when disposing is true, because on the finalizer path other
        /// managed objects may already have been finalized; in both cases the object is marked
        /// disposed afterwards.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (NormetorVideoAnalyticsChannelFactory != null)
                        NormetorVideoAnalyticsChannelFactory.Close();
                }
            }
            m_disposed = true;
        }

        /// <summary>
        /// Finalizer path: passes false so the managed channel factory is not touched from the
        /// finalizer thread.
        /// </summary>
        ~NormetorVideoAnalyticsClientCcr()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            Dispose(false);
        }
		

		////////////////////////////////////////////////////////////////////////////////////////

        #region NormetorAddVideoAnalyticsConfiguration
        public PortSet<NormetorAddVideoAnalyticsConfigurationResponse, Exception> NormetorAddVideoAnalyticsConfigurationCcr(NormetorAddVideoAnalyticsConfigurationRequest request)
        {
            // The port is returned before the operation runs; the caller must attach a receiver
            // for both the response type and Exception to observe the outcome.
            var resultPort = new PortSet<NormetorAddVideoAnalyticsConfigurationResponse, Exception>();
            // The caller's request is wrapped in the generated Request1 message type, and the
            // private iterator is passed as a delegate so InvokeWithRetry can run it with that
            // message and the same result port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => UnitDriverBase.CcrHelpers.InvokeWithRetry<NormetorAddVideoAnalyticsConfigurationRequest1, NormetorAddVideoAnalyticsConfigurationResponse>(new NormetorAddVideoAnalyticsConfigurationRequest1(request), resultPort, NormetorAddVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Iterator run under CCR: it posts any error from channel creation, waits for the service
        /// reply without blocking a thread, and then releases the channel.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> NormetorAddVideoAnalyticsConfigurationCcrInternal(NormetorAddVideoAnalyticsConfigurationRequest1 request, PortSet<NormetorAddVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            NormetorVideoAnalyticsChannel serviceChannel = null;
            try
            {
                // A new channel is created per call from the shared factory; if the factory was
                // already closed by Dispose, the resulting exception is caught below.
                serviceChannel = NormetorVideoAnalyticsChannelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // The error is posted instead of being thrown, so it reaches the caller's port;
                // serviceChannel stays null and the check below ends the iterator.
                resultPort.Post(ex);
            }
            // Stops the iterator when no channel exists, so no Begin call or cleanup is attempted
            // and nothing further is posted.
            if (serviceChannel == null) yield break;
            // Set inside the failure handler and read after the yield, when the handler has
            // already run, to choose between Abort and Close.
            var failed = false;
            // DoAsyncOperation turns the Begin/End pair into a port that receives either the End
            // result or the exception it throws; no async state object is needed, so null is
            // passed.
            var e = UnitDriverBase.CcrHelpers.DoAsyncOperation<NormetorAddVideoAnalyticsConfigurationResponse1>(callback => serviceChannel.BeginNormetorAddVideoAnalyticsConfiguration(request, callback, null), serviceChannel.EndNormetorAddVideoAnalyticsConfiguration);
            // The iterator suspends here until one branch fires; Choice runs exactly one handler,
            // so exactly one message goes to resultPort from this point.
            yield return e.Choice(
                (NormetorAddVideoAnalyticsConfigurationResponse1 result) => resultPort.Post(result == null ? null : result.NormetorAddVideoAnalyticsConfigurationResponse),
                (Exception failureException) =>
                {
                    // The remote failure is forwarded to the caller as is, without being wrapped.
                    resultPort.Post(failureException);
                    failed = true;
                }
            );
            // A failed call aborts the channel; a successful one tries a graceful Close and falls
            // back to Abort if Close throws, so the channel is always released and a close error
            // never reaches the caller, who already has the response.
            if (failed) serviceChannel.Abort();
            else { try { serviceChannel.Close(); } catch { serviceChannel.Abort(); } }
        }
        #endregion
        #region NormetorRemoveVideoAnalyticsConfiguration
        /// <summary>
        /// Same flow as the add operation, for removing a configuration: the returned port gets the
        /// unwrapped response or an exception.
        /// </summary>
        public PortSet<NormetorRemoveVideoAnalyticsConfigurationResponse, Exception> NormetorRemoveVideoAnalyticsConfigurationCcr(NormetorRemoveVideoAnalyticsConfigurationRequest request)
        {
            var resultPort = new PortSet<NormetorRemoveVideoAnalyticsConfigurationResponse, Exception>();
            // The request is wrapped in its Request1 message type before being handed to
            // InvokeWithRetry together with the matching iterator.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => UnitDriverBase.CcrHelpers.InvokeWithRetry<NormetorRemoveVideoAnalyticsConfigurationRequest1, NormetorRemoveVideoAnalyticsConfigurationResponse>(new NormetorRemoveVideoAnalyticsConfigurationRequest1(request), resultPort, NormetorRemoveVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private System.Collections.Generic.IEnumerator<ITask> NormetorRemoveVideoAnalyticsConfigurationCcrInternal(NormetorRemoveVideoAnalyticsConfigurationRequest1 request, PortSet<NormetorRemoveVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            NormetorVideoAnalyticsChannel serviceChannel = null;
            try
            {
                // Channel creation failures are posted to the port, and the null check below then
                // ends the iterator.
                serviceChannel = NormetorVideoAnalyticsChannelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
            }
            if (serviceChannel == null) yield break;
            var failed = false;
            // End returns a Response1 wrapper; the success branch below unwraps it, and a null
            // wrapper is posted as a null response.
            var e = UnitDriverBase.CcrHelpers.DoAsyncOperation<NormetorRemoveVideoAnalyticsConfigurationResponse1>(callback => serviceChannel.BeginNormetorRemoveVideoAnalyticsConfiguration(request, callback, null), serviceChannel.EndNormetorRemoveVideoAnalyticsConfiguration);
            yield return e.Choice(
                (NormetorRemoveVideoAnalyticsConfigurationResponse1 result) => resultPort.Post(result == null ? null : result.NormetorRemoveVideoAnalyticsConfigurationResponse),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );
            // Aborts on failure, otherwise closes, with Abort as the fallback if Close throws.
            if (failed) serviceChannel.Abort();
            else { try { serviceChannel.Close(); } catch { serviceChannel.Abort(); } }
        }
        #endregion
        #region NormetorSetVideoAnalyticsConfiguration
        /// <summary>
        /// Same flow for setting (updating) a configuration.
        /// </summary>
        public PortSet<NormetorSetVideoAnalyticsConfigurationResponse, Exception> NormetorSetVideoAnalyticsConfigurationCcr(NormetorSetVideoAnalyticsConfigurationRequest request)
        {
            var resultPort = new PortSet<NormetorSetVideoAnalyticsConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => UnitDriverBase.CcrHelpers.InvokeWithRetry<NormetorSetVideoAnalyticsConfigurationRequest1, NormetorSetVideoAnalyticsConfigurationResponse>(new NormetorSetVideoAnalyticsConfigurationRequest1(request), resultPort, NormetorSetVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private System.Collections.Generic.IEnumerator<ITask> NormetorSetVideoAnalyticsConfigurationCcrInternal(NormetorSetVideoAnalyticsConfigurationRequest1 request, PortSet<NormetorSetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            NormetorVideoAnalyticsChannel serviceChannel = null;
            try
            {
                // A fresh channel per call; its creation errors become port messages, not thrown
                // exceptions.
                serviceChannel = NormetorVideoAnalyticsChannelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
            }
            if (serviceChannel == null) yield break;
            var failed = false;
            // The Response1 wrapper from End is unwrapped in the success branch below, and a null
            // wrapper yields a null response.
            var e = UnitDriverBase.CcrHelpers.DoAsyncOperation<NormetorSetVideoAnalyticsConfigurationResponse1>(callback => serviceChannel.BeginNormetorSetVideoAnalyticsConfiguration(request, callback, null), serviceChannel.EndNormetorSetVideoAnalyticsConfiguration);
            yield return e.Choice(
                (NormetorSetVideoAnalyticsConfigurationResponse1 result) => resultPort.Post(result == null ? null : result.NormetorSetVideoAnalyticsConfigurationResponse),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );
            // Releases the channel in either outcome, after the result has already been posted.
            if (failed) serviceChannel.Abort();
            else { try { serviceChannel.Close(); } catch { serviceChannel.Abort(); } }
        }
        #endregion
        #region NormetorGetVideoAnalyticsConfiguration
        /// <summary>
        /// Same flow for reading a single configuration.
        /// </summary>
        public PortSet<NormetorGetVideoAnalyticsConfigurationResponse, Exception> NormetorGetVideoAnalyticsConfigurationCcr(NormetorGetVideoAnalyticsConfigurationRequest request)
        {
            var resultPort = new PortSet<NormetorGetVideoAnalyticsConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => UnitDriverBase.CcrHelpers.InvokeWithRetry<NormetorGetVideoAnalyticsConfigurationRequest1, NormetorGetVideoAnalyticsConfigurationResponse>(new NormetorGetVideoAnalyticsConfigurationRequest1(request), resultPort, NormetorGetVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private System.Collections.Generic.IEnumerator<ITask> NormetorGetVideoAnalyticsConfigurationCcrInternal(NormetorGetVideoAnalyticsConfigurationRequest1 request, PortSet<NormetorGetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            NormetorVideoAnalyticsChannel serviceChannel = null;
            try
            {
                // Channel creation errors are posted, and the iterator ends before any service
                // call.
                serviceChannel = NormetorVideoAnalyticsChannelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
            }
            if (serviceChannel == null) yield break;
            var failed = false;
            // The success branch unwraps the Response1 wrapper, and a null wrapper is posted as a
            // null response.
            var e = UnitDriverBase.CcrHelpers.DoAsyncOperation<NormetorGetVideoAnalyticsConfigurationResponse1>(callback => serviceChannel.BeginNormetorGetVideoAnalyticsConfiguration(request, callback, null), serviceChannel.EndNormetorGetVideoAnalyticsConfiguration);
            yield return e.Choice(
                (NormetorGetVideoAnalyticsConfigurationResponse1 result) => resultPort.Post(result == null ? null : result.NormetorGetVideoAnalyticsConfigurationResponse),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );
            // Abort after failure, otherwise Close with Abort as the fallback.
            if (failed) serviceChannel.Abort();
            else { try { serviceChannel.Close(); } catch { serviceChannel.Abort(); } }
        }
        #endregion
        #region NormetorGetVideoAnalyticsConfigurations
        /// <summary>
        /// Same flow for listing configurations, except that the service response type is posted
        /// directly with no unwrapping.
        /// </summary>
        public PortSet<NormetorGetVideoAnalyticsConfigurationsResponse, Exception> NormetorGetVideoAnalyticsConfigurationsCcr(NormetorGetVideoAnalyticsConfigurationsRequest request)
        {
            var resultPort = new PortSet<NormetorGetVideoAnalyticsConfigurationsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => UnitDriverBase.CcrHelpers.InvokeWithRetry<NormetorGetVideoAnalyticsConfigurationsRequest1, NormetorGetVideoAnalyticsConfigurationsResponse>(new NormetorGetVideoAnalyticsConfigurationsRequest1(request), resultPort, NormetorGetVideoAnalyticsConfigurationsCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private System.Collections.Generic.IEnumerator<ITask> NormetorGetVideoAnalyticsConfigurationsCcrInternal(NormetorGetVideoAnalyticsConfigurationsRequest1 request, PortSet<NormetorGetVideoAnalyticsConfigurationsResponse, Exception> resultPort)
        {
            NormetorVideoAnalyticsChannel serviceChannel = null;
            try
            {
                // Creation failure leaves the channel null, which ends the iterator after the
                // exception is posted.
                serviceChannel = NormetorVideoAnalyticsChannelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
            }
            if (serviceChannel == null) yield break;
            var failed = false;
            // This End method returns NormetorGetVideoAnalyticsConfigurationsResponse itself, so
            // the result is posted as received, including null.
            var e = UnitDriverBase.CcrHelpers.DoAsyncOperation<NormetorGetVideoAnalyticsConfigurationsResponse>(callback => serviceChannel.BeginNormetorGetVideoAnalyticsConfigurations(request, callback, null), serviceChannel.EndNormetorGetVideoAnalyticsConfigurations);
            yield return e.Choice(
                (NormetorGetVideoAnalyticsConfigurationsResponse result) => resultPort.Post(result == null ? null : result),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );
            // Channel cleanup is the same as for the other operations.
            if (failed) serviceChannel.Abort();
            else { try { serviceChannel.Close(); } catch { serviceChannel.Abort(); } }
        }
        #endregion
        #region NormetorGetVideoAnalyticsConfigurationOptions
        /// <summary>
        /// Same flow for querying configuration options; the returned port gets the unwrapped
        /// options response or an exception.
        /// </summary>
        public PortSet<NormetorGetVideoAnalyticsConfigurationOptionsResponse, Exception> NormetorGetVideoAnalyticsConfigurationOptionsCcr(NormetorGetVideoAnalyticsConfigurationOptionsRequest request)
        {
            var resultPort = new PortSet<NormetorGetVideoAnalyticsConfigurationOptionsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => UnitDriverBase.CcrHelpers.InvokeWithRetry<NormetorGetVideoAnalyticsConfigurationOptionsRequest1, NormetorGetVideoAnalyticsConfigurationOptionsResponse>(new NormetorGetVideoAnalyticsConfigurationOptionsRequest1(request), resultPort, NormetorGetVideoAnalyticsConfigurationOptionsCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private System.Collections.Generic.IEnumerator<ITask> NormetorGetVideoAnalyticsConfigurationOptionsCcrInternal(NormetorGetVideoAnalyticsConfigurationOptionsRequest1 request, PortSet<NormetorGetVideoAnalyticsConfigurationOptionsResponse, Exception> resultPort)
        {
            NormetorVideoAnalyticsChannel serviceChannel = null;
            try
            {
                // Channel creation errors become port messages, as in the other operations.
                serviceChannel = NormetorVideoAnalyticsChannelFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                resultPort.Post(ex);
            }
            if (serviceChannel == null) yield break;
            var failed = false;
            // End returns a Response1 wrapper, unwrapped below; a null wrapper becomes a null
            // response.
            var e = UnitDriverBase.CcrHelpers.DoAsyncOperation<NormetorGetVideoAnalyticsConfigurationOptionsResponse1>(callback => serviceChannel.BeginNormetorGetVideoAnalyticsConfigurationOptions(request, callback, null), serviceChannel.EndNormetorGetVideoAnalyticsConfigurationOptions);
            yield return e.Choice(
                (NormetorGetVideoAnalyticsConfigurationOptionsResponse1 result) => resultPort.Post(result == null ? null : result.NormetorGetVideoAnalyticsConfigurationOptionsResponse),
                (Exception failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );
            // Releases the channel after the result is posted: Abort on failure, otherwise Close
            // with Abort as the fallback.
            if (failed) serviceChannel.Abort();
            else { try { serviceChannel.Close(); } catch { serviceChannel.Abort(); } }
        }
        #endregion
    }
}
