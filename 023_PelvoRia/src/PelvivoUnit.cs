/*
 * Represents one Pelvivo camera reached through its server, built from the camera and state pair
 * the driver read while connecting. Ping reads the camera's state again and keeps it only when the
 * server reports it online. GetCapabilities builds Caps from the stored state, and GetStreamUri
 * looks sub-entities up in that Caps and answers with an RTSP or plain video URL taken from
 * CameraState.
 */
using Cameras.Common.Parameters;

using Microsoft.Ccr.Core;

using System;
using System.Collections.Generic;
using System.Linq;

using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverCommon;

using UnitDriversInterfaces;

using PelvoRia.Discovery;
namespace PelvoRia
{
   class PelvivoUnit : AbstractUnit
   {
      private readonly PelvivoHttpPageRetriever m_httpPageRetriever = new PelvivoHttpPageRetriever();
      /// <summary>
      /// Replaced by Ping whenever the server reports the camera online; read by the capability and
      /// stream lookups.
      /// </summary>
      private PelvivoCameraState CameraState { get; set; }
      /// <summary>
      /// Only its Port is used, to build the state request path.
      /// </summary>
      private PelvivoCamera CameraSettings { get; set; }

      public PelvivoUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue,
         Tuple<PelvivoCamera, PelvivoCameraState> cameraAndState)
         : base(connectParams, driver, dispatcherQueue)
      {
         this.CameraSettings = cameraAndState.Item1;
         this.CameraState = cameraAndState.Item2;

         // An empty model name is replaced with "Pelvivo".
         m_connectParams.ModelName = string.IsNullOrEmpty(connectParams.ModelName) ? "Pelvivo" : connectParams.ModelName;
      }

      public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
      {
         // Starts as OK; the retriever may change it while sending and parsing, and IsOk below
         // reads the outcome.
         responseMsg.ResponseParams.StatusCode = StatusCode.OK;

         var internalResponseMsg = new PelvivoHttpResponseMsg();
         // The port goes into the path, so a camera on port 80 is queried at /80/api/cams.json.
         var requestMsg = new PelvivoHttpRequestMsg(m_connectParams, PelvivoMsgAction.CameraStateList , new PelvivoMsgValuePairList(), CameraSettings.Port);
         // Adds an escaped cam_mac query value holding the stored MAC.
         requestMsg.ParamValueList.Add(PelvivoMsgParamValuePairBuilder.Build(PelvivoMsgParam.MacAddress, CameraState.MacAddress));

         yield return new SafeIterativeTask(() => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

         // On failure the retriever's status stays as the result and the stored state is kept.
         if (responseMsg.IsOk())
         {
            try
            {
               PelvivoCameraState newState = null;

               // Stays null if parsing failed; an empty cams array makes FirstOrDefault return
               // null, while a missing one makes it throw into the catch below.
               if (internalResponseMsg.PelvivoCameraStateList != null)
                  newState = internalResponseMsg.PelvivoCameraStateList.CameraStates.FirstOrDefault();

               // An offline or missing state keeps the previous CameraState, and the error message
               // names the previous MAC.
               if (newState != null && newState.Online)
               {
                  CameraState = newState;
                  yield break;
               }

               responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Pelvivo Server reports that the Unit: " + CameraState.MacAddress + " is offline");
            }
            catch (Exception ex)
            {
               responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, ex.Message);
            }
         }
      }

      public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
      {
         EntityCapsConfiguration config = CapsBuilder.Configuration;

         // An empty name leaves any existing ClassName untouched.
         if (!string.IsNullOrEmpty(CameraState.Name))
            config.Capabilities.UpdateOrAdd(ParameterType.ClassName, CameraState.Name);

         config.Capabilities.UpdateOrAdd(ParameterType.Recording, true);

         // GetStreamUri reads the Caps assigned here.
         Caps = CapsBuilder.BuildEntityCaps(UnitGuid, EntityCapsBuilder.GuidScheme.SingleEntityMode);

         responseMsg.ResetToOkStatus();

         yield break; // end of iterator block
      }

      public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
      {
         // Null for an unknown GUID; then no Uri is added, but the status still ends OK.
         var subEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

         OnCommand onCmd = (OnCommand)responseMsg.ResponseParams;
         if (subEntityCaps != null)
         {
            var uri = new ParamValuePairResponse { ParamEnum = ParameterType.Uri };

            // Video streams, or any sub-entity whose name contains h264 in any letter case, take
            // the RTSP branch.
            if (subEntityCaps.Type == EntityType.VideoStream || subEntityCaps.Name.ToLower().Contains("h264"))
            {
               DebugTrace.Info("Pelvivo", m_unitGuid,
                  new[] { "DoSendCommand_GetStreamUri: Requested RTSP stream: " + subEntityCaps.Name + ". Supports RTSP: " + (CameraState.RtspCapable ? "yes" : "no") });

               // An IP literal is used as is, a host name resolves to its first DNS address, and a
               // failed lookup yields 0.0.0.0.
               var cameraIP = PelvivoParamConverter.GetCameraIP(CameraState.IpAddress);

               if (CameraState.RtspCapable && CameraState.RtspUrl != null)
               {
                  var rtspUrl = new Uri(CameraState.RtspUrl);
                  uri.Value = string.Format(@"rtsp://{0}:{1}{2}", cameraIP, (rtspUrl.Port == -1 ? 554 : rtspUrl.Port), rtspUrl.LocalPath);

                  onCmd.Params.Add(uri);
               }
               else
               {
                  DebugTrace.Error("Pelvivo", m_unitGuid,
                     new[] { "DoSendCommand_GetStreamUri: ERROR- Requested RTSP audio or video, but stream is not available." });
                  uri.Value = @"rtsp://" + cameraIP + @"/error_no_video_uri_from_api";
                  onCmd.Params.Add(uri);
               }


            }
            else
            {
               // Other sub-entities get the state's video URL unchanged, which may be null.
               uri.Value = CameraState.VideoUrl;
               onCmd.Params.Add(uri);
            }
         }

         responseMsg.ResponseParams.StatusCode = StatusCode.OK;
         yield break;// end of iterator block
      }

      public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
      {
         // Nothing is applied; every config request reports OK.
         responseMsg.ResponseParams.StatusCode = StatusCode.OK;
         yield break; // end of iterator block
      }


   } // end of class PelvivoUnit
}
