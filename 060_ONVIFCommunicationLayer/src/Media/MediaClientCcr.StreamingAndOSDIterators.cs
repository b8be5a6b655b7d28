namespace ONVIFCommunicationLayer.Media
{
    using Microsoft.Ccr.Core;
    using OnvifServicesLatest.Media;
    using OnvifServicesLatest;
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    
    
    /// <summary>
    /// Client interface to the Media web service.
    /// </summary>
    public partial class MediaClientCcr: IDisposable
    {
        /// <summary>
        /// Instruments the supplied Media client for a web service call.
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> GetStreamUri(GetStreamUriRequest request, PortSet<GetStreamUriResponse, Exception> resultPort)
        {
            // Each call takes its own channel from GetMediaChannel and never shares it with
            // another request. The channel is closed or aborted at the end of this same iterator,
            // so a channel never outlives the one request it served.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This flag is the only way the code after the yield learns which branch of the Choice
            // ran. It must start false so that a successful reply leads to a graceful close.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<GetStreamUriResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginGetStreamUri(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndGetStreamUri),
                delegate(GetStreamUriResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.GetStreamUriResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This assignment runs inside the failure handler. The Choice completes only
                    // after one of its handlers has run, so the flag is set before the iterator
                    // resumes. Setting it earlier would abort channels after successful calls.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // A channel that has thrown may already be faulted, and a graceful close on a
                // faulted channel throws in WCF. Aborting it here tears it down without raising a
                // second exception into the task.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // This runs only after the reply has been posted. A requester may therefore act on
                // the result before this channel is closed.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// Instruments the supplied Media client for a web service call.
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> StartMulticastStreaming(StartMulticastStreamingRequest request, PortSet<StartMulticastStreamingResponse, Exception> resultPort)
        {
            // The request gets a fresh channel, as in every operation of this class, so a fault
            // here cannot affect a concurrent call.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This starts false and is changed only by the failure handler below. The branch after
            // the yield depends on that.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<StartMulticastStreamingResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginStartMulticastStreaming(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndStartMulticastStreaming),
                delegate(StartMulticastStreamingResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.StartMulticastStreamingResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // The exception has already gone to the requester when this line runs. The
                    // flag only decides how the channel is shut down, not what is reported.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // Abort is used instead of close because a WCF channel that faulted cannot be
                // closed gracefully.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // This is a graceful close, reached only when a response, possibly null, was
                // posted.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// Instruments the supplied Media client for a web service call.
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> StopMulticastStreaming(StopMulticastStreamingRequest request, PortSet<StopMulticastStreamingResponse, Exception> resultPort)
        {
            // This is a per-request channel. Stopping multicast opens a new one rather than
            // reusing the one from the start call.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // The handlers below run before the iterator continues, so this value is settled when
            // it is read.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<StopMulticastStreamingResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginStopMulticastStreaming(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndStopMulticastStreaming),
                delegate(StopMulticastStreamingResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.StopMulticastStreamingResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This is set after posting, which keeps the reported error and the cleanup
                    // choice independent.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // This is the fault path. The channel is discarded without a graceful shutdown.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // This is the success path. A null wrapper from the service still counts as
                // success, and null is posted as the response.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>A synchronization point ensures that the receiver is able to receive a stream in a way that it can recover from unknown data loss. Typical use cases are when a client has requested a stream over RTP/UDP. During transmission the client is receiving the stream fine but a data connection problem causes it to miss some packets. By using SetSynchronizationPoint it will request the NVT to send a new synchronization point. For H.264, JPEG and MPEG4 codec all content sent after the synchronization point will be independently decodable.</para><para>For most transport mechanisms (for example RTP) a synchronization point is achieved by starting a new RTP session. This may not be the best solution for all use cases.</para><para>An NVT that wants to support synchronization points sends one of the following messages when receiving the request. (See RTSP REDIRECT in RFC 2326 as an example.) In other cases the other end should acknowledge and/or report error.</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> SetSynchronizationPoint(SetSynchronizationPointRequest request, PortSet<SetSynchronizationPointResponse, Exception> resultPort)
        {
            // Each synchronization request uses a new channel, which is finished before this
            // iterator ends.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This records which branch ran so that the cleanup after the yield matches the
            // outcome.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<SetSynchronizationPointResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginSetSynchronizationPoint(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndSetSynchronizationPoint),
                delegate(SetSynchronizationPointResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.SetSynchronizationPointResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This marks the channel for abort, since it may be faulted after the
                    // exception.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // Abort avoids the exception that closing a faulted WCF channel would throw.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed gracefully because the call completed without an
                // exception.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Used to get the URI that can be used for requesting static images.</para><para>The returned URI shall remain valid indefinitely even if the profile is changed. The ValidUntilConnect, ValidUntilReboot and Timeout Parameter shall be set accordingly (ValidUntilConnect=false, ValidUntilReboot=false, timeout=PT0S).</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> GetSnapshotUri(GetSnapshotUriRequest request, PortSet<GetSnapshotUriResponse, Exception> resultPort)
        {
            // The snapshot request gets its own channel, like every operation here.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // Only the failure delegate changes this value.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<GetSnapshotUriResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginGetSnapshotUri(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndGetSnapshotUri),
                delegate(GetSnapshotUriResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.GetSnapshotUriResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // The requester already has the exception. This only selects abort over close.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // The channel is torn down without a graceful close after a failed call.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed normally after the response, or null, was posted.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Get the information of a VideoSource.</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> GetVideoSourceModes(GetVideoSourceModesRequest request, PortSet<VideoSourceMode[], Exception> resultPort)
        {
            // This operation posts the VideoSourceMode array itself, not a response object. Here
            // the inner member is the one named with the 1 suffix, the reverse of most methods in
            // this class.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This is read after the yield to choose between abort and close.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<GetVideoSourceModesResponse>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginGetVideoSourceModes(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndGetVideoSourceModes),
                delegate(GetVideoSourceModesResponse result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.GetVideoSourceModesResponse1: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This is set inside the failure handler, which completes before the iterator
                    // resumes.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // A possibly faulted channel is aborted rather than closed.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed gracefully on success. A null wrapper results in a null
                // array being posted.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// Instruments the supplied Media client for a web service call.
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> SetVideoSourceMode(SetVideoSourceModeRequest request, PortSet<SetVideoSourceModeResponse, Exception> resultPort)
        {
            // A fresh channel is used for setting the mode and is released at the end of this
            // task.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // The failure handler sets this. It stays false on success.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<SetVideoSourceModeResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginSetVideoSourceMode(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndSetVideoSourceMode),
                delegate(SetVideoSourceModeResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.SetVideoSourceModeResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This marks the failure so that the channel is aborted instead of closed.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // Abort skips the graceful close, which would throw on a faulted channel.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // This is the success cleanup path.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Used to retrieve the properties of all configured OSDs. Specifying an OSD token is an optional way to filter for a specific OSD.</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> GetOSDs(GetOSDsRequest request, PortSet<OSDConfiguration[], Exception> resultPort)
        {
            // GetOSDs posts the OSDConfiguration array directly. The wrapper's member is named
            // with the 1 suffix here, unlike GetOSD below.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This decides cleanup after the yield and is written only on failure.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<GetOSDsResponse>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginGetOSDs(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndGetOSDs),
                delegate(GetOSDsResponse result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.GetOSDsResponse1: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // The exception was posted first. This flag now routes the channel to abort.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // The channel is aborted after the failure.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed gracefully. If the wrapper was null, the requester
                // receives a null array.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// Instruments the supplied Media client for a web service call.
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> GetOSD(GetOSDRequest request, PortSet<GetOSDResponse, Exception> resultPort)
        {
            // A single-OSD read uses its own channel, separate from GetOSDs.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This value is settled by the Choice handlers before it is read.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<GetOSDResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginGetOSD(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndGetOSD),
                delegate(GetOSDResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.GetOSDResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This is set only on failure, to select abort.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // The channel is aborted after the failure.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed gracefully after the response was posted.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Used to request the supported ranges and lists for all OSD parameters. Specifying an OSD token is an optional way to filter the options for an already existing OSD.</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> GetOSDOptions(GetOSDOptionsRequest request, PortSet<GetOSDOptionsResponse, Exception> resultPort)
        {
            // The options request opens a new channel and closes or aborts it here.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // Only the failure handler changes this value.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<GetOSDOptionsResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginGetOSDOptions(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndGetOSDOptions),
                delegate(GetOSDOptionsResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.GetOSDOptionsResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // The requester already holds the exception. This only affects teardown.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // Abort is used instead of close after a failed call.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // This is the normal close after a successful reply.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Used to set the position, visibility and/or content of an OSD entry.</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> SetOSD(SetOSDRequest request, PortSet<SetOSDResponse, Exception> resultPort)
        {
            // Each SetOSD call gets its own channel, so repeated updates do not share state at
            // this layer.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This is read after the yield to pick the cleanup path.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<SetOSDResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginSetOSD(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndSetOSD),
                delegate(SetOSDResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.SetOSDResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This marks the failure for the abort branch.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // The channel is aborted after a failure.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed gracefully on success.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Used to create a new OSD entry for a video source (see tt:MaximumNumberOfOSDs).</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> CreateOSD(CreateOSDRequest request, PortSet<CreateOSDResponse, Exception> resultPort)
        {
            // CreateOSD uses a fresh channel, released before the iterator ends.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This is set only by the failure delegate below.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<CreateOSDResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginCreateOSD(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndCreateOSD),
                delegate(CreateOSDResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.CreateOSDResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This ensures a channel that may be faulted is aborted, not closed.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // The channel is aborted after a failure.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // This is the graceful close after a successful create.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
        /// <summary>
        /// <para>Used to delete an OSD already existing inside of the video source.</para>
        /// </summary>
        /// <param name="request">The signature of the web method.</param>
        /// <param name="resultPort">The response/fault port.</param>
        /// <returns>The task that performs the asynchrnous operation.</returns>
        public IEnumerator<ITask> DeleteOSD(DeleteOSDRequest request, PortSet<DeleteOSDResponse, Exception> resultPort)
        {
            // DeleteOSD uses its own channel, like every other call in this class.
            MediaChannel serviceChannel = this.GetMediaChannel();
            // This records the outcome of the Choice for the cleanup below.
            bool failed = false;
            
            // Start the asynchronous operation and wait for the service response.
            yield return Arbiter.Choice(
                InvokeAsync<DeleteOSDResponse1>(
                    delegate(AsyncCallback callback)
                    {
                        ((Media)(serviceChannel)).BeginDeleteOSD(request, callback, null);
                    },
                    ((Media)(serviceChannel)).EndDeleteOSD),
                delegate(DeleteOSDResponse1 result)
                {
                	// Convert content to outer class type.
                	resultPort.Post(( result!=null ? result.DeleteOSDResponse: null));
                }, 
                delegate(Exception failureException)
                {
                    // Return the exception to the requester:
                    resultPort.Post(failureException);
                    // This is set after the exception has been posted, and selects abort.
                    failed = true;
                });
            
            // Close the per-invoke channel.
            if (failed)
            {
                // The channel is aborted after a failure.
                AbortChannel((IChannel)serviceChannel);
            }
            else
            {
                // The channel is closed gracefully after the response was posted.
                CleanUpChannel((IChannel)serviceChannel);
            }
        }
    }
}
