/*
 * Builds one Cisco HTTP request and sends it. SendMsgWithPrameterList creates a
 * CiscoHttpRequestMsg for a request type, lets the caller's Fill delegate add parameter pairs, and
 * then yields to CiscoHttpPageRetriever.GetWebPage. GetWebPage reports status in responseMsg and
 * the reply's pairs in the Cisco response object. The string constants name the XML pages, the
 * request parameters, the HTTP headers and the three action values that callers put in the action
 * pair.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;
using CiscoUnitDriver.HttpPageRetriever;

namespace CiscoUnitDriver
{
    public class CiscoHelpers
    {
        public const string DeviceBasicInfoPath = "DeviceBasicInfo.xml";
        public const string SystemPath ="System.xml";

        public const string SessionIDParam = "sessionID";
        public const string ActionParam = "action";
        public const string UserNameParam = "userName";
        public const string PasswordParam = "password";
        public const string DeviceNameParam = "deviceName";
        public const string DeviceIDParam = "deviceID";
        public const string DeviceDescriptionParam = "deviceDescription";
        public const string DeviceLocationParam = "deviceLocation";
        public const string SystemContactParam = "systemContact";
        public const string ModelParam = "model";
        public const string UdiParam = "udi";
        public const string MacAddressParam = "macAddress";
        public const string FirmwareVersionParam = "firmwareVersion";
        public const string FirmwareReleasedDateParam = "firmwareReleasedDate";
        public const string BootVersionParam = "bootVersion";
        public const string BootReleasedDateParam = "bootReleasedDate";
        public const string HardwareVersionParam = "hardwareVersion";
        public const string SystemObjectIDParam = "systemObjectID";

        public const string ContentTypeParam = "Content-Type";
        public const string ContentLengthParam = "Content-Length";
        public const string ConnectionParam = "Connection";
        public const string VersionParam = "version";
        public const string requestURLParam = "requestURL";
        public const string StatusCodeParam = "statusCode";
        public const string StatusStringParam = "statusString";

        public const string LoginActionValue = "login";
        public const string LogoutActionValue = "logout";
        public const string GetActionValue = "get";

        /// <summary>
        /// Receives the request's pair list, so each caller adds only its own pairs, such as login
        /// credentials or a session ID with an action.
        /// </summary>
        public delegate void Fill(CiscoMsgParamValuePairList lists);

        public static IEnumerator<ITask> SendMsgWithPrameterList(ResponseMsg responseMsg, ConnectParams connectParams, CiscoHttpPageRetriever ciscoPageRetriever, CiscoRequestType requestType, CiscoHttpResponseMsg ciscoInternalResponseMsg, Fill fillDelegate)
        {
            CiscoHttpRequestMsg ciscoHttpRequestMsg = null;
            // Building and filling are guarded here, apart from the yield, because C# allows no
            // yield return inside a try block that has a catch clause.
            try
            {
                ciscoHttpRequestMsg = new CiscoHttpRequestMsg(connectParams, requestType);
                fillDelegate(ciscoHttpRequestMsg.ParamValuePairList);
            }
            catch (Exception e)
            {
                // A failure while building or filling becomes DriverInternalError with the
                // exception message, and no request is sent.
                responseMsg.SetErrorInfo(StatusCode.DriverInternalError, e.Message);
                yield break;
            }

            // The retriever fills both response objects. Callers pass a new ResponseMsg and a null
            // Cisco response when they do not read the outcome, as for logout.
            yield return new SafeIterativeTask(() => ciscoPageRetriever.GetWebPage(ciscoHttpRequestMsg, responseMsg, ciscoInternalResponseMsg));
        }
    }
}
