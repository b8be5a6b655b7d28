/*
 * Exposes ONVIF media-service calls as asynchronous Coordination and Concurrency Runtime (CCR)
 * operations: five calls that list compatible configurations, seven that set a configuration, and
 * two that fetch configuration options. Every method follows one pattern. It creates a PortSet
 * typed for the result and Exception, wraps the caller's request in the matching generated Request
 * type, and activates a SafeIterativeTask on the class's shared DispatcherQueue. That task hands
 * CcrHelpers.InvokeWithRetry the wrapped request, the port and a per-call handler delegate. The
 * port is returned at once, so callers must receive on it rather than expect a value on return.
 */
using System;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;


namespace ONVIFCommunicationLayer.Media 
{
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Yields the compatible audio source configurations as a bare array rather than a response
        /// object, as do the other compatible-configuration methods here; the caller sees either
        /// the array or an Exception on the returned port.
        /// </summary>
        public PortSet<AudioSourceConfiguration[], Exception> GetCompatibleAudioSourceConfigurationsCcr(GetCompatibleAudioSourceConfigurations request)
        {
           // A fresh port per call keeps concurrent requests from mixing their results or errors.
           var resultPort = new PortSet<AudioSourceConfiguration[], Exception>();
         
         // Arbiter.Activate queues the task on DispatcherQueue instead of running it inline, so
         // this method returns before any network work starts. The same DispatcherQueue is also
         // passed to InvokeWithRetry, which keeps follow-up work on the same queue.
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetCompatibleAudioSourceConfigurationsRequest(request),
                resultPort,
                CCRGetCompatibleAudioSourceConfigurations,
                DispatcherQueue)
               )
           );

           // The port may still be empty here; the result or an Exception is posted later by the
           // activated task.
           return resultPort;     

        }

        /// <summary>
        /// Same flow as the audio source variant, with CCRGetCompatibleVideoAnalyticsConfigurations
        /// as the handler and VideoAnalyticsConfiguration[] as the success type.
        /// </summary>
        public PortSet<VideoAnalyticsConfiguration[], Exception> GetCompatibleVideoAnalyticsConfigurationsCcr(GetCompatibleVideoAnalyticsConfigurations request)
        {
           var resultPort = new PortSet<VideoAnalyticsConfiguration[], Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetCompatibleVideoAnalyticsConfigurationsRequest(request),
                resultPort,
                CCRGetCompatibleVideoAnalyticsConfigurations,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Posts a MetadataConfiguration[] or an Exception to the returned port; the request is
        /// wrapped in GetCompatibleMetadataConfigurationsRequest before dispatch.
        /// </summary>
        public PortSet<MetadataConfiguration[], Exception> GetCompatibleMetadataConfigurationsCcr(GetCompatibleMetadataConfigurations request)
        {
           var resultPort = new PortSet<MetadataConfiguration[], Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetCompatibleMetadataConfigurationsRequest(request),
                resultPort,
                CCRGetCompatibleMetadataConfigurations,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Compatible audio output configurations follow the same queue-and-return pattern, so a
        /// caller has to wait on the port for the array.
        /// </summary>
        public PortSet<AudioOutputConfiguration[], Exception> GetCompatibleAudioOutputConfigurationsCcr(GetCompatibleAudioOutputConfigurations request)
        {
           var resultPort = new PortSet<AudioOutputConfiguration[], Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetCompatibleAudioOutputConfigurationsRequest(request),
                resultPort,
                CCRGetCompatibleAudioOutputConfigurations,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Last of the compatible-configuration calls; like the four above it passes a CCR-prefixed
        /// handler, while the set and options calls below pass Doing-prefixed handlers.
        /// </summary>
        public PortSet<AudioDecoderConfiguration[], Exception> GetCompatibleAudioDecoderConfigurationsCcr(GetCompatibleAudioDecoderConfigurations request)
        {
           var resultPort = new PortSet<AudioDecoderConfiguration[], Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetCompatibleAudioDecoderConfigurationsRequest(request),
                resultPort,
                CCRGetCompatibleAudioDecoderConfigurations,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// From here on the success type is the full response object for the operation instead of
        /// an array. This one returns SetVideoSourceConfigurationResponse through the port.
        /// </summary>
        public PortSet<SetVideoSourceConfigurationResponse, Exception> SetVideoSourceConfigurationCcr(SetVideoSourceConfiguration request)
        {
           var resultPort = new PortSet<SetVideoSourceConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetVideoSourceConfigurationRequest(request),
                resultPort,
                CCRSetVideoSourceConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Sends the caller's SetVideoEncoderConfiguration wrapped in
        /// SetVideoEncoderConfigurationRequest; the response or an Exception arrives on the port
        /// later.
        /// </summary>
        public PortSet<SetVideoEncoderConfigurationResponse, Exception> SetVideoEncoderConfigurationCcr(SetVideoEncoderConfiguration request)
        {
           var resultPort = new PortSet<SetVideoEncoderConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetVideoEncoderConfigurationRequest(request),
                resultPort,
                CCRSetVideoEncoderConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Uses DoingSetAudioSourceConfiguration as the handler that InvokeWithRetry is given, in
        /// place of a CCR-prefixed one.
        /// </summary>
        public PortSet<SetAudioSourceConfigurationResponse, Exception> SetAudioSourceConfigurationCcr(SetAudioSourceConfiguration request)
        {
           var resultPort = new PortSet<SetAudioSourceConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetAudioSourceConfigurationRequest(request),
                resultPort,
                DoingSetAudioSourceConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Audio encoder set call; the handler, request wrapper and port types must all name the
        /// same operation, or the generic types will not line up and the call will not compile.
        /// </summary>
        public PortSet<SetAudioEncoderConfigurationResponse, Exception> SetAudioEncoderConfigurationCcr(SetAudioEncoderConfiguration request)
        {
           var resultPort = new PortSet<SetAudioEncoderConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetAudioEncoderConfigurationRequest(request),
                resultPort,
                DoingSetAudioEncoderConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Posts SetVideoAnalyticsConfigurationResponse or an Exception; the caller's request
        /// object is passed through unchanged inside the wrapper.
        /// </summary>
        public PortSet<SetVideoAnalyticsConfigurationResponse, Exception> SetVideoAnalyticsConfigurationCcr(SetVideoAnalyticsConfiguration request)
        {
           var resultPort = new PortSet<SetVideoAnalyticsConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetVideoAnalyticsConfigurationRequest(request),
                resultPort,
                DoingSetVideoAnalyticsConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Metadata configuration set call, scheduled on the shared DispatcherQueue like every
        /// other method here.
        /// </summary>
        public PortSet<SetMetadataConfigurationResponse, Exception> SetMetadataConfigurationCcr(SetMetadataConfiguration request)
        {
           var resultPort = new PortSet<SetMetadataConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetMetadataConfigurationRequest(request),
                resultPort,
                DoingSetMetadataConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Audio output set call; returns before the device has been contacted.
        /// </summary>
        public PortSet<SetAudioOutputConfigurationResponse, Exception> SetAudioOutputConfigurationCcr(SetAudioOutputConfiguration request)
        {
           var resultPort = new PortSet<SetAudioOutputConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetAudioOutputConfigurationRequest(request),
                resultPort,
                DoingSetAudioOutputConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Audio decoder set call; a caller that ignores the returned port will not observe
        /// failures.
        /// </summary>
        public PortSet<SetAudioDecoderConfigurationResponse, Exception> SetAudioDecoderConfigurationCcr(SetAudioDecoderConfiguration request)
        {
           var resultPort = new PortSet<SetAudioDecoderConfigurationResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new SetAudioDecoderConfigurationRequest(request),
                resultPort,
                DoingSetAudioDecoderConfiguration,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Fetches video source configuration options; the success value is the whole
        /// GetVideoSourceConfigurationOptionsResponse.
        /// </summary>
        public PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> GetVideoSourceConfigurationOptionsCcr(GetVideoSourceConfigurationOptions request)
        {
           var resultPort = new PortSet<GetVideoSourceConfigurationOptionsResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetVideoSourceConfigurationOptionsRequest(request),
                resultPort,
                DoingGetVideoSourceConfigurationOptions,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }

        /// <summary>
        /// Video encoder options call, using DoingGetVideoEncoderConfigurationOptions as the
        /// handler; like all methods here it hands back the port immediately.
        /// </summary>
        public PortSet<GetVideoEncoderConfigurationOptionsResponse, Exception> GetVideoEncoderConfigurationOptionsCcr(GetVideoEncoderConfigurationOptions request)
        {
           var resultPort = new PortSet<GetVideoEncoderConfigurationOptionsResponse, Exception>();
         
         Arbiter.Activate(DispatcherQueue,
            new SafeIterativeTask(() =>
           
               CcrHelpers.InvokeWithRetry(new GetVideoEncoderConfigurationOptionsRequest(request),
                resultPort,
                DoingGetVideoEncoderConfigurationOptions,
                DispatcherQueue)
               )
           );

           return resultPort;     

        }
    }

}
