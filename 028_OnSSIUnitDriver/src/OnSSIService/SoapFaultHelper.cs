using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;

using UnitDriverBase;
using UnitDriverCommon;

namespace OnSSIService
{
    /// <summary>
    /// Utility class for parsing SOAPfaults and other excpetions to determine the correct <see cref="ResponseMsg"/> status.
    /// </summary>
    public static class SoapFaultHelper
    {
        #region Public Static Methods

        /// <summary>
        /// Analyzes an exceptions and sets the correct status on the passed in ResponseMsg
        /// </summary>
        /// <param name="responseMsg">The <see cref="ResponseMsg"/> on which to set the correct status based on the <see cref="Exception"/> passed in.</param>
        /// <param name="exception">The <see cref="Exception"/> to analyze to determine the correct status of the passed in <see cref="ResponseMsg"/>.</param>
        public static void HandleServiceException(ResponseMsg responseMsg, Exception exception)
        {
            // Walks the InnerException chain. The first WebException or CommunicationException it
            // finds decides the status.
            Exception exceptionIterator = exception;

            bool exceptionFound = false;
            while (exceptionIterator != null && !exceptionFound)
            {
                WebException webEx = exceptionIterator as WebException;
                CommunicationException commEx = exceptionIterator as CommunicationException;

                if (webEx != null)
                {
                    HttpWebResponse resp = webEx.Response as HttpWebResponse;
                    if (resp != null)
                    {
                        // Only 401 and 404 are mapped from the HTTP status. Every other status
                        // falls through to the WebExceptionStatus switch below.
                        switch (resp.StatusCode)
                        {
                            case HttpStatusCode.Unauthorized:
                                responseMsg.Exception = webEx;
                                responseMsg.SetErrorInfo(StatusCode.Unauthorized, webEx.Message);
                                exceptionFound = true;
                                break;
                            case HttpStatusCode.NotFound:
                                responseMsg.Exception = webEx;
                                responseMsg.SetErrorInfo(StatusCode.EntityNotFound, webEx.Message);
                                exceptionFound = true;
                                break;
                        }
                    }

                    if (!exceptionFound)
                    {
                        switch (webEx.Status)
                        {
                            // These cases are to catch when the Ocularis server is refusing or isn't answering the request.
                            case WebExceptionStatus.ConnectFailure:
                            case WebExceptionStatus.NameResolutionFailure:
                            case WebExceptionStatus.ReceiveFailure:
                            // A connect, name, receive failure or a timeout means the server did not answer, so
                            // it is reported as ConnectionError rather than as a fault.
                            case WebExceptionStatus.Timeout:
                                responseMsg.Exception = webEx;
                                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, webEx.Message);
                                exceptionFound = true;
                                break;
                            // The web exception may mean the server returned a soap fault;
                            // it is presumably a WebException because the HTTP StatusCode
                            // was an error code.
                            default:
                                // Any other status, including a ProtocolError that is neither 401
                                // nor 404, is treated as a SOAP fault read from the response body.
                                SoapFaultException sfe = new SoapFaultException(GetSoapFaultFromExceptionResponseStream(webEx), webEx);

                                responseMsg.Exception = sfe;
                                responseMsg.SetErrorInfo(StatusCode.UnitError, sfe.ToString());
                                exceptionFound = true;
                                break;
                        }
                    }
                }
                else if (commEx != null)
                { 
                    // WCF's FaultException derives from CommunicationException, so a WCF fault
                    // also ends up here as ConnectionError.
                    responseMsg.Exception = commEx;
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, commEx.Message);
                    exceptionFound = true;
                }
                else
                {
                    // The iterator advances only when nothing matched. The loop ends either on a
                    // match or at the end of the chain.
                    exceptionIterator = exceptionIterator.InnerException;
                }
            }

            // This tests responseMsg.Exception, not exceptionFound. When nothing in the chain
            // matched, the outermost exception is reported as SoapFaultError, unless the
            // ResponseMsg already carried an exception.
            if (responseMsg.Exception == null)
            {
                responseMsg.Exception = exception;
                responseMsg.SetErrorInfo(StatusCode.UnitError, exception.Message);
            }
        }

        /// <summary>
        /// Determines if the passed in exception is actually a SOAP fault exception.
        /// </summary>
        /// <param name="exception">The <see cref="Exception"/> to parse to determine if it is a SOAP exception.</param>
        /// <param name="soapException">If a SOAP fault exception is found, the <see cref="SoapFaultException"/> returned.</param>
        /// <returns><b>True</b> if a SOAP faultexception is found, otherwise <b>False</b>.</returns>
        public static bool GetSoapException(Exception exception, out SoapFaultException soapException)
        {
            // This returns false, with soapException null, when the chain holds no WebException.
            bool error = false;
            soapException = null;
            for (Exception iterator = exception; iterator != null; iterator = iterator.InnerException)
            {
                // This is an exact type match, so a subclass of WebException is not picked up.
                if (iterator.GetType().Equals(typeof(WebException)))
                {
                    SoapFault sf = GetSoapFaultFromExceptionResponseStream((WebException)iterator);
                    // The new exception wraps the outermost exception, not the WebException whose
                    // body was parsed.
                    soapException = new SoapFaultException(sf, exception);
                    error = true;
                    break;
                }
            }
            return error;
        }

        /// <summary>
        /// Gets the <see cref="SoapFault"/> from the <see cref="WebException"/> passed in.  It reads the underlying message stream of the webException to get the SOAP fault.
        /// </summary>
        /// <param name="webException">The <see cref="WebException"/> from which to read the stream and parse a potential SOAP fault</param>
        /// <returns>The <see cref="SoapFault"/> represented in the WebException.</returns>
        private static SoapFault GetSoapFaultFromExceptionResponseStream(WebException webException)
        {
            // The result is never null. The failure paths return a fault whose only field set is
            // Reason.
            SoapFault soapFault = new SoapFault();

            if (webException != null && webException.Response != null)
            {
                Stream respStream = webException.Response.GetResponseStream();
                if (respStream.CanRead)
                {
                    MemoryStream bodyStream = new MemoryStream();
                    respStream.CopyTo(bodyStream);
                    respStream.Close();
                    bodyStream.Position = 0;
                    respStream = bodyStream;

                    StringBuilder exceptionMessage = new StringBuilder(String.Empty, (int)respStream.Length);

                    byte[] buffer = new byte[respStream.Length];
                    int bytesRead = int.MaxValue;

                    while (bytesRead != 0)
                    {
                        // Keeps reading until Read returns 0, then decodes each chunk as UTF-8.
                        bytesRead = respStream.Read(buffer, 0, buffer.Length);
                        exceptionMessage.Append(System.Text.Encoding.UTF8.GetString(buffer, 0, bytesRead));
                    }

                    respStream.Close();

                    // The parsed fault replaces the placeholder instance.
                    soapFault = SoapFault.ParseXml(exceptionMessage.ToString());
                }
                else
                {
                    soapFault.Reason = "Unable to access exception stream.";
                }
            }
            else
            {
                soapFault.Reason = "There was no exception or it contained no response to parse";
            }

            return soapFault;
        }

        #endregion Public Static Methods
    }
}
