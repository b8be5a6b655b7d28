/*
 * Wraps a set of callback-based operations on Media_Port as CCR calls that each return a PortSet,
 * which later receives either a typed response or an exception. Every public method builds a fresh
 * port and activates a SafeIterativeTask on DispatcherQueue. That task runs
 * CcrHelpers.InvokeWithRetry with the request, the port and a private iterator. The iterator
 * issues the Media_Port call, and the call's callback posts the outcome to the port. The only
 * state the methods share is DispatcherQueue and Media_Port. Each call's result travels only
 * through its own port.
 */
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    using OnvifServicesVer11.OnvifServiceReferencesVer11;

    public partial class MediaClientCcr : System.IDisposable
    {
        /// <summary>
        /// Returns as soon as the task is queued, so callers must receive on the returned PortSet
        /// (response or exception) rather than expect a result from the call itself.
        /// </summary>
        public PortSet<AddPTZConfigurationResponse, System.Exception> AddPTZConfigurationCcr(AddPTZConfigurationRequest request)
        {
            // A new port per call, captured by the closures below, keeps the results of
            // overlapping calls from reaching each other's receivers.
            PortSet<AddPTZConfigurationResponse, System.Exception> resultPort = new PortSet<AddPTZConfigurationResponse, System.Exception>();
            // The internal iterator is passed as a method group, not invoked, so InvokeWithRetry
            // decides when to run it against the same request and port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<AddPTZConfigurationRequest, AddPTZConfigurationResponse>(request, resultPort,
                AddPTZConfigurationCcrInternal, DispatcherQueue)
            ));
            // The port is handed back before any outcome is posted. A CCR port keeps posted
            // messages until a receiver takes them, so a receiver attached after this return still
            // gets the result.
            return resultPort;
        }

        /// <summary>
        /// Bridges the callback style of Media_Port to the port. It forwards whatever the callback
        /// reports and does not inspect or change the response.
        /// </summary>
        private IEnumerator<ITask> AddPTZConfigurationCcrInternal(AddPTZConfigurationRequest request, PortSet<AddPTZConfigurationResponse, System.Exception> resultPort)
        {
            // The lambda runs whenever Media_Port completes the call, which can be after this
            // iterator has already finished. The port is therefore the only link between the two.
            Media_Port.AddPTZConfiguration(request, (response, exception) =>
            {
                // The response is tested first, so if both arguments are non-null, only the
                // response is posted and the exception is dropped.
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    // Post is overloaded per PortSet member type, so a System.Exception lands in
                    // the exception half of the port. If both callback arguments are null, neither
                    // branch runs and nothing is posted.
                    resultPort.Post(exception);
                }
            });
            // yield break makes this an iterator, so the Media_Port call above runs only on the
            // first MoveNext. No ITask is yielded, so the iterator ends right after issuing the
            // call.
            yield break;
        }

        /// <summary>
        /// Same shape as the PTZ add above. The type arguments given to InvokeWithRetry must match
        /// this request/response pair and the internal method's signature, or the call will not
        /// compile.
        /// </summary>
        public PortSet<RemovePTZConfigurationResponse, System.Exception> RemovePTZConfigurationCcr(RemovePTZConfigurationRequest request)
        {
            // A separate port per invocation also means a caller may issue this removal several
            // times and tell the outcomes apart by port.
            PortSet<RemovePTZConfigurationResponse, System.Exception> resultPort = new PortSet<RemovePTZConfigurationResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<RemovePTZConfigurationRequest, RemovePTZConfigurationResponse>(request, resultPort,
                RemovePTZConfigurationCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// The callback's response and exception are forwarded untouched. Any interpretation of a
        /// fault belongs to whoever receives on the port.
        /// </summary>
        private IEnumerator<ITask> RemovePTZConfigurationCcrInternal(RemovePTZConfigurationRequest request, PortSet<RemovePTZConfigurationResponse, System.Exception> resultPort)
        {
            Media_Port.RemovePTZConfiguration(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            // The iterator only starts the call. Completion is signalled through the port, not
            // through the end of the enumeration.
            yield break;
        }

        /// <summary>
        /// Follows the same schedule-then-return pattern. Its result is again observed only through
        /// the returned port.
        /// </summary>
        public PortSet<AddVideoAnalyticsConfigurationResponse, System.Exception> AddVideoAnalyticsConfigurationCcr(AddVideoAnalyticsConfigurationRequest request)
        {
            PortSet<AddVideoAnalyticsConfigurationResponse, System.Exception> resultPort = new PortSet<AddVideoAnalyticsConfigurationResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<AddVideoAnalyticsConfigurationRequest, AddVideoAnalyticsConfigurationResponse>(request, resultPort,
                AddVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// The forwarding order matches the other internal methods: a response takes precedence
        /// over an exception.
        /// </summary>
        private IEnumerator<ITask> AddVideoAnalyticsConfigurationCcrInternal(AddVideoAnalyticsConfigurationRequest request, PortSet<AddVideoAnalyticsConfigurationResponse, System.Exception> resultPort)
        {
            Media_Port.AddVideoAnalyticsConfiguration(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Returned port type pairs this operation's response with System.Exception, so a receiver
        /// needs handlers for both to see every outcome this code can post.
        /// </summary>
        public PortSet<RemoveVideoAnalyticsConfigurationResponse, System.Exception> RemoveVideoAnalyticsConfigurationCcr(RemoveVideoAnalyticsConfigurationRequest request)
        {
            PortSet<RemoveVideoAnalyticsConfigurationResponse, System.Exception> resultPort = new PortSet<RemoveVideoAnalyticsConfigurationResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<RemoveVideoAnalyticsConfigurationRequest, RemoveVideoAnalyticsConfigurationResponse>(request, resultPort,
                RemoveVideoAnalyticsConfigurationCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// The lambda captures resultPort, so the port stays alive until Media_Port invokes the
        /// callback.
        /// </summary>
        private IEnumerator<ITask> RemoveVideoAnalyticsConfigurationCcrInternal(RemoveVideoAnalyticsConfigurationRequest request, PortSet<RemoveVideoAnalyticsConfigurationResponse, System.Exception> resultPort)
        {
            Media_Port.RemoveVideoAnalyticsConfiguration(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// As with the other add operations, the request object is passed through to Media_Port as
        /// given. Nothing here validates or copies it.
        /// </summary>
        public PortSet<AddMetadataConfigurationResponse, System.Exception> AddMetadataConfigurationCcr(AddMetadataConfigurationRequest request)
        {
            PortSet<AddMetadataConfigurationResponse, System.Exception> resultPort = new PortSet<AddMetadataConfigurationResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<AddMetadataConfigurationRequest, AddMetadataConfigurationResponse>(request, resultPort,
                AddMetadataConfigurationCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// Posts at most one message per callback invocation, because the two branches are
        /// exclusive.
        /// </summary>
        private IEnumerator<ITask> AddMetadataConfigurationCcrInternal(AddMetadataConfigurationRequest request, PortSet<AddMetadataConfigurationResponse, System.Exception> resultPort)
        {
            Media_Port.AddMetadataConfiguration(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Identical flow to the metadata add above, with the removal request and response types.
        /// </summary>
        public PortSet<RemoveMetadataConfigurationResponse, System.Exception> RemoveMetadataConfigurationCcr(RemoveMetadataConfigurationRequest request)
        {
            PortSet<RemoveMetadataConfigurationResponse, System.Exception> resultPort = new PortSet<RemoveMetadataConfigurationResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<RemoveMetadataConfigurationRequest, RemoveMetadataConfigurationResponse>(request, resultPort,
                RemoveMetadataConfigurationCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// No work happens after the asynchronous call is issued. The only remaining step is the
        /// callback posting to the port.
        /// </summary>
        private IEnumerator<ITask> RemoveMetadataConfigurationCcrInternal(RemoveMetadataConfigurationRequest request, PortSet<RemoveMetadataConfigurationResponse, System.Exception> resultPort)
        {
            Media_Port.RemoveMetadataConfiguration(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Wraps profile deletion in the same port-based pattern. The caller learns of success only
        /// by receiving the response on the returned port.
        /// </summary>
        public PortSet<DeleteProfileResponse, System.Exception> DeleteProfileCcr(DeleteProfileRequest request)
        {
            PortSet<DeleteProfileResponse, System.Exception> resultPort = new PortSet<DeleteProfileResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<DeleteProfileRequest, DeleteProfileResponse>(request, resultPort,
                DeleteProfileCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// Like every internal method here, it takes the port as a parameter instead of creating
        /// one, so every attempt made through InvokeWithRetry posts into the caller's port.
        /// </summary>
        private IEnumerator<ITask> DeleteProfileCcrInternal(DeleteProfileRequest request, PortSet<DeleteProfileResponse, System.Exception> resultPort)
        {
            Media_Port.DeleteProfile(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Read operations use the same pattern as the changing ones. The returned response carries
        /// whatever Media_Port passed to the callback.
        /// </summary>
        public PortSet<GetVideoSourceConfigurationsResponse, System.Exception> GetVideoSourceConfigurationsCcr(GetVideoSourceConfigurationsRequest request)
        {
            PortSet<GetVideoSourceConfigurationsResponse, System.Exception> resultPort = new PortSet<GetVideoSourceConfigurationsResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetVideoSourceConfigurationsRequest, GetVideoSourceConfigurationsResponse>(request, resultPort,
                GetVideoSourceConfigurationsCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// The response is posted as the callback received it, without unpacking the configurations
        /// it holds.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourceConfigurationsCcrInternal(GetVideoSourceConfigurationsRequest request, PortSet<GetVideoSourceConfigurationsResponse, System.Exception> resultPort)
        {
            Media_Port.GetVideoSourceConfigurations(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Returns the port immediately, the same as the reads above.
        /// </summary>
        public PortSet<GetVideoEncoderConfigurationsResponse, System.Exception> GetVideoEncoderConfigurationsCcr(GetVideoEncoderConfigurationsRequest request)
        {
            PortSet<GetVideoEncoderConfigurationsResponse, System.Exception> resultPort = new PortSet<GetVideoEncoderConfigurationsResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetVideoEncoderConfigurationsRequest, GetVideoEncoderConfigurationsResponse>(request, resultPort,
                GetVideoEncoderConfigurationsCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// When both callback arguments are null, this port receives no message from this attempt.
        /// </summary>
        private IEnumerator<ITask> GetVideoEncoderConfigurationsCcrInternal(GetVideoEncoderConfigurationsRequest request, PortSet<GetVideoEncoderConfigurationsResponse, System.Exception> resultPort)
        {
            Media_Port.GetVideoEncoderConfigurations(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// The audio source read is queued on the same DispatcherQueue as every other call here, so
        /// all of them share that queue's scheduling.
        /// </summary>
        public PortSet<GetAudioSourceConfigurationsResponse, System.Exception> GetAudioSourceConfigurationsCcr(GetAudioSourceConfigurationsRequest request)
        {
            PortSet<GetAudioSourceConfigurationsResponse, System.Exception> resultPort = new PortSet<GetAudioSourceConfigurationsResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetAudioSourceConfigurationsRequest, GetAudioSourceConfigurationsResponse>(request, resultPort,
                GetAudioSourceConfigurationsCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// Forwards the Media_Port callback outcome to the caller's port, with the response taking
        /// priority.
        /// </summary>
        private IEnumerator<ITask> GetAudioSourceConfigurationsCcrInternal(GetAudioSourceConfigurationsRequest request, PortSet<GetAudioSourceConfigurationsResponse, System.Exception> resultPort)
        {
            Media_Port.GetAudioSourceConfigurations(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Same pattern; only the request/response types and the Media_Port operation change.
        /// </summary>
        public PortSet<GetAudioEncoderConfigurationsResponse, System.Exception> GetAudioEncoderConfigurationsCcr(GetAudioEncoderConfigurationsRequest request)
        {
            PortSet<GetAudioEncoderConfigurationsResponse, System.Exception> resultPort = new PortSet<GetAudioEncoderConfigurationsResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetAudioEncoderConfigurationsRequest, GetAudioEncoderConfigurationsResponse>(request, resultPort,
                GetAudioEncoderConfigurationsCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// The iterator completes without yielding, as in the other internal methods.
        /// </summary>
        private IEnumerator<ITask> GetAudioEncoderConfigurationsCcrInternal(GetAudioEncoderConfigurationsRequest request, PortSet<GetAudioEncoderConfigurationsResponse, System.Exception> resultPort)
        {
            Media_Port.GetAudioEncoderConfigurations(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Queues the analytics configuration read and hands back its port.
        /// </summary>
        public PortSet<GetVideoAnalyticsConfigurationsResponse, System.Exception> GetVideoAnalyticsConfigurationsCcr(GetVideoAnalyticsConfigurationsRequest request)
        {
            PortSet<GetVideoAnalyticsConfigurationsResponse, System.Exception> resultPort = new PortSet<GetVideoAnalyticsConfigurationsResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetVideoAnalyticsConfigurationsRequest, GetVideoAnalyticsConfigurationsResponse>(request, resultPort,
                GetVideoAnalyticsConfigurationsCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// Issues the read and relays the callback's result or exception through resultPort.
        /// </summary>
        private IEnumerator<ITask> GetVideoAnalyticsConfigurationsCcrInternal(GetVideoAnalyticsConfigurationsRequest request, PortSet<GetVideoAnalyticsConfigurationsResponse, System.Exception> resultPort)
        {
            Media_Port.GetVideoAnalyticsConfigurations(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Queues the metadata configuration read on DispatcherQueue and returns its port for the
        /// caller to receive on.
        /// </summary>
        public PortSet<GetMetadataConfigurationsResponse, System.Exception> GetMetadataConfigurationsCcr(GetMetadataConfigurationsRequest request)
        {
            PortSet<GetMetadataConfigurationsResponse, System.Exception> resultPort = new PortSet<GetMetadataConfigurationsResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetMetadataConfigurationsRequest, GetMetadataConfigurationsResponse>(request, resultPort,
                GetMetadataConfigurationsCcrInternal, DispatcherQueue)
            ));
            return resultPort;
        }

        /// <summary>
        /// The exception branch is reached only when the response is null.
        /// </summary>
        private IEnumerator<ITask> GetMetadataConfigurationsCcrInternal(GetMetadataConfigurationsRequest request, PortSet<GetMetadataConfigurationsResponse, System.Exception> resultPort)
        {
            Media_Port.GetMetadataConfigurations(request, (response, exception) =>
            {
                if (response != null)
                {
                    resultPort.Post(response);
                }
                else if (exception != null)
                {
                    resultPort.Post(exception);
                }
            });
            yield break;
        }

        /// <summary>
        /// Unlike the plural reads above, this one targets a single configuration. It follows the
        /// same schedule-and-return pattern with GetVideoSourceConfigurationCcrInternal as the
        /// iterator.
        /// </summary>
        public PortSet<GetVideoSourceConfigurationResponse, System.Exception> GetVideoSourceConfigurationCcr(GetVideoSourceConfigurationRequest request)
        {
            PortSet<GetVideoSourceConfigurationResponse, System.Exception> resultPort = new PortSet<GetVideoSourceConfigurationResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry<GetVideoSourceConfigurationRequest, GetVideoSourceConfigurationResponse>(request, resultPort,
                GetVideoSourceConfigurationCcrInternal, DispatcherQueue)
            ));
            // The caller receives the single-configuration response or an exception on this port.
            return resultPort;
        }
    }
}
