/*
 * Exposes media configuration get and set operations as Concurrency and Coordination Runtime (CCR)
 * calls that return a PortSet holding either a typed response or an Exception. Each public ...Ccr
 * method creates a result port and schedules a SafeIterativeTask on DispatcherQueue. That task
 * passes the request, the port and the matching ...CcrInternal iterator to
 * CcrHelpers.InvokeWithRetry, and the method returns the port at once. Each internal iterator
 * wraps the request in its ...Request1 message and runs the matching _client call through an
 * InternalTask limited by GlobalHelper.TaskRemainTime. It waits for the outcome with
 * Arbiter.Choice and posts either the unwrapped response or the exception to the port. Every
 * method shares the instance's _client proxy, _synchronizationContext and DispatcherQueue, and
 * callers only see results by attaching receivers to the returned port.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Security;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public partial class MediaClientCcr : IDisposable
    {
        #region Methods

        #region GET

        #region GetVideoSourceConfigurationCcr

        /// <summary>
        /// Runs one video source configuration request against _client and posts its outcome to
        /// resultPort. The iterator pauses at the yield until the task's port delivers a reply or
        /// an exception, then maps that outcome onto a GetVideoSourceConfigurationResponse. A
        /// successful call with no payload still produces a default-constructed response rather
        /// than an error, so a receiver on the success side must check the contents.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourceConfigurationCcrInternal(GetVideoSourceConfigurationRequest request, PortSet<GetVideoSourceConfigurationResponse, Exception> resultPort)
        {
            // Created up front so every branch has a non-null object to work with: the success
            // branch may replace it, and the failure branches set a property on it.
            GetVideoSourceConfigurationResponse response = new GetVideoSourceConfigurationResponse();
            // Carries the exception from the failure handler past the yield into the switch below.
            Exception ex = null;

            // Stays null unless the success handler runs; the Response case tests it before
            // unwrapping.
            GetVideoSourceConfigurationResponse1 response1 = null;
            
            // The proxy call takes the ...Request1 message type, so the outer request is wrapped
            // before it reaches _client.
            GetVideoSourceConfigurationRequest1 request1 = new GetVideoSourceConfigurationRequest1(request);
            // Binds _client.GetVideoSourceConfiguration as a Func so InternalTask can invoke it
            // with request1 later. The last argument turns the remaining time into whole
            // milliseconds by truncation, so a TaskRemainTime of 2500.9 ms is passed as 2500.
            var activity = new InternalTask<GetVideoSourceConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetVideoSourceConfigurationRequest1, GetVideoSourceConfigurationResponse1>(_client.GetVideoSourceConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            // Starts as Exception; one of the two handlers below overwrites it before the iterator
            // resumes.
            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // ExecuteCcrTask returns a port that receives either the typed reply or an Exception.
            // Arbiter.Choice runs only the handler for whichever message arrives first, and
            // yielding it suspends this iterator until that handler has finished, so the locals it
            // sets are ready for the switch.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetVideoSourceConfigurationResponse1 successResponse)
                {
                    // Keeps the wrapper; the inner payload is unwrapped later in the switch.
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    // Any exception from the call arrives here, whatever its type, and is
                    // classified as Exception.
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            // Turns the recorded outcome into fields of response. The Exception property set here
            // decides which message type is posted afterwards.
            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // Both checks are needed. A null wrapper or a null inner payload leaves the
                    // default response from above in place, so the caller receives an empty
                    // response instead of an Exception.
                    if ((response1 != null) && (response1.GetVideoSourceConfigurationResponse != null))
                    {
                        response = response1.GetVideoSourceConfigurationResponse;
                    }
                    break;
                // Stores the exception on Fault, which the posting step below does not inspect, so
                // in this case the response object itself is posted.
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                // Exception and any unlisted value land here. Storing the exception on the
                // response makes the check below route it to the Exception side of the port.
                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // The PortSet accepts both types. Posting the Exception itself, rather than a response
            // carrying it, lets receivers tell failure from success by message type alone.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetVideoSourceConfigurationCcr

        #region GetVideoEncoderConfigurationCcr

        /// <summary>
        /// Starts an asynchronous video encoder configuration read and returns its port
        /// immediately, before the device has been contacted. Later the port receives a
        /// GetVideoEncoderConfigurationResponse or an Exception, produced by
        /// GetVideoEncoderConfigurationCcrInternal when CcrHelpers.InvokeWithRetry runs it on
        /// DispatcherQueue.
        /// </summary>
        public PortSet<GetVideoEncoderConfigurationResponse, Exception> GetVideoEncoderConfigurationCcr(GetVideoEncoderConfigurationRequest request)
        {
            // The same port instance goes to the helper and back to the caller, so whatever the
            // internal iterator posts reaches the caller's receivers.
            var resultPort = new PortSet<GetVideoEncoderConfigurationResponse, Exception>();

            // Arbiter.Activate queues the task on DispatcherQueue and returns without waiting. The
            // delegate supplies the enumerator that CcrHelpers.InvokeWithRetry builds around the
            // internal method, and SafeIterativeTask steps through it.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetVideoEncoderConfigurationRequest, GetVideoEncoderConfigurationResponse>(GetVideoEncoderConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            // May be returned before the scheduled task has run. CCR ports queue posted messages
            // until a receiver takes them, so a receiver attached after the post still gets the
            // result.
            return resultPort;
        }

        /// <summary>
        /// Performs the encoder read for GetVideoEncoderConfigurationCcr. The flow is wrap,
        /// execute, wait, classify, post, and it is driven by the iterator InvokeWithRetry
        /// receives.
        /// </summary>
        private IEnumerator<ITask> GetVideoEncoderConfigurationCcrInternal(GetVideoEncoderConfigurationRequest request, PortSet<GetVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            GetVideoEncoderConfigurationResponse response = new GetVideoEncoderConfigurationResponse();
            Exception ex = null;

            GetVideoEncoderConfigurationResponse1 response1 = null;
            
            GetVideoEncoderConfigurationRequest1 request1 = new GetVideoEncoderConfigurationRequest1(request);
            // The Func targets _client.GetVideoEncoderConfiguration. The timeout is read from
            // GlobalHelper.TaskRemainTime when this line runs, not when the public method was
            // called.
            var activity = new InternalTask<GetVideoEncoderConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetVideoEncoderConfigurationRequest1, GetVideoEncoderConfigurationResponse1>(_client.GetVideoEncoderConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // The iterator stays suspended here until the task's port produces a reply or an
            // exception.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetVideoEncoderConfigurationResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // An empty encoder reply leaves the freshly constructed response to be posted
                    // on the success side.
                    if ((response1 != null) && (response1.GetVideoEncoderConfigurationResponse != null))
                    {
                        response = response1.GetVideoEncoderConfigurationResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // A failure recorded by the switch goes out as a bare Exception; everything else,
            // including the Fault case, goes out as the response.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetVideoEncoderConfigurationCcr

        #region GetAudioSourceConfigurationCcr

        /// <summary>
        /// Schedules an audio source configuration read on DispatcherQueue and returns the port at
        /// once. GetAudioSourceConfigurationCcrInternal, invoked through
        /// CcrHelpers.InvokeWithRetry, posts the typed response or an Exception to it.
        /// </summary>
        public PortSet<GetAudioSourceConfigurationResponse, Exception> GetAudioSourceConfigurationCcr(GetAudioSourceConfigurationRequest request)
        {
            var resultPort = new PortSet<GetAudioSourceConfigurationResponse, Exception>();

            // Activation does not block; the caller's thread returns before the device call
            // starts.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetAudioSourceConfigurationRequest, GetAudioSourceConfigurationResponse>(GetAudioSourceConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Internal iterator for the audio source read. It posts to the same port the public
        /// wrapper returned.
        /// </summary>
        private IEnumerator<ITask> GetAudioSourceConfigurationCcrInternal(GetAudioSourceConfigurationRequest request, PortSet<GetAudioSourceConfigurationResponse, Exception> resultPort)
        {
            GetAudioSourceConfigurationResponse response = new GetAudioSourceConfigurationResponse();
            Exception ex = null;

            GetAudioSourceConfigurationResponse1 response1 = null;
            
            GetAudioSourceConfigurationRequest1 request1 = new GetAudioSourceConfigurationRequest1(request);
            // Uses _client.GetAudioSourceConfiguration with the same remaining-time budget in
            // truncated milliseconds as the other calls here.
            var activity = new InternalTask<GetAudioSourceConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetAudioSourceConfigurationRequest1, GetAudioSourceConfigurationResponse1>(_client.GetAudioSourceConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // Only one of the two handlers runs, and its assignments are visible once the iterator
            // resumes.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetAudioSourceConfigurationResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // A null wrapper or a null inner response means the default object created at
                    // the start is what the caller receives.
                    if ((response1 != null) && (response1.GetAudioSourceConfigurationResponse != null))
                    {
                        response = response1.GetAudioSourceConfigurationResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Receivers distinguish the outcome by the message type posted, not by inspecting
            // response fields.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetAudioSourceConfigurationCcr

        #region GetAudioEncoderConfigurationCcr

        /// <summary>
        /// Asynchronous entry point for reading an audio encoder configuration. The result port is
        /// returned immediately and filled later by GetAudioEncoderConfigurationCcrInternal via
        /// CcrHelpers.InvokeWithRetry on DispatcherQueue.
        /// </summary>
        public PortSet<GetAudioEncoderConfigurationResponse, Exception> GetAudioEncoderConfigurationCcr(GetAudioEncoderConfigurationRequest request)
        {
            var resultPort = new PortSet<GetAudioEncoderConfigurationResponse, Exception>();

            // Runs on DispatcherQueue, so the work, and any handlers it triggers, execute on that
            // queue's threads rather than the caller's.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetAudioEncoderConfigurationRequest, GetAudioEncoderConfigurationResponse>(GetAudioEncoderConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Executes the audio encoder read and translates its outcome into a message on resultPort.
        /// </summary>
        private IEnumerator<ITask> GetAudioEncoderConfigurationCcrInternal(GetAudioEncoderConfigurationRequest request, PortSet<GetAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            GetAudioEncoderConfigurationResponse response = new GetAudioEncoderConfigurationResponse();
            Exception ex = null;

            GetAudioEncoderConfigurationResponse1 response1 = null;
            
            GetAudioEncoderConfigurationRequest1 request1 = new GetAudioEncoderConfigurationRequest1(request);
            // Binds _client.GetAudioEncoderConfiguration and limits it to the remaining time
            // budget, cast to int milliseconds.
            var activity = new InternalTask<GetAudioEncoderConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetAudioEncoderConfigurationRequest1, GetAudioEncoderConfigurationResponse1>(_client.GetAudioEncoderConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // Yielding the Choice hands control back to the dispatcher until the task reports.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetAudioEncoderConfigurationResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // The payload is unwrapped only when both the wrapper and its inner response
                    // exist.
                    if ((response1 != null) && (response1.GetAudioEncoderConfigurationResponse != null))
                    {
                        response = response1.GetAudioEncoderConfigurationResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // The Exception side is used only when the switch set response.Exception.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetAudioEncoderConfigurationCcr

        #region GetVideoAnalyticsConfigurationCcr

        /// <summary>
        /// Begins an asynchronous video analytics configuration read and returns the port right
        /// away. GetVideoAnalyticsConfigurationCcrInternal posts either the typed response or an
        /// Exception once CcrHelpers.InvokeWithRetry has run it.
        /// </summary>
        public PortSet<GetVideoAnalyticsConfigurationResponse, Exception> GetVideoAnalyticsConfigurationCcr(GetVideoAnalyticsConfigurationRequest request)
        {
            var resultPort = new PortSet<GetVideoAnalyticsConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetVideoAnalyticsConfigurationRequest, GetVideoAnalyticsConfigurationResponse>(GetVideoAnalyticsConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Internal iterator for the analytics read. It follows the same outcome mapping as the
        /// other configuration calls in this class.
        /// </summary>
        private IEnumerator<ITask> GetVideoAnalyticsConfigurationCcrInternal(GetVideoAnalyticsConfigurationRequest request, PortSet<GetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            GetVideoAnalyticsConfigurationResponse response = new GetVideoAnalyticsConfigurationResponse();
            Exception ex = null;

            GetVideoAnalyticsConfigurationResponse1 response1 = null;
            
            GetVideoAnalyticsConfigurationRequest1 request1 = new GetVideoAnalyticsConfigurationRequest1(request);
            // The call goes to _client.GetVideoAnalyticsConfiguration; a remaining time of 1000.4
            // ms would be passed as 1000.
            var activity = new InternalTask<GetVideoAnalyticsConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetVideoAnalyticsConfigurationRequest1, GetVideoAnalyticsConfigurationResponse1>(_client.GetVideoAnalyticsConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // The success handler receives the Response1 wrapper; the analytics payload is
            // extracted in the switch.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetVideoAnalyticsConfigurationResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // An empty analytics reply is not treated as an error; the default response is
                    // posted instead.
                    if ((response1 != null) && (response1.GetVideoAnalyticsConfigurationResponse != null))
                    {
                        response = response1.GetVideoAnalyticsConfigurationResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // A failed call reaches receivers as the Exception from the task, not wrapped in a
            // response.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetVideoAnalyticsConfigurationCcr

        #region GetMetadataConfigurationCcr

        /// <summary>
        /// Starts an asynchronous metadata configuration read and returns its port before any
        /// result exists. GetMetadataConfigurationCcrInternal, run through
        /// CcrHelpers.InvokeWithRetry on DispatcherQueue, posts the typed response or an Exception.
        /// </summary>
        public PortSet<GetMetadataConfigurationResponse, Exception> GetMetadataConfigurationCcr(GetMetadataConfigurationRequest request)
        {
            var resultPort = new PortSet<GetMetadataConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetMetadataConfigurationRequest, GetMetadataConfigurationResponse>(GetMetadataConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Internal iterator for the metadata read, posting its single outcome to resultPort.
        /// </summary>
        private IEnumerator<ITask> GetMetadataConfigurationCcrInternal(GetMetadataConfigurationRequest request, PortSet<GetMetadataConfigurationResponse, Exception> resultPort)
        {
            GetMetadataConfigurationResponse response = new GetMetadataConfigurationResponse();
            Exception ex = null;

            GetMetadataConfigurationResponse1 response1 = null;
            
            GetMetadataConfigurationRequest1 request1 = new GetMetadataConfigurationRequest1(request);
            // Wraps _client.GetMetadataConfiguration so InternalTask can invoke it within the
            // current remaining time budget.
            var activity = new InternalTask<GetMetadataConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetMetadataConfigurationRequest1, GetMetadataConfigurationResponse1>(_client.GetMetadataConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // Suspends until ExecuteCcrTask's port yields a reply or an exception.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetMetadataConfigurationResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // Guards against a success message whose wrapper or inner metadata response is
                    // null.
                    if ((response1 != null) && (response1.GetMetadataConfigurationResponse != null))
                    {
                        response = response1.GetMetadataConfigurationResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // The exception path posts ex itself, which came from the failure handler.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetMetadataConfigurationCcr

        #region GetCompatibleVideoEncoderConfigurationsCcr

        /// <summary>
        /// Asynchronous query for video encoder configurations compatible with the request. The
        /// port is returned immediately, and GetCompatibleVideoEncoderConfigurationsCcrInternal
        /// fills it via CcrHelpers.InvokeWithRetry.
        /// </summary>
        public PortSet<GetCompatibleVideoEncoderConfigurationsResponse, Exception> GetCompatibleVideoEncoderConfigurationsCcr(GetCompatibleVideoEncoderConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetCompatibleVideoEncoderConfigurationsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCompatibleVideoEncoderConfigurationsRequest, GetCompatibleVideoEncoderConfigurationsResponse>(GetCompatibleVideoEncoderConfigurationsCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Runs the compatibility query for video encoder configurations and maps its outcome onto
        /// resultPort.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleVideoEncoderConfigurationsCcrInternal(GetCompatibleVideoEncoderConfigurationsRequest request, PortSet<GetCompatibleVideoEncoderConfigurationsResponse, Exception> resultPort)
        {
            GetCompatibleVideoEncoderConfigurationsResponse response = new GetCompatibleVideoEncoderConfigurationsResponse();
            Exception ex = null;

            GetCompatibleVideoEncoderConfigurationsResponse1 response1 = null;
            
            GetCompatibleVideoEncoderConfigurationsRequest1 request1 = new GetCompatibleVideoEncoderConfigurationsRequest1(request);
            // Binds _client.GetCompatibleVideoEncoderConfigurations; the timeout is the remaining
            // task time in whole milliseconds.
            var activity = new InternalTask<GetCompatibleVideoEncoderConfigurationsRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetCompatibleVideoEncoderConfigurationsRequest1, GetCompatibleVideoEncoderConfigurationsResponse1>(_client.GetCompatibleVideoEncoderConfigurations), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // Exactly one of the two handlers below fires for this wait.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetCompatibleVideoEncoderConfigurationsResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // If the reply carries no inner response, the caller gets the empty default
                    // response instead of an error.
                    if ((response1 != null) && (response1.GetCompatibleVideoEncoderConfigurationsResponse != null))
                    {
                        response = response1.GetCompatibleVideoEncoderConfigurationsResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Success and the Fault case post the response; only a recorded Exception posts the
            // exception.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetCompatibleVideoEncoderConfigurationsCcr

        #region GetCompatibleVideoSourceConfigurationsCcr

        /// <summary>
        /// Asynchronous query for compatible video source configurations. It returns the port at
        /// once, and GetCompatibleVideoSourceConfigurationsCcrInternal posts to it later on
        /// DispatcherQueue.
        /// </summary>
        public PortSet<GetCompatibleVideoSourceConfigurationsResponse, Exception> GetCompatibleVideoSourceConfigurationsCcr(GetCompatibleVideoSourceConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetCompatibleVideoSourceConfigurationsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCompatibleVideoSourceConfigurationsRequest, GetCompatibleVideoSourceConfigurationsResponse>(GetCompatibleVideoSourceConfigurationsCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Runs the compatible video source query and posts its outcome.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleVideoSourceConfigurationsCcrInternal(GetCompatibleVideoSourceConfigurationsRequest request, PortSet<GetCompatibleVideoSourceConfigurationsResponse, Exception> resultPort)
        {
            GetCompatibleVideoSourceConfigurationsResponse response = new GetCompatibleVideoSourceConfigurationsResponse();
            Exception ex = null;

            GetCompatibleVideoSourceConfigurationsResponse1 response1 = null;
            
            GetCompatibleVideoSourceConfigurationsRequest1 request1 = new GetCompatibleVideoSourceConfigurationsRequest1(request);
            // Invokes _client.GetCompatibleVideoSourceConfigurations through InternalTask, bounded
            // by the remaining time read at this point.
            var activity = new InternalTask<GetCompatibleVideoSourceConfigurationsRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetCompatibleVideoSourceConfigurationsRequest1, GetCompatibleVideoSourceConfigurationsResponse1>(_client.GetCompatibleVideoSourceConfigurations), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetCompatibleVideoSourceConfigurationsResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // Unwraps the inner response only when both levels are non-null.
                    if ((response1 != null) && (response1.GetCompatibleVideoSourceConfigurationsResponse != null))
                    {
                        response = response1.GetCompatibleVideoSourceConfigurationsResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Receivers get the exception directly on the Exception side of the PortSet.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetCompatibleVideoSourceConfigurationsCcr

        #region GetCompatibleAudioEncoderConfigurationsCcr

        /// <summary>
        /// Asynchronous query for compatible audio encoder configurations. The port is handed back
        /// immediately, and the internal iterator fills it through CcrHelpers.InvokeWithRetry.
        /// </summary>
        public PortSet<GetCompatibleAudioEncoderConfigurationsResponse, Exception> GetCompatibleAudioEncoderConfigurationsCcr(GetCompatibleAudioEncoderConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetCompatibleAudioEncoderConfigurationsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCompatibleAudioEncoderConfigurationsRequest, GetCompatibleAudioEncoderConfigurationsResponse>(GetCompatibleAudioEncoderConfigurationsCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Runs the compatible audio encoder query and posts the result or exception to resultPort.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleAudioEncoderConfigurationsCcrInternal(GetCompatibleAudioEncoderConfigurationsRequest request, PortSet<GetCompatibleAudioEncoderConfigurationsResponse, Exception> resultPort)
        {
            GetCompatibleAudioEncoderConfigurationsResponse response = new GetCompatibleAudioEncoderConfigurationsResponse();
            Exception ex = null;

            GetCompatibleAudioEncoderConfigurationsResponse1 response1 = null;
            
            GetCompatibleAudioEncoderConfigurationsRequest1 request1 = new GetCompatibleAudioEncoderConfigurationsRequest1(request);
            // Targets _client.GetCompatibleAudioEncoderConfigurations with the truncated
            // remaining-time budget in milliseconds.
            var activity = new InternalTask<GetCompatibleAudioEncoderConfigurationsRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetCompatibleAudioEncoderConfigurationsRequest1, GetCompatibleAudioEncoderConfigurationsResponse1>(_client.GetCompatibleAudioEncoderConfigurations), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetCompatibleAudioEncoderConfigurationsResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // A missing payload leaves the default response to be posted as a success.
                    if ((response1 != null) && (response1.GetCompatibleAudioEncoderConfigurationsResponse != null))
                    {
                        response = response1.GetCompatibleAudioEncoderConfigurationsResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Chooses the port side by whether the switch recorded an exception.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetCompatibleAudioEncoderConfigurationsCcr

        #region GetCompatibleAudioSourceConfigurationsCcr

        /// <summary>
        /// Asynchronous query for compatible audio source configurations. It returns at once, and
        /// GetCompatibleAudioSourceConfigurationsCcrInternal posts to the port once run by
        /// CcrHelpers.InvokeWithRetry.
        /// </summary>
        public PortSet<GetCompatibleAudioSourceConfigurationsResponse, Exception> GetCompatibleAudioSourceConfigurationsCcr(GetCompatibleAudioSourceConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetCompatibleAudioSourceConfigurationsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCompatibleAudioSourceConfigurationsRequest, GetCompatibleAudioSourceConfigurationsResponse>(GetCompatibleAudioSourceConfigurationsCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Executes the compatible audio source query and reports its outcome on resultPort.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleAudioSourceConfigurationsCcrInternal(GetCompatibleAudioSourceConfigurationsRequest request, PortSet<GetCompatibleAudioSourceConfigurationsResponse, Exception> resultPort)
        {
            GetCompatibleAudioSourceConfigurationsResponse response = new GetCompatibleAudioSourceConfigurationsResponse();
            Exception ex = null;

            GetCompatibleAudioSourceConfigurationsResponse1 response1 = null;
            
            GetCompatibleAudioSourceConfigurationsRequest1 request1 = new GetCompatibleAudioSourceConfigurationsRequest1(request);
            // Binds _client.GetCompatibleAudioSourceConfigurations so InternalTask calls it with
            // the wrapped request within the remaining time.
            var activity = new InternalTask<GetCompatibleAudioSourceConfigurationsRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetCompatibleAudioSourceConfigurationsRequest1, GetCompatibleAudioSourceConfigurationsResponse1>(_client.GetCompatibleAudioSourceConfigurations), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetCompatibleAudioSourceConfigurationsResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // Both the wrapper and its inner response must be present for the reply to
                    // replace the default.
                    if ((response1 != null) && (response1.GetCompatibleAudioSourceConfigurationsResponse != null))
                    {
                        response = response1.GetCompatibleAudioSourceConfigurationsResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Exception results go to the Exception side; all other outcomes post the response
            // object.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetCompatibleAudioSourceConfigurationsCcr

        #region GetCompatibleVideoAnalyticsConfigurationsCcr

        /// <summary>
        /// Asynchronous query for compatible video analytics configurations. The port is returned
        /// before the call runs and later receives the typed response or an Exception.
        /// </summary>
        public PortSet<GetCompatibleVideoAnalyticsConfigurationsResponse, Exception> GetCompatibleVideoAnalyticsConfigurationsCcr(GetCompatibleVideoAnalyticsConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetCompatibleVideoAnalyticsConfigurationsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCompatibleVideoAnalyticsConfigurationsRequest, GetCompatibleVideoAnalyticsConfigurationsResponse>(GetCompatibleVideoAnalyticsConfigurationsCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Runs the compatible video analytics query and maps the outcome onto resultPort.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleVideoAnalyticsConfigurationsCcrInternal(GetCompatibleVideoAnalyticsConfigurationsRequest request, PortSet<GetCompatibleVideoAnalyticsConfigurationsResponse, Exception> resultPort)
        {
            GetCompatibleVideoAnalyticsConfigurationsResponse response = new GetCompatibleVideoAnalyticsConfigurationsResponse();
            Exception ex = null;

            GetCompatibleVideoAnalyticsConfigurationsResponse1 response1 = null;
            
            GetCompatibleVideoAnalyticsConfigurationsRequest1 request1 = new GetCompatibleVideoAnalyticsConfigurationsRequest1(request);
            // The call goes to _client.GetCompatibleVideoAnalyticsConfigurations, limited by the
            // remaining time cast to int milliseconds.
            var activity = new InternalTask<GetCompatibleVideoAnalyticsConfigurationsRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetCompatibleVideoAnalyticsConfigurationsRequest1, GetCompatibleVideoAnalyticsConfigurationsResponse1>(_client.GetCompatibleVideoAnalyticsConfigurations), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetCompatibleVideoAnalyticsConfigurationsResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // A null wrapper or inner response means the caller sees the default response
                    // on the success side.
                    if ((response1 != null) && (response1.GetCompatibleVideoAnalyticsConfigurationsResponse != null))
                    {
                        response = response1.GetCompatibleVideoAnalyticsConfigurationsResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Failure reaches receivers as the original exception, not inside a response.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetCompatibleVideoAnalyticsConfigurationsCcr

        #region GetCompatibleMetadataConfigurationsCcr

        /// <summary>
        /// Asynchronous query for compatible metadata configurations. It returns the port
        /// immediately, and GetCompatibleMetadataConfigurationsCcrInternal fills it via
        /// CcrHelpers.InvokeWithRetry on DispatcherQueue.
        /// </summary>
        public PortSet<GetCompatibleMetadataConfigurationsResponse, Exception> GetCompatibleMetadataConfigurationsCcr(GetCompatibleMetadataConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetCompatibleMetadataConfigurationsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCompatibleMetadataConfigurationsRequest, GetCompatibleMetadataConfigurationsResponse>(GetCompatibleMetadataConfigurationsCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Executes the compatible metadata query and posts the outcome to resultPort.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleMetadataConfigurationsCcrInternal(GetCompatibleMetadataConfigurationsRequest request, PortSet<GetCompatibleMetadataConfigurationsResponse, Exception> resultPort)
        {
            GetCompatibleMetadataConfigurationsResponse response = new GetCompatibleMetadataConfigurationsResponse();
            Exception ex = null;

            GetCompatibleMetadataConfigurationsResponse1 response1 = null;
            
            GetCompatibleMetadataConfigurationsRequest1 request1 = new GetCompatibleMetadataConfigurationsRequest1(request);
            // Binds _client.GetCompatibleMetadataConfigurations, with the timeout taken from the
            // remaining task time at this line.
            var activity = new InternalTask<GetCompatibleMetadataConfigurationsRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<GetCompatibleMetadataConfigurationsRequest1, GetCompatibleMetadataConfigurationsResponse1>(_client.GetCompatibleMetadataConfigurations), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(GetCompatibleMetadataConfigurationsResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // The inner response replaces the default only when both it and its wrapper
                    // are non-null.
                    if ((response1 != null) && (response1.GetCompatibleMetadataConfigurationsResponse != null))
                    {
                        response = response1.GetCompatibleMetadataConfigurationsResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // Posts the exception alone when one was recorded, otherwise the response.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion GetCompatibleMetadataConfigurationsCcr

        #endregion GET

        #region SET

        #region SetVideoSourceConfigurationCcr

        /// <summary>
        /// Asynchronously applies a video source configuration and returns the port at once. Once
        /// CcrHelpers.InvokeWithRetry runs SetVideoSourceConfigurationCcrInternal, the port
        /// receives a SetVideoSourceConfigurationResponse or an Exception.
        /// </summary>
        public PortSet<SetVideoSourceConfigurationResponse, Exception> SetVideoSourceConfigurationCcr(SetVideoSourceConfigurationRequest request)
        {
            var resultPort = new PortSet<SetVideoSourceConfigurationResponse, Exception>();

            // Scheduling is non-blocking, so the configuration change may not have been sent when
            // this method returns.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetVideoSourceConfigurationRequest, SetVideoSourceConfigurationResponse>(SetVideoSourceConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            return resultPort;
        }

        /// <summary>
        /// Sends the video source configuration change through _client and posts the
        /// acknowledgement or the exception to resultPort.
        /// </summary>
        private IEnumerator<ITask> SetVideoSourceConfigurationCcrInternal(SetVideoSourceConfigurationRequest request, PortSet<SetVideoSourceConfigurationResponse, Exception> resultPort)
        {
            SetVideoSourceConfigurationResponse response = new SetVideoSourceConfigurationResponse();
            Exception ex = null;

            SetVideoSourceConfigurationResponse1 response1 = null;
            
            SetVideoSourceConfigurationRequest1 request1 = new SetVideoSourceConfigurationRequest1(request);
            // Binds _client.SetVideoSourceConfiguration; the same remaining-time budget in
            // truncated milliseconds applies to writes as to reads.
            var activity = new InternalTask<SetVideoSourceConfigurationRequest1>(_client, request1, 8.0, _synchronizationContext, new Func<SetVideoSourceConfigurationRequest1, SetVideoSourceConfigurationResponse1>(_client.SetVideoSourceConfiguration), (int)GlobalHelper.TaskRemainTime.TimeSpan.TotalMilliseconds);

            CcrServiceBase.ResponseType activityResponse = CcrServiceBase.ResponseType.Exception;
            ex = null;
            // Waits for the set call to report success or an exception before classifying it.
            yield return Arbiter.Choice(activity.ExecuteCcrTask()
                , delegate(SetVideoSourceConfigurationResponse1 successResponse)
                {
                    response1 = successResponse;
                    activityResponse = CcrServiceBase.ResponseType.Response;
                }
                , delegate(Exception exceptionResponse)
                {
                    ex = exceptionResponse;
                    activityResponse = CcrServiceBase.ResponseType.Exception;
                }
                );

            switch (activityResponse)
            {
                case CcrServiceBase.ResponseType.Response:
                    // A reply with no inner response still counts as success and posts the default
                    // response.
                    if ((response1 != null) && (response1.SetVideoSourceConfigurationResponse != null))
                    {
                        response = response1.SetVideoSourceConfigurationResponse;
                    }
                    break;
                case CcrServiceBase.ResponseType.FaultException:
                    response.Fault = ex;
                    break;

                case CcrServiceBase.ResponseType.Exception:
                default:
                    response.Exception = ex;
                    break;
            }

            // The exception side is used only when the switch stored an exception on the response.
            if (response.Exception != null)
            {
                resultPort.Post(response.Exception);
            }
            else
            {
                resultPort.Post(response);
            }
        }

        #endregion SetVideoSourceConfigurationCcr

        #region SetVideoEncoderConfigurationCcr

        /// <summary>
        /// Asynchronously applies a video encoder configuration and returns the port immediately.
        /// SetVideoEncoderConfigurationCcrInternal, passed to CcrHelpers.InvokeWithRetry, posts a
        /// SetVideoEncoderConfigurationResponse or an Exception to it.
        /// </summary>
        public PortSet<SetVideoEncoderConfigurationResponse, Exception> SetVideoEncoderConfigurationCcr(SetVideoEncoderConfigurationRequest request)
        {
            var resultPort = new PortSet<SetVideoEncoderConfigurationResponse, Exception>();

            // The task runs on DispatcherQueue; this method only queues it and does not wait.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(delegate
            {
                return 
                    CcrHelpers.InvokeWithRetry(request, resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetVideoEncoderConfigurationRequest, SetVideoEncoderConfigurationResponse>(SetVideoEncoderConfigurationCcrInternal)
                    , DispatcherQueue);
            }));
            // The caller must attach receivers for both message types to learn whether the change
            // was applied.
            return resultPort;
        }

        #endregion SetVideoEncoderConfigurationCcr

        #endregion SET

        #endregion Methods
    }
}
