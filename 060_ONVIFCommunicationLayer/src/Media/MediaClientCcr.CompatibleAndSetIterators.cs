using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;

namespace ONVIFCommunicationLayer.Media
{
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Reads a single video analytics configuration from the media service. The result or the
        /// failure goes to resultPort. The method must run inside a task iterator so that the yield
        /// can wait for the reply.
        /// </summary>
        public IEnumerator<ITask> CCRGetVideoAnalyticsConfiguration(
            GetVideoAnalyticsConfigurationRequest request,
            PortSet<GetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            // Read the property once so that the Begin call and its completion use the same
            // channel, even if ServiceChannel is replaced while the request is pending.
            var serviceChannel = ServiceChannel;

            // The iterator pauses here until the asynchronous call finishes. Exactly one of the
            // two handlers then posts, either the unwrapped response or the exception, so a
            // receiver on the port set sees one message per call.
            yield return Arbiter.FromAsyncCallback(
                delegate (AsyncCallback callback) { ((global::OnvifServicesLatest.Media.Media)(serviceChannel)).BeginGetVideoAnalyticsConfiguration(request, callback, null); },
                delegate (OnvifServicesLatest.Media.GetVideoAnalyticsConfigurationResponse1 result)
                {
                    // When the reply object itself is null, the null-conditional hands a null
                    // response to the response side of the port, not an exception, so receivers
                    // must treat a null response as a possible success value.
                    resultPort.Post(result?.GetVideoAnalyticsConfigurationResponse);
                },
                delegate (Exception failureException)
                {
                    // Post the failed exception to the port
                    resultPort.Post(failureException);
                });
        }

