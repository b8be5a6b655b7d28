using System;
using System.Collections.Generic;
using UnitDriverBase;
using System.ServiceModel;
using ONVIFCommunicationLayer.ServiceWrappers;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer.Search
{
    /// <summary>
    /// Client for the search service. Each public ...Ccr method queues one call on the dispatcher
    /// queue and returns a port that later receives either the response or an exception. The
    /// channel factory is opened once and shared by every call, so dispose this client only after
    /// its outstanding calls have posted.
    /// </summary>
    public class SearchPortClientCcr : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose or finalizer run, so later calls do nothing and the factory is
        /// closed at most once.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Read by every call when it runs, not only at construction, so changing it affects calls
        /// started afterwards.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Used only to build the channel factory in the constructor. Changing it later does not
        /// move the endpoint that calls go to.
        /// </summary>
        public string ServiceAddress { get; set; }
        
        /// <summary>
        /// All call tasks, and their retries, run on this queue. The ...Ccr methods never block the
        /// caller.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        
        /// <summary>
        /// One factory serves every operation. Each call gets its own channel through the out
        /// argument of OperationIterator.
        /// </summary>
        private ChannelFactory<OnvifServicesLatest.Search.SearchPortChannel> SearchPortChannelFactory { get; set; }
        
        public SearchPortClientCcr(Microsoft.Ccr.Core.DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            
            // The factory's binding and addressing are fixed here from the constructor arguments.
            // Changing them means creating a new client.
            SearchPortChannelFactory = ClientBuilder.BuildChannelFactory<OnvifServicesLatest.Search.SearchPortChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        /// <summary>
        /// Closes the shared channel factory. Calls still in flight on channels from it may then
        /// fail and post an exception.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only repeat work already done here, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing argument is true from Dispose and false from the finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // The factory is a managed object. During finalization it may already have been
                // finalized, so it is closed only on the Dispose path.
                if (disposing)
                {
                    if (SearchPortChannelFactory != null)
                        SearchPortChannelFactory.Close();
                }
            }

            // This flag is set even when the factory was null, so a repeated Dispose never closes
            // anything.
            m_disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was never called. It leaves the factory alone.
        /// </summary>
        ~SearchPortClientCcr()
        {
            Dispose(false);
        }
        /// <summary>
        /// Queues GetServiceCapabilities with retries. The returned port receives the unwrapped
        /// response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(OnvifServicesLatest.Search.GetServiceCapabilities request)
        {
            // A new port per call keeps results of concurrent calls apart. Callers must receive
            // from this exact port.
            PortSet<OnvifServicesLatest.Search.GetServiceCapabilitiesResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetServiceCapabilitiesResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetServiceCapabilitiesRequest(request),
                    resultPort, GetServiceCapabilitiesCcrInternal, DispatcherQueue)));

            // Returned before the call has run. Nothing is posted yet at this point.
            return resultPort;
        }


        /// <summary>
        /// One attempt of the call, run by InvokeWithRetry. Both handlers post to the same port
        /// that the caller holds.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(OnvifServicesLatest.Search.GetServiceCapabilitiesRequest request,
            PortSet<OnvifServicesLatest.Search.GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            // The lambda captures the variable, not its current null value. It reads the channel
            // that OperationIterator assigns through the out argument when it begins the call.
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetServiceCapabilities(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            // The service answers with a message wrapper. Only the inner response is posted, so
            // callers never see the wrapper type.
            Handle<OnvifServicesLatest.Search.GetServiceCapabilitiesResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetServiceCapabilitiesResponse1 result)
            {
                // A null wrapper is posted as a null response rather than as an exception. Callers
                // must accept null on the success port.
                resultPort.Post(result == null ? null : result.GetServiceCapabilitiesResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetServiceCapabilitiesResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetRecordingSummary with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetRecordingSummaryResponse, Exception> GetRecordingSummaryCcr(OnvifServicesLatest.Search.GetRecordingSummary request)
        {
            // A new port per call, so concurrent summary calls never share results.
            PortSet<OnvifServicesLatest.Search.GetRecordingSummaryResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetRecordingSummaryResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetRecordingSummaryRequest(request),
                    resultPort, GetRecordingSummaryCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetRecordingSummary, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetRecordingSummaryCcrInternal(OnvifServicesLatest.Search.GetRecordingSummaryRequest request,
            PortSet<OnvifServicesLatest.Search.GetRecordingSummaryResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            // Reads the channel assigned through the out argument of OperationIterator, not the
            // null it starts with.
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetRecordingSummary(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetRecordingSummaryResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetRecordingSummaryResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetRecordingSummaryResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetRecordingSummaryResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetRecordingInformation with retries. It posts the inner response or the
        /// exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetRecordingInformationResponse, Exception> GetRecordingInformationCcr(OnvifServicesLatest.Search.GetRecordingInformation request)
        {
            PortSet<OnvifServicesLatest.Search.GetRecordingInformationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetRecordingInformationResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetRecordingInformationRequest(request),
                    resultPort, GetRecordingInformationCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetRecordingInformation, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetRecordingInformationCcrInternal(OnvifServicesLatest.Search.GetRecordingInformationRequest request,
            PortSet<OnvifServicesLatest.Search.GetRecordingInformationResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            // Reads the channel assigned through the out argument of OperationIterator, not the
            // null it starts with.
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetRecordingInformation(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetRecordingInformationResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetRecordingInformationResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetRecordingInformationResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetRecordingInformationResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Unlike the other operations, the success port carries the MediaAttributes array itself,
        /// not a response object.
        /// </summary>
        public PortSet<OnvifServicesLatest.MediaAttributes[], Exception> GetMediaAttributesCcr(OnvifServicesLatest.Search.GetMediaAttributes request)
        {
            // The port is typed for the array because the handler below posts the array directly.
            PortSet<OnvifServicesLatest.MediaAttributes[], Exception> resultPort = new PortSet<OnvifServicesLatest.MediaAttributes[], Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetMediaAttributesRequest(request),
                    resultPort, GetMediaAttributesCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetMediaAttributes, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetMediaAttributesCcrInternal(OnvifServicesLatest.Search.GetMediaAttributesRequest request,
            PortSet<OnvifServicesLatest.MediaAttributes[], Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            // Reads the channel assigned through the out argument of OperationIterator, not the
            // null it starts with.
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetMediaAttributes(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            // Here the wrapper type is GetMediaAttributesResponse and the payload is
            // GetMediaAttributesResponse1, the reverse of the naming in the other operations.
            Handle<OnvifServicesLatest.Search.GetMediaAttributesResponse, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetMediaAttributesResponse result)
            {
                // A null wrapper is posted as a null array, so callers must tell this apart from
                // an empty array.
                resultPort.Post(result == null ? null : result.GetMediaAttributesResponse1);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetMediaAttributesResponse.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues FindRecordings with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.FindRecordingsResponse, Exception> FindRecordingsCcr(OnvifServicesLatest.Search.FindRecordings request)
        {
            PortSet<OnvifServicesLatest.Search.FindRecordingsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.FindRecordingsResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.FindRecordingsRequest(request),
                    resultPort, FindRecordingsCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of FindRecordings, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> FindRecordingsCcrInternal(OnvifServicesLatest.Search.FindRecordingsRequest request,
            PortSet<OnvifServicesLatest.Search.FindRecordingsResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            // Reads the channel assigned through the out argument of OperationIterator, not the
            // null it starts with.
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginFindRecordings(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.FindRecordingsResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.FindRecordingsResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.FindRecordingsResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.FindRecordingsResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetRecordingSearchResults with retries. It posts the inner response or the
        /// exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetRecordingSearchResultsResponse, Exception> GetRecordingSearchResultsCcr(OnvifServicesLatest.Search.GetRecordingSearchResults request)
        {
            PortSet<OnvifServicesLatest.Search.GetRecordingSearchResultsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetRecordingSearchResultsResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetRecordingSearchResultsRequest(request),
                    resultPort, GetRecordingSearchResultsCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetRecordingSearchResults, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetRecordingSearchResultsCcrInternal(OnvifServicesLatest.Search.GetRecordingSearchResultsRequest request,
            PortSet<OnvifServicesLatest.Search.GetRecordingSearchResultsResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetRecordingSearchResults(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetRecordingSearchResultsResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetRecordingSearchResultsResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetRecordingSearchResultsResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetRecordingSearchResultsResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues FindEvents with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.FindEventsResponse, Exception> FindEventsCcr(OnvifServicesLatest.Search.FindEvents request)
        {
            PortSet<OnvifServicesLatest.Search.FindEventsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.FindEventsResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.FindEventsRequest(request),
                    resultPort, FindEventsCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of FindEvents, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> FindEventsCcrInternal(OnvifServicesLatest.Search.FindEventsRequest request,
            PortSet<OnvifServicesLatest.Search.FindEventsResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginFindEvents(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.FindEventsResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.FindEventsResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.FindEventsResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.FindEventsResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetEventSearchResults with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetEventSearchResultsResponse, Exception> GetEventSearchResultsCcr(OnvifServicesLatest.Search.GetEventSearchResults request)
        {
            PortSet<OnvifServicesLatest.Search.GetEventSearchResultsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetEventSearchResultsResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetEventSearchResultsRequest(request),
                    resultPort, GetEventSearchResultsCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetEventSearchResults, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetEventSearchResultsCcrInternal(OnvifServicesLatest.Search.GetEventSearchResultsRequest request,
            PortSet<OnvifServicesLatest.Search.GetEventSearchResultsResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetEventSearchResults(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetEventSearchResultsResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetEventSearchResultsResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetEventSearchResultsResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetEventSearchResultsResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues FindPTZPosition with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.FindPTZPositionResponse, Exception> FindPTZPositionCcr(OnvifServicesLatest.Search.FindPTZPosition request)
        {
            PortSet<OnvifServicesLatest.Search.FindPTZPositionResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.FindPTZPositionResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.FindPTZPositionRequest(request),
                    resultPort, FindPTZPositionCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of FindPTZPosition, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> FindPTZPositionCcrInternal(OnvifServicesLatest.Search.FindPTZPositionRequest request,
            PortSet<OnvifServicesLatest.Search.FindPTZPositionResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginFindPTZPosition(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.FindPTZPositionResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.FindPTZPositionResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.FindPTZPositionResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.FindPTZPositionResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetPTZPositionSearchResults with retries. It posts the inner response or the
        /// exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse, Exception> GetPTZPositionSearchResultsCcr(OnvifServicesLatest.Search.GetPTZPositionSearchResults request)
        {
            PortSet<OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetPTZPositionSearchResultsRequest(request),
                    resultPort, GetPTZPositionSearchResultsCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetPTZPositionSearchResults, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetPTZPositionSearchResultsCcrInternal(OnvifServicesLatest.Search.GetPTZPositionSearchResultsRequest request,
            PortSet<OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetPTZPositionSearchResults(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetPTZPositionSearchResultsResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetPTZPositionSearchResultsResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetSearchState with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetSearchStateResponse, Exception> GetSearchStateCcr(OnvifServicesLatest.Search.GetSearchState request)
        {
            PortSet<OnvifServicesLatest.Search.GetSearchStateResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetSearchStateResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetSearchStateRequest(request),
                    resultPort, GetSearchStateCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetSearchState, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetSearchStateCcrInternal(OnvifServicesLatest.Search.GetSearchStateRequest request,
            PortSet<OnvifServicesLatest.Search.GetSearchStateResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetSearchState(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetSearchStateResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetSearchStateResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetSearchStateResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetSearchStateResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues EndSearch with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.EndSearchResponse, Exception> EndSearchCcr(OnvifServicesLatest.Search.EndSearch request)
        {
            PortSet<OnvifServicesLatest.Search.EndSearchResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.EndSearchResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.EndSearchRequest(request),
                    resultPort, EndSearchCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of EndSearch, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> EndSearchCcrInternal(OnvifServicesLatest.Search.EndSearchRequest request,
            PortSet<OnvifServicesLatest.Search.EndSearchResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginEndSearch(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.EndSearchResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.EndSearchResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.EndSearchResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.EndSearchResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues FindMetadata with retries. It posts the inner response or the exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.FindMetadataResponse, Exception> FindMetadataCcr(OnvifServicesLatest.Search.FindMetadata request)
        {
            PortSet<OnvifServicesLatest.Search.FindMetadataResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.FindMetadataResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.FindMetadataRequest(request),
                    resultPort, FindMetadataCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of FindMetadata, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> FindMetadataCcrInternal(OnvifServicesLatest.Search.FindMetadataRequest request,
            PortSet<OnvifServicesLatest.Search.FindMetadataResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginFindMetadata(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.FindMetadataResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.FindMetadataResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.FindMetadataResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.FindMetadataResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


        /// <summary>
        /// Queues GetMetadataSearchResults with retries. It posts the inner response or the
        /// exception.
        /// </summary>
        public PortSet<OnvifServicesLatest.Search.GetMetadataSearchResultsResponse, Exception> GetMetadataSearchResultsCcr(OnvifServicesLatest.Search.GetMetadataSearchResults request)
        {
            PortSet<OnvifServicesLatest.Search.GetMetadataSearchResultsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Search.GetMetadataSearchResultsResponse, Exception>();

            // CCr iterative task to perform the Begin/End async pattern
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                CcrHelpers.InvokeWithRetry(
                new OnvifServicesLatest.Search.GetMetadataSearchResultsRequest(request),
                    resultPort, GetMetadataSearchResultsCcrInternal, DispatcherQueue)));

            return resultPort;
        }


        /// <summary>
        /// One attempt of GetMetadataSearchResults, run by InvokeWithRetry.
        /// </summary>
        private IEnumerator<ITask> GetMetadataSearchResultsCcrInternal(OnvifServicesLatest.Search.GetMetadataSearchResultsRequest request,
            PortSet<OnvifServicesLatest.Search.GetMetadataSearchResultsResponse, Exception> resultPort)
        {
            // Invoke operation using standard ClientBase async pattern
            // Create delegate that calls the async service operation
            OnvifServicesLatest.Search.SearchPortChannel serviceChannel = null;
            
            Action<AsyncCallback> asyncInvokeInstance = callback => serviceChannel.BeginGetMetadataSearchResults(request, callback, null);

            // Create delegate to post the response or exception
            bool failed = false;
            Handle<OnvifServicesLatest.Search.GetMetadataSearchResultsResponse1, Exception> endInvokeHandle = delegate(OnvifServicesLatest.Search.GetMetadataSearchResultsResponse1 result)
            {
                // A null wrapper becomes a null result on the success port.
                resultPort.Post(result == null ? null : result.GetMetadataSearchResultsResponse);
            };
            // Create delegate to Post any exception
            Handle<Exception, Exception> onExceptionHandle = delegate(Exception failureException
                )
            {
                // Return any exception to caller
                resultPort.Post(failureException);
                failed = true;
            };
            //invoke the operation
            yield return ServiceClientHelper<OnvifServicesLatest.Search.SearchPortChannel>.OperationIterator(OnvifServicesLatest.Search.GetMetadataSearchResultsResponse1.Method, endInvokeHandle, onExceptionHandle, out serviceChannel, SearchPortChannelFactory, ConnectParams, asyncInvokeInstance, failed);
        }


    }
}
