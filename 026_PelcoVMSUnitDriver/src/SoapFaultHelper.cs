using System;
using System.Text;
using System.Net;
using UnitDriverBase;
using System.ServiceModel;
namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// This class contains SOAP fault parsing and SOAP fault exception handling functions.
    /// </summary>
    public static class SoapFaultHelper
    {
        /// <summary>
        /// This is the main function for handling service exceptions. It will set the correct error info to
        /// the given response message.
        /// </summary>
        /// <param name="responseMsg">The response message object to add error info to.</param>
        /// <param name="exception">The exception containing the service error.</param>
        public static void HandleServiceException(ResponseMsg responseMsg, Exception exception)
        {
            // Walks the inner-exception chain until a web or communication exception is found and
            // mapped to a status code.
            Exception currentException = exception;
            bool errorHandled = false;
            while (currentException != null && !errorHandled)
            {
                WebException webException = currentException as WebException;
                CommunicationException commException = currentException as CommunicationException;

                if (webException != null)
                {
                    // HTTP 401 and 404 are mapped first; other HTTP codes fall through to the
                    // transport status below.
                    HttpWebResponse response = webException.Response as HttpWebResponse;
                    if (response != null)
                    {
                        switch (response.StatusCode)
                        {
                            case HttpStatusCode.Unauthorized:
                                {
                                    responseMsg.Exception = webException;
                                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.Unauthorized, webException.Message);
                                    errorHandled = true;
                                    break;
                                }
                            case HttpStatusCode.NotFound:
                                {
                                    responseMsg.Exception = webException;
                                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnrecognizedUnit, webException.Message);
                                    errorHandled = true;
                                    break;
                                }
                        }
                    }

                    if (!errorHandled)
                    {
                        // Receive failures and timeouts count as a lost connection; any other
                        // status is treated as a SOAP fault carried in the response body.
                        switch (webException.Status)
                        {
                            case WebExceptionStatus.ReceiveFailure:
                                {
                                    // Check if we have connection problems
                                    responseMsg.Exception = webException;
                                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.CommunicationFailure, webException.Message);
                                    errorHandled = true;
                                    break;
                                }
                            case WebExceptionStatus.Timeout:
                                {
                                    responseMsg.Exception = webException;
                                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.CommunicationFailure, webException.Message);
                                    errorHandled = true;
                                    break;
                                }
                            default:
                                {
                                    // Reads the response stream, so the body is consumed here and
                                    // cannot be read again.
                                    SoapFaultException soapFaultException = new SoapFaultException(
                                        GetSoapFaultFromExceptionResponseStream(webException), webException);
                                    responseMsg.Exception = soapFaultException;
                                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnitError, soapFaultException.ToString());
                                    errorHandled = true;
                                    break;
                                }
                        }
                    }
                }

                else if (commException != null)
                {
                    // CommunicationException is matched only when the current exception is not a
                    // WebException.
                    responseMsg.Exception = commException;
                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.CommunicationFailure, commException.Message);
                    errorHandled = true;
                }
                else
                {
                    // Neither type matched, so go one level deeper; the loop ends when the chain
                    // runs out.
                    currentException = currentException.InnerException;
                }
            }

            // No recognised exception anywhere in the chain: report the outer exception as a
            // unit-specific error.
            if (responseMsg.Exception == null)
            {
                responseMsg.Exception = exception;
                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnitError, exception.Message);
            }
        }

        /// <summary>
        /// This method searches the exception and its inner exceptions for a web exception, it will try
        /// to antalyze the content of the exception's response stream to find out if the response is a soap fault message.
        /// </summary>
        /// <param name="exception">The exception to be analyzed.</param>
        /// <param name="soapException">If the exception really is a soap fault message, that message will be stored here.</param>
        /// <returns>True if a soap fault information was found, false otherwise.</returns>
        public static bool GetSoapException(Exception exception, out SoapFaultException soapException)
        {
            bool soapExceptionFound = false;
            Exception currentException = exception;
            soapException = null;

            for (; currentException != null; currentException = currentException.InnerException)
            {
                // Exact type match, so subclasses of WebException are not picked up.
                if (currentException.GetType().Equals(typeof(WebException)))
                {
                    WebException webException = (WebException)currentException;
                    SoapFault soapFault = GetSoapFaultFromExceptionResponseStream(webException);
                    // The inner exception is the original outer exception, not the WebException
                    // found.
                    soapException = new SoapFaultException(soapFault, exception);
                    soapExceptionFound = true;
                    break; //No need to go to the next exception...  
                }
            }
            return soapExceptionFound;
        }

        /// <summary>
        /// Tries to parse a SOAP fault information out of a web exception, for that it reads the exception's response stream.
        /// </summary>
        /// <param name="webException">Thw WebException to read the Response stream from.</param>
        /// <returns>The SOAP fault found in the stream.</returns>
        private static SoapFault GetSoapFaultFromExceptionResponseStream(WebException webException)
        {
            SoapFault soapFault = new SoapFault();
            if (webException != null && webException.Response != null)
            {
                using (System.IO.Stream webExceptionStream = webException.Response.GetResponseStream())
                {
                    if (webExceptionStream.CanRead)
                    {
                        // Reads the whole response stream as UTF-8; its length need not be known.
                        System.IO.StreamReader exceptionReader = 
                            new System.IO.StreamReader(webExceptionStream, Encoding.UTF8);
                        StringBuilder exceptionString = new StringBuilder(exceptionReader.ReadToEnd());

                        soapFault = SoapFault.ParseXml(exceptionString.ToString());
                    }
                    else
                    {
                        soapFault.Reason = "Unable to access exception stream.";
                    }
                }
            }
            else
            {
                // Without a response, only Reason is set, which still marks the fault as present.
                soapFault.Reason = "There was no exception or it contained no response to parse";
            }

            return soapFault;
        }
    }
}
