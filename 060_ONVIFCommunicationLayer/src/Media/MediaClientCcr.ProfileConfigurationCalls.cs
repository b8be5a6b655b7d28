/*
 * Exposes media-profile configuration operations as asynchronous CCR calls. Each public method
 * builds a result PortSet, queues a SafeIterativeTask on the class's DispatcherQueue and returns
 * the port without waiting for the work. When it runs, the task passes CcrHelpers.InvokeWithRetry
 * four things: a request wrapper built from the caller's message, that same port, the matching
 * per-operation method of this class, and the same DispatcherQueue. The caller sees the outcome
 * only as a message on the port, either the typed result or an Exception. The methods share no
 * state except DispatcherQueue.
 */
using Microsoft.Ccr.Core;
using UnitDriverBase;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using System;
using System.ServiceModel;

namespace ONVIFCommunicationLayer.Media
{
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Every method in this file has this shape. Only the result type, the request wrapper and
        /// the method handed to the helper differ, so adding an operation means changing those
        /// three together.
        /// </summary>
        public PortSet<AddPTZConfigurationResponse, Exception> AddPTZConfigurationCcr( AddPTZConfiguration request)
        {
            // The port is created before activation so the lambda below captures this exact
            // instance. The same object goes into the task and back to the caller, and that is the
            // only link between them.
            var resultPort = new PortSet<AddPTZConfigurationResponse, Exception>();
            // Activate only queues the task on DispatcherQueue, and the lambda defers even
            // building the request wrapper until the dispatcher runs it. The remote call's outcome
            // is therefore never returned or thrown from this method.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new AddPTZConfigurationRequest( request ), resultPort,
                    this.AddPTZConfigurationIterator, DispatcherQueue))
            );
            // The port may be returned before the task has run. Callers attach receivers for both
            // the response and Exception types; a CCR port holds any message posted before a
            // receiver is attached.
            return resultPort;
        }

        /// <summary>
        /// This is the counterpart of AddPTZConfigurationCcr. A caller that needs add-then-remove
        /// order should wait for the add port's message before calling this, because each method
        /// returns before its own task has finished.
        /// </summary>
        public PortSet<RemovePTZConfigurationResponse, Exception> RemovePTZConfigurationCcr( RemovePTZConfiguration request)
        {
            var resultPort = new PortSet<RemovePTZConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new RemovePTZConfigurationRequest( request ), resultPort,
                    this.RemovePTZConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// The Add/Remove pairs below follow the same pattern as the PTZ pair. They differ only in
        /// the wrapper type and the Iterator method passed to the helper.
        /// </summary>
        public PortSet<AddVideoAnalyticsConfigurationResponse, Exception> AddVideoAnalyticsConfigurationCcr( AddVideoAnalyticsConfiguration request)
        {
            var resultPort = new PortSet<AddVideoAnalyticsConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new AddVideoAnalyticsConfigurationRequest( request ), resultPort,
                    this.AddVideoAnalyticsConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        public PortSet<RemoveVideoAnalyticsConfigurationResponse, Exception> RemoveVideoAnalyticsConfigurationCcr( RemoveVideoAnalyticsConfiguration request)
        {
            var resultPort = new PortSet<RemoveVideoAnalyticsConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new RemoveVideoAnalyticsConfigurationRequest( request ), resultPort,
                    this.RemoveVideoAnalyticsConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// The Exception branch of the PortSet is the only failure channel the caller gets here,
        /// because nothing is thrown back from the queued task to this method.
        /// </summary>
        public PortSet<AddMetadataConfigurationResponse, Exception> AddMetadataConfigurationCcr( AddMetadataConfiguration request)
        {
            var resultPort = new PortSet<AddMetadataConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new AddMetadataConfigurationRequest( request ), resultPort,
                    this.AddMetadataConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        public PortSet<RemoveMetadataConfigurationResponse, Exception> RemoveMetadataConfigurationCcr( RemoveMetadataConfiguration request)
        {
            var resultPort = new PortSet<RemoveMetadataConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new RemoveMetadataConfigurationRequest( request ), resultPort,
                    this.RemoveMetadataConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        public PortSet<AddAudioOutputConfigurationResponse, Exception> AddAudioOutputConfigurationCcr( AddAudioOutputConfiguration request)
        {
            var resultPort = new PortSet<AddAudioOutputConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new AddAudioOutputConfigurationRequest( request ), resultPort,
                    this.AddAudioOutputConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// The request wrapper is built inside the lambda on the dispatcher, not here on the
        /// caller's thread. The captured request object should not be changed after this call
        /// returns.
        /// </summary>
        public PortSet<RemoveAudioOutputConfigurationResponse, Exception> RemoveAudioOutputConfigurationCcr( RemoveAudioOutputConfiguration request)
        {
            var resultPort = new PortSet<RemoveAudioOutputConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new RemoveAudioOutputConfigurationRequest( request ), resultPort,
                    this.RemoveAudioOutputConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        public PortSet<AddAudioDecoderConfigurationResponse, Exception> AddAudioDecoderConfigurationCcr( AddAudioDecoderConfiguration request)
        {
            var resultPort = new PortSet<AddAudioDecoderConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new AddAudioDecoderConfigurationRequest( request ), resultPort,
                    this.AddAudioDecoderConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// This is the last of the Remove operations. Like the others, it posts a
        /// RemoveAudioDecoderConfigurationResponse object rather than a bare value.
        /// </summary>
        public PortSet<RemoveAudioDecoderConfigurationResponse, Exception> RemoveAudioDecoderConfigurationCcr( RemoveAudioDecoderConfiguration request)
        {
            var resultPort = new PortSet<RemoveAudioDecoderConfigurationResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new RemoveAudioDecoderConfigurationRequest( request ), resultPort,
                    this.RemoveAudioDecoderConfigurationIterator, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// The method handed to the helper here is DeleteProfile, not one named with an Iterator
        /// suffix. It fills the same argument position, so it has to fit the helper together with
        /// DeleteProfileRequest and this port type.
        /// </summary>
        public PortSet<DeleteProfileResponse, Exception> DeleteProfileCcr( DeleteProfile request)
        {
            var resultPort = new PortSet<DeleteProfileResponse, Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new DeleteProfileRequest( request ), resultPort,
                    this.DeleteProfile, DispatcherQueue))
            );
            return resultPort;
        }

        public PortSet<VideoSourceConfiguration[], Exception> GetVideoSourceConfigurationsCcr( GetVideoSourceConfigurations request)
        {
            // The port carries VideoSourceConfiguration[], which must match what
            // GetVideoSourceConfigurations posts; if one changes, the other has to
            // change with it.
            var resultPort = new PortSet<VideoSourceConfiguration[], Exception>();
            // Scheduling matches the Add/Remove methods. The difference is that
            // GetVideoSourceConfigurations, not an Iterator-named method, is passed to the helper.
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new GetVideoSourceConfigurationsRequest( request ), resultPort,
                    this.GetVideoSourceConfigurations, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// As with the other Get methods, the port's result type is the configuration array itself
        /// rather than a response object. Receivers therefore handle VideoEncoderConfiguration[]
        /// directly.
        /// </summary>
        public PortSet<VideoEncoderConfiguration[], Exception> GetVideoEncoderConfigurationsCcr( GetVideoEncoderConfigurations request)
        {
            var resultPort = new PortSet<VideoEncoderConfiguration[], Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new GetVideoEncoderConfigurationsRequest( request ), resultPort,
                    this.GetVideoEncoderConfigurations, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// The audio source query follows the video pair above. The port type and
        /// GetAudioSourceConfigurations must stay aligned in the same way the existing note
        /// describes.
        /// </summary>
        public PortSet<AudioSourceConfiguration[], Exception> GetAudioSourceConfigurationsCcr( GetAudioSourceConfigurations request)
        {
            var resultPort = new PortSet<AudioSourceConfiguration[], Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new GetAudioSourceConfigurationsRequest( request ), resultPort,
                    this.GetAudioSourceConfigurations, DispatcherQueue))
            );
            return resultPort;
        }

        /// <summary>
        /// The port's array type has to match what GetAudioEncoderConfigurations posts. A mismatch
        /// would leave a receiver waiting for a type that never arrives.
        /// </summary>
        public PortSet<AudioEncoderConfiguration[], Exception> GetAudioEncoderConfigurationsCcr( GetAudioEncoderConfigurations request)
        {
            var resultPort = new PortSet<AudioEncoderConfiguration[], Exception>();
            Arbiter.Activate(
                DispatcherQueue,
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry( new GetAudioEncoderConfigurationsRequest( request ), resultPort,
                    this.GetAudioEncoderConfigurations, DispatcherQueue))
            );
            // As in every method here, only the port is returned. Both its response and its
            // Exception branch need receivers, or a failure goes unhandled.
            return resultPort;
        }
    }
}
