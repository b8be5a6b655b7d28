/*
 * Connects the shared unit-driver framework to Cisco devices. The constructor loads unit
 * configuration from an XML file, and CreateUnit builds a CiscoUnit for each device. Connect runs
 * a login, a device-info request and a logout over HTTP through CiscoHelpers, keeping the device's
 * reply in one CiscoHttpResponseMsg. ProcessConnectResponse then turns the reported MAC address
 * into the unit GUID. It passes that GUID, with a fixed model string, to the base class's
 * ProcessConnectResponse overload.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriversInterfaces;
using UnitDriverCommon;
using CiscoUnitDriver.HttpPageRetriever;

namespace CiscoUnitDriver
{
    public class CCiscoUnitDriver : AbstractUnitDriver
    {
        public const string UnitDriverName = "Cisco";

        private readonly CiscoHttpPageRetriever m_retriever;

        public CCiscoUnitDriver()
        {
            // The file name is fixed, and its directory is whatever GetSpecificDriverAssemblyPath
            // returns, which here is the calling assembly's path.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "CiscoUnitConfiguration.xml"));
            m_retriever = new CiscoHttpPageRetriever();
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override UInt32 GetDriverGuidDisambiguator()
        {
            return 0x51;
        }

        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // optionnal is ignored. The unit gets the driver's m_comAdapter as its callbacks
            // object, shares the driver's dispatcher queue, and creates its own page retriever.
            return new CiscoUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // When the connection is refused, nothing is sent and ProcessConnectResponse is never
            // reached.
            if (RefuseUnsecureConnection(connectParams, responseMsg))
            {
                yield break;
            }

            string sessionID = string.Empty;
            CiscoHttpResponseMsg ciscoResponseMsg = new CiscoHttpResponseMsg();
            // Login sends action=login with the user name and password as a System request; the
            // reply, including any session ID, lands in ciscoResponseMsg.
            yield return new SafeIterativeTask(() => CiscoHelpers.SendMsgWithPrameterList(responseMsg, connectParams, m_retriever, CiscoRequestType.System, ciscoResponseMsg,
                (list) =>
                {
                    list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.LoginActionValue));
                    list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.UserName, connectParams.UserName));
                    list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Password, connectParams.Password));
                }));

            if (responseMsg.IsOk())
            {
                UpgradeAuthSchemeIfNeeded(AuthenticationScheme.Digest, connectParams, responseMsg);

                //Retrieve the session ID to be used if any.
                CiscoMsgParamValuePair sessionIDPair = ciscoResponseMsg.ParamValuePairList.Find(CiscoMsgParam.SessionID);
                if (null != sessionIDPair && !string.IsNullOrEmpty(sessionIDPair.Value))
                {
                    sessionID = sessionIDPair.Value;

                    // A fresh response object replaces the login reply, so ProcessConnectResponse
                    // reads the device-info pairs, where the MAC address must be, rather than the
                    // login pairs.
                    ciscoResponseMsg = new CiscoHttpResponseMsg();
                    yield return new SafeIterativeTask(() => CiscoHelpers.SendMsgWithPrameterList(responseMsg, connectParams, m_retriever, CiscoRequestType.DeviceBasicInfo, ciscoResponseMsg,
                        (list) =>
                        {
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.SessionID, sessionID));
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.GetActionValue));
                        }));

                    //No special handling needed for the response to logout.
                    yield return new SafeIterativeTask(() =>
                        CiscoHelpers.SendMsgWithPrameterList(new ResponseMsg(), connectParams, m_retriever, CiscoRequestType.System, null,
                        (list) =>
                        {
                            // The logout result goes into a throwaway ResponseMsg, so it cannot
                            // turn a successful connect into a failure.
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.SessionID, sessionID));
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.LogoutActionValue));
                        }));
                }
            }

            // Reached on every path past the security check, including a failed login or a reply
            // without a session ID, where ciscoResponseMsg still holds the login reply.
            yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, ciscoResponseMsg)); 
        }

        IEnumerator<ITask> ProcessConnectResponse(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg, CiscoHttpResponseMsg ciscoResponseMsg)
        {
            Guid generatedGuid = Guid.Empty;
            Exception ex = null;

            // The exception is kept in ex and handled after the try, because C# allows no yield
            // return inside a try block that has a catch clause. A reply without a MAC pair makes
            // this line throw.
            try
            {
                generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(ciscoResponseMsg.ParamValuePairList.Find(CiscoMsgParam.MacAddress).Value);
            }
            catch (Exception e)
            {
                ex = e;
            }
            // An exception takes precedence over responseMsg's status. With no exception and a
            // non-OK responseMsg, the method ends without further calls.
            if(ex != null)
            {
                yield return new SafeIterativeTask(() =>
                    HandleConnectException(ex, responseMsg));
            }
            else if (responseMsg.IsOk())
            {
                // The base overload receives the MAC-derived GUID and a fixed model name; the last
                // argument is null.
                yield return new SafeIterativeTask(() =>
                    ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, "4500 Series H264", null));
            }
        }
    }
}
