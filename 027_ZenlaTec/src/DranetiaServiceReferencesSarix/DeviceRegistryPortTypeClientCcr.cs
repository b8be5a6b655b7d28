using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Microsoft.Ccr.Core;
using DranetiaServicesSarix.DranetiaServiceReferencesSarix;
using UnitDriverBase;

namespace ZenlaTec.DranetiaServiceReferencesSarix
{
    /// <summary>
    /// CCR client wrapper for the DeviceRegistry web service.
    /// </summary>
    public class DeviceRegistryPortTypeClientCcr : IDisposable
    {
        /// <summary>
        /// Queue on which every call's iterator, retries and Choice handlers are scheduled.
        /// </summary>
        private DispatcherQueue DispatcherQueue { set; get; }

        /// <summary>
        /// Shared by all operations. Each attempt creates its own channel from it, so calls in
        /// flight never share a channel.
        /// </summary>
        private ChannelFactory<DeviceRegistryPortTypeChannel> DeviceRegistryPortTypeChannelFactory { set; get; }

        public DeviceRegistryPortTypeClientCcr(DispatcherQueue dispatcherQueue, Uri serviceAddress, Binding serviceBinding, DranetiaConnectParams connectParams)
        {
            DispatcherQueue = dispatcherQueue;

            // Built once per client. After Dispose closes it, operations on this instance can no
            // longer create channels.
            DeviceRegistryPortTypeChannelFactory = DranetiaClientBuilder.BuildChannelFactory<DeviceRegistryPortTypeChannel>(serviceBinding, serviceAddress, connectParams);
        }


        #region IDisposable and Dispose();

        /// <summary>
        /// Guards Dispose, so calling it more than once closes the factory only once.
        /// </summary>
        private bool m_disposed;

