/*
 * Driver entry point that, when built, loads the unit configuration file from the driver's
 * assembly folder, and connects units by asking the server about the camera whose MAC is derived
 * from the unit GUID. Connect first reads the camera list to find the camera and its port, then
 * reads that camera's state through the port, and fails with UnitConnectionFailure when either is
 * missing or the state is offline. The camera and state pair is handed on as the optional object
 * that CreateUnit casts back to build a PelvivoUnit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using Cameras;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

using UnitDriversInterfaces;

using PelvoRia.Discovery;

namespace PelvoRia
{
   public class PelvoRia : AbstractUnitDriver
   {
      public const string UnitDriverName = "Pelvivo";

      public PelvoRia()
      {
         LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "PelvivoUnitConfiguration.xml"));
      }

      protected override string GetSpecificDriverAssemblyPath()
      {
         return GetCallingAssemblyPath();
      }

      protected override uint GetDriverGuidDisambiguator()
      {
         // Same value 90 that the discovery data classes pass when turning MAC addresses into
         // GUIDs.
         return 90;
      }

      public override bool DriverCreatesCaps { get { return false; } }

      private readonly PelvivoHttpPageRetriever m_httpPageRetriever = new PelvivoHttpPageRetriever();

      public override string DriverName { get { return UnitDriverName; } }

      protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
      {
         // A different optional type throws InvalidCastException here; null passes the cast but
         // fails in the unit constructor.
         return new PelvivoUnit(connectParams, m_comAdapter, m_dispatcherQueue, (Tuple<PelvivoCamera, PelvivoCameraState>)optionnal);
      }

      public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
      {
         bool useSsl;

         connectParams.ServiceUri = PelvivoParamConverter.TrimSchemeFromServiceUri(connectParams.ServiceUri, out useSsl);
         connectParams.UseSSL = useSsl;
       
         var internalResponseMsg = new PelvivoHttpResponseMsg();
         var mac = CommonGuidHelpers.GetMacFromGuid(unitGuid);

         var requestMsg = new PelvivoHttpRequestMsg(connectParams, PelvivoMsgAction.CameraList, new PelvivoMsgValuePairList());
         requestMsg.ParamValueList.Add(PelvivoMsgParamValuePairBuilder.Build(PelvivoMsgParam.MacAddress, mac));

         yield return new SafeIterativeTask(() => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

         PelvivoCamera camera = null;
         if (internalResponseMsg.PelvivoCameraList != null)
            camera = internalResponseMsg.PelvivoCameraList.Cameras.FirstOrDefault();

         if (camera == null)
         {
            yield return new SafeIterativeTask(() => HandleConnectException(new ResponseMsgException(StatusCode.UnitConnectionFailure, "Unit is Offline"), responseMsg));
            yield break;
         }

         requestMsg = new PelvivoHttpRequestMsg(connectParams, PelvivoMsgAction.CameraStateList, new PelvivoMsgValuePairList(), camera.Port);
         requestMsg.ParamValueList.Add(PelvivoMsgParamValuePairBuilder.Build(PelvivoMsgParam.MacAddress, mac));

         yield return new SafeIterativeTask(() => m_httpPageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

         PelvivoCameraState cameraState = null;
         if (internalResponseMsg.PelvivoCameraStateList != null)
            cameraState = internalResponseMsg.PelvivoCameraStateList.CameraStates.FirstOrDefault();

         // A state with Online false is treated the same as no state.
         if (cameraState == null || cameraState.Online == false)
         {
            yield return new SafeIterativeTask(() => HandleConnectException(new ResponseMsgException(StatusCode.UnitConnectionFailure, "Unit is Offline"), responseMsg));
            yield break;
         }

         yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, unitGuid, UnitDriverName, new Tuple<PelvivoCamera, PelvivoCameraState>(camera, cameraState)));
      }

   }
}
