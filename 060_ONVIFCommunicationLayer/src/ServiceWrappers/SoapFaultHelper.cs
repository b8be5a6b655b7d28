using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Security;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
    /// <summary>
    /// Turns the exception an ONVIF call ended with into the response message's error status, and
    /// tells whether it is a SOAP fault with a given subcode.
    /// </summary>
    public static class SoapFaultHelper
    {
        private static readonly string[] AuthenticationSubcodes =
            { "NotAuthorized", "FailedAuthentication", "InvalidSecurity", "SecurityTokenUnavailable", "OperationProhibited" };

        /// <summary>Sets the error info of the response message from the exception of a service call.</summary>
        public static void HandleServiceException(ResponseMsg responseMsg, Exception exception)
        {
            responseMsg.Exception = exception;
            for (var current = exception; current != null; current = current.InnerException)
            {
                var soapFault = current as SoapFaultException;
                if (soapFault != null)
                {
                    responseMsg.SetErrorInfo(soapFault.ContainsSubcode(AuthenticationSubcodes) ? StatusCode.Unauthorized : StatusCode.UnitError,
                        soapFault.SoapFault.ToString());
                    return;
                }
                var web = current as WebException;
                var http = web?.Response as HttpWebResponse;
                if (current is MessageSecurityException || (http != null && http.StatusCode == HttpStatusCode.Unauthorized))
                {
                    responseMsg.SetErrorInfo(StatusCode.Unauthorized, current.Message);
                    return;
                }
                if (current is TimeoutException)
                {
                    responseMsg.SetErrorInfo(StatusCode.RequestTimeout, current.Message);
                    return;
                }
                if (current is FaultException)
                {
                    responseMsg.SetErrorInfo(IsSoapFaultOfExpectedType(current, AuthenticationSubcodes) ? StatusCode.Unauthorized : StatusCode.UnitError, current.Message);
                    return;
                }
                if (current is CommunicationException || web != null)
                {
                    responseMsg.SetErrorInfo(StatusCode.CommunicationFailure, current.Message);
                    return;
                }
            }
            responseMsg.SetErrorInfo(StatusCode.UnknownError, exception != null ? exception.Message : "Unknown error");
        }

        /// <summary>True when the exception (or one it wraps) is a SOAP fault with one of the subcodes.</summary>
        public static bool IsSoapFaultOfExpectedType(Exception exception, params string[] subcodes)
        {
            for (var current = exception; current != null; current = current.InnerException)
                if ((current is SoapFaultException && ((SoapFaultException)current).ContainsSubcode(subcodes)) ||
                    (current is FaultException && HasSubcode(((FaultException)current).Code, subcodes)))
                    return true;
            return false;
        }

        /// <summary>
        /// Mono's WCF throws a fault reply as a FaultException before the message inspectors see it;
        /// its subcodes are read from the fault code.
        /// </summary>
        private static bool HasSubcode(FaultCode code, string[] subcodes)
        {
            for (var sub = code?.SubCode; sub != null; sub = sub.SubCode)
                if (subcodes.Any(s => sub.Name.Contains(s)))
                    return true;
            return false;
        }
    }
}