        /// <summary>
        /// Reads a single metadata configuration. It follows the same Begin and callback pattern,
        /// and its result or exception goes to resultPort.
        /// </summary>
        public IEnumerator<ITask> CCRGetMetadataConfiguration(
            GetMetadataConfigurationRequest request,
            PortSet<GetMetadataConfigurationResponse, Exception> resultPort)
        {
            // Captured once so that the delegates below work against the channel that was current
            // when the call started.
            OnvifServicesLatest.Media.MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                // This call is made on the typed MediaChannel directly, without the cast that the
                // analytics getter uses. Both paths reach the same Begin operation.
                serviceChannel.BeginGetMetadataConfiguration(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetMetadataConfigurationResponse1 result)
            {
                // The generated wrapper type holds the actual response. Only that inner object is
                // posted, or null if the wrapper is null.
                resultPort.Post(result?.GetMetadataConfigurationResponse);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Reads one audio output configuration and posts the inner response or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetAudioOutputConfiguration(
            GetAudioOutputConfigurationRequest request,
            PortSet<GetAudioOutputConfigurationResponse, Exception> resultPort)
        {
            OnvifServicesLatest.Media.MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetAudioOutputConfiguration(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetAudioOutputConfigurationResponse1 result)
            {
                resultPort.Post(result?.GetAudioOutputConfigurationResponse);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Reads one audio decoder configuration and posts the inner response or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetAudioDecoderConfiguration(
            GetAudioDecoderConfigurationRequest request,
            PortSet<GetAudioDecoderConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetAudioDecoderConfiguration(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetAudioDecoderConfigurationResponse1 result)
            {
                resultPort.Post(result?.GetAudioDecoderConfigurationResponse);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the video encoder configurations that are compatible with the profile named in the
        /// request. The port receives the array itself, which may be null if the reply is null. An
        /// empty array means that no configuration is compatible.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleVideoEncoderConfigurations(
            GetCompatibleVideoEncoderConfigurationsRequest request,
            PortSet<VideoEncoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleVideoEncoderConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleVideoEncoderConfigurationsResponse result)
            {
                // In this reply type the wrapper ends in Response and the array property ends in
                // Response1. That is the reverse of the single-item getters, so take care when
                // copying this pattern.
                resultPort.Post(result?.GetCompatibleVideoEncoderConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible video source configurations for the profile in the request, and
        /// posts the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleVideoSourceConfigurations(
            GetCompatibleVideoSourceConfigurationsRequest request,
            PortSet<VideoSourceConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleVideoSourceConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleVideoSourceConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleVideoSourceConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible audio encoder configurations for the profile in the request, and
        /// posts the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleAudioEncoderConfigurations(
            GetCompatibleAudioEncoderConfigurationsRequest request,
            PortSet<AudioEncoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleAudioEncoderConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleAudioEncoderConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleAudioEncoderConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible audio source configurations for the profile in the request, and
        /// posts the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleAudioSourceConfigurations(
            GetCompatibleAudioSourceConfigurationsRequest request,
            PortSet<AudioSourceConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleAudioSourceConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleAudioSourceConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleAudioSourceConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible video analytics configurations for the profile in the request, and
        /// posts the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleVideoAnalyticsConfigurations(
            GetCompatibleVideoAnalyticsConfigurationsRequest request,
            PortSet<VideoAnalyticsConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleVideoAnalyticsConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleVideoAnalyticsConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleVideoAnalyticsConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible metadata configurations for the profile in the request, and posts
        /// the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleMetadataConfigurations(
            GetCompatibleMetadataConfigurationsRequest request,
            PortSet<MetadataConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleMetadataConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleMetadataConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleMetadataConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible audio output configurations for the profile in the request, and
        /// posts the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleAudioOutputConfigurations(
            GetCompatibleAudioOutputConfigurationsRequest request,
            PortSet<AudioOutputConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleAudioOutputConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleAudioOutputConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleAudioOutputConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Lists the compatible audio decoder configurations for the profile in the request, and
        /// posts the array or the exception.
        /// </summary>
        public IEnumerator<ITask> CCRGetCompatibleAudioDecoderConfigurations(
            GetCompatibleAudioDecoderConfigurationsRequest request,
            PortSet<AudioDecoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginGetCompatibleAudioDecoderConfigurations(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.GetCompatibleAudioDecoderConfigurationsResponse result)
            {
                resultPort.Post(result?.GetCompatibleAudioDecoderConfigurationsResponse1);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Sends a new video source configuration to the device. Success posts the set response.
        /// Any rejection by the device or transport failure arrives as the exception branch
        /// instead.
        /// </summary>
        public IEnumerator<ITask> CCRSetVideoSourceConfiguration(
            SetVideoSourceConfigurationRequest request,
            PortSet<SetVideoSourceConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginSetVideoSourceConfiguration(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.SetVideoSourceConfigurationResponse1 result)
            {
                // The set response carries no configuration data. Receiving it only signals that
                // the call completed without a fault.
                resultPort.Post(result?.SetVideoSourceConfigurationResponse);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Sends a new video encoder configuration. The result or the exception goes to resultPort
        /// in the same way as the other setters.
        /// </summary>
        public IEnumerator<ITask> CCRSetVideoEncoderConfiguration(
            SetVideoEncoderConfigurationRequest request,
            PortSet<SetVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginSetVideoEncoderConfiguration(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.SetVideoEncoderConfigurationResponse1 result)
            {
                resultPort.Post(result?.SetVideoEncoderConfigurationResponse);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }

        /// <summary>
        /// Sends a new audio source configuration. The result or the exception goes to resultPort
        /// in the same way as the other setters.
        /// </summary>
        public IEnumerator<ITask> CCRSetAudioSourceConfiguration(
            SetAudioSourceConfigurationRequest request,
            PortSet<SetAudioSourceConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = this.ServiceChannel;

            // Start an asynchronous operation, and specify one handler for data items (a delegate)
            // and another for handling exceptions (another delegate)
            bool failed = false;
            yield return Arbiter.FromAsyncCallback(delegate (AsyncCallback callback)
            {
                serviceChannel.BeginSetAudioSourceConfiguration(request, callback, null);
            },
            delegate (OnvifServicesLatest.Media.SetAudioSourceConfigurationResponse1 result)
            {
                resultPort.Post(result?.SetAudioSourceConfigurationResponse);
            },
            delegate (Exception failureException)
            {
                // Post the failed exception to the port
                resultPort.Post(failureException);

                failed = true;
            });
        }
    }
}
