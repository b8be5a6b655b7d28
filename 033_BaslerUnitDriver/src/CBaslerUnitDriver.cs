/*
 * Driver for Basler units that creates BaslerUnit objects, connects to a unit over HTTP and routes
 * HTTP events and errors back to units. Connect is a CCR iterator. It first reads the model and
 * MAC and derives the unit guid from the MAC. It then registers the connection, selects stream 0
 * and reads the encoder type. Last, it sets the unit's model type and product name. Events arrive
 * through the shared EventHttpServer under the "baslerevents" key, and this driver forwards them
 * to the unit named by guid.
 */
using System;
using UnitDriverBase;
using System.Net;
using Microsoft.Ccr.Core;
using UnitDriverCommon;
using System.Collections.Generic;

namespace BaslerUnitDriver
{
    public class CBaslerUnitDriver : AbstractUnitDriver, IEventCallBack
    {
        public const string UnitDriverName = "Basler";
        
        private readonly BaslerHttpPageRetriever m_retriever = new BaslerHttpPageRetriever();

        public CBaslerUnitDriver()
        {
            // The unit configuration file is looked up in the folder of the calling assembly.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "BaslerUnitConfiguration.xml"));
        }

        #region AbstractUnitDriver implementation

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override UInt32 GetDriverGuidDisambiguator()
        {
            return 5;
        }

        public override string DriverName => UnitDriverName;

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // Runs on each unit creation and registers this driver under the same "baslerevents"
            // key, so the event server calls OnInternalEvent for these units.
            EventHttpServer.Instance.AddEventHandler("baslerevents", this);
            return new BaslerUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var internalResponseMsg = new BaslerHttpResponseMsg();
            // First request: reads the model and MAC in one HTTP call; later steps read both
            // values from internalResponseMsg.
            yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg,
                            (out RequestMsg msg) =>
                            {
                                msg = new BaslerParamHttpRequestMsg(connectParams);
                                ((BaslerParamHttpRequestMsg) msg).ValuePairList.Add(
                                    BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_system_model,
                                        EBaslerMsgAction.GetValue));
                                ((BaslerParamHttpRequestMsg) msg).ValuePairList.Add(
                                    BaslerParamValuePairBuilder.BuildValueless(EBaslerMsgParam.E_BaslerMsg_system_mac, 
                                        EBaslerMsgAction.GetValue));
                            }));

            // Stays Guid.Empty when the request failed, so no unit guid is derived.
            var responseGuid = Guid.Empty;
            Exception exception = null;
            // A yield return may not sit inside a try block that has a catch, so failures are
            // stored in exception and handled after the last step.
            try
            {
                if (responseMsg.IsOk())
                {
                    // If the MAC pair is missing, this throws, and the exception is caught below.
                    var macAddr = internalResponseMsg.ValuePairList.Find(EBaslerMsgParam.E_BaslerMsg_system_mac).Value;
                    responseGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(macAddr);
                }
            }
            catch (Exception e) { exception = e; }

            
            if (exception == null && responseMsg.IsOk())
            {
                // Runs only when the MAC was read and turned into a guid, which is then passed on
                // as the unit's guid.
                yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, responseGuid, "BIP", null));
            }
            
            if (exception == null && responseMsg.IsOk())
            {
                // Second request: sets the stream selector to 0 and reads the encoder type back.
                yield return new SafeIterativeTask(() => m_retriever.SendRequestMsg(responseMsg, internalResponseMsg, 
                                                                (out RequestMsg msg) =>
                                                                {
                                                                    msg = new BaslerParamHttpRequestMsg(connectParams);

                                                                    ((BaslerParamHttpRequestMsg) msg).ValuePairList.Add(
                                                                        BaslerParamValuePairBuilder.Build(
                                                                            EBaslerMsgParam.E_BaslerMsg_stream_selector, 
                                                                            EBaslerMsgAction.SetValue, 0));

                                                                    ((BaslerParamHttpRequestMsg) msg).ValuePairList.Add(
                                                                        BaslerParamValuePairBuilder.BuildValueless(
                                                                            EBaslerMsgParam.E_BaslerMsg_stream_encoder_type,
                                                                            EBaslerMsgAction.GetValue));
                                                                }));

                // A failure here does not end Connect: it waits 5000 ms, resets the status to OK
                // and still goes on to set the model.
                if (!responseMsg.IsOk())
                {
                    yield return CcrHelpers.CcrWait(5000, m_dispatcherQueue);
                    responseMsg.ResetToOkStatus();
                }

                try
                {
                    // The unit is looked up by the MAC-derived guid from the first step, not by
                    // unitGuid.
                    BaslerUnit unit = (BaslerUnit) GetUnit(responseGuid);
                    var model = internalResponseMsg.ValuePairList.Find(EBaslerMsgParam.E_BaslerMsg_system_model).Value;
                    // Any model string without "BIP-" (case-insensitive) is treated as BIP2,
                    // including unexpected ones.
                    unit.UnitModel =  model.ToUpper().Contains("BIP-")
                        ? BaslerUnit.ModelType.BIP
                        : BaslerUnit.ModelType.BIP2;
                    
                    // The raw model string also becomes the ProductName capability value.
                    unit.Caps.Params.GetPairOfType(ParameterType.ProductName).Value = model;
                }
                catch(Exception e) { exception = e; }
            }
            
            // Any exception from either try block is handled here, after all requests have been
            // sent.
            if(exception != null)
            {
                yield return new SafeIterativeTask(() => HandleConnectException(exception, responseMsg));
                yield break;
            }
            
        }
        #endregion


        #region IEventCallBack implementation

        public void OnInternalEvent(Guid unitGuid, string eventString, HttpListenerRequest eventRequest)
        {
            // An unknown guid gives null, and the event is dropped.
            var unit = (BaslerUnit)GetUnit(unitGuid);
            unit?.ProcessEvent(eventRequest);
        }

        public void OnInternalError(Guid unitGuid, ResponseParams responseParams)
        {
            // Errors are not passed to the unit; they go straight back through the COM adapter.
            m_comAdapter.SendBackError(unitGuid, responseParams);
        }
        #endregion
    }
}
