using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtp;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.StreamManagement.Role.Backward
{
	/// <summary>
	/// Rewrites incoming media descriptors into the forms the older clients expect; every method
	/// mutates the shared uriBuilder, so the order of the assignments decides each emitted address.
	/// </summary>
	public static class MediaDescriptorTranslator
	{
		#region Public methods

		/// <summary>
		/// Takes a media descriptor (as well as the associated session descriptor), and
		/// translates it to be understandable by fusion clients. If it's an update on a stream source,
		/// then it also triggers the others outside streams the client should listen to.
		/// Each element in the enumeration represents media/sessions to be sent on the wire.
		/// </summary>
		public static IEnumerable<Tuple<MediaDescriptor, string>> UpdateMediaAndSdp(IDataAccess dataAccess, MediaDescriptor mediaDescriptor, string sdpDescription)
		{
			string uriString;
			// Descriptors without a stream address cannot be routed and produce no output at all.
			if (!mediaDescriptor.Attributes.TryGetValue("X-StreamUrl", out uriString))
			{
				yield break;
			}

			var uriBuilder = FusionStreamUriBuilder.Create(uriString);

			// Modes other than Live, Playback and Control yield nothing.
			if (uriBuilder.PathBuilder.StreamingMode == StreamingMode.Live)
			{
				//Live streaming. Encryption key and Audio. Video needs to be updated.
				//Overlay is not needed by clients, they compose on their side.
				var currentElementId = uriBuilder.PathBuilder.ElementaryId;
				if (currentElementId == StreamingType.EncryptionKey)
				{
					//we ignore encryption keys on live, the source announces it in a different way
					yield break;
				}

				if (currentElementId == StreamingType.AudioIn)
				{
					foreach (var audioMedia in UpdateAudioLive(dataAccess, uriBuilder, mediaDescriptor, sdpDescription))
					{
						yield return audioMedia;
					}
				}
				else if (currentElementId == StreamingType.AudioOut || currentElementId == StreamingType.OverlayStream)
				{
					//Ignore outbound audio and overlays on live, clients do not need them
					yield break;
				}
				else if (currentElementId == StreamingType.OverlayUpdate)
				{
					//Ignore overlay updates on live, clients do not need them
					yield break;
				}
				else
				{
					foreach (var videoMedia in UpdateVideoLive(uriBuilder, mediaDescriptor, sdpDescription))
					{
						yield return videoMedia;
					}
				}
			}
			else if (uriBuilder.PathBuilder.StreamingMode == StreamingMode.Playback)
			{
				//Playback streaming, anything needs to be updated
				if (uriBuilder.PathBuilder.ElementaryId == StreamingType.EncryptionKey)
				{
					//This is a keyframe key. We have to update the encrypted video and audio streams with this field
					foreach (var updatedMedia in UpdateEncryptionPlayback(uriBuilder, mediaDescriptor))
					{
						yield return new Tuple<MediaDescriptor, string>(updatedMedia, sdpDescription);
					}
				}
				// This is an else-if, so after an encryption key the chain below is skipped
				// and the same descriptor is not emitted again.
				else if (uriBuilder.PathBuilder.ElementaryId == StreamingType.Export)
				{
					uriBuilder.PathBuilder.MediaType = StreamingType.Export;

					mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

					yield return new Tuple<MediaDescriptor, string>(mediaDescriptor, sdpDescription);
				}
				else if (uriBuilder.PathBuilder.ElementaryId == StreamingType.AudioIn)
				{
					uriBuilder.PathBuilder.MediaType = StreamingType.AudioIn;

					foreach (var audioMedia in UpdateAudio(uriBuilder, mediaDescriptor, sdpDescription))
					{
						yield return audioMedia;
					}
				}
				else if (uriBuilder.PathBuilder.ElementaryId == Guid.Empty)
				{
					//This is a video stream. It's requiring a change in MediaType, because it's not updated in the session description
					uriBuilder.PathBuilder.ElementaryId = StreamingType.Video;
					uriBuilder.PathBuilder.MediaType = StreamingType.Video;

					mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

					yield return new Tuple<MediaDescriptor, string>(mediaDescriptor, sdpDescription);
				}
				else
				{
					foreach (var metadataMedia in UpdateMetadataDescriptor(uriBuilder, mediaDescriptor, sdpDescription))
					{
						yield return metadataMedia;
					}
				}
			}
			else if (uriBuilder.PathBuilder.StreamingMode == StreamingMode.Control)
			{
				//Control, only ptz is forwarded to the client
				if (uriBuilder.PathBuilder.ElementaryId == StreamingType.Ptz)
				{
					// Control addresses carry the kind only in MediaType; the elementary id is
					// cleared so both ptz kinds map to the same shape of address.
					uriBuilder.PathBuilder.ElementaryId = Guid.Empty;
					uriBuilder.PathBuilder.MediaType = StreamingType.Ptz;
					mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

					yield return new Tuple<MediaDescriptor, string>(mediaDescriptor, sdpDescription);
				}
				else if (uriBuilder.PathBuilder.ElementaryId == StreamingType.AgentPtz)
				{
					uriBuilder.PathBuilder.ElementaryId = Guid.Empty;
					uriBuilder.PathBuilder.MediaType = StreamingType.AgentPtz;
					mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

					yield return new Tuple<MediaDescriptor, string>(mediaDescriptor, sdpDescription);
				}
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Forward the audio stream. Probably with its partner stream to decrypt it.
		/// Then request any inbound audio from the DoorController.
		/// </summary>
		private static IEnumerable<Tuple<MediaDescriptor, string>> UpdateAudioLive(IDataAccess dataAccess, FusionStreamUriBuilder uriBuilder, MediaDescriptor mediaDescriptor, string sdpDescription)
		{
			// The device id is used as the ElementaryId in the query to find the audio source
			// stored for that device.
			var deviceId = uriBuilder.PathBuilder.CollectionId;
			var queryParams = new Dictionary<string, object>
			{
				{ "StreamingMode", StreamingMode.Live },
				{ "StreamType", StreamingType.AudioIn },
				{ "ElementaryId", deviceId }
			};
			// With no stored audio source the audio stream is dropped entirely, including any
			// encryption key stream.
			var streamSource = dataAccess.StreamSource.Get(queryParams).FirstOrDefault();
			if (streamSource == null)
			{
				yield break;
			}

			//Create the fusion client stream. Using the info from the DataBase
			var encryptionComplement = new MediaDescriptor(mediaDescriptor);
			// Collection and elementary ids are replaced by the stored source's ids, and the key
			// stream below reuses them.
			uriBuilder.PathBuilder.CollectionId = streamSource.SourceId;
			uriBuilder.PathBuilder.ElementaryId = streamSource.ElementaryId;
			uriBuilder.PathBuilder.MediaType = StreamingType.AudioIn;
			encryptionComplement.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();
			yield return new Tuple<MediaDescriptor, string>(encryptionComplement, sdpDescription);

			//Add the encryption keyDescription if needed
			mediaDescriptor.Attributes.TryGetValue("X-EncryptedStream", out var encrypted);
			if (bool.TryParse(encrypted, out var isEncrypted) && isEncrypted)
			{
				// Parsed only inside this branch because only the key SDP needs the owner, session
				// name and first media title.
				var sessionDescriptor = SessionDescriptor.Parse(sdpDescription);
				uriBuilder.PathBuilder.MediaType = StreamingType.EncryptionKey;
				var encryptionKeyMedia = new MediaDescriptor(mediaDescriptor);
				var tempPath = uriBuilder.PathBuilder.Build();
				encryptionKeyMedia.Attributes["X-StreamUrl"] = tempPath.ToString();
				encryptionKeyMedia.Attributes["Transport"] = $"{(byte)NetworkTransports.UnicastTcpInterleaved}";
				// The second assignment overwrites the first, so only the multicast transport
				// value is sent.
				encryptionKeyMedia.Attributes["Transport"] = $"{(byte)NetworkTransports.MulticastDirect}";

				var encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.ElementaryId, StreamingType.EncryptionKey, true, sessionDescriptor);

				yield return new Tuple<MediaDescriptor, string>(encryptionKeyMedia, encryptionSdp);
			}
		}

		/// <summary>
		/// Forward video stream. Probably with its partner streams.
		/// </summary>
		private static IEnumerable<Tuple<MediaDescriptor, string>> UpdateVideoLive(FusionStreamUriBuilder uriBuilder, MediaDescriptor mediaDescriptor, string sdpDescription)
		{
			// Parsed before the first yield so the key SDPs below use the unmodified session
			// description.
			var originalSessionDescriptor = SessionDescriptor.Parse(sdpDescription);
			//It's a video stream, then we modify the media type, as it's incorrect in the SDP
			var normalOriginal = new MediaDescriptor(mediaDescriptor);
			uriBuilder.PathBuilder.MediaType = StreamingType.Video;
			normalOriginal.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();
			yield return new Tuple<MediaDescriptor, string>(normalOriginal, sdpDescription);

			//Add the encryption keyDescription if needed
			mediaDescriptor.Attributes.TryGetValue("X-EncryptedStream", out var encrypted);
			if (bool.TryParse(encrypted, out var isEncrypted) && isEncrypted)
			{
				//Extract frame key
				var encryptionKeyMedia = new MediaDescriptor(mediaDescriptor);
				uriBuilder.PathBuilder.MediaType = StreamingType.EncryptionKey;
				var tempPath = uriBuilder.PathBuilder.Build();
				encryptionKeyMedia.Attributes["X-StreamUrl"] = tempPath.ToString();
				var encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.ElementaryId, StreamingType.EncryptionKey, true, originalSessionDescriptor);

				yield return new Tuple<MediaDescriptor, string>(encryptionKeyMedia, encryptionSdp);

				//Extract the audio frames info
				var audioKeyMedia = new MediaDescriptor(mediaDescriptor);
				// The audio key stream reuses the Video id as its elementary id with an
				// EncryptionKey media type.
				uriBuilder.PathBuilder.ElementaryId = StreamingType.Video;
				uriBuilder.PathBuilder.MediaType = StreamingType.EncryptionKey;
				tempPath = uriBuilder.PathBuilder.Build();
				audioKeyMedia.Attributes["X-StreamUrl"] = tempPath.ToString();
				// The collection id is passed twice, once as entity and once as encoder.
				encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.CollectionId, StreamingType.Video, StreamingType.EncryptionKey, true, originalSessionDescriptor);

				yield return new Tuple<MediaDescriptor, string>(audioKeyMedia, encryptionSdp);

			}
		}

		/// <summary>
		/// On playback both the encryption key and audio are already packaged in the main video stream.
		/// Then here is just about changing the type of the video to the encryption key
		/// </summary>
		private static IEnumerable<MediaDescriptor> UpdateEncryptionPlayback(FusionStreamUriBuilder uriBuilder, MediaDescriptor mediaDescriptor)
		{
			//Fix the video source
			uriBuilder.PathBuilder.ElementaryId = StreamingType.Video;
			// Playback keys are addressed as an EncryptionKey media type under the Video
			// elementary id; the audio complement then swaps only the elementary id.
			uriBuilder.PathBuilder.MediaType = StreamingType.EncryptionKey;
			mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

			// The caller's descriptor itself is yielded, so the copy below inherits the address
			// just set and then overrides it.
			yield return mediaDescriptor;

			//Fix the audio source
			var encryptionComplement = new MediaDescriptor(mediaDescriptor);
			uriBuilder.PathBuilder.ElementaryId = StreamingType.AudioIn;
			encryptionComplement.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();
			yield return encryptionComplement;
		}

		/// <summary>
		/// On archiving the audio is the encrypted media.
		/// </summary>
		private static IEnumerable<Tuple<MediaDescriptor, string>> UpdateAudio(FusionStreamUriBuilder uriBuilder, MediaDescriptor mediaDescriptor, string sdpDescription)
		{
			//we now need to forward the audio stream information as the encrypted media
			uriBuilder.PathBuilder.StreamingMode = StreamingMode.Playback;
			uriBuilder.PathBuilder.ElementaryId = StreamingType.AudioIn;
			mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

			yield return new Tuple<MediaDescriptor, string>(mediaDescriptor, sdpDescription);

			//Get the real audio source pushing the stream
			mediaDescriptor.Attributes.TryGetValue("X-entityGuid", out var sourceIdString);
			// Without the source entity there is no way to tell where the real audio comes from,
			// so only the first stream is emitted.
			if (sourceIdString == null)
			{
				yield break;
			}

			var originalSessionDescriptor = SessionDescriptor.Parse(sdpDescription);
			// The later SDP rewrites index Media[0], so an empty media list ends the sequence
			// here.
			if (originalSessionDescriptor.Media.Count == 0)
			{
				yield break;
			}

			// new Guid throws FormatException on a malformed X-entityGuid attribute.
			if (new Guid(sourceIdString) != uriBuilder.PathBuilder.CollectionId)
			{
				//This is an audio that is not part of the current device, then contains the actual audio stream
				var actualAudioDesc = new MediaDescriptor(mediaDescriptor);
				uriBuilder.PathBuilder.StreamingMode = StreamingMode.Live;
				uriBuilder.PathBuilder.ElementaryId = new Guid(sourceIdString);
				actualAudioDesc.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();
				actualAudioDesc.Attributes["Transport"] = $"{(byte)NetworkTransports.UnicastTcpInterleaved}";

				// Only the first media entry of the session is rewritten; further entries keep
				// their original values.
				originalSessionDescriptor.Media[0].Attributes["X-UniqueStream"] = false.ToString();
				originalSessionDescriptor.Media[0].Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

				yield return new Tuple<MediaDescriptor, string>(actualAudioDesc, originalSessionDescriptor.ToString());
			}

			mediaDescriptor.Attributes.TryGetValue("X-EncryptedStream", out var encrypted);
			if (bool.TryParse(encrypted, out var isEncrypted) && isEncrypted)
			{
				// Parsed again because the copy above may have been changed for the actual-audio
				// stream.
				originalSessionDescriptor = SessionDescriptor.Parse(sdpDescription);
				//Audio is encrypted, then extract the encryption key
				uriBuilder.PathBuilder.MediaType = StreamingType.EncryptionKey;
				var encryptionKeyMedia = new MediaDescriptor(mediaDescriptor);
				uriBuilder.PathBuilder.StreamingMode = StreamingMode.Playback;
				var tempPath = uriBuilder.PathBuilder.Build();
				encryptionKeyMedia.Attributes["X-StreamUrl"] = tempPath.ToString();
				var encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.ElementaryId, StreamingType.EncryptionKey, false, originalSessionDescriptor);

				yield return new Tuple<MediaDescriptor, string>(encryptionKeyMedia, encryptionSdp);

				//Now send the required live audio needed for decrypting
				var querySdp = new MediaDescriptor(mediaDescriptor);
				uriBuilder.PathBuilder.StreamingMode = StreamingMode.Live;
				tempPath = uriBuilder.PathBuilder.Build();
				querySdp.Attributes["X-StreamUrl"] = tempPath.ToString();
				querySdp.Attributes["Transport"] = $"{(byte)NetworkTransports.UnicastTcpInterleaved}";
				// Overwrites the interleaved value set just above, leaving multicast as the
				// transport.
				querySdp.Attributes["Transport"] = $"{(byte)NetworkTransports.MulticastDirect}";
				encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.ElementaryId, StreamingType.EncryptionKey, true, originalSessionDescriptor);

				yield return new Tuple<MediaDescriptor, string>(querySdp, encryptionSdp);
			}
		}

		private static IEnumerable<Tuple<MediaDescriptor, string>> UpdateMetadataDescriptor(FusionStreamUriBuilder uriBuilder, MediaDescriptor mediaDescriptor, string sdpDescription)
		{
			//If we receive a metadata, it can be an update of the overlay, a request to send it, or another type
			mediaDescriptor.Attributes.TryGetValue("X-streamType", out var overlayTypeString);
			// Only descriptors typed as overlay streams are forwarded; a missing type ends the
			// sequence, and a malformed one throws in the Guid constructor.
			if (overlayTypeString == null)
			{
				yield break;
			}

			var overlayType = new Guid(overlayTypeString);
			if (overlayType != StreamingType.OverlayStream)
			{
				yield break;
			}

			//This a SDP forwarding the overlay. Send the SDP
			uriBuilder.PathBuilder.StreamingMode = StreamingMode.Playback;
			uriBuilder.PathBuilder.MediaType = overlayType;
			mediaDescriptor.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

			yield return new Tuple<MediaDescriptor, string>(mediaDescriptor, sdpDescription);

			// A fresh parse keeps the first yielded SDP unchanged while Media[0] is edited for the
			// live stream.
			var tempSessionDescriptor = SessionDescriptor.Parse(sdpDescription);
			if (tempSessionDescriptor.Media.Count == 0)
			{
				//No media given, we cannot know which entity is associated with the overlay
				yield break;
			}

			//This is required for the session initiation
			var plainStream = new MediaDescriptor(mediaDescriptor);
			uriBuilder.PathBuilder.StreamingMode = StreamingMode.Live;
			plainStream.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();
			plainStream.Attributes["Transport"] = $"{(byte)NetworkTransports.MulticastDirect}";
			tempSessionDescriptor.Media[0].Attributes["X-UniqueStream"] = false.ToString();
			tempSessionDescriptor.Media[0].Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();

			yield return new Tuple<MediaDescriptor, string>(plainStream, tempSessionDescriptor.ToString());

			//Request metadata updates and audio.
			var overlayUpdate = new MediaDescriptor(mediaDescriptor);
			uriBuilder.PathBuilder.StreamingMode = StreamingMode.Live;
			// Mode stays Live from the previous step; setting it again keeps this step independent
			// of that order.
			uriBuilder.PathBuilder.MediaType = StreamingType.OverlayUpdate;
			overlayUpdate.Attributes["X-StreamUrl"] = uriBuilder.PathBuilder.Build().ToString();
			overlayUpdate.Attributes["Transport"] = $"{(byte)NetworkTransports.MulticastDirect}";

			yield return new Tuple<MediaDescriptor, string>(overlayUpdate, sdpDescription);

			//Add the encryption keyDescription if needed
			mediaDescriptor.Attributes.TryGetValue("X-EncryptedStream", out var encrypted);
			if (bool.TryParse(encrypted, out var isEncrypted) && isEncrypted)
			{
				// Parsed again because Media[0] of the previous copy was rewritten with the live
				// overlay address.
				tempSessionDescriptor = SessionDescriptor.Parse(sdpDescription);
				//Extract frame key
				var encryptionKeyMedia = new MediaDescriptor(mediaDescriptor);
				uriBuilder.PathBuilder.MediaType = StreamingType.EncryptionKey;
				uriBuilder.PathBuilder.StreamingMode = StreamingMode.Playback;
				var tempPath = uriBuilder.PathBuilder.Build();
				encryptionKeyMedia.Attributes["X-StreamUrl"] = tempPath.ToString();
				encryptionKeyMedia.Attributes["Transport"] = $"{(byte)NetworkTransports.UnicastUdp}";

				var encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.ElementaryId, StreamingType.EncryptionKey, false, tempSessionDescriptor);
				yield return new Tuple<MediaDescriptor, string>(encryptionKeyMedia, encryptionSdp);

				//Extract the audio frames info
				var audioKeyMedia = new MediaDescriptor(mediaDescriptor);
				uriBuilder.PathBuilder.StreamingMode = StreamingMode.Live;
				tempPath = uriBuilder.PathBuilder.Build();
				audioKeyMedia.Attributes["X-StreamUrl"] = tempPath.ToString();
				audioKeyMedia.Attributes["Transport"] = $"{(byte)NetworkTransports.MulticastDirect}";

				encryptionSdp = GetEncryptionKeySdp(tempPath.CollectionId, tempPath.ElementaryId, StreamingType.EncryptionKey, true, tempSessionDescriptor);

				yield return new Tuple<MediaDescriptor, string>(audioKeyMedia, encryptionSdp);
			}
		}

		/// <summary>
		/// Builds a minimal SDP for a key stream from the original session's owner, name, server
		/// attributes and first media title. The original session must hold X-ServerVersion,
		/// X-OwnerType and at least one media entry, or the indexing throws.
		/// </summary>
		private static string GetEncryptionKeySdp(Guid entityGuid, Guid encoder, Guid streamId, Guid streamingType, bool isLive, SessionDescriptor originalSessionDescriptor)
		{
			var protocol = NetworkTransports.UnicastUdp;
			if (isLive)
			{
				// Live keys advertise both UDP and interleaved TCP as a flag set, and the byte
				// cast below writes the combined value.
				protocol |= NetworkTransports.UnicastTcpInterleaved;
			}

			var mode = isLive ? StreamingMode.Live : StreamingMode.Playback;

			var url = BuildUrl(encoder, streamId, streamingType, mode);

			var description = new System.Text.StringBuilder();
			description.Append("v=0\r\n");
			description.AppendFormat("o={0}\r\n", originalSessionDescriptor.Owner);
			description.AppendFormat("s={0}\r\n", originalSessionDescriptor.SessionName);
			description.AppendFormat("a={0}: {1}\r\n", "X-ServerVersion", originalSessionDescriptor.Attributes["X-ServerVersion"]);
			description.AppendFormat("a={0}: {1}\r\n", "X-OwnerType", originalSessionDescriptor.Attributes["X-OwnerType"]);
			description.AppendFormat("m=application {0} RTP/AVP {1}\r\n", 0, Convert.ToInt16(PayloadType.Key));
			description.AppendFormat("i={0} - {1}\r\n", originalSessionDescriptor.Media[0].Title, 0);
			description.AppendFormat("a={0}: {1}\r\n", "X-entityGuid", entityGuid);
			description.AppendFormat("a={0}: {1}\r\n", "X-streamType", streamingType);
			description.AppendFormat("a=Transport: {0}\r\n", (byte)protocol);
			description.AppendFormat("a={0}: {1}\r\n", "X-StreamUrl", url);
			// The master flag is copied from the first media entry and defaults to true when
			// absent.
			description.AppendFormat("a={0}: {1}\r\n", "X-IsMaster", originalSessionDescriptor.Media[0].Attributes.ContainsKey("X-IsMaster") ? originalSessionDescriptor.Media[0].Attributes["X-IsMaster"] : true.ToString());
			description.AppendFormat("a={0}: {1}\r\n", "X-UniqueStream", true);

			return description.ToString();
		}

		private static string GetEncryptionKeySdp(Guid encoder, Guid streamId, Guid streamingType, bool isLive, SessionDescriptor originalSessionDescriptor)
		{
			// The stream id is also used as the entity id in the emitted SDP.
			return GetEncryptionKeySdp(streamId, encoder, streamId, streamingType, isLive, originalSessionDescriptor);
		}

		private static string BuildUrl(Guid collectionId, Guid streamId, Guid mediaType, StreamingMode streamingMode)
		{
			var originalUri = UriPathBuilder.Create(streamingMode,
				collectionId, streamId, mediaType);
			return originalUri.Build().Uri();
		}

		#endregion
	}
}
