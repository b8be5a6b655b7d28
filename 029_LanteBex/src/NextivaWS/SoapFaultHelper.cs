using System;
using System.ServiceModel;
using UnitDriverBase;
using UnitDriverCommon;

namespace NextivaWS
{
    /// <summary>
    /// Turns the exception a Nextiva service call ended with into the status of the ResponseMsg
    /// (ServiceClientCcr calls it from every completion handler). The exception itself is kept in
    /// ResponseMsg.Exception, so a caller can still look at a NextivaWSFault (CLanteBex turns an
    /// AuthenticationFailed fault into Unauthorized).
    /// </summary>
    public static class SoapFaultHelper
    {
        public static void HandleServiceException(ResponseMsg responseMsg, Exception exception)
        {
            responseMsg.Exception = exception;
            FaultException<NextivaWSFault> nextivaFault = exception as FaultException<NextivaWSFault>;
            if (nextivaFault != null)
            {
                StatusCode status = StatusCode.UnitError;
                switch (nextivaFault.Detail.FaultType)
                {
                    case NextivaWSFaultType.AuthenticationFailed:
                    case NextivaWSFaultType.AccessDenied:
                    case NextivaWSFaultType.ApplicationAccessDenied:
                    case NextivaWSFaultType.WebSessionIsInvalidOrNotFound:
                        status = StatusCode.Unauthorized;
                        break;
                }
                responseMsg.SetErrorInfo(status, nextivaFault.Reason.ToString());
            }
            else if (exception is FaultException)
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, exception.Message);
            }
            else if (exception is CommunicationException || exception is TimeoutException)
            {
                // The server could not be reached or did not answer.
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, exception.Message);
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, exception.Message);
            }
        }
    }
}