        public void Dispose()
        {
            Dispose(true);
            // The finalizer only calls Dispose(false), which never touches the factory, so once
            // disposed there is nothing left for it to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true only when called from Dispose(). From the finalizer the factory may
        /// already have been finalized, so it is left alone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (DeviceRegistryPortTypeChannelFactory != null)
                        DeviceRegistryPortTypeChannelFactory.Close();
                }
            }
            // Set on every path, including disposing false or a null factory, so later calls do
            // nothing.
            m_disposed = true;
        }

        ~DeviceRegistryPortTypeClientCcr()
        {
            // Passes false so no managed object is used from the finalizer thread.
            Dispose(false);
        }

        #endregion

        #region SysCfgGetCcr(SysCfgGetRequest request)
        /// <summary>
        /// CCR wrapper for the SysCfgGet operation.
        /// </summary>
        public PortSet<SysCfgGetResponse, Exception> SysCfgGetCcr(SysCfgGetRequest request)
        {
            // Returned before the call has started. The response or an Exception arrives on it
            // later, posted from the dispatcher queue.
            PortSet<SysCfgGetResponse, Exception> resultPort = new PortSet<SysCfgGetResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                // Retry policy and attempt count live in CcrHelpers. Each run of
                // SysCfgGetCcrInternal creates, uses and closes its own channel.
                return CcrHelpers.InvokeWithRetry(request, resultPort, SysCfgGetCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt: opens a channel, starts the asynchronous call and waits, without blocking a
        /// thread, until the Choice takes the result or the failure branch. Posts either the
        /// response or the exception to resultPort.
        /// </summary>
        private IEnumerator<ITask> SysCfgGetCcrInternal(SysCfgGetRequest request, PortSet<SysCfgGetResponse, Exception> resultPort)
        {
            // A new channel for every attempt, because a faulted WCF channel cannot be reused for
            // a retry.
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            // From turns the Begin/callback pair into a port. The callback posts the IAsyncResult,
            // and the iterator resumes only after whichever Choice handler fires has returned.
            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginSysCfgGet(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows any fault or communication error of the call, which the catch
                    // below turns into a posted Exception.
                    SysCfgGetResponse response = ((DeviceRegistryPortType)serviceChannel).EndSysCfgGet(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    // Tells the code after the yield to abort the channel instead of closing it.
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                // Taken when the port built by From carries an Exception instead of an
                // IAsyncResult.
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Read only after the Choice handler has finished, so it reflects this attempt. On
            // success SafeCloseChannel was already called in the handler, so this is a second call
            // for the same channel.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion

        #region GetDeviceAttributesCcr(GetDeviceAttributesRequest request)
        /// <summary>
        /// CCR wrapper for the GetDeviceAttributes operation.
        /// </summary>
        public PortSet<GetDeviceAttributesResponse, Exception> GetDeviceAttributesCcr(GetDeviceAttributesRequest request)
        {
            // Same pattern as SysCfgGetCcr: returned at once, filled later from the dispatcher
            // queue.
            PortSet<GetDeviceAttributesResponse, Exception> resultPort = new PortSet<GetDeviceAttributesResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetDeviceAttributesCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt, with the same steps and channel handling as SysCfgGetCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetDeviceAttributesCcrInternal(GetDeviceAttributesRequest request, PortSet<GetDeviceAttributesResponse, Exception> resultPort)
        {
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginGetDeviceAttributes(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows the call's fault or communication error into the catch below.
                    GetDeviceAttributesResponse response = ((DeviceRegistryPortType)serviceChannel).EndGetDeviceAttributes(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Runs after the Choice handler, so failed already holds this attempt's outcome.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion

        #region GetDeviceAttributeValueCcr(GetDeviceAttributeValueRequest request)
        /// <summary>
        /// CCR wrapper for the GetDeviceAttributeValue operation.
        /// </summary>
        public PortSet<GetDeviceAttributeValueResponse, Exception> GetDeviceAttributeValueCcr(GetDeviceAttributeValueRequest request)
        {
            // Same pattern as SysCfgGetCcr: returned at once, filled later from the dispatcher
            // queue.
            PortSet<GetDeviceAttributeValueResponse, Exception> resultPort = new PortSet<GetDeviceAttributeValueResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetDeviceAttributeValueCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt, with the same steps and channel handling as SysCfgGetCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetDeviceAttributeValueCcrInternal(GetDeviceAttributeValueRequest request, PortSet<GetDeviceAttributeValueResponse, Exception> resultPort)
        {
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginGetDeviceAttributeValue(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows the call's fault or communication error into the catch below.
                    GetDeviceAttributeValueResponse response = ((DeviceRegistryPortType)serviceChannel).EndGetDeviceAttributeValue(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Runs after the Choice handler, so failed already holds this attempt's outcome.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion

        #region GetDeviceServiceAttributeValueCcr(GetDeviceServiceAttributeValueRequest request)
        /// <summary>
        /// CCR wrapper for the GetDeviceServiceAttributeValue operation.
        /// </summary>
        public PortSet<GetDeviceServiceAttributeValueResponse, Exception> GetDeviceServiceAttributeValueCcr(GetDeviceServiceAttributeValueRequest request)
        {
            // Same pattern as SysCfgGetCcr: returned at once, filled later from the dispatcher
            // queue.
            PortSet<GetDeviceServiceAttributeValueResponse, Exception> resultPort = new PortSet<GetDeviceServiceAttributeValueResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetDeviceServiceAttributeValueCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt, with the same steps and channel handling as SysCfgGetCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetDeviceServiceAttributeValueCcrInternal(GetDeviceServiceAttributeValueRequest request, PortSet<GetDeviceServiceAttributeValueResponse, Exception> resultPort)
        {
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginGetDeviceServiceAttributeValue(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows the call's fault or communication error into the catch below.
                    GetDeviceServiceAttributeValueResponse response = ((DeviceRegistryPortType)serviceChannel).EndGetDeviceServiceAttributeValue(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Runs after the Choice handler, so failed already holds this attempt's outcome.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion

        #region GetDeviceServiceInfoCcr(GetDeviceServiceInfoRequest request)
        /// <summary>
        /// CCR wrapper for the GetDeviceServiceInfo operation.
        /// </summary>
        public PortSet<GetDeviceServiceInfoResponse, Exception> GetDeviceServiceInfoCcr(GetDeviceServiceInfoRequest request)
        {
            // Same pattern as SysCfgGetCcr: returned at once, filled later from the dispatcher
            // queue.
            PortSet<GetDeviceServiceInfoResponse, Exception> resultPort = new PortSet<GetDeviceServiceInfoResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetDeviceServiceInfoCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt, with the same steps and channel handling as SysCfgGetCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetDeviceServiceInfoCcrInternal(GetDeviceServiceInfoRequest request, PortSet<GetDeviceServiceInfoResponse, Exception> resultPort)
        {
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginGetDeviceServiceInfo(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows the call's fault or communication error into the catch below.
                    GetDeviceServiceInfoResponse response = ((DeviceRegistryPortType)serviceChannel).EndGetDeviceServiceInfo(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Runs after the Choice handler, so failed already holds this attempt's outcome.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion

        #region GetDevicesCcr(GetDevicesRequest request)
        /// <summary>
        /// CCR wrapper for the GetDevices operation.
        /// </summary>
        public PortSet<GetDevicesResponse, Exception> GetDevicesCcr(GetDevicesRequest request)
        {
            // Same pattern as SysCfgGetCcr: returned at once, filled later from the dispatcher
            // queue.
            PortSet<GetDevicesResponse, Exception> resultPort = new PortSet<GetDevicesResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetDevicesCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt, with the same steps and channel handling as SysCfgGetCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetDevicesCcrInternal(GetDevicesRequest request, PortSet<GetDevicesResponse, Exception> resultPort)
        {
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginGetDevices(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows the call's fault or communication error into the catch below.
                    GetDevicesResponse response = ((DeviceRegistryPortType)serviceChannel).EndGetDevices(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Runs after the Choice handler, so failed already holds this attempt's outcome.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion

        #region GetPageCcr(GetPageRequest request)
        /// <summary>
        /// CCR wrapper for the GetPage operation.
        /// </summary>
        public PortSet<GetPageResponse, Exception> GetPageCcr(GetPageRequest request)
        {
            // Same pattern as SysCfgGetCcr: returned at once, filled later from the dispatcher
            // queue.
            PortSet<GetPageResponse, Exception> resultPort = new PortSet<GetPageResponse, Exception>();

            // Note: You can use a CCR Iterator instead of a lambda function.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetPageCcrInternal, DispatcherQueue);
            }));

            return resultPort;

        }

        /// <summary>
        /// One attempt, with the same steps and channel handling as SysCfgGetCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetPageCcrInternal(GetPageRequest request, PortSet<GetPageResponse, Exception> resultPort)
        {
            DeviceRegistryPortTypeChannel serviceChannel = DeviceRegistryPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(PortSet<IAsyncResult, Exception>.From(delegate (AsyncCallback callback)
            {
                ((DeviceRegistryPortType)serviceChannel).BeginGetPage(request, callback, null);
            }), delegate (IAsyncResult asyncResult)
            {
                // The 'failed' variable is needed because you cannot have a yield in a catch-block (see Iterator help docs)
                try
                {// Called on CCR-managed thread
                    // End rethrows the call's fault or communication error into the catch below.
                    GetPageResponse response = ((DeviceRegistryPortType)serviceChannel).EndGetPage(asyncResult);

                    // Close channel if the operation completes without an exception
                    CcrHelpers.SafeCloseChannel(serviceChannel);
                    // Post the response to the response port.
                    resultPort.Post(response);
                }
                catch (Exception e)
                {
                    resultPort.Post(e);
                    failed = true;
                }
            },
            delegate (Exception failureException)
            {// Called on CCR-managed thread
                resultPort.Post(failureException);
                failed = true;
            }
            );

            // Runs after the Choice handler, so failed already holds this attempt's outcome.
            if (!failed)
            {
                // Close channel if the operation doesn't throw an exception
                CcrHelpers.SafeCloseChannel(serviceChannel);
            }
            else
            {
                // Abort channel if the operation throws an exception
                serviceChannel.Abort();
            }

            // Break from enumerator.
            yield break;
        }
        #endregion
    }
}
