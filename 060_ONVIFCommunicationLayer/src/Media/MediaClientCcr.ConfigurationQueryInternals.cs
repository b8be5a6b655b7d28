/*
 * Exposes media-configuration queries of MediaClientCcr as CCR-style calls that each hand back a
 * PortSet carrying either a result or an Exception. Every public ...Ccr method creates that port,
 * activates a SafeIterativeTask on DispatcherQueue and returns the port at once. When the task
 * runs, it wraps the caller's message in the matching ...Request type and passes the wrapper, the
 * port, the paired private ...CcrInternal iterator and the queue to CcrHelpers.InvokeWithRetry.
 * Each iterator opens a ClientOperation, hands the value of this class's same-named query method,
 * fed with request.Items, to InvokeMethodInCCR, and yields RunToCompletion so the outcome lands on
 * the shared port. The port and DispatcherQueue are the only state each public method and its
 * iterator share.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Microsoft.Ccr.Core;
using UnitDriverBase;

using onvifService = OnvifServicesLatest;
using onvifMedia = OnvifServicesLatest.Media;
using ONVIFCommunicationLayer.Events;

namespace ONVIFCommunicationLayer.Media
{
    public partial class MediaClientCcr : IDisposable
    {

        /// <summary>
        /// Returns at once with a port that later holds the video analytics configurations as an
        /// array, or an Exception. None of the query runs on the calling thread; everything below
        /// happens only when DispatcherQueue executes the activated task.
        /// </summary>
        public PortSet<onvifService.VideoAnalyticsConfiguration[], Exception>
         GetVideoAnalyticsConfigurationsCcr(onvifMedia.GetVideoAnalyticsConfigurations request)
        {
            // Created outside the lambda so that the same instance is both returned to the caller
            // and captured by the task. A CCR port queues posted items, so a receiver attached
            // after the result has arrived still gets it.
            PortSet<onvifService.VideoAnalyticsConfiguration[], Exception> resultPort = new PortSet<onvifService.VideoAnalyticsConfiguration[], Exception>();

            // Activate only enqueues the task on DispatcherQueue and returns, which is why
            // resultPort can be handed back before any result exists. The lambda is not run by
            // this statement; its body executes whenever SafeIterativeTask invokes it.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        // The wrapper request is built each time the lambda runs. The private
                        // iterator is passed as a method group, so CcrHelpers.InvokeWithRetry, not
                        // this method, decides when that iterator is created. The same
                        // DispatcherQueue this task was activated on is handed on as well.
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetVideoAnalyticsConfigurationsRequest, onvifService.VideoAnalyticsConfiguration[]>(
                            new onvifMedia.GetVideoAnalyticsConfigurationsRequest(request),
                            resultPort,
                            GetVideoAnalyticsConfigurationsCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            // The port may still be empty here. The outcome arrives asynchronously as either the
            // array or an Exception, so callers must receive from the port rather than read it
            // synchronously.
            return resultPort;
        }

        /// <summary>
        /// Because this is an iterator, calling it runs none of its body. The ClientOperation and
        /// the query below start only on the first MoveNext by whatever advances the enumerator.
        /// The result is never returned directly, only through resultPort.
        /// </summary>
        private IEnumerator<ITask> GetVideoAnalyticsConfigurationsCcrInternal(
           onvifMedia.GetVideoAnalyticsConfigurationsRequest request,
           PortSet<onvifService.VideoAnalyticsConfiguration[], Exception> resultPort)
        {
            // The using block keeps the operation alive across the yield below. It is disposed
            // when the iterator resumes after the yielded task and leaves the block, or when the
            // enumerator is disposed early. Its arguments are this method's name, the operation
            // name and null.
            using (ClientOperation clientOperation = new ClientOperation("GetVideoAnalyticsConfigurationsCcrInternal", "GetVideoAnalyticsConfigurations", null))
            {
                // request.Items, the content of the wrapper built in the public method, goes to
                // this class's GetVideoAnalyticsConfigurations. Its return value is handed to
                // InvokeMethodInCCR, which produces the enumerator run on the next line.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetVideoAnalyticsConfigurations(request.Items));
                // Yielding the RunToCompletion task suspends this iterator until that task
                // finishes. Its type arguments match resultPort, and resultPort is the port it is
                // given for the array or the Exception.
                yield return en.RunToCompletion<onvifService.VideoAnalyticsConfiguration[], Exception>(resultPort);
            }

            // Reached only after the using block has disposed the operation. The iterator posts
            // nothing to resultPort itself.
            yield break;
        }

        /// <summary>
        /// Follows the same scheduling path as GetVideoAnalyticsConfigurationsCcr, with metadata
        /// configurations delivered as an array on the port.
        /// </summary>
        public PortSet<onvifService.MetadataConfiguration[], Exception>
         GetMetadataConfigurationsCcr(onvifMedia.GetMetadataConfigurations request)
        {
            PortSet<onvifService.MetadataConfiguration[], Exception> resultPort = new PortSet<onvifService.MetadataConfiguration[], Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        // When adding a similar query, copy the whole pair. The wrapper type, port
                        // type and internal method named here appear again in the iterator's
                        // signature and in its RunToCompletion type argument.
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetMetadataConfigurationsRequest, onvifService.MetadataConfiguration[]>(
                            new onvifMedia.GetMetadataConfigurationsRequest(request),
                            resultPort,
                            GetMetadataConfigurationsCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetMetadataConfigurationsCcrInternal(
           onvifMedia.GetMetadataConfigurationsRequest request,
           PortSet<onvifService.MetadataConfiguration[], Exception> resultPort)
        {
            // As in the other iterators, the operation is scoped to span the yield and is disposed
            // when the iterator finishes or is disposed.
            using (ClientOperation clientOperation = new ClientOperation("GetMetadataConfigurationsCcrInternal", "GetMetadataConfigurations", null))
            {
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetMetadataConfigurations(request.Items));
                yield return en.RunToCompletion<onvifService.MetadataConfiguration[], Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Audio output configurations, delivered as an array or an Exception on the returned port
        /// once the activated task has run.
        /// </summary>
        public PortSet<onvifService.AudioOutputConfiguration[], Exception>
         GetAudioOutputConfigurationsCcr(onvifMedia.GetAudioOutputConfigurations request)
        {
            PortSet<onvifService.AudioOutputConfiguration[], Exception> resultPort = new PortSet<onvifService.AudioOutputConfiguration[], Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetAudioOutputConfigurationsRequest, onvifService.AudioOutputConfiguration[]>(
                            new onvifMedia.GetAudioOutputConfigurationsRequest(request),
                            resultPort,
                            GetAudioOutputConfigurationsCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioOutputConfigurationsCcrInternal(
           onvifMedia.GetAudioOutputConfigurationsRequest request,
           PortSet<onvifService.AudioOutputConfiguration[], Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetAudioOutputConfigurationsCcrInternal", "GetAudioOutputConfigurations", null))
            {
                // GetAudioOutputConfigurations is evaluated here, on the dispatcher thread that
                // first advances the iterator, not on the thread that called
                // GetAudioOutputConfigurationsCcr.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetAudioOutputConfigurations(request.Items));
                yield return en.RunToCompletion<onvifService.AudioOutputConfiguration[], Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Audio decoder configurations follow the same path: wrap the message, schedule the task,
        /// run the iterator, then post to the port.
        /// </summary>
        public PortSet<onvifService.AudioDecoderConfiguration[], Exception>
         GetAudioDecoderConfigurationsCcr(onvifMedia.GetAudioDecoderConfigurations request)
        {
            PortSet<onvifService.AudioDecoderConfiguration[], Exception> resultPort = new PortSet<onvifService.AudioDecoderConfiguration[], Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetAudioDecoderConfigurationsRequest, onvifService.AudioDecoderConfiguration[]>(
                            new onvifMedia.GetAudioDecoderConfigurationsRequest(request),
                            resultPort,
                            GetAudioDecoderConfigurationsCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioDecoderConfigurationsCcrInternal(
           onvifMedia.GetAudioDecoderConfigurationsRequest request,
           PortSet<onvifService.AudioDecoderConfiguration[], Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetAudioDecoderConfigurationsCcrInternal", "GetAudioDecoderConfigurations", null))
            {
                // request.Items is passed through unchanged. This method adds no check of its own
                // for a missing or empty request.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetAudioDecoderConfigurations(request.Items));
                yield return en.RunToCompletion<onvifService.AudioDecoderConfiguration[], Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Unlike the array queries above, this port carries the
        /// GetVideoSourceConfigurationResponse message rather than a bare configuration array, so
        /// receivers unpack the response themselves.
        /// </summary>
        public PortSet<onvifMedia.GetVideoSourceConfigurationResponse, Exception>
            GetVideoSourceConfigurationCcr(onvifMedia.GetVideoSourceConfiguration request)
        {
            PortSet<onvifMedia.GetVideoSourceConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetVideoSourceConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        // The caller's message is wrapped in GetVideoSourceConfigurationRequest
                        // inside the task, not when GetVideoSourceConfigurationCcr is called.
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetVideoSourceConfigurationRequest, onvifMedia.GetVideoSourceConfigurationResponse>(
                            new onvifMedia.GetVideoSourceConfigurationRequest(request),
                            resultPort,
                            GetVideoSourceConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoSourceConfigurationCcrInternal(
        onvifMedia.GetVideoSourceConfigurationRequest request,
        PortSet<onvifMedia.GetVideoSourceConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetVideoSourceConfigurationCcrInternal", "GetVideoSourceConfiguration", null))
            {
                // The single-configuration query is fed from request.Items exactly like the array
                // queries.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetVideoSourceConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.VideoSourceConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Response-typed query for one video encoder configuration; the scheduling is identical to
        /// the other public methods.
        /// </summary>
        public PortSet<onvifMedia.GetVideoEncoderConfigurationResponse, Exception>
            GetVideoEncoderConfigurationCcr(onvifMedia.GetVideoEncoderConfiguration request)
        {
            PortSet<onvifMedia.GetVideoEncoderConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetVideoEncoderConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetVideoEncoderConfigurationRequest, onvifMedia.GetVideoEncoderConfigurationResponse>(
                            new onvifMedia.GetVideoEncoderConfigurationRequest(request),
                            resultPort,
                            GetVideoEncoderConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoEncoderConfigurationCcrInternal(
        onvifMedia.GetVideoEncoderConfigurationRequest request,
        PortSet<onvifMedia.GetVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            // The ClientOperation exists before GetVideoEncoderConfiguration is called, so both
            // that call and the awaited enumerator run within the operation's lifetime.
            using (ClientOperation clientOperation = new ClientOperation("GetVideoEncoderConfigurationCcrInternal", "GetVideoEncoderConfiguration", null))
            {
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetVideoEncoderConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.VideoEncoderConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Same response-typed pattern for an audio source configuration.
        /// </summary>
        public PortSet<onvifMedia.GetAudioSourceConfigurationResponse, Exception>
            GetAudioSourceConfigurationCcr(onvifMedia.GetAudioSourceConfiguration request)
        {
            PortSet<onvifMedia.GetAudioSourceConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetAudioSourceConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetAudioSourceConfigurationRequest, onvifMedia.GetAudioSourceConfigurationResponse>(
                            new onvifMedia.GetAudioSourceConfigurationRequest(request),
                            resultPort,
                            GetAudioSourceConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioSourceConfigurationCcrInternal(
        onvifMedia.GetAudioSourceConfigurationRequest request,
        PortSet<onvifMedia.GetAudioSourceConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetAudioSourceConfigurationCcrInternal", "GetAudioSourceConfiguration", null))
            {
                // Nothing in this iterator catches exceptions. A throw from this call or from
                // InvokeMethodInCCR propagates out of MoveNext to the code advancing the
                // enumerator.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetAudioSourceConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.AudioSourceConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Same response-typed pattern for an audio encoder configuration.
        /// </summary>
        public PortSet<onvifMedia.GetAudioEncoderConfigurationResponse, Exception>
            GetAudioEncoderConfigurationCcr(onvifMedia.GetAudioEncoderConfiguration request)
        {
            PortSet<onvifMedia.GetAudioEncoderConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetAudioEncoderConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetAudioEncoderConfigurationRequest, onvifMedia.GetAudioEncoderConfigurationResponse>(
                            new onvifMedia.GetAudioEncoderConfigurationRequest(request),
                            resultPort,
                            GetAudioEncoderConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioEncoderConfigurationCcrInternal(
        onvifMedia.GetAudioEncoderConfigurationRequest request,
        PortSet<onvifMedia.GetAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetAudioEncoderConfigurationCcrInternal", "GetAudioEncoderConfiguration", null))
            {
                // request.Items is evaluated only when the iterator first runs, so the wrapper
                // must still be intact at that point.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetAudioEncoderConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.AudioEncoderConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Singular counterpart of GetVideoAnalyticsConfigurationsCcr. It uses the same scheduling,
        /// but the port carries the response message.
        /// </summary>
        public PortSet<onvifMedia.GetVideoAnalyticsConfigurationResponse, Exception>
            GetVideoAnalyticsConfigurationCcr(onvifMedia.GetVideoAnalyticsConfiguration request)
        {
            PortSet<onvifMedia.GetVideoAnalyticsConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetVideoAnalyticsConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetVideoAnalyticsConfigurationRequest, onvifMedia.GetVideoAnalyticsConfigurationResponse>(
                            new onvifMedia.GetVideoAnalyticsConfigurationRequest(request),
                            resultPort,
                            GetVideoAnalyticsConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoAnalyticsConfigurationCcrInternal(
        onvifMedia.GetVideoAnalyticsConfigurationRequest request,
        PortSet<onvifMedia.GetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetVideoAnalyticsConfigurationCcrInternal", "GetVideoAnalyticsConfiguration", null))
            {
                // The operation name given to ClientOperation is the singular
                // GetVideoAnalyticsConfiguration, which distinguishes it from the array query.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetVideoAnalyticsConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.VideoAnalyticsConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Singular counterpart of GetMetadataConfigurationsCcr, returning a port of
        /// GetMetadataConfigurationResponse.
        /// </summary>
        public PortSet<onvifMedia.GetMetadataConfigurationResponse, Exception>
            GetMetadataConfigurationCcr(onvifMedia.GetMetadataConfiguration request)
        {
            PortSet<onvifMedia.GetMetadataConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetMetadataConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetMetadataConfigurationRequest, onvifMedia.GetMetadataConfigurationResponse>(
                            new onvifMedia.GetMetadataConfigurationRequest(request),
                            resultPort,
                            GetMetadataConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetMetadataConfigurationCcrInternal(
        onvifMedia.GetMetadataConfigurationRequest request,
        PortSet<onvifMedia.GetMetadataConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetMetadataConfigurationCcrInternal", "GetMetadataConfiguration", null))
            {
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetMetadataConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.MetadataConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Singular counterpart of GetAudioOutputConfigurationsCcr, returning a port of
        /// GetAudioOutputConfigurationResponse.
        /// </summary>
        public PortSet<onvifMedia.GetAudioOutputConfigurationResponse, Exception>
            GetAudioOutputConfigurationCcr(onvifMedia.GetAudioOutputConfiguration request)
        {
            PortSet<onvifMedia.GetAudioOutputConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetAudioOutputConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetAudioOutputConfigurationRequest, onvifMedia.GetAudioOutputConfigurationResponse>(
                            new onvifMedia.GetAudioOutputConfigurationRequest(request),
                            resultPort,
                            GetAudioOutputConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioOutputConfigurationCcrInternal(
            onvifMedia.GetAudioOutputConfigurationRequest request,
            PortSet<onvifMedia.GetAudioOutputConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetAudioOutputConfigurationCcrInternal", "GetAudioOutputConfiguration", null))
            {
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetAudioOutputConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.AudioOutputConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Singular counterpart of GetAudioDecoderConfigurationsCcr, returning a port of
        /// GetAudioDecoderConfigurationResponse.
        /// </summary>
        public PortSet<onvifMedia.GetAudioDecoderConfigurationResponse, Exception>
            GetAudioDecoderConfigurationCcr(onvifMedia.GetAudioDecoderConfiguration request)
        {
            PortSet<onvifMedia.GetAudioDecoderConfigurationResponse, Exception> resultPort = new PortSet<onvifMedia.GetAudioDecoderConfigurationResponse, Exception>();

            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(
                    () =>
                    {
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetAudioDecoderConfigurationRequest, onvifMedia.GetAudioDecoderConfigurationResponse>(
                            new onvifMedia.GetAudioDecoderConfigurationRequest(request),
                            resultPort,
                            GetAudioDecoderConfigurationCcrInternal,
                            DispatcherQueue);
                    }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioDecoderConfigurationCcrInternal(
        onvifMedia.GetAudioDecoderConfigurationRequest request,
        PortSet<onvifMedia.GetAudioDecoderConfigurationResponse, Exception> resultPort)
        {
            using (ClientOperation clientOperation = new ClientOperation("GetAudioDecoderConfigurationCcrInternal", "GetAudioDecoderConfiguration", null))
            {
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetAudioDecoderConfiguration(request.Items));
                yield return en.RunToCompletion<onvifService.AudioDecoderConfiguration, Exception>(resultPort);
            }

            yield break;
        }

        /// <summary>
        /// Returns compatible video encoder configurations as an array, like the first four
        /// queries, rather than as a response message.
        /// </summary>
        public PortSet<onvifService.VideoEncoderConfiguration[], Exception>
            GetCompatibleVideoEncoderConfigurationsCcr(onvifMedia.GetCompatibleVideoEncoderConfigurations request)
        {
            // OnvifServicesLatest.VideoEncoderConfiguration names the same type as
            // onvifService.VideoEncoderConfiguration, because onvifService is only an alias for
            // that namespace.
            PortSet<onvifService.VideoEncoderConfiguration[], Exception> resultPort = new PortSet<OnvifServicesLatest.VideoEncoderConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                () =>
                    {
                        // The port, wrapper and internal iterator passed here must agree with the
                        // iterator's signature below, just as in the earlier queries.
                        return CcrHelpers.InvokeWithRetry<onvifMedia.GetCompatibleVideoEncoderConfigurationsRequest, onvifService.VideoEncoderConfiguration[]> (
                                                new onvifMedia.GetCompatibleVideoEncoderConfigurationsRequest(request),
                                                resultPort,
                                                GetCompatibleVideoEncoderConfigurationsCcrInternal,
                                                DispatcherQueue);

                    }
                    )
                );

            return resultPort;
        }

        private IEnumerator<ITask> GetCompatibleVideoEncoderConfigurationsCcrInternal(
        onvifMedia.GetCompatibleVideoEncoderConfigurationsRequest request,
        PortSet<onvifService.VideoEncoderConfiguration[], Exception> resultPort)
        {
            // Both string arguments here are the internal method name, whereas the earlier
            // operations pass the query's operation name second.
            using (
                ClientOperation clientOperation = new ClientOperation
                    ("GetCompatibleVideoEncoderConfigurationsCcrInternal", "GetCompatibleVideoEncoderConfigurationsCcrInternal", null))
            {
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetCompatibleVideoEncoderConfigurations(request.Items));
                // The fully qualified element type again equals the aliased one, so this matches
                // resultPort's declared type.
                yield return en.RunToCompletion<OnvifServicesLatest.VideoEncoderConfiguration[], Exception>(resultPort);
            }
            yield break;
        }
        /// <summary>
        /// Returns compatible video source configurations as an array on the port, using the same
        /// activation and retry hand-off as the other queries.
        /// </summary>
        public PortSet<onvifService.VideoSourceConfiguration[], Exception>
            GetCompatibleVideoSourceConfigurationsCcr(onvifMedia.GetCompatibleVideoSourceConfigurations request)
        {
            PortSet<onvifService.VideoSourceConfiguration[], Exception> resultPort = new PortSet<onvifService.VideoSourceConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                () =>
                {
                    return CcrHelpers.InvokeWithRetry<onvifMedia.GetCompatibleVideoSourceConfigurationsRequest, onvifService.VideoSourceConfiguration[]>(
                                            new onvifMedia.GetCompatibleVideoSourceConfigurationsRequest(request),
                                            resultPort,
                                            GetCompatibleVideoSourceConfigurationsCcrInternal,
                                            DispatcherQueue);

                }
                )
            );

            return resultPort;
        }

        private IEnumerator<ITask> GetCompatibleVideoSourceConfigurationsCcrInternal(
        onvifMedia.GetCompatibleVideoSourceConfigurationsRequest request,
        PortSet<onvifService.VideoSourceConfiguration[], Exception> resultPort)
        {
            // As with the encoder variant, both ClientOperation strings are the internal method
            // name.
            using (
                ClientOperation clientOperation = new ClientOperation
                    ("GetCompatibleVideoSourceConfigurationsCcrInternal", "GetCompatibleVideoSourceConfigurationsCcrInternal", null))
            {
                // GetCompatibleVideoSourceConfigurations receives request.Items unchanged, and its
                // return value drives the enumerator that is run next.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetCompatibleVideoSourceConfigurations(request.Items));
                yield return en.RunToCompletion<OnvifServicesLatest.VideoSourceConfiguration[], Exception>(resultPort);
            }
            yield break;
        }

        /// <summary>
        /// Returns compatible audio encoder configurations as an array, or an Exception, on the
        /// returned port.
        /// </summary>
        public PortSet<onvifService.AudioEncoderConfiguration[], Exception>
            GetCompatibleAudioEncoderConfigurationsCcr(onvifMedia.GetCompatibleAudioEncoderConfigurations request)
        {
            PortSet<onvifService.AudioEncoderConfiguration[], Exception> resultPort = new PortSet<onvifService.AudioEncoderConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(
                () =>
                {
                    return CcrHelpers.InvokeWithRetry<onvifMedia.GetCompatibleAudioEncoderConfigurationsRequest, onvifService.AudioEncoderConfiguration[]>(
                                            new onvifMedia.GetCompatibleAudioEncoderConfigurationsRequest(request),
                                            resultPort,
                                            GetCompatibleAudioEncoderConfigurationsCcrInternal,
                                            DispatcherQueue);

                }
                )
            );

            return resultPort;
        }
        /// <summary>
        /// Iterator paired with GetCompatibleAudioEncoderConfigurationsCcr. It is created only when
        /// InvokeWithRetry asks for it, and it reports only through resultPort.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleAudioEncoderConfigurationsCcrInternal(
            onvifMedia.GetCompatibleAudioEncoderConfigurationsRequest request,
            PortSet<onvifService.AudioEncoderConfiguration[], Exception> resultPort)
        {
            using (
                ClientOperation clientOperation = new ClientOperation
                    ("GetCompatibleAudioEncoderConfigurationsCcrInternal", "GetCompatibleAudioEncoderConfigurationsCcrInternal", null))
            {
                // Runs on the dispatcher when the iterator first advances, inside the
                // ClientOperation opened just above.
                IEnumerator<ITask> en = clientOperation.InvokeMethodInCCR(this.GetCompatibleAudioEncoderConfigurations(request.Items));
                yield return en.RunToCompletion<OnvifServicesLatest.AudioEncoderConfiguration[], Exception>(resultPort);
            }
            // Ends the iterator once the operation has been disposed. Any result or Exception has
            // by then been routed through RunToCompletion to resultPort.
            yield break;
        }
    }
}
