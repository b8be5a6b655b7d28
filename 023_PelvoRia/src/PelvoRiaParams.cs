using System;
using System.Net;
using System.Text.RegularExpressions;

using Cameras.Common.Parameters;

using UnitDriverBase;

using UnitDriverCommon;

namespace PelvoRia
{
   #region VSCameraParamConverter class Parameters

   /// <summary>
   /// Maps PelvivoMsgParam values to the query parameter names sent to the server.
   /// </summary>
   sealed class PelvivoParamConverter : ParamsConverter<PelvivoMsgParam, PelvivoMsgParamValuePair, PelvivoMsgValuePairList>
   {
      public static readonly PelvivoParamConverter Instance;

      static PelvivoParamConverter()
      {
         // Init must run before the first lookup; the static constructor guarantees this once per
         // AppDomain.
         Instance = new PelvivoParamConverter();

         Instance.Init();
      }

      protected override void Init()
      {
         this.Add(ParameterType.Unknown, PelvivoMsgParam.Unknown, "");
         this.Add(ParameterType.Unknown, PelvivoMsgParam.MacAddress, @"cam_mac");
      }

      public static string TrimSchemeFromServiceUri(string serviceUri, out bool useHttps)
      {
         useHttps = true;

         string uriToTest = serviceUri.Trim();
         var regex = new Regex(@"\A(http)s?://", RegexOptions.IgnoreCase);

         if (!regex.IsMatch(uriToTest))
            uriToTest = "https://" + uriToTest;

         var uri = new Uri(uriToTest);

         // test the uri for http
         if (uri.Scheme == Uri.UriSchemeHttp)
            useHttps = false;

         return uri.Host;
      }

      /// <summary>
      /// Never returns null. The input is tried as a literal address, then through DNS using the
      /// first address only, and falls back to 0.0.0.0.
      /// </summary>
      public static IPAddress GetCameraIP(string cameraUrl)
      {
         IPAddress result;

         // first  try to parse it directly (eg, it's the IP address)
         if (!IPAddress.TryParse(cameraUrl, out result))
         {
            // get it's DNS name and IP address as an IP
            try
            {
               // An empty DNS result or a lookup failure throws here, and the empty catch leaves
               // result null.
               result = Dns.GetHostAddresses(cameraUrl)[0];
            }
            catch (Exception)
            {
            }

            // if that fails, fall back to invalid IP
            if (result == null)
               result = new IPAddress(0);
         }

         return result;
      }
   } // class VSCameraParamConverter

   class PelvivoMsgParamValuePairBuilder : ParamValuePairBuilder<PelvivoMsgParam, PelvivoMsgParamValuePair>
   {
   }

   #endregion

   /// <summary>
   /// Defines a parameter/value pair associated with a SendCommand message.
   /// </summary>
   class PelvivoMsgParamValuePair : MsgParamValuePair<PelvivoMsgParam>
   {
      public override string Serialize()
      {
         return GetParamString();
      }

      protected override string GetParamString()
      {
         // The stored parameter name is used as a format string, filled with m_FormatItemValues.
         return String.Format(PelvivoParamConverter.Instance.GetUnformattedParameterString(m_Param), m_FormatItemValues);
      }
   }

   /// <summary>
   /// Defines a group of parameter/value pairs associated with a SendCommand message.
   /// </summary>
   class PelvivoMsgValuePairList : MsgParamValuePairList<PelvivoMsgParam, PelvivoMsgParamValuePair>
   {
      /// <summary>
      /// Determines whether the list holds a PelvivoMsgParamValuePair for the given param enum
      /// </summary>
      /// <param name="param">PelvivoMsgParam name to search for</param>
      /// <returns>True if a matching entry exists, otherwise false.</returns>
      public bool Contains(PelvivoMsgParam param)
      {
         return Find(param) != null;
      }

   } // class VSMsgValuePairList
}
