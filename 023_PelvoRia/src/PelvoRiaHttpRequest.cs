using Cameras.Common.Parameters;

using System;
using System.Text;

using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverCommon;

using PelvoRia.Discovery;

namespace PelvoRia
{
   /// <summary>
   /// Defines the group request for Pelvivo
   /// </summary>
   class PelvivoHttpRequestMsg : RequestMsg
   {
      private readonly string m_Schema;

      public PelvivoMsgValuePairList ParamValueList { get; set; }

      /// <summary>The HTTP action associated with the request.</summary>
      public PelvivoMsgAction RequestAction { get; set; }

      /// <summary>
      /// Constructor
      /// </summary>
      /// <param name="connectParams">
      /// Connection parameters. Note that login, password and other connection params are contained here.
      /// </param>
      /// <param name="requestAction">HTTP Action to perform </param>
      /// <param name="paramValueList">Param value list</param>
      /// <param name="cameraPort">Port to use to talk to camera</param>
      public PelvivoHttpRequestMsg(ConnectParams connectParams,
                                  PelvivoMsgAction requestAction,
                                  PelvivoMsgValuePairList paramValueList = null,
                                  int? cameraPort = null)
      {
         // A null list is replaced with an empty one, so callers can always Add parameters after
         // construction.
         ParamValueList = paramValueList ?? new PelvivoMsgValuePairList();

         m_connectParams = connectParams;

         RequestAction = requestAction;

         // The scheme is fixed when the message is built, so changing UseSSL afterwards does not
         // switch it.
         m_Schema = m_connectParams.UseSSL ? Uri.UriSchemeHttps : Uri.UriSchemeHttp;

         switch (requestAction)
         {
            case PelvivoMsgAction.CameraList:
               {
                  RequestPath = @"/api/config/cams.json";
                  break;
               }

            case PelvivoMsgAction.CameraStateList:
               {
                  // When cameraPort is null this yields "//api/cams.json". The state list is
                  // addressed through a path segment that holds the camera's port, not the control
                  // port.
                  RequestPath = @"/" + cameraPort + @"/api/cams.json";
                  break;
               }
               
         }

      }

      /// <summary>
      /// The CGI request URI.
      /// </summary>
      public override Uri Uri
      {
         get
         {
            return BuildRequestUri();
         }
      }

      /// <summary>
      /// Parameter schema (HTTP or HTTPS).
      /// </summary>
      public override string Schema
      {
         get
         {
            return m_Schema;
         }
      }

      public string RequestPath { get; set; }

      /// <summary>
      /// Builds the request URI from the request parameters and request path.
      /// </summary>
      /// <returns>The request URI.</returns>
      private Uri BuildRequestUri()
      {
         // The port follows UseSSL: SecureControlPort for https, ControlPort for http. The value
         // is cast to int for UriBuilder.
         var port = (int)(m_connectParams.UseSSL ?
            m_connectParams.SecureControlPort :
            m_connectParams.ControlPort);

         // Serialize is called every time Uri is read, so parameters added after construction
         // still appear in the query.
         UriBuilder builder = new UriBuilder(Schema, m_connectParams.ServiceUri, port, RequestPath, "?" + Serialize());
         return builder.Uri;
      }

      /// <summary>
      /// Serializes the request parameters to be appended to the request URI.
      /// </summary>
      /// <returns>The serialized parameters.</returns>
      public string Serialize()
      {
         // An empty list gives "", so the query becomes just "?".
         if (ParamValueList == null || ParamValueList.Count == 0)
            return "";

         StringBuilder sb = new StringBuilder(100);

         foreach (var pair in ParamValueList)
         {
            if (sb.Length != 0)
               sb.Append("&");

            // Only the value is escaped; the parameter name from the converter is used as is. For
            // example, MacAddress "00:11" gives "cam_mac=00%3A11".
            sb.Append(pair.Serialize() + "=" + Uri.EscapeDataString(pair.Value));
         }

         return sb.ToString();
      }

   }

   /// <summary>
   /// Holds whichever list the request action parsed; the other one stays null.
   /// </summary>
   class PelvivoHttpResponseMsg : HttpResponseMsg
   {
      public PelvivoCameraList PelvivoCameraList { get; set; }
      public PelvivoCameraStateList PelvivoCameraStateList { get; set; }
   }
}
