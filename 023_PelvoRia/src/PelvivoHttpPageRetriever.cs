using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization.Json;

using Microsoft.Ccr.Core;

using UnitDriverBase;
using UnitDriverBase.CCR;

using PelvoRia.Discovery;

namespace PelvoRia
{
   // *************************************************************************************************
   //
   // NOTE: All the methods in this file and the contained classes are residing on the CCR thread
   //
   // *************************************************************************************************


   /// <summary>
   /// PelvivoHttpPageRetriever class.
   /// Regular CGI commands work in one of two ways:
   ///      1. GET (command is sent as part of URL)
   ///   or
   ///      2. POST (command is sent in request content body)
   /// </summary>
   class PelvivoHttpPageRetriever : HttpPageRetriever
   {
      /// <summary>
      /// The string-based overload from the base class is not used here; responses are parsed from
      /// the response stream by the WebResponse overload below.
      /// </summary>
      protected override void ParseResultPage(RequestMsg requestMsg, string page, ResponseMsg responseMsg)
      {
         throw new NotSupportedException();
      }


      /// <summary>
      /// A null WebResponse returns without changing the status in responseMsg. A parse failure is
      /// reported through ProcessException rather than thrown to the CCR caller.
      /// </summary>
      protected void ParseResultPage(RequestMsg requestMsg, WebResponse wr, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
      {
         try
         {
            if (wr == null)
               return;
            
            // This overload assumes the caller passed a PelvivoHttpResponseMsg; with any other type
            // pelvivoResponse is null, the assignment throws, and the error goes to
            // ProcessException.
            var pelvivoResponse = internalResponseMsg as PelvivoHttpResponseMsg;

            switch (((PelvivoHttpRequestMsg)requestMsg).RequestAction)
            {
               case PelvivoMsgAction.CameraList:
                  {
                     var dataContractJsonSerializer = new DataContractJsonSerializer(typeof(PelvivoCameraList));
                     pelvivoResponse.PelvivoCameraList = (PelvivoCameraList)dataContractJsonSerializer.ReadObject(wr.GetResponseStream());
                     break;
                  }

               case PelvivoMsgAction.CameraStateList:
                  {
                     var ser = new DataContractJsonSerializer(typeof(PelvivoCameraStateList));
                     pelvivoResponse.PelvivoCameraStateList = (PelvivoCameraStateList)ser.ReadObject(wr.GetResponseStream());
                     break;
                  }
            }

            // This point is only reached when parsing succeeded, or when the action matched no
            // case and nothing was read.
            responseMsg.ResetToOkStatus();
         }
         catch (Exception e)
         {
            ProcessException(e, responseMsg);
         }
         finally
         {
            // Closing the response frees its connection for the next request to the server.
            if (wr != null)
               wr.Close();
         }
      }

      public override IEnumerator<ITask> GetWebPage(RequestMsg requestMsg, ResponseMsg responseMsg,
         HttpResponseMsg internalResponseMsg, bool keepAlive = false)
      {
         var webRequest = CreateRequest(requestMsg.Uri, requestMsg.ConnectParams, responseMsg, keepAlive);

         if (webRequest != null)
         {
            // The CCR Choice runs exactly one branch: the parse handler when the response arrives,
            // or ProcessException when the request fails.
            yield return Arbiter.Choice(
               ApmToCcrAdapters.GetResponse(webRequest), // task if success
                     (WebResponse wr) => ParseResultPage(requestMsg, wr, responseMsg, internalResponseMsg), //handler if success
               (Exception e) => this.ProcessException(e, responseMsg)); //task if failure
         }

         // When CreateRequest returns null, nothing is sent and responseMsg keeps whatever
         // CreateRequest left in it.
         yield break; // end of iterator block
      }
   } // class PelvivoHttpPageRetriever
}
