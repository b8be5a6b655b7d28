/*
 * Connects to an ONVIF device service and turns ONVIF data into usable values. EstablishConnection
 * builds the device URI with BuildDeviceServiceAddress and queries the network interfaces, using
 * HTTP digest when credentials are present. It records the unit's clock offset through
 * SynchronizeTime. If credentials were supplied and the unit refuses the call, it retries once
 * with a WS-Security username token, then hands the interfaces to the caller's delegate. Errors
 * are reported by changing the shared ResponseMsg, and connectParams is also changed (AuthMethod,
 * TimeDiff). The other methods read typed values from parameter containers, map authentication
 * methods to schemes, and deserialize XML into ONVIF types, with an option to rewrite ONVIF
 * namespaces first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using Microsoft.Ccr.Core;

using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.ServiceWrappers;

using OnvifServicesLatest;
using OnvifServicesLatest.Device;

using UnitDriverBase;

using UnitDriverCommon;

namespace OnvifCommon
{

    public static class OnvifCommonHelpers
    {
        #region Delegates

        /// <summary>
        /// Callback that receives the interfaces found by EstablishConnection; it gets null when
        /// neither query succeeded.
        /// </summary>
        public delegate void ReturnNetworkInterfacesDelegate(NetworkInterface[] nics);

        #endregion

        #region Methods

        /// <summary>
        /// Returns null for null parameters. Otherwise it joins the IP, an optional port and the
        /// device path: a ControlPort of 8080 adds ":8080" after the host, while 0 leaves the port
        /// out so the scheme's default port applies.
        /// </summary>
        public static string BuildDeviceServiceAddress(ConnectParams connectParams)
        {
            string serviceAddress = null;

            if (connectParams != null)
            {
                serviceAddress = $"http://{connectParams.IP}{(connectParams.ControlPort != 0 ? ":" + connectParams.ControlPort : "")}{OnvifDefines.ServicePath_Device}";
            }
            return serviceAddress;
        }

        /// <summary>
        /// Runs as a CCR iterator. On every path handled here the delegate is called at the end,
        /// with null interfaces when both attempts fail, so callers must check responseMsg for the
        /// reason.
        /// </summary>
        public static IEnumerator<ITask> EstablishConnection(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, ResponseMsg responseMsg, ReturnNetworkInterfacesDelegate returnNetworkInterfacesDelegate)
        {
            NetworkInterface[] networkInterfaces = null;
            // Credentials count as valid only when both user name and password are non-empty. Only
            // then is digest chosen and a username-token retry possible; otherwise AuthMethod
            // keeps whatever the caller set.
            bool credentialsValid = !(string.IsNullOrEmpty(connectParams.UserName) || string.IsNullOrEmpty(connectParams.Password));
            if (credentialsValid)
            {
                connectParams.AuthMethod = AuthenticationMethod.HttpDigest;
            }

            bool unauthorized = false;
            string serviceAddress = BuildDeviceServiceAddress(connectParams);
            using (DeviceClientCcr deviceService = new DeviceClientCcr(dispatcherQueue, connectParams, serviceAddress, false))
            {
                yield return deviceService.GetNetworkInterfacesCcr(new GetNetworkInterfaces()).Choice(
                    result => { networkInterfaces = result; },
                    exception => { SoapFaultHelper.HandleServiceException(responseMsg, exception); }
                );
                // A refusal is either an HTTP Unauthorized status or a SOAP fault with one of the
                // five listed authentication codes. Any other error leaves unauthorized false and
                // keeps that error in responseMsg, with no retry.
                unauthorized = responseMsg.ResponseParams.StatusCode == StatusCode.Unauthorized ||
                    (responseMsg.Exception != null && (SoapFaultHelper.IsSoapFaultOfExpectedType(responseMsg.Exception, OnvifDefines.FaultCodes_FailedAuthentication,
                                                                                                 OnvifDefines.FaultCodes_NotAuthorized, OnvifDefines.FaultCodes_OperationProhibited,
                                                                                                 OnvifDefines.FaultCodes_InvalidSecurity, OnvifDefines.FaultCodes_SecurityTokenUnavailable)));
                DeviceClientCcr service = deviceService;
                // The time query is yielded inside the using block, so the client is not yet
                // disposed when it runs. It runs whether or not the interface query succeeded.
                yield return new SafeIterativeTask(() => SynchronizeTime(connectParams, service));
            }
            if (unauthorized)
            {
                if (credentialsValid)
                {
                    // Clears the first attempt's error so that a successful retry ends with OK
                    // status.
                    responseMsg.ResetToOkStatus();
                    connectParams.AuthMethod = AuthenticationMethod.UsernameToken;
                    using (DeviceClientCcr deviceServiceWithWSSecurity = new DeviceClientCcr(dispatcherQueue, connectParams, serviceAddress, false))
                    {
                        yield return deviceServiceWithWSSecurity.GetNetworkInterfacesCcr(new GetNetworkInterfaces()).Choice(
                            result => { networkInterfaces = result; },
                            exception =>
                            {
                                // A refusal whose message mentions "Basic" is reported as
                                // ForbiddenAuthScheme rather than the generic Unauthorized.
                                if (exception.Message.Contains("Basic"))
                                {
                                    responseMsg.SetErrorInfo(StatusCode.ForbiddenAuthScheme, "Only supported scheme is Basic which is forbidden in onvif.");
                                }
                                else
                                {
                                    responseMsg.SetErrorInfo(StatusCode.Unauthorized, "Unable to authenticate to unit.");
                                }
                            }
                        );
                    }
                }
                else
                {
                    // Without credentials there is no retry, and this explicit error replaces
                    // whatever the first attempt recorded.
                    responseMsg.SetErrorInfo(StatusCode.Unauthorized, "Missing Username and/or Password.");
                }
            }

            returnNetworkInterfacesDelegate(networkInterfaces);
        }

        /// <summary>
        /// Uses a private ResponseMsg so failures here never change the connection result. If the
        /// unit returns no UTC time, connectParams.TimeDiff is left as it was.
        /// </summary>
        private static IEnumerator<ITask> SynchronizeTime(OnvifConnectParams connectParams, DeviceClientCcr deviceService)
        {
            if (deviceService == null)
            {
                yield break;
            }

            ResponseMsg responseMsg = new ResponseMsg();
            SystemDateTime unitOnvifSystemDateTime = null;

            yield return deviceService.GetSystemDateAndTimeCcr(new GetSystemDateAndTime()).Choice(
                result => { unitOnvifSystemDateTime = result?.SystemDateAndTime; },
                exception => { SoapFaultHelper.HandleServiceException(responseMsg, exception); }
            );

            if (unitOnvifSystemDateTime != null && unitOnvifSystemDateTime.UTCDateTime != null)
            {
                DateTime? unitUtcDateTime = ServiceHelper.ConvertOnvifDateTimeToSystemDateTime(unitOnvifSystemDateTime.UTCDateTime);
                // The offset is the unit's UTC minus local UTC, so a unit 30 seconds ahead gives
                // +30 s. A failed conversion gives zero.
                TimeSpan timeDiff = unitUtcDateTime.HasValue ? (unitUtcDateTime.Value - DateTime.UtcNow) : TimeSpan.Zero;
                connectParams.TimeDiff = timeDiff;
            }
        }

        /// <summary>
        /// Each overload first sets the default (0, false, 0.0) so the out value is always defined.
        /// It returns false when the key is absent; otherwise it returns the result of the pair's
        /// typed parse.
        /// </summary>
        public static bool GetValueFromPair(ParamValuePairContainer container, ParameterType key, out int value)
        {
            value = 0;
            ParamValuePair pair = container[key];
            if (pair == null)
            {
                return false;
            }
            return pair.TryGetIntValue(ref value);
        }

        public static bool GetValueFromPair(ParamValuePairContainer container, ParameterType key, out bool value)
        {
            value = false;
            ParamValuePair pair = container[key];
            if (pair == null)
            {
                return false;
            }
            return pair.TryGetBoolValue(ref value);
        }

        public static bool GetValueFromPair(ParamValuePairContainer container, ParameterType key, out double value)
        {
            value = 0.0;
            ParamValuePair pair = container[key];
            if (pair == null)
            {
                return false;
            }
            return pair.TryGetDoubleValue(ref value);
        }

        /// <summary>
        /// Digest maps to the variant that allows an undefined qop and Unknown maps to Anonymous.
        /// None, HttpBasic and any unlisted value map to Unspecified.
        /// </summary>
        public static AuthenticationScheme AuthenticationMethodToScheme(AuthenticationMethod method)
        {
            switch (method)
            {
                case AuthenticationMethod.HttpDigest:
                    return AuthenticationScheme.DigestAllowUndefinedQop;
                case AuthenticationMethod.UsernameToken:
                    return AuthenticationScheme.UsernameToken;
                case AuthenticationMethod.Unknown:
                    return AuthenticationScheme.Anonymous;
                case AuthenticationMethod.None:
                case AuthenticationMethod.HttpBasic:
                default:
                    return AuthenticationScheme.Unspecified;
            }
        }

        /// <summary>
        /// Any exception, from building the serializer or from deserializing, yields null. So does
        /// a root element of another type, through the as cast, so callers must check for null.
        /// </summary>
        public static void RetrieveObject<T>(string xml, out T onvifObject) where T : class
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(T));
                using (StringReader reader = new StringReader(xml))
                {
                    onvifObject = serializer.Deserialize(reader) as T;
                }
            }
            catch
            {
                onvifObject = null;
            }
        }

        public static void RetrieveObject<T>(string xml, out T onvifObject, string serviceNamespace) where T : class
        {
            // Before deserializing, every substring matching the ONVIF URI pattern is replaced
            // with serviceNamespace, schema namespaces included. Each match ends at the first
            // character that is not a letter, digit or slash, such as a closing quote.
            RetrieveObject(Regex.Replace(xml, "http://www.onvif.org/[a-zA-Z0-9/]+", serviceNamespace), out onvifObject);
        }

        #endregion

    }

}
