/*
 * Exposes fourteen ONVIF Media service operations as Concurrency and Coordination Runtime calls:
 * six setters for audio source, audio encoder, video analytics, metadata, audio output and audio
 * decoder configurations, seven getters for configuration options, and one getter for guaranteed
 * video encoder instances. Each public method creates a PortSet of the response type and
 * Exception, wraps a private iterator in an ArbiterTask, passes it to Activate, and returns the
 * port. The iterator reads the shared _currentChannel when it first runs, casts it to the
 * generated Media contract, and gives InvokeAsync the Begin and End calls plus a success handler
 * and a failure handler. Results leave only through the port: the unwrapped response, possibly
 * null, on one side, and the exception on the other.
 */
namespace ONVIFCommunicationLayer.Media
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;

    using Microsoft.Ccr.Core;
    
    using OnvifServicesLatest.Media;


    public partial class MediaClientCcr
    {
        /// <summary>
        /// Begin (asynchronous) version of SetAudioSourceConfiguration method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.SetAudioSourceConfigurationResponse, Exception> SetAudioSourceConfiguration(OnvifServicesLatest.Media.SetAudioSourceConfigurationRequest request)
        {
            // A new PortSet is made for each call, so concurrent requests never share a result
            // port; the first type argument is the unwrapped response and the second carries any
            // failure, matching what the iterator's two handlers post.
            PortSet<SetAudioSourceConfigurationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.SetAudioSourceConfigurationResponse, Exception>();
            // Calling the iterator method only builds its enumerator and runs none of its body;
            // the channel lookup and the remote request happen when the ArbiterTask given to
            // Activate first advances it, not during this method.
            Activate(new ArbiterTask(DoingSetAudioSourceConfiguration(request, resultPort)));
            // The port is returned at once, possibly before anything has been posted, so callers
            // should attach a receiver to it, for example a Choice over both sides, rather than
            // inspect it immediately.
            return resultPort;
        }
    
        /// <summary>
        /// Reports only through the resultPort created by the public wrapper; the single ITask it
        /// yields is the one InvokeAsync returns, and nothing runs after it, so the handlers' posts
        /// are its only output.
        /// </summary>
        private IEnumerator<ITask> DoingSetAudioSourceConfiguration(OnvifServicesLatest.Media.SetAudioSourceConfigurationRequest request, PortSet<OnvifServicesLatest.Media.SetAudioSourceConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            // Read when the iterator starts, so it uses whatever channel _currentChannel holds
            // then, not at the time of the public call; the local is captured by the Begin lambda
            // and also bound into the End method group, so both talk to the same channel object
            // even if the field is replaced later. A null _currentChannel throws here, before
            // InvokeAsync is called, so that exception is never posted to resultPort.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // Arguments in order: a starter that calls Begin with InvokeAsync's callback and a
            // null state, the matching End method, a success handler and a failure handler. The
            // generic argument is the wrapper type that End returns, not the response type exposed
            // on the port. The casts are evaluated while these arguments are built, so a channel
            // that does not implement the Media contract throws InvalidCastException before
            // InvokeAsync runs, and neither handler sees it.
            yield return InvokeAsync<SetAudioSourceConfigurationResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginSetAudioSourceConfiguration(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndSetAudioSourceConfiguration,
                delegate(SetAudioSourceConfigurationResponse1 result)
                {
                    // The conditional's static type is the response type, so this picks the
                    // response-side Post overload even when the value is null. For example, a null
                    // wrapper posts null as a success rather than as an exception, and receivers
                    // must allow for a null response.
                    resultPort.Post((null != result) ? result.SetAudioSourceConfigurationResponse : null);
                },
                delegate(Exception failureException)
                {
                    // Whatever exception InvokeAsync gives this handler is posted unchanged on the
                    // Exception side of the same port, so callers see the original exception type
                    // and message.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of SetAudioEncoderConfiguration method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.SetAudioEncoderConfigurationResponse, Exception> SetAudioEncoderConfiguration(OnvifServicesLatest.Media.SetAudioEncoderConfigurationRequest request)
        {
            // The response side of this port is typed to the audio encoder setter's response, so a
            // receiver written for another operation in this class cannot be attached to it by
            // mistake.
            PortSet<SetAudioEncoderConfigurationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.SetAudioEncoderConfigurationResponse, Exception>();
            // Only the enumerator is created here; the channel is read and the request is sent
            // when the ArbiterTask passed to Activate advances it.
            Activate(new ArbiterTask(DoingSetAudioEncoderConfiguration(request, resultPort)));
            // Returned before the remote call completes; callers wait on one of its two sides.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingSetAudioEncoderConfiguration(OnvifServicesLatest.Media.SetAudioEncoderConfigurationRequest request, PortSet<OnvifServicesLatest.Media.SetAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            // Captured once at iterator start, so the Begin starter and the End delegate bound
            // below share this one channel instance.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // If the channel is not the generated Media contract, the casts in this argument list
            // throw before InvokeAsync is reached, so neither handler runs and nothing is posted.
            yield return InvokeAsync<SetAudioEncoderConfigurationResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginSetAudioEncoderConfiguration(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndSetAudioEncoderConfiguration,
                delegate(SetAudioEncoderConfigurationResponse1 result)
                {
                    // Two different cases give the same null here: a null wrapper from End, and a
                    // wrapper whose inner response property is null; the receiver cannot tell them
                    // apart.
                    resultPort.Post((null != result) ? result.SetAudioEncoderConfigurationResponse : null);
                },
                delegate(Exception failureException)
                {
                    // Exceptions go to the second port type, so the caller's receiver chooses its
                    // path by type.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of SetVideoAnalyticsConfiguration method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.SetVideoAnalyticsConfigurationResponse, Exception> SetVideoAnalyticsConfiguration(OnvifServicesLatest.Media.SetVideoAnalyticsConfigurationRequest request)
        {
            // One port per request; its Exception side is shared by every failure InvokeAsync
            // reports for this call.
            PortSet<SetVideoAnalyticsConfigurationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.SetVideoAnalyticsConfigurationResponse, Exception>();
            // The video analytics setter follows the same deferred start: no request exists until
            // the ArbiterTask runs the iterator's first step.
            Activate(new ArbiterTask(DoingSetVideoAnalyticsConfiguration(request, resultPort)));
            // Nothing has necessarily been posted yet when the caller gets this port.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingSetVideoAnalyticsConfiguration(OnvifServicesLatest.Media.SetVideoAnalyticsConfigurationRequest request, PortSet<OnvifServicesLatest.Media.SetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            // The channel is taken from _currentChannel at the moment the task begins, which may
            // be later than the public call; a channel swapped in between is the one used.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // InvokeAsync receives the Begin starter, the End method and both handlers; the
            // yielded task is the iterator's only suspension point.
            yield return InvokeAsync<SetVideoAnalyticsConfigurationResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginSetVideoAnalyticsConfiguration(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndSetVideoAnalyticsConfiguration,
                delegate(SetVideoAnalyticsConfigurationResponse1 result)
                {
                    // Only the inner response is forwarded; the wrapper returned by End is dropped
                    // after this line, and a null wrapper still arrives as a null success.
                    resultPort.Post((null != result) ? result.SetVideoAnalyticsConfigurationResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The failure is posted as is, without wrapping, on the same port that would
                    // have carried the response.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of SetMetadataConfiguration method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.SetMetadataConfigurationResponse, Exception> SetMetadataConfiguration(OnvifServicesLatest.Media.SetMetadataConfigurationRequest request)
        {
            // Typed to the metadata setter's response, so the port can only carry this operation's
            // result or an exception.
            PortSet<SetMetadataConfigurationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.SetMetadataConfigurationResponse, Exception>();
            // Deferred start again: the iterator body, including the channel read, runs only when
            // the ArbiterTask steps it.
            Activate(new ArbiterTask(DoingSetMetadataConfiguration(request, resultPort)));
            // The port is the only handle the caller gets to the outcome of this request.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingSetMetadataConfiguration(OnvifServicesLatest.Media.SetMetadataConfigurationRequest request, PortSet<OnvifServicesLatest.Media.SetMetadataConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            // Both the Begin lambda and the End method group below use this local rather than the
            // field, so they cannot refer to different channels.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // The type argument must be the wrapper that EndSetMetadataConfiguration returns,
            // because the success handler's parameter has that type.
            yield return InvokeAsync<SetMetadataConfigurationResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginSetMetadataConfiguration(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndSetMetadataConfiguration,
                delegate(SetMetadataConfigurationResponse1 result)
                {
                    // A null wrapper is posted as a null response, typed by the conditional so it
                    // lands on the response side.
                    resultPort.Post((null != result) ? result.SetMetadataConfigurationResponse : null);
                },
                delegate(Exception failureException)
                {
                    // Posts to the Exception side; callers distinguish the outcome by which side
                    // receives a value.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of SetAudioOutputConfiguration method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.SetAudioOutputConfigurationResponse, Exception> SetAudioOutputConfiguration(OnvifServicesLatest.Media.SetAudioOutputConfigurationRequest request)
        {
            // Fresh port for each audio output configuration request, so results from overlapping
            // calls stay separate.
            PortSet<SetAudioOutputConfigurationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.SetAudioOutputConfigurationResponse, Exception>();
            // Building the enumerator sends nothing; the ArbiterTask given to Activate drives it.
            Activate(new ArbiterTask(DoingSetAudioOutputConfiguration(request, resultPort)));
            // Callers attach a receiver to both sides to learn the outcome.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingSetAudioOutputConfiguration(OnvifServicesLatest.Media.SetAudioOutputConfigurationRequest request, PortSet<OnvifServicesLatest.Media.SetAudioOutputConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            // A null _currentChannel throws here inside the iterator, before InvokeAsync, so that
            // error never appears on resultPort.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // The casts to the Media contract are evaluated here while the arguments are built,
            // and a channel of another type fails before any request is sent.
            yield return InvokeAsync<SetAudioOutputConfigurationResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginSetAudioOutputConfiguration(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndSetAudioOutputConfiguration,
                delegate(SetAudioOutputConfigurationResponse1 result)
                {
                    // The property read happens only when the wrapper is non-null; otherwise the
                    // handler posts a typed null response.
                    resultPort.Post((null != result) ? result.SetAudioOutputConfigurationResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The handler's exception goes out unchanged on the port's Exception side.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of SetAudioDecoderConfiguration method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.SetAudioDecoderConfigurationResponse, Exception> SetAudioDecoderConfiguration(OnvifServicesLatest.Media.SetAudioDecoderConfigurationRequest request)
        {
            // Typed to the audio decoder setter's response; the Exception side carries any failure
            // from this request.
            PortSet<SetAudioDecoderConfigurationResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.SetAudioDecoderConfigurationResponse, Exception>();
            // The iterator runs under the ArbiterTask, so its body starts only once the task is
            // scheduled.
            Activate(new ArbiterTask(DoingSetAudioDecoderConfiguration(request, resultPort)));
            // Returned before the response exists.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingSetAudioDecoderConfiguration(OnvifServicesLatest.Media.SetAudioDecoderConfigurationRequest request, PortSet<OnvifServicesLatest.Media.SetAudioDecoderConfigurationResponse, Exception> resultPort)
        {
            bool failed = false;
            // Read once at iterator start; later changes to _currentChannel do not affect this
            // request.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // Same four-argument call as the other setters in this class, bound to the audio
            // decoder Begin and End pair.
            yield return InvokeAsync<SetAudioDecoderConfigurationResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginSetAudioDecoderConfiguration(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndSetAudioDecoderConfiguration,
                delegate(SetAudioDecoderConfigurationResponse1 result)
                {
                    // A null wrapper and a null inner response both come out as null on the
                    // response side.
                    resultPort.Post((null != result) ? result.SetAudioDecoderConfigurationResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is posted unchanged; callers handle it on the port's Exception
                    // side.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetVideoSourceConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetVideoSourceConfigurationOptionsResponse, Exception> GetVideoSourceConfigurationOptions(OnvifServicesLatest.Media.GetVideoSourceConfigurationOptionsRequest request)
        {
            // The getters follow the same pattern as the setters; this port is typed to the video
            // source options response.
            PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetVideoSourceConfigurationOptionsResponse, Exception>();
            // Activate receives a task over the iterator; the options request is sent only when
            // that task advances it.
            Activate(new ArbiterTask(DoingGetVideoSourceConfigurationOptions(request, resultPort)));
            // The options arrive later on the response side of this port, or an exception on the
            // other side.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetVideoSourceConfigurationOptions(OnvifServicesLatest.Media.GetVideoSourceConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetVideoSourceConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // The options query uses the channel current when the iterator begins, which may
            // differ from the one current when the caller asked.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // The generic argument is the wrapper returned by
            // EndGetVideoSourceConfigurationOptions; only its inner response reaches the caller.
            yield return InvokeAsync<GetVideoSourceConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetVideoSourceConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetVideoSourceConfigurationOptions,
                delegate(GetVideoSourceConfigurationOptionsResponse1 result)
                {
                    // If the wrapper is null, the caller receives null options as a success rather
                    // than an exception.
                    resultPort.Post((null != result) ? result.GetVideoSourceConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is posted unchanged on the Exception side.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetVideoEncoderConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsResponse, Exception> GetVideoEncoderConfigurationOptions(OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsRequest request)
        {
            // A fresh port for each video encoder options query.
            PortSet<GetVideoEncoderConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsResponse, Exception>();
            // Deferred start: nothing is sent until the ArbiterTask steps the iterator.
            Activate(new ArbiterTask(DoingGetVideoEncoderConfigurationOptions(request, resultPort)));
            // Callers should receive on the port, not expect it to be filled yet.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetVideoEncoderConfigurationOptions(OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetVideoEncoderConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // Captured so that the Begin starter and the End delegate bound below refer to one
            // channel instance.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // A cast failure here happens before InvokeAsync runs, so it reaches neither handler
            // nor the port.
            yield return InvokeAsync<GetVideoEncoderConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetVideoEncoderConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetVideoEncoderConfigurationOptions,
                delegate(GetVideoEncoderConfigurationOptionsResponse1 result)
                {
                    // The ternary's static response type routes even a null value to the response
                    // side of the port.
                    resultPort.Post((null != result) ? result.GetVideoEncoderConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is forwarded unchanged on the Exception side.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetAudioSourceConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetAudioSourceConfigurationOptionsResponse, Exception> GetAudioSourceConfigurationOptions(OnvifServicesLatest.Media.GetAudioSourceConfigurationOptionsRequest request)
        {
            // The port is typed to the audio source options response and Exception.
            PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetAudioSourceConfigurationOptionsResponse, Exception>();
            // The iterator body, and with it the request, runs only when the ArbiterTask first
            // advances it.
            Activate(new ArbiterTask(DoingGetAudioSourceConfigurationOptions(request, resultPort)));
            // Returned before any response.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetAudioSourceConfigurationOptions(OnvifServicesLatest.Media.GetAudioSourceConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetAudioSourceConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // The channel is read from the shared field at iterator start, not when the public
            // method was called.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // Bound to the audio source options Begin and End pair; the success handler unwraps
            // the End result.
            yield return InvokeAsync<GetAudioSourceConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetAudioSourceConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetAudioSourceConfigurationOptions,
                delegate(GetAudioSourceConfigurationOptionsResponse1 result)
                {
                    // A null End result becomes a null success value for the caller.
                    resultPort.Post((null != result) ? result.GetAudioSourceConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // Errors reach the caller only on this port's Exception side.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetAudioEncoderConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetAudioEncoderConfigurationOptionsResponse, Exception> GetAudioEncoderConfigurationOptions(OnvifServicesLatest.Media.GetAudioEncoderConfigurationOptionsRequest request)
        {
            // One port per audio encoder options query.
            PortSet<GetAudioEncoderConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetAudioEncoderConfigurationOptionsResponse, Exception>();
            // Nothing is sent until Activate's task steps the iterator.
            Activate(new ArbiterTask(DoingGetAudioEncoderConfigurationOptions(request, resultPort)));
            // Callers wait on either side of the port.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetAudioEncoderConfigurationOptions(OnvifServicesLatest.Media.GetAudioEncoderConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetAudioEncoderConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // The local keeps the Begin and End calls on the same channel even if _currentChannel
            // changes meanwhile.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // The type argument matches the End method's wrapper, which the success handler then
            // unwraps.
            yield return InvokeAsync<GetAudioEncoderConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetAudioEncoderConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetAudioEncoderConfigurationOptions,
                delegate(GetAudioEncoderConfigurationOptionsResponse1 result)
                {
                    // Both a null wrapper and a null inner response post null on the response
                    // side.
                    resultPort.Post((null != result) ? result.GetAudioEncoderConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is posted unchanged.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetMetadataConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetMetadataConfigurationOptionsResponse, Exception> GetMetadataConfigurationOptions(OnvifServicesLatest.Media.GetMetadataConfigurationOptionsRequest request)
        {
            // The port is typed to the metadata options response.
            PortSet<GetMetadataConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetMetadataConfigurationOptionsResponse, Exception>();
            // Deferred like the others: the request goes out only once the ArbiterTask runs the
            // iterator.
            Activate(new ArbiterTask(DoingGetMetadataConfigurationOptions(request, resultPort)));
            // The outcome arrives on the port later.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetMetadataConfigurationOptions(OnvifServicesLatest.Media.GetMetadataConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetMetadataConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // A null _currentChannel fails here, inside the iterator, and is never posted to
            // resultPort.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // The metadata options Begin call receives InvokeAsync's callback and a null state
            // object.
            yield return InvokeAsync<GetMetadataConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetMetadataConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetMetadataConfigurationOptions,
                delegate(GetMetadataConfigurationOptionsResponse1 result)
                {
                    // Only the inner options response is passed on; a null wrapper yields a null
                    // success value.
                    resultPort.Post((null != result) ? result.GetMetadataConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception goes out on the Exception side of this request's port.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetAudioOutputConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetAudioOutputConfigurationOptionsResponse, Exception> GetAudioOutputConfigurationOptions(OnvifServicesLatest.Media.GetAudioOutputConfigurationOptionsRequest request)
        {
            // The port is typed to the audio output options response.
            PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetAudioOutputConfigurationOptionsResponse, Exception>();
            // The ArbiterTask drives the iterator; creating it here sends nothing.
            Activate(new ArbiterTask(DoingGetAudioOutputConfigurationOptions(request, resultPort)));
            // Returned immediately; results follow on the port.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetAudioOutputConfigurationOptions(OnvifServicesLatest.Media.GetAudioOutputConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetAudioOutputConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // Read once when the iterator starts.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // A channel that is not the Media contract throws during argument evaluation, before
            // any request and before either handler.
            yield return InvokeAsync<GetAudioOutputConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetAudioOutputConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetAudioOutputConfigurationOptions,
                delegate(GetAudioOutputConfigurationOptionsResponse1 result)
                {
                    // A null wrapper arrives as a null success.
                    resultPort.Post((null != result) ? result.GetAudioOutputConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is forwarded unchanged.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetAudioDecoderConfigurationOptions method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetAudioDecoderConfigurationOptionsResponse, Exception> GetAudioDecoderConfigurationOptions(OnvifServicesLatest.Media.GetAudioDecoderConfigurationOptionsRequest request)
        {
            // The port is typed to the audio decoder options response.
            PortSet<GetAudioDecoderConfigurationOptionsResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetAudioDecoderConfigurationOptionsResponse, Exception>();
            // The request starts only when the ArbiterTask advances the iterator.
            Activate(new ArbiterTask(DoingGetAudioDecoderConfigurationOptions(request, resultPort)));
            // Callers receive on either side of the port.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetAudioDecoderConfigurationOptions(OnvifServicesLatest.Media.GetAudioDecoderConfigurationOptionsRequest request, PortSet<OnvifServicesLatest.Media.GetAudioDecoderConfigurationOptionsResponse, Exception> resultPort)
        {
            bool failed = false;
            // The channel is captured so both delegates below use the same instance.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // Bound to the audio decoder options Begin and End pair.
            yield return InvokeAsync<GetAudioDecoderConfigurationOptionsResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetAudioDecoderConfigurationOptions(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetAudioDecoderConfigurationOptions,
                delegate(GetAudioDecoderConfigurationOptionsResponse1 result)
                {
                    // Null inputs post a typed null response, not an exception.
                    resultPort.Post((null != result) ? result.GetAudioDecoderConfigurationOptionsResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is posted unchanged.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    
        /// <summary>
        /// Begin (asynchronous) version of GetGuaranteedNumberOfVideoEncoderInstances method
        /// </summary>
        /// <param name="request">Operation input payload.</param>
        /// <returns>PortSet containing values passed to callbacks.</returns>
        public PortSet<OnvifServicesLatest.Media.GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> GetGuaranteedNumberOfVideoEncoderInstances(OnvifServicesLatest.Media.GetGuaranteedNumberOfVideoEncoderInstancesRequest request)
        {
            // The port is typed to the guaranteed-instances response, the last operation in this
            // class.
            PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> resultPort = new PortSet<OnvifServicesLatest.Media.GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception>();
            // As with every operation here, only the enumerator is created; the ArbiterTask passed
            // to Activate runs its body later.
            Activate(new ArbiterTask(DoingGetGuaranteedNumberOfVideoEncoderInstances(request, resultPort)));
            // The count query's result, or its exception, arrives on this port.
            return resultPort;
        }
    
        private IEnumerator<ITask> DoingGetGuaranteedNumberOfVideoEncoderInstances(OnvifServicesLatest.Media.GetGuaranteedNumberOfVideoEncoderInstancesRequest request, PortSet<OnvifServicesLatest.Media.GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> resultPort)
        {
            bool failed = false;
            // Uses whatever channel _currentChannel holds when the iterator begins.
            MediaChannel serviceChannel = _currentChannel.Channel;
            // Bound to the GetGuaranteedNumberOfVideoEncoderInstances Begin and End pair; the type
            // argument is the wrapper End returns.
            yield return InvokeAsync<GetGuaranteedNumberOfVideoEncoderInstancesResponse1>(
                delegate(AsyncCallback callback)
                {
                    ((OnvifServicesLatest.Media.Media)serviceChannel).BeginGetGuaranteedNumberOfVideoEncoderInstances(
                        request, 
                        callback, 
                        null);
                },
                ((OnvifServicesLatest.Media.Media)serviceChannel).EndGetGuaranteedNumberOfVideoEncoderInstances,
                delegate(GetGuaranteedNumberOfVideoEncoderInstancesResponse1 result)
                {
                    // Only the inner response is passed on; a null wrapper gives the caller a null
                    // success instead of an exception.
                    resultPort.Post((null != result) ? result.GetGuaranteedNumberOfVideoEncoderInstancesResponse : null);
                },
                delegate(Exception failureException)
                {
                    // The exception is posted unchanged on the Exception side.
                    resultPort.Post(failureException);
                    failed = true;
                });
        }
    }
}
