/*
 * Connects to a unit over HTTP and derives the unit's GUID from its MAC address. The constructor
 * loads the unit configuration from an XML file next to the driver assembly, and CreateUnit builds
 * units that share the driver's COM adapter and dispatcher queue. Connect is a CCR iterator: it
 * asks the unit for its eth0 MAC, turns the MAC into a GUID, and hands the result to
 * ProcessConnectResponse.
 */
using System;
using System.Collections.Generic;
using DalraVan.HttpPageRetriever;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace DalraVan
{
    public class DalraVan : AbstractUnitDriver
    {
        public const string UnitDriverName = "Quaretia";
        /// <summary>
        /// One retriever instance serves every Connect call on this driver.
        /// </summary>
        private readonly QuaretiaHttpPageRetriever m_pageRetriever = new QuaretiaHttpPageRetriever();

        public DalraVan()
        {
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "QuaretiaUnitConfiguration.xml"));
        }

        protected override String GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // Passed along with the MAC address to GenerateGuidFromMacAddr in Connect.
            return 120;
        }

        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        public override bool DriverCreatesCaps
        {
            get { return false; }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            return new QuaretiaUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var internalRespMsg = new QuaretiaHttpResponseMsg();
            // Requests the Network.eth0.mac group, and the reply is then read back under
            // QuaretiaMsgParam.MacAddress.
            var paramsList = new QuaretiaValuePairList
            {
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Action, "list"),
                ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Group, "Network.eth0.mac")
            };
            var reqMsg = new QuaretiaHttpRequestMsg(connectParams, QuaretiaMsgAction.GetParams, paramsList);
            // Yielding suspends Connect until the page retrieval task finishes, so responseMsg and
            // internalRespMsg are filled before they are read below.
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(reqMsg, responseMsg, internalRespMsg));

            // Stays Guid.Empty when the request fails, the MAC is absent or the MAC cannot be
            // parsed.
            var generatedGuid = Guid.Empty;

            if (responseMsg.IsOk())
            {
                if (internalRespMsg.ParamsList.Contains(QuaretiaMsgParam.MacAddress))
                {
                    try
                    {
                        generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(), internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.MacAddress));
                    }
                    catch (Exception)
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Couldn't parse MacAddress returned from unit.");
                    }
                }
                else
                {
                    responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "MacAddress is missing.");
                }
            }

            // Runs on both success and error paths, so ProcessConnectResponse receives the status
            // held in responseMsg together with whatever GUID was produced.
            yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, null));
        }
    }
}
