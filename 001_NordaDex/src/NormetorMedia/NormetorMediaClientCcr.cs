using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using ONVIFCommunicationLayer;
using System.ServiceModel;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;

namespace NordaDex.NormetorMedia
{
    /// <summary>
    /// Each call opens its own channel from one shared factory and closes or aborts it after a
    /// single operation, so no channel state carries from one call to the next.
    /// </summary>
    public class NormetorMediaClientCcr : IDisposable
    {
        public OnvifConnectParams ConnectParams { get; set; }

        public string ServiceAddress { get; set; }

        private bool m_disposed;

        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once in the constructor and closed only by Dispose. After that, channel creation
        /// fails and the failure reaches the caller through the result port.
        /// </summary>
        private ChannelFactory<MediaChannel> MediaChannelFactory { get; set; }

        /// <summary>
        /// The factory is built here, so binding or address errors throw from the constructor
        /// instead of being posted to a port.
        /// </summary>
        public NormetorMediaClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            MediaChannelFactory = ClientBuilder.BuildChannelFactory<MediaChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// When disposing is false the call came from the finalizer, and the factory is left alone
        /// because it may already have been finalized.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (MediaChannelFactory != null)
                    {
                        MediaChannelFactory.Close();
                    }
                }
            }
            // This is set even when nothing was closed, so later calls do nothing and the factory
            // is closed at most once.
            m_disposed = true;
        }
        ~NormetorMediaClientCcr()
        {
            // Only the flag is set on this path; no managed object is touched.
            Dispose(false);
        }

        /// <summary>
        /// Returns the port at once, before any request is sent. Callers must receive on both the
        /// response type and Exception, because the outcome arrives as one or the other.
        /// </summary>
        public PortSet<NormetorSetVideoSourceResponse, Exception> NormetorSetVideoSourceCcr(NormetorSetVideoSource request)
        {
            var resultPort = new PortSet<NormetorSetVideoSourceResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorSetVideoSourceRequest(request), resultPort, NormetorSetVideoSourceCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// This is one attempt of the operation. The wrapped request and this method are handed to
        /// the retry helper, which may run it again.
        /// </summary>
        private IEnumerator<ITask> NormetorSetVideoSourceCcrInternal(NormetorSetVideoSourceRequest request, PortSet<NormetorSetVideoSourceResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                // If this throws, serviceChannel stays null, so the method must end here before
                // the close logic below tries to use it.
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            // Set inside the failure handler and read after the yield resumes. The handler has
            // already run by then, so the flag is current.
            bool failed = false;
            // Begin is given the callback and End is handed over as a method group. The helper
            // completes the choice with either the End result or the exception it raised.
            var choice = CcrHelpers.DoAsyncOperation<NormetorSetVideoSourceResponse>((callback) => { serviceChannel.BeginNormetorSetVideoSource(request, callback, null); }, serviceChannel.EndNormetorSetVideoSource);
            // Unlike the other operations, the response is posted without unwrapping, and a null
            // response is posted as a null success.
            yield return choice.Choice(
                (result) => resultPort.Post(result ?? null),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                // A channel whose call failed may be faulted, and Close on it could throw. Abort
                // tears it down without a closing exchange.
                serviceChannel.Abort();
            }
            else
            {
                // The result is already posted, so a failure while closing must not reach the port
                // a second time. It falls back to Abort instead.
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    // Any exception from Close is swallowed here. This keeps it from escaping the
                    // iterator after the caller already has its answer.
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// A null response from the service reaches the caller as a null array on the success side,
        /// not as an Exception.
        /// </summary>
        public PortSet<NormetorVideoEncoderConfiguration[], Exception> NormetorGetVideoEncoderConfigurationsCcr(NormetorGetVideoEncoderConfigurations request)
        {
            var resultPort = new PortSet<NormetorVideoEncoderConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorGetVideoEncoderConfigurationsRequest(request), resultPort, NormetorGetVideoEncoderConfigurationsCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Same single-attempt shape as the video source call. The array is unwrapped from the
        /// response object.
        /// </summary>
        private IEnumerator<ITask> NormetorGetVideoEncoderConfigurationsCcrInternal(NormetorGetVideoEncoderConfigurationsRequest request, PortSet<NormetorVideoEncoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            var choice = CcrHelpers.DoAsyncOperation<NormetorGetVideoEncoderConfigurationsResponse>((callback) => { serviceChannel.BeginNormetorGetVideoEncoderConfigurations(request, callback, null); }, serviceChannel.EndNormetorGetVideoEncoderConfigurations);
            // Here the async type has no suffix, and the array sits in the property ending in 1.
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.NormetorGetVideoEncoderConfigurationsResponse1),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// Posts the inner response of the wrapper. A null wrapper is posted as a null success.
        /// </summary>
        public PortSet<NormetorGetVideoEncoderConfigurationResponse, Exception> NormetorGetVideoEncoderConfigurationCcr(NormetorGetVideoEncoderConfiguration request)
        {
            var resultPort = new PortSet<NormetorGetVideoEncoderConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorGetVideoEncoderConfigurationRequest(request), resultPort, NormetorGetVideoEncoderConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> NormetorGetVideoEncoderConfigurationCcrInternal(NormetorGetVideoEncoderConfigurationRequest request, PortSet<NormetorGetVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            // For this operation the naming is the other way round. The async result type ends in
            // 1, and its property without the suffix holds what is posted.
            var choice = CcrHelpers.DoAsyncOperation<NormetorGetVideoEncoderConfigurationResponse1>((callback) => { serviceChannel.BeginNormetorGetVideoEncoderConfiguration(request, callback, null); }, serviceChannel.EndNormetorGetVideoEncoderConfiguration);
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.NormetorGetVideoEncoderConfigurationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// Same result type as the full configuration list, so callers cannot tell the two apart by
        /// the port alone.
        /// </summary>
        public PortSet<NormetorVideoEncoderConfiguration[], Exception> NormetorGetCompatibleVideoEncoderConfigurationsCcr(NormetorGetCompatibleVideoEncoderConfigurations request)
        {
            var resultPort = new PortSet<NormetorVideoEncoderConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorGetCompatibleVideoEncoderConfigurationsRequest(request), resultPort, NormetorGetCompatibleVideoEncoderConfigurationsCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> NormetorGetCompatibleVideoEncoderConfigurationsCcrInternal(NormetorGetCompatibleVideoEncoderConfigurationsRequest request, PortSet<NormetorVideoEncoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            // The wrapper type has no suffix and the array is in the property ending in 1, the
            // same layout as the full list.
            var choice = CcrHelpers.DoAsyncOperation<NormetorGetCompatibleVideoEncoderConfigurationsResponse>((callback) => { serviceChannel.BeginNormetorGetCompatibleVideoEncoderConfigurations(request, callback, null); }, serviceChannel.EndNormetorGetCompatibleVideoEncoderConfigurations);
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.NormetorGetCompatibleVideoEncoderConfigurationsResponse1),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// A set operation sent through the retry helper. Whether a repeated attempt is harmless
        /// depends on the service, not on this code.
        /// </summary>
        public PortSet<NormetorSetVideoEncoderConfigurationResponse, Exception> NormetorSetVideoEncoderConfigurationCcr(NormetorSetVideoEncoderConfiguration request)
        {
            var resultPort = new PortSet<NormetorSetVideoEncoderConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorSetVideoEncoderConfigurationRequest(request), resultPort, NormetorSetVideoEncoderConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> NormetorSetVideoEncoderConfigurationCcrInternal(NormetorSetVideoEncoderConfigurationRequest request, PortSet<NormetorSetVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            // The async type ends in 1 and its property without the suffix holds the posted
            // response.
            var choice = CcrHelpers.DoAsyncOperation<NormetorSetVideoEncoderConfigurationResponse1>((callback) => { serviceChannel.BeginNormetorSetVideoEncoderConfiguration(request, callback, null); }, serviceChannel.EndNormetorSetVideoEncoderConfiguration);
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.NormetorSetVideoEncoderConfigurationResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// Posts the options response unwrapped from the type ending in 1. A null wrapper gives a
        /// null success.
        /// </summary>
        public PortSet<NormetorGetVideoEncoderConfigurationOptionsResponse, Exception> NormetorGetVideoEncoderConfigurationOptionsCcr(NormetorGetVideoEncoderConfigurationOptions request)
        {
            var resultPort = new PortSet<NormetorGetVideoEncoderConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorGetVideoEncoderConfigurationOptionsRequest(request), resultPort, NormetorGetVideoEncoderConfigurationOptionsCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> NormetorGetVideoEncoderConfigurationOptionsCcrInternal(NormetorGetVideoEncoderConfigurationOptionsRequest request, PortSet<NormetorGetVideoEncoderConfigurationOptionsResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            // Same wrapper layout as the single configuration read.
            var choice = CcrHelpers.DoAsyncOperation<NormetorGetVideoEncoderConfigurationOptionsResponse1>((callback) => { serviceChannel.BeginNormetorGetVideoEncoderConfigurationOptions(request, callback, null); }, serviceChannel.EndNormetorGetVideoEncoderConfigurationOptions);
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.NormetorGetVideoEncoderConfigurationOptionsResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// Posts the counts response taken from the wrapper ending in 1. A null wrapper gives a
        /// null success.
        /// </summary>
        public PortSet<NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> NormetorGetGuaranteedNumberOfVideoEncoderInstancesCcr(NormetorGetGuaranteedNumberOfVideoEncoderInstances request)
        {
            var resultPort = new PortSet<NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest(request), resultPort, NormetorGetGuaranteedNumberOfVideoEncoderInstancesCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> NormetorGetGuaranteedNumberOfVideoEncoderInstancesCcrInternal(NormetorGetGuaranteedNumberOfVideoEncoderInstancesRequest request, PortSet<NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            // Same wrapper layout as the options read.
            var choice = CcrHelpers.DoAsyncOperation<NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse1>((callback) => { serviceChannel.BeginNormetorGetGuaranteedNumberOfVideoEncoderInstances(request, callback, null); }, serviceChannel.EndNormetorGetGuaranteedNumberOfVideoEncoderInstances);
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.NormetorGetGuaranteedNumberOfVideoEncoderInstancesResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
        /// <summary>
        /// The returned port carries the inner CreateProfileResponse, not the wrapper ending in 1.
        /// </summary>
        public PortSet<CreateProfileResponse, Exception> CreateProfileCcr(CreateProfile request)
        {
            var resultPort = new PortSet<CreateProfileResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                // Since this task is an Iterator, it needs to be wrapped in a SafeIterativeTask to handle the case where either side of the 
                // interleave is accessed after it has aborted.
                new SafeIterativeTask(
                    () => CcrHelpers.InvokeWithRetry(new CreateProfileRequest(request), resultPort, CreateProfileCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        private IEnumerator<ITask> CreateProfileCcrInternal(CreateProfileRequest request, PortSet<CreateProfileResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = null;

            try
            {
                serviceChannel = MediaChannelFactory.CreateChannel();
            }
            catch (Exception e)
            {
                resultPort.Post(e);
                yield break;
            }

            bool failed = false;
            // The wrapper ending in 1 is unwrapped to its CreateProfileResponse property. As
            // elsewhere, a null wrapper is posted as a null success.
            var choice = CcrHelpers.DoAsyncOperation<CreateProfileResponse1>((callback) => { serviceChannel.BeginCreateProfile(request, callback, null); }, serviceChannel.EndCreateProfile);
            yield return choice.Choice(
                (result) => resultPort.Post(result == null ? null : result.CreateProfileResponse),
                (failureException) =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // Close the connection - it might fault because we set task as completed so don't let that bring me down...
            if (failed)
            {
                serviceChannel.Abort();
            }
            else
            {
                try
                {
                    ((ICommunicationObject)serviceChannel).Close();
                }
                catch
                {
                    serviceChannel.Abort();
                }
            }
        }
    }
}
