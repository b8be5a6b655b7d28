/*
 * Fetches a device page over HTTP with keep-alive turned off and turns the returned XML into an
 * object. The request message names the target type through MangoXmlObjectToGet. The deserialized
 * result is stored on the internal response message's DeserializedObj. Any exception raised while
 * parsing is handed to ProcessException together with the outer response.
 */
using System;
using System.Net;
using System.Xml.Serialization;

using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace TelroVex
{

	internal class DrasaNoXmlPageRetriever : HttpPageRetriever
	{

		protected override HttpWebRequest CreateRequest( Uri requestURI, ConnectParams connectParams, ResponseMsg responseMsg )
		{
			HttpWebRequest httpWebRequest = base.CreateRequest( requestURI, connectParams, responseMsg );

			// The base class may return no request, so KeepAlive is set only when one was created.
			if( httpWebRequest != null )
				httpWebRequest.KeepAlive = false;

			return httpWebRequest;
		}

		protected override void ParseResultPage( RequestMsg requestMsg, string page, ResponseMsg responseMsg )
		{
			ParseResultPage( requestMsg, page, responseMsg, null );
		}


		protected override void ParseResultPage( RequestMsg requestMsg, string page, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg )
		{
			try
			{
				// The status is set to OK before parsing, and the catch below passes the same
				// response to ProcessException.
				responseMsg.ResponseParams.StatusCode = StatusCode.OK;

				DrasaNoXmlRequestMsgIFace drasaNoXmlRequestMsgIFace = requestMsg as DrasaNoXmlRequestMsgIFace;
				DrasaNoXmlResponseMsg drasaNoXmlResponseMsg = internalResponseMsg as DrasaNoXmlResponseMsg;

				drasaNoXmlResponseMsg.DeserializedObj = XmlInterfaceHelpers.XMLDeSerializeObject( page, drasaNoXmlRequestMsgIFace.MangoXmlObjectToGet );

			}
			catch( Exception ex )
			{
				ProcessException( ex, responseMsg );
			}
		}
	}
}
