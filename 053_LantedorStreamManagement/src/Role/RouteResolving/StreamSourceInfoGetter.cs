/*
 * Fills a StreamSourceNode with what is needed to serve a stream: its SDP, output transport,
 * multicast endpoint, stream owners and version. GetStreamSourceInfoAsync is an iterator of
 * continuations. It first reads the local database synchronously, then, for federated streams,
 * yields while a nested flow sends an RTSP DESCRIBE to the first stream locator in the chain and
 * parses the returned SDP. URIs older than V2 carry no direct source id, so the record is guessed
 * from the path, and both the caller's builder and the node's outputted URI are rewritten as V2.
 * Unreachable remote locators are recorded in the shared StreamLocatorAvailabilityService
 * singleton, so concurrent and later requests can skip them.
 */
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Client;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Extensions;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Configuration;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Lantedor.StreamManagement.Role.RouteResolving
{
    /// <summary>
    /// Helper class to retrieve stream source info.
    /// </summary>
    internal class StreamSourceInfoGetter
    {
        /// <summary>
        /// The data access.
        /// </summary>
        public IDataAccess DataAccess { get; set; }

        /// <summary>
        /// The logger.
        /// </summary>
        protected ILogger Logger { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataAccess">The data access.</param>
        /// <param name="logger">The logger.</param>
        public StreamSourceInfoGetter(IDataAccess dataAccess, ILogger logger)
        {
            DataAccess = dataAccess;
            Logger = logger;
        }

        /// <summary>
        /// Returns true if the uri refers to a stream on this machine.
        /// </summary>
        /// <param name="uri">Uri to check.</param>
        /// <returns>True if the uri refers to a local stream, false otherwise.</returns>
        public static bool IsLocalStream(Uri uri)
        {
            // True when the parsed URI lists no stream locators in its query. Any listed locator
            // means the stream has to be reached through another hop.
            return !FusionStreamUriBuilder.Create(uri).Build().StreamLocators.Any();
        }

        /// <summary>
        /// Gets a media stream source information asynchronously.
        /// </summary>
        /// <param name="sourceNode">The source node to fill with the stream source info.</param>
        /// <param name="streamOwner">The requested stream owner.</param>
        /// <param name="fusionStreamUriBuilder">The fusion stream uri builder that contains the quested path to the source of the stream.</param>
        public IEnumerator<IContinuation> GetStreamSourceInfoAsync(StreamSourceNode sourceNode, Guid streamOwner, FusionStreamUriBuilder fusionStreamUriBuilder)
        {
            // Runs first and synchronously. For pre-V2 URIs it can replace
            // sourceNode.OutputtedFusionStream, so the streaming mode and stream owner read below
            // come from the rewritten URI.
            GetStreamSourceInfoFromDb(sourceNode, streamOwner, fusionStreamUriBuilder);
            if (sourceNode.IsFederatedStream)
            {
                // The remote fetch is skipped only when PreventFederatedPlayback is on and the
                // mode is RemoteServer. With the setting on and mode MediaRouter, the fetch still
                // runs.
                bool isNotPreventedFederatedPlayback = !ApplicationConfiguration.Instance.PreventFederatedPlayback ||
                                                       sourceNode.OutputtedFusionStream.Path.StreamingMode !=
                                                       StreamingMode.RemoteServer;
                if (isNotPreventedFederatedPlayback)
                {
                    // The owner passed on is the one in the outputted URI, not the streamOwner
                    // argument.
                    var streamSourceInfoFromRemoteLocatorAsync = GetStreamSourceInfoFromRemoteLocatorAsync(sourceNode, sourceNode.OutputtedFusionStream.StreamOwner);
                    // The nested iterator is wrapped in a continuation so the caller's call flow
                    // suspends here until the remote lookup completes. EndContinuation runs once
                    // control comes back.
                    var continuation = Callflow.CreateContinuation(streamSourceInfoFromRemoteLocatorAsync);
                    yield return continuation;
                    continuation.EndContinuation();
                }
            }
        }

        /// <summary>
        /// Reads the node's source record from the database and copies its SDP, transport, RTSP
        /// servers, multicast endpoint, owners and version into sourceNode. It throws when a
        /// non-federated source has no usable record.
        /// </summary>
        private void GetStreamSourceInfoFromDb(StreamSourceNode sourceNode, Guid requestedStreamOwner, FusionStreamUriBuilder fusionStreamUriBuilder)
        {
            Logger.TraceDebug("GetStreamSourceInfoFromDb => Trying to get source info from DB for the source: '{0}' with streamOwner {1}", sourceNode.Source, sourceNode.OutputtedFusionStream.StreamOwner);
            StreamSource streamSource = null;
            // V2 and later URIs identify the source record directly. Older ones must be matched by
            // path fields.
            if (fusionStreamUriBuilder.PathBuilder.UriVersion >= UriVersions.V2)
            {
                streamSource = DataAccess.StreamSource.Get(sourceNode.Source);
            }
            else
            {
                streamSource = WildGuessTheRightStreamingSource(DataAccess.StreamSource, sourceNode.OutputtedFusionStream);
                // UpdateUri does nothing when the guess found no record, so the URIs stay V1 and
                // the null check below decides the outcome.
                UpdateUri(streamSource, sourceNode, fusionStreamUriBuilder);
            }



            // A federated stream may have no local record. It returns with the node untouched and
            // leaves the remote lookup to fill it. Otherwise a missing record and a record without
            // owners raise different exceptions.
            if (streamSource == null || string.IsNullOrEmpty(streamSource.StreamOwners))
            {
                if (sourceNode.IsFederatedStream)
                {
                    Logger.TraceDebug("GetStreamSourceInfoFromDb => Source '{0}' is a federated stream", sourceNode.Source);
                    return;
                }
                if (streamSource == null)
                {
                    Logger.TraceInformation("GetStreamSourceInfoFromDb => Cannot get source '{0}' from db", sourceNode.Source);
                    throw new StreamNotFoundException(sourceNode.Source);
                }
                Logger.TraceInformation("GetStreamSourceInfoFromDb => No stream owner for source '{0}' in db", sourceNode.Source);
                throw new StreamOwnerNotFoundException(sourceNode.Source, requestedStreamOwner);
            }

            // Transport is stored as a number and cast to NetworkTransports.
            sourceNode.Sdp = SessionDescriptor.Parse(streamSource.Sdp);
            sourceNode.OutputTransport = (NetworkTransports)streamSource.Transport;
            sourceNode.StreamOwnersRtspAddresses = DataAccess.StreamSource.GetRtspServers(streamSource);
            // IPAddress.Parse throws on a missing or malformed MulticastIP, which ends the lookup
            // with that exception.
            var multicastAddress = IPAddress.Parse(streamSource.MulticastIP);
            sourceNode.MulticastAddress = new IPEndPoint(multicastAddress, streamSource.MulticastPort);

            var localStreamOwners = streamSource.GetStreamOwnerInfos().ToList();
            // Both a stream owner and an RTSP server address are required. Having one without the
            // other still counts as no owner.
            if (!localStreamOwners.Any() || !sourceNode.StreamOwnersRtspAddresses.Any())
            {
                throw new StreamOwnerNotFoundException(sourceNode.Source, requestedStreamOwner);
            }
            // An empty guid means no particular owner was requested. Every local owner is added,
            // and the version comes from the first one in the list.
            if (requestedStreamOwner == Guid.Empty)
            {
                sourceNode.StreamOwners.AddStreamOwners(localStreamOwners, true);
                sourceNode.Version = localStreamOwners.First().Version;
            }
            else
            {
                // The requested owner is added as a MediaRouter owner at depth 0 even when the
                // record does not list it. The version is only set when a matching owner is found;
                // otherwise the node keeps its previous value.
                sourceNode.StreamOwners.AddStreamOwner(new StreamOwnerInfo(requestedStreamOwner, StreamProviderType.MediaRouter, 0, true, null), true);
                var streamOwnerInfo = localStreamOwners.FirstOrDefault(x => x.OwnerId == requestedStreamOwner);
                if (streamOwnerInfo != null)
                {
                    sourceNode.Version = streamOwnerInfo.Version;
                }
            }
        }

        /// <summary>
        /// Wild guess the right streaming source, if the origin uri has no UriVersion.
        /// Meaning it will get an URI with UriVersion 1.0 before SC M5.6.
        /// </summary>
        public StreamSource WildGuessTheRightStreamingSource(StreamSourceDataAccess dataAccess, IFusionStreamUri fusionStreamUri)
        {
            StreamSource streamSource = null;
            // The branches are tested in order. Special elementary ids win over the streaming-mode
            // fallbacks at the end, so a RemoteServer PTZ path is resolved by the PTZ branch.
            IFusionUriPath path = fusionStreamUri.Path;

            //The V1 URI has no version information, an extensive guessing can be done.
            if (path.ElementaryId == Guid.Empty && path.StreamingMode == StreamingMode.RemoteServer)
            {
                // An empty elementary id in RemoteServer mode is taken to mean the main video
                // stream.
                streamSource = dataAccess.Get(path.StreamingMode, path.CollectionId, StreamingType.Video, StreamingType.Video);
            }
            else if (path.ElementaryId == StreamingType.AudioIn)
            {
                // For audio input, the collection id is matched as ElementaryId in MediaRouter
                // mode and as SourceId in any other mode.
                var streamSources = dataAccess.Get(new Dictionary<string, object>
                {
                    {"StreamType", StreamingType.AudioIn},
                    {"StreamingMode", path.StreamingMode},
                    {
                        path.StreamingMode == StreamingMode.MediaRouter ? "ElementaryId" : "SourceId",
                        path.CollectionId
                    }
                });

                // Only the first match is kept. With no match the result is null.
                streamSource = streamSources.FirstOrDefault();
            }
            else if (path.ElementaryId == StreamingType.AudioOut)
            {
                var streamSources = dataAccess.Get(new Dictionary<string, object>
                {
                    {"StreamType", StreamingType.AudioOut},
                    {"StreamingMode", path.StreamingMode},
                    {"ElementaryId", path.CollectionId}
                });

                streamSource = streamSources.FirstOrDefault();
            }
            else if (path.ElementaryId == StreamingType.EncryptionKey)
            {
                // An encryption key stream is looked up under the Video source type with
                // EncryptionKey as its stream type.
                streamSource = dataAccess.Get(path.StreamingMode, path.CollectionId, StreamingType.Video,
                    StreamingType.EncryptionKey);
            }
            else if (path.ElementaryId == StreamingType.Export)
            {
                streamSource = dataAccess.Get(path.StreamingMode, path.CollectionId, StreamingType.Export, StreamingType.Export);
            }
            else if (path.ElementaryId == StreamingType.Ptz)
            {
                // PTZ records are matched with Guid.Empty in the position that the video branches
                // fill with a stream type.
                streamSource = dataAccess.Get(path.StreamingMode, path.CollectionId, Guid.Empty,
                    StreamingType.Ptz);
            }
            else if (path.ElementaryId == StreamingType.AgentPtz)
            {
                streamSource = dataAccess.Get(path.StreamingMode, path.CollectionId, Guid.Empty,
                    StreamingType.AgentPtz);
            }
            else if (path.ElementaryId == StreamingType.OverlayStream ||
                     path.ElementaryId == StreamingType.OverlayUpdate)
            {
                // For overlays, the elementary id itself is the stream type to match, and the
                // collection id is matched as ElementaryId.
                var streamSources = dataAccess.Get(new Dictionary<string, object>
                    {
                        {"ElementaryId", path.CollectionId},
                        {"StreamType", path.ElementaryId},
                        {"StreamingMode", path.StreamingMode}
                    });

                streamSource = streamSources.FirstOrDefault();
            }
            else if (path.StreamingMode == StreamingMode.RemoteServer)
            {
                // In RemoteServer mode any other elementary id is matched exactly, with the
                // collection id as SourceId.
                var streamSources = dataAccess.Get(new Dictionary<string, object>
                    {
                        {"SourceId", path.CollectionId},
                        {"ElementaryId", path.ElementaryId},
                        {"StreamingMode", path.StreamingMode}
                    });

                streamSource = streamSources.FirstOrDefault();
            }
            else if (path.StreamingMode == StreamingMode.MediaRouter)
            {
                // In MediaRouter mode the elementary id is passed where the other branches put a
                // source type, with Video as the stream type.
                streamSource = dataAccess.Get(path.StreamingMode, path.CollectionId, path.ElementaryId,
                    StreamingType.Video);
            }

            // The log is written even when nothing was found. The null-conditional operators skip
            // it when debug tracing is off and print an empty source when streamSource is null.
            Logger.Debug?.Trace(new TraceEntry($"WildGuessTheRightStreamingSource for uri {fusionStreamUri}")
            {
                DetailedMessage = $"source found: {streamSource?.GetSourcePath()}"
            });

            // Null when no branch matched, for example in a streaming mode other than RemoteServer
            // or MediaRouter with an ordinary elementary id.
            return streamSource;
        }

        /// <summary>
        /// In case of an FUS uri with version V1, rewrite the source node uris as a V2 time.
        /// </summary>
        private void UpdateUri(StreamSource streamSource, StreamSourceNode sourceNode, FusionStreamUriBuilder fusionStreamUriBuilder)
        {
            // Without a record there are no V2 ids to write, so both URIs are left as V1.
            if (streamSource == null)
            {
                return;
            }

            {
                // Changes the caller's builder in place, so the caller sees the V2 path after
                // GetStreamSourceInfoAsync returns.
                fusionStreamUriBuilder.PathBuilder.UriVersion = UriVersions.V2;
                fusionStreamUriBuilder.PathBuilder.CollectionId = streamSource.SourceId;
                fusionStreamUriBuilder.PathBuilder.ElementaryId = streamSource.ElementaryId;
                fusionStreamUriBuilder.PathBuilder.MediaType = streamSource.StreamType;
            }

            {
                // OutputtedFusionStream is a built URI, so it is copied into a new builder, given
                // the same V2 fields and built back onto the node.
                var fusionStreamUriFromSource = FusionStreamUriBuilder.Create(sourceNode.OutputtedFusionStream);

                fusionStreamUriFromSource.PathBuilder.UriVersion = UriVersions.V2;
                fusionStreamUriFromSource.PathBuilder.CollectionId = streamSource.SourceId;
                fusionStreamUriFromSource.PathBuilder.ElementaryId = streamSource.ElementaryId;
                fusionStreamUriFromSource.PathBuilder.MediaType = streamSource.StreamType;
                sourceNode.OutputtedFusionStream = fusionStreamUriFromSource.Build();
            }

        }

        private IEnumerator<IContinuation> GetStreamSourceInfoFromRemoteLocatorAsync(StreamSourceNode sourceNode, Guid requestedStreamOwner)
        {
            // The first locator id is the next hop. First throws if the node has no locator ids.
            List<Guid> streamLocatorIds = sourceNode.StreamLocatorIds.ToList();
            Guid currentStreamLocatorId = streamLocatorIds.First();
            // Get current stream locator
            StreamLocator currentStreamLocator = DataAccess.StreamLocator.Get(currentStreamLocatorId);
            if (currentStreamLocator == null)
            {
                throw new InvalidOperationException(string.Format("Cannot get source info from remote MediaRouter because no stream locator was found for MediaRouterID={0}, Source='{1}'. ", currentStreamLocatorId, sourceNode.Source));
            }

            // The copy is used so that the credentials, endpoint and query set below do not touch
            // the node's outputted URI.
            FusionStreamUriBuilder fusionStreamUriBuilder = FusionStreamUriBuilder.Create(sourceNode.OutputtedFusionStream); // Copy outputted URI.
            fusionStreamUriBuilder.IsSecure = currentStreamLocator.SecureCommunication;
            if (!string.IsNullOrEmpty(currentStreamLocator.UserInfo))
            {
                // Splitting "user:pass" gives user and pass. Empty parts are dropped, so a value
                // without a colon gives only a user name, and any part after a second colon is
                // ignored.
                string[] userInfo = currentStreamLocator.UserInfo.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                fusionStreamUriBuilder.UserName = userInfo[0];
                if (userInfo.Length > 1)
                {
                    fusionStreamUriBuilder.Password = userInfo[1];
                }
            }
            fusionStreamUriBuilder.EndPoint = currentStreamLocator.MainEndPoint.ToString();
            fusionStreamUriBuilder.UserInfo = currentStreamLocator.UserInfo;
            // Set remaining stream locators
            fusionStreamUriBuilder.QueryBuilder.StreamLocators = streamLocatorIds.Skip(1);
            // The locator's alternative endpoints travel in the URL next to its main endpoint.
            fusionStreamUriBuilder.QueryBuilder.OtherEndPoints = currentStreamLocator.OtherEndPoints.Select(o => o.ToStandardizedString()).ToList();  // Put other end points in URL
            IFusionStreamUri fusionStreamUri = fusionStreamUriBuilder.Build();

            // Encryption key streams are refused when the remote locator's version is below
            // FeatureVersions.StreamEncryption.
            if (currentStreamLocator.Version < FeatureVersions.StreamEncryption && fusionStreamUri.Path.MediaType == StreamingType.EncryptionKey)
            {
                //Remote media router doesn't support this feature.
                throw new StreamNotSupportedException(sourceNode.Source);
            }

            string url = fusionStreamUri.ToString();
            // The URL is downgraded when the remote locator predates FusionStreamVersion or when
            // the source URI itself is older than V2.
            if (currentStreamLocator.Version < FeatureVersions.FusionStreamVersion || sourceNode.Source.UriVersion < UriVersions.V2)
            {
                url = FusionStreamUriHelper.Downgrade(fusionStreamUri);
            }

            Uri fuzUri = new Uri(url);

            // Check we don't fetch an unavailable remote media router
            if (!StreamLocatorAvailabilityService.Instance.IsRemoteLocatorAvailable(currentStreamLocatorId, fuzUri, currentStreamLocator.Certificate))
            {
                string message = string.Format("Cannot get stream info from MediaRouter in federated system because it is unavailable. Id={0}, EndPoint={1}, Uri={2}",
                                               currentStreamLocatorId, currentStreamLocator.MainEndPoint, url);
                if (sourceNode.StreamOwners.Any())
                {
                    // There is already some owners, choose one and move on
                    Logger.TraceInformation(message);
                    yield break;
                }
                throw new InvalidOperationException(message);
            }

            // Counts retries, not attempts; see the retry condition below.
            int currentRetryCount = 0;

            Logger.TraceDebug("GetStreamSourceInfoFromRemoteLocatorAsync => Trying to get source info from remote MediaRouter for source. Source='{0}', MediaRouterID='{1}', Location='{2}'",
                              sourceNode.Source, currentStreamLocatorId, string.Join(", ", currentStreamLocator.AllEndPoints));

            // The client name carries the source, which ties its traces to this request.
            RtspClient client = new RtspClient($"StreamSourceInfoGetter_{sourceNode.Source}");
            if (currentStreamLocator.SecureCommunication)
            {
                client.ServerCertificate = currentStreamLocator.Certificate;
            }

            RtspRequestStatus status;
            bool retry;
            do
            {
                // Each attempt gets a fresh continuation so a callback from an earlier attempt
                // cannot resume the current one.
                AsyncContinuation asyncContinuation = new AsyncContinuation();
                bool success = true;
                try
                {
                    // A synchronous throw from BeginDescribe marks the attempt as failed, and the
                    // yield is skipped.
                    client.BeginDescribe(RtspUrl.Parse(url), null, asyncContinuation.Callback, null);
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "GetStreamSourceInfoFromRemoteLocatorAsync -> error during BeginDescribe");
                    success = false;
                }
                // The status is preset to a server error, so an attempt whose Begin or End call
                // throws still ends with a failing status.
                status = new RtspRequestStatus(null, RtspConnectionError.ServerError, "Error in describe to remote Media Router");

                if (success)
                {
                    // Suspends the flow until the DESCRIBE callback fires. EndDescribe then reads
                    // the result from CallbackValue.
                    yield return asyncContinuation;
                    try
                    {
                        status = client.EndDescribe(asyncContinuation.CallbackValue);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceWarning(ex, "GetStreamSourceInfoFromRemoteLocatorAsync -> error during EndDescribe");
                    }

                }
                asyncContinuation = null;

                // The connection is closed after every attempt. The same client is reused for the
                // next one.
                client.Disconnect();

                // The counter is only incremented after a failed attempt, and the post-increment
                // allows one more attempt than the configured count. With
                // FederatedLocatorRetryBeforeBlacklist = 2, the checks run with 0 and 1 (retry)
                // and then 2 (stop), giving 3 attempts.
                retry = status.Error != RtspConnectionError.Success && currentRetryCount++ < ApplicationConfiguration.Instance.FederatedLocatorRetryBeforeBlacklist;
            }
            while (retry);

            client.Dispose();

            // Marks the locator unavailable so concurrent and later requests stop at the
            // availability check instead of retrying it. The certificate is passed only for secure
            // locators.
            if (status.Error != RtspConnectionError.Success)
            {
                // Register unresponsive remote locator to handle multiple concurrent requests
                StreamLocatorAvailabilityService.Instance.RegisterUnavailableRemoteLocator(currentStreamLocatorId, fuzUri, currentStreamLocator.SecureCommunication ? currentStreamLocator.Certificate : null);
            }

            // Fails on a transport error or on any RTSP status other than 200 OK.
            if (status.Error != RtspConnectionError.Success || status.Status != RtspResponseStatusCodes.Success_OK)
            {
                var message = string.Format("Cannot get stream info from MediaRouter in federated system. Id={0}, URL={1}, ErrorType={2}",
                                             currentStreamLocatorId, url, status.Error);

                var logDetails = string.Format("Description={0}, Status={1}\r\nContent:\r\n{2}",
                                               status.ErrorMessage, status.Status, status.SDP);

                // If owners are already known, the failure is only logged, and the node keeps its
                // database data.
                if (sourceNode.StreamOwners.Any())
                {
                    // There is already some owners, choose one and move on
                    Logger.Info?.Trace(new TraceEntry { Message = message, DetailedMessage = logDetails });
                    yield break;
                }

                // A 404 and the invalid-owner redirection status map to the same exceptions the
                // database path throws. Every other status becomes an InvalidOperationException
                // that carries the details.
                switch (status.Status)
                {
                    case RtspResponseStatusCodes.ClientError_NotFound:
                        throw new StreamNotFoundException(sourceNode.Source);
                    case RtspResponseStatusCodes.RedirectionFailure_InvalidStreamOwner:
                        throw new StreamOwnerNotFoundException(sourceNode.Source, requestedStreamOwner);
                    default:
                        throw new InvalidOperationException($"{message}, {logDetails}");
                }
            }

            // Add the outputted stream Uri to transmit to next Media Router hop
            var sdp = SessionDescriptor.Parse(status.SDP);
            // The remote SDP replaces any SDP read from the database.
            sourceNode.Sdp = sdp;

            // With no requested owner, the owners come from the X-StreamOwners attribute of the
            // first media. Each one is one federation level deeper, and its playback flag comes
            // from this locator.
            if (requestedStreamOwner == Guid.Empty)
            {
                IEnumerable<StreamOwnerInfo> streamOwners = new List<StreamOwnerInfo>();
                // With no media in the SDP the owner list stays empty, and the check below throws.
                if (sdp.Media.Any())
                {
                    streamOwners = StreamOwnerInfo.DeserializeList(sdp.Media[0].Attributes["X-StreamOwners"]);
                }

                if (!streamOwners.Any())
                {
                    throw new InvalidOperationException(string.Format("No stream owner is associated to the stream source '{0}'", sourceNode.Source.Uri()));
                }

                sourceNode.StreamOwners.AddStreamOwners(streamOwners.Select(ownerInfo => new StreamOwnerInfo(ownerInfo.OwnerId, ownerInfo.OwnerType, ownerInfo.FederationDepth + 1, currentStreamLocator.EnablePlayback, ownerInfo.Version)).ToList(), true);
            }
            else
            {
                // A requested owner is added directly as a MediaRouter owner at depth 0, as in the
                // database path.
                sourceNode.StreamOwners.AddStreamOwner(new StreamOwnerInfo(requestedStreamOwner, StreamProviderType.MediaRouter, 0, true, null), true);
            }

            // Outputted transport to next Media Router hop must be multicast in case of federated request
            sourceNode.OutputTransport = NetworkTransports.Multicast;

            // The multicast endpoint comes from the X-MulticastAddress attribute of the first
            // media. An empty value fails with the same message as a missing owner.
            var multicastAddress = sdp.Media[0].Attributes["X-MulticastAddress"];
            if (string.IsNullOrEmpty(multicastAddress))
            {
                throw new InvalidOperationException(string.Format("No stream owner is associated to the stream source '{0}'", sourceNode.Source.Uri()));
            }
            sourceNode.MulticastAddress = IpEndPointHelpers.Parse(multicastAddress);

            // The subnet is the one linked to the remote locator. An empty id only produces a
            // warning and stays on the node.
            sourceNode.Subnet = DataAccess.Subnet.GetSubnetForLocator(currentStreamLocatorId).Id;
            if (sourceNode.Subnet == Guid.Empty)
            {
                Logger.Warning?.Trace($"Unable to recover the subnet for the stream locator {currentStreamLocatorId}. Requested stream owner {requestedStreamOwner}.");
            }

            // The version is the lower of the locator's and the source URI's. For example, a
            // locator at 5 and a source at 4 give 4.
            sourceNode.Version = currentStreamLocator.Version;
            if (sourceNode.Version > sourceNode.Source.Version)
            {
                sourceNode.Version = sourceNode.Source.Version;
            }

            // Records the chosen owner, multicast endpoint, subnet and SDP once the node is
            // complete.
            Logger.TraceDebug(new TraceEntry($"GetStreamSourceInfoFromRemoteLocator => StreamLocator={url}")
            {
                DetailedMessage = $"StreamOwner={sourceNode.MasterStreamOwner} MulticastAddress={sourceNode.MulticastAddress} Subnet={sourceNode.Subnet} SDP={sourceNode.Sdp}"
            });
        }
    }


}
