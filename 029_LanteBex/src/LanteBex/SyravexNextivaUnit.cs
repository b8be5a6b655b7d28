/*
 * Implements the unit operations for one Nextiva camera. GetCapabilities fetches PTZ capabilities
 * when the camera is a PTZ camera, then gets the RTSP stream URI and sends an RTSP DESCRIBE to it.
 * It reads the video codec from the response and enables the matching video encoder. Ping reads
 * the camera status, and VideoSignalState turns changes in the video signal into
 * VideoEncoderSignalChanged events. Start stream, stop stream and set config do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using NextivaWS;
using UnitDriverBase;
using Cameras.Common.Parameters;
using System.Text.RegularExpressions;
using LanteBex.Communication;

namespace LanteBex
{
	/// <summary>
	/// One camera on the Nextiva server. Stream and status queries go through the given client, and
	/// PTZ commands go to a SyravexNextivaPTZ built on the same client.
	/// </summary>
	class SyravexNextivaUnit : AbstractUnit
	{
		private NextivaClientAsync m_client;

		private CameraBasicInfo m_camera;

		private SyravexNextivaPTZ m_ptz;

		private bool m_isDisposed;

		private VideoSignalState m_videoSignalState;

		public CameraBasicInfo Camera
		{
			get
			{
				return this.m_camera;
			}
			set
			{
				this.m_camera = value;
			}
		}

		/// <summary>
		/// A non-null status seeds the signal state. Any resulting event is dropped by
		/// SendSignalEvent because Caps does not exist yet, so only the stored state changes.
		/// </summary>
		public SyravexNextivaUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, NextivaClientAsync client, CameraStatus status) : base(connectParams, driver, dispatcherQueue)
		{
			this.m_videoSignalState = new VideoSignalState();
			this.m_client = client;
			this.m_ptz = new SyravexNextivaPTZ(client);
			if (status != null)
			{
				this.m_videoSignalState.UpdateVideoSignalStatus(status.VideoSignalState, new VideoSignalState.SendSignalEventDelegate(this.SendSignalEvent));
			}
			this.m_isAuthSchemeHardcoded = true;
		}

		/// <summary>
		/// Under the VideoInput configuration, every VideoEncoder whose VideoCodec capability
		/// converts to codecType gets one instance. Encoders with no codec entry or another codec
		/// are left unchanged. Nothing happens if there is no VideoInput configuration.
		/// </summary>
		private void EnableVideoEncoder(CodecType codecType)
		{
			EntityCapsConfiguration isVideoEnabled = base.CapsBuilder.Configuration.GetSubEntityCapsConfiguration(EntityType.VideoInput);
			if (isVideoEnabled != null)
			{
				foreach (EntityCapsConfiguration entitySubConfig in isVideoEnabled.SubEntitiesCapsConfiguration.Where<EntityCapsConfiguration>((EntityCapsConfiguration config) => config.Type == EntityType.VideoEncoder))
				{
					ParamValuePair param;
					if (!entitySubConfig.Capabilities.TryGetValue(ParameterType.VideoCodec, out param) || XmlInterfaceHelpers.ConvertXmlCodecToCodecType(param.Value) != codecType)
					{
						continue;
					}
					entitySubConfig.NumberOfInstances = 1;
				}
			}
		}

		/// <summary>
		/// Only the PTZ helper is disposed here; m_client was passed in and is not closed by this
		/// class.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.m_isDisposed)
			{
				if (disposing)
				{
					if (this.m_ptz != null)
					{
						this.m_ptz.Dispose();
					}
				}
				this.m_isDisposed = true;
			}
			base.Dispose(disposing);
		}

		public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
		{
			string rtspUri;
			// The PTZ helper needs the current camera before any PTZ query, since Camera is a
			// settable property.
			this.m_ptz.Camera = this.Camera;
			if (this.Camera.IsPtz)
			{
				yield return new SafeIterativeTask(() => this.m_ptz.GetPtzCaps(responseMsg, this.m_capsBuilder));
			}
			rtspUri = string.Empty;
			yield return this.m_client.GetStreamUri(responseMsg, this.Camera.ResourceID, (string targetUri) => rtspUri = targetUri);
			StringBuilder debugSB = new StringBuilder("Camera ").Append(this.Camera.Name).Append(" is using ");
			if (responseMsg.IsOk())
			{
				DumbRTSPDescribeRequest rtspDescribeRequest = new DumbRTSPDescribeRequest(new Uri(rtspUri));
				string rtspDescribeResponse = string.Empty;
				yield return new SafeIterativeTask(() => rtspDescribeRequest.GetResponse(responseMsg, (string rtspDescribeResponseLambda) => rtspDescribeResponse = rtspDescribeResponseLambda));
				if (responseMsg.IsOk())
				{
					// Singleline lets .* span lines, so the match runs from an m=video line
					// through the lines after the stream URI in the session description.
					Regex requestMatcher = new Regex(string.Format("m=video.*{0}.*[^m=]", rtspUri), RegexOptions.Singleline);
					Match describeMatch = requestMatcher.Match(rtspDescribeResponse);
					// If no video section or no rtpmap line matches, no error is set and no
					// encoder is enabled.
					if (describeMatch.Success)
					{
						// Example: "a=rtpmap:96 H264/90000" captures "H264" in group 1.
						Regex codecRegex = new Regex("a=rtpmap:[0-9]+ (.*)/[0-9]+");
						Match codecMatch = codecRegex.Match(describeMatch.Value);
						if (codecMatch.Success && codecMatch.Groups.Count > 1)
						{
							string str = codecMatch.Groups[1].Value;
							if (str == "MP4V-ES")
							{
								debugSB.Append("Mpeg4");
								this.EnableVideoEncoder(CodecType.MPEG4);
							}
							else if (str == "H264")
							{
								debugSB.Append("H264");
								this.EnableVideoEncoder(CodecType.H264);
							}
							else
							{
								responseMsg.SetErrorInfo(StatusCode.EntityNotFound, "Codec Not found");
							}
						}
					}
				}
			}
			// Any earlier failure (stream URI, DESCRIBE, or unknown codec) is replaced here with a
			// single EntityNotFound status and message.
			if (!responseMsg.IsOk())
			{
				DebugTrace.Error("SyravexNextiva", this.UnitGuid, new string[] { "There was an error while detecting the codec type. Name: ", this.Camera.Name, " Guid: ", this.UnitGuid.ToString(), " ResourceId: ", this.Camera.ResourceID });
				responseMsg.SetErrorInfo(StatusCode.EntityNotFound, "There was an error while detecting the codec type.");
			}
			else
			{
				debugSB.Append(" codec.").Append(" PTZ: ").Append(this.Camera.IsPtz).Append(" Guid: ").Append(this.UnitGuid).Append(" ResourceId: ").Append(this.Camera.ResourceID).Append(" Name: ").Append(this.Camera.Name);
				DebugTrace.Info("SyravexNextiva", this.UnitGuid, new string[] { debugSB.ToString() });
			}
		}

		/// <summary>
		/// If the requested entity is not in the caps or no camera is set, the method ends without
		/// calling the service and responseMsg is left as it was.
		/// </summary>
		public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
		{
			EntityCaps searchedCaps = base.Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
			OnCommand onCommand = (OnCommand)responseMsg.ResponseParams;
			if (searchedCaps != null && this.Camera != null)
			{
				ParamValuePairResponse geturiresponse = new ParamValuePairResponse()
				{
					ParamEnum = ParameterType.StreamUri
				};
				yield return this.m_client.GetStreamUri(responseMsg, this.Camera.ResourceID, (string targetUri) => geturiresponse.Value = targetUri);
				if (responseMsg.IsOk() && geturiresponse.Value != null)
				{
					DebugTrace.Info("SyravexNextiva", this.UnitGuid, new string[] { "GetStreamUri Uri: ", geturiresponse.Value, ". Guid: ", this.UnitGuid.ToString(), " ResourceId: ", this.Camera.ResourceID, " Name: ", this.Camera.Name });
					onCommand.Params.Add(geturiresponse);
					// Success answers OK with the added StreamUri parameter; a missing URI sets
					// NoDataAvailable below.
					responseMsg.SetErrorInfo(StatusCode.OK, string.Format("Nextiva GetStreamUri EntityGuid: {0} RTSP URI: {1} ResourceID: {2}", sendCommandParams.EntityGuid, geturiresponse.Value, this.Camera.ResourceID));
				}
				else
				{
					StringBuilder debugSB = (new StringBuilder("GetStreamUri Failed. ")).Append(" Guid: ").Append(this.UnitGuid).Append(" ResourceId: ").Append(this.Camera.ResourceID).Append(" Name: ").Append(this.Camera.Name);
					if (!responseMsg.IsOk() && responseMsg.Exception != null)
					{
						debugSB.Append(" Exception: ").Append(responseMsg.Exception.Message);
						if (responseMsg.Exception.InnerException != null)
						{
							debugSB.Append(" InnerException: ").Append(responseMsg.Exception.InnerException.Message);
						}
					}
					DebugTrace.Error("SyravexNextiva", this.UnitGuid, new string[] { debugSB.ToString() });
					responseMsg.SetErrorInfo(StatusCode.NoDataAvailable, "Nextiva : Could not get the RTSP URI");
				}
			}
		}

		/// <summary>
		/// A null status, whether from a failed call or no reply, and an offline camera both give
		/// EntityNotFound. The signal state is updated only when the camera is online.
		/// </summary>
		public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
		{
			CameraStatus status = null;
			yield return this.m_client.GetCameraStatusCcr(responseMsg, this.Camera, (CameraStatus returnedStatus) => status = returnedStatus);
			if (status == null || !status.IsOnline)
			{
				StringBuilder debugSB = new StringBuilder("Ping Failed.");
				debugSB.Append(" Guid: ").Append(this.UnitGuid).Append(" ResourceId: ").Append(this.Camera.ResourceID).Append(" Name: ").Append(this.Camera.Name);
				responseMsg.SetErrorInfo(StatusCode.EntityNotFound, "Nextiva determined that the unit is offline.");
				if (status != null)
				{
					debugSB.Append(" Error: Nextiva determined that the unit is offline.");
				}
				else if (!responseMsg.IsOk() && responseMsg.Exception != null)
				{
					debugSB.Append(" Exception: ").Append(responseMsg.Exception.Message);
					if (responseMsg.Exception.InnerException != null)
					{
						debugSB.Append(" InnerException: ").Append(responseMsg.Exception.InnerException.Message);
					}
				}
				DebugTrace.Error("SyravexNextiva", this.UnitGuid, new string[] { debugSB.ToString() });
			}
			else
			{
				DebugTrace.Info("SyravexNextiva", this.UnitGuid, new string[] { "Ping Succeeded. Guid: ", this.UnitGuid.ToString(), " ResourceId: ", this.Camera.ResourceID, " Name: ", this.Camera.Name, " SiteId: ", this.Camera.SiteResourceID });
				this.m_videoSignalState.UpdateVideoSignalStatus(status.VideoSignalState, new VideoSignalState.SendSignalEventDelegate(this.SendSignalEvent));
				responseMsg.ResponseParams.StatusCode = StatusCode.OK;
			}
		}

		private void SendSignalEvent(bool isPresent)
		{
			if (base.Caps == null) return; // called from the constructor before the caps exist
			// The event is addressed to the VideoInput sub-entity that GetSubEntityCaps returns
			// for EntityType.VideoInput and 1.
			OnEvent onEvent = new OnEvent(EventType.VideoEncoderSignalChanged, base.Caps.GetSubEntityCaps(EntityType.VideoInput, 1).Guid);
			if (isPresent)
			{
				onEvent.Params.UpdateOrAdd(ParameterType.StateString, "present");
			}
			else
			{
				onEvent.Params.UpdateOrAdd(ParameterType.StateString, "lost");
			}
			DebugTrace.Info("SyravexNextiva", this.UnitGuid, new string[] { "Received Signal event. SignalPresent: ", isPresent.ToString(), " Guid: ", this.UnitGuid.ToString(), " ResourceId: ", this.Camera.ResourceID, " Name: ", this.Camera.Name });
			base.m_driverCallbacks.SendBackEvent(this.UnitGuid, onEvent);
		}

		public override IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
		{
			yield return new SafeIterativeTask(() => this.m_ptz.DoSendCommand(responseMsg, sendCommandParams));
		}

		/// <summary>
		/// Starting and stopping streams need no call to the server here; both return at once with
		/// responseMsg unchanged.
		/// </summary>
		public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
		{
			yield break;
		}

		public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
		{
			yield break;
		}

		public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
		{
			yield break;
		}
	}
}
