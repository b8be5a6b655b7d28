/*
 * Drives one kind of networked unit over HTTP. The constructor loads unit configuration from an
 * XML file in the driver assembly's directory. Connect runs as a CCR iterator: it first sends a
 * List request for the MAC address, and only if that reply is OK does ProcessConnectResponse build
 * a unit GUID from the MAC address and pass control to the base class. Creating a unit registers
 * this driver with the shared event HTTP server. The server's callbacks then send events to the
 * matching unit and send errors back through the COM adapter.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriversInterfaces;
using UnitDriverCommon;

namespace SeldeTix
{
    public class CSeldeTix : AbstractUnitDriver, IEventCallBack
    {
        public const string UnitDriverName = "Evderel";

        private readonly EvderelHttpPageRetriever m_httpPageRetriever = new EvderelHttpPageRetriever();

        public CSeldeTix()
        {
            string assemblyPath = GetSpecificDriverAssemblyPath();
            // The path is built from the assembly directory, so the configuration file must sit
            // next to the driver assembly.
            LoadUnitsConfiguration(System.IO.Path.Combine(assemblyPath, "Sentry360UnitConfiguration.xml"));
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            // assembly base path is the GetCallingAssembly directory
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // This fixed value goes with the MAC address into GenerateGuidFromMacAddr, so changing
            // it changes the GUID inputs for every unit of this driver.
            const uint c_driverGuidDisambiguator = 50;
            return c_driverGuidDisambiguator;
        }

        public override string DriverName
        {
            get { return UnitDriverName; }
        }

        public override bool DriverCreatesCaps
        {
             get { return false; }
        }

        /// <summary>
        /// Each call registers the same "evderelevents" key with this driver as the handler before
        /// the unit is built.
        /// </summary>
        protected override AbstractUnit CreateUnit(ConnectParams connectParams, Object optionnal)
        {
            // connection to events
            EventHttpServer.Instance.AddEventHandler("evderelevents", this);

            // new unit creation
            return new EvderelUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // This object receives the parsed List reply, and ProcessConnectResponse later reads
            // the MAC address from it.
            EvderelHttpResponseMsg internalResponseMsg = new EvderelHttpResponseMsg();

            // initial page retrieval
            yield return new SafeIterativeTask(() => m_httpPageRetriever.SendRequestMsg(responseMsg, internalResponseMsg, delegate(out RequestMsg msg)
            {
                // The List action carries MacAddress with no value, which asks the unit to report
                // that parameter.
                msg = new EvderelHttpRequestMsg(connectParams, EvderelMsgAction.List);
                ((EvderelHttpRequestMsg)msg).ParamValueList.Add(ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.BuildValueless(EvderelMsgParam.MacAddress));
            }));

            // test driver specific errors
            if (responseMsg.IsOk())
            {
                // process driver specific
                yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, internalResponseMsg));
            }
        }

        private IEnumerator<ITask> ProcessConnectResponse(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
        {
            // The GUID and any exception are held in locals because C# does not allow a yield
            // return inside a try block that has a catch clause, so error handling runs after the
            // try.
            Guid generatedGuid = Guid.Empty;
            Exception exception = null;

            // generate GUID
            try
            {
                // Any exception from the cast, the parameter lookup or GUID generation is caught
                // and handled below instead of ending the iterator.
                generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(), ((EvderelHttpResponseMsg)internalResponseMsg).ParamValuePairList.Find(EvderelMsgParam.MacAddress).Value);
            }
            catch (Exception e)
            {
                exception = e;
            }

            // An exception takes precedence, and a successful GUID is used only if responseMsg is
            // still OK.
            if (exception != null)
            {
                // Error management
                yield return new SafeIterativeTask(() => HandleConnectException(exception, responseMsg));
            }
            else if (responseMsg.IsOk())
            {
                // process connected unit
                yield return new SafeIterativeTask(() => base.ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, null));
            }
        }

        public void OnInternalEvent(Guid unitGuid, string eventString, HttpListenerRequest eventRequest)
        {
            // If no unit is registered under this GUID, the event is dropped.
            EvderelUnit unit = (EvderelUnit)GetUnit(unitGuid);
            if (unit != null)
            {
                unit.ProcessEvent();
            }
        }
        public void OnInternalError(Guid unitGuid, ResponseParams responseParams)
        {
            // The error is passed to the COM adapter unchanged, together with the unit GUID.
            m_comAdapter.SendBackError(unitGuid, responseParams);
        }
    }
}
