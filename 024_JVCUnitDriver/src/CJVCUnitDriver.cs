/*
 * Implements the JVC unit driver on top of AbstractUnitDriver. The constructor loads the unit
 * configuration XML from the driver assembly's folder and creates the HTTP page retriever. Connect
 * builds a "param" request asking the device for its MAC address and system model, then yields two
 * CCR tasks in order. The first task lets the retriever fill the internal response. The second
 * derives a unit GUID from the MAC address and hands it, with the model, to the base class.
 * Request-building failures are reported on responseMsg as UnitConnectionFailure, and no HTTP call
 * is made.
 */
using System;
using System.Collections.Generic;

using UnitDriverCommon;
using UnitDriverBase;

namespace JVCUnitDriver
{
    public class CJVCUnitDriver : AbstractUnitDriver
    {
        public CJVCUnitDriver()
        {
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "JVCUnitConfiguration.xml"));

            m_retriever = new JVCHttpPageRetriever();
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 3u;
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // The optional argument is ignored; every unit is built with the driver's shared COM
            // adapter and dispatcher queue.
            return new JVCUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        private JVCHttpPageRetriever m_retriever;
        public const string UnitDriverName = "JVC";
        
        public override string DriverName { get { return UnitDriverName; } }

        override public IEnumerator<Microsoft.Ccr.Core.ITask> Connect(System.Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            JVCHttpRequestMsg request = null;
            JVCHttpResponseMsg jvcInternalResponseMsg = null;

            try
            {
                request = new JVCHttpRequestMsg(connectParams, JVCRequestType.param);

                // Valueless pairs ask the device to report these values rather than set them.
                request.ParamValuePairList.Add(ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.BuildValueless(EJVCMsgParam.E_JVCMsg_param_network_interface_mac));
                request.ParamValuePairList.Add(ParamValuePairBuilder<EJVCMsgParam, JVCMsgParamValuePair>.BuildValueless(EJVCMsgParam.E_JVCMsg_param_system_model));

                jvcInternalResponseMsg = new JVCHttpResponseMsg();
            }
            catch (Exception exc)
            {
                // Connect ends here without yielding any task, so responseMsg carries the only
                // result.
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, exc.Message);
                yield break;
            }

            // The retriever writes the status into responseMsg and the parameter values into
            // jvcInternalResponseMsg, which the next task reads. The yield order is what makes the
            // fetch finish first.
            yield return (new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, jvcInternalResponseMsg)));

            yield return (new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, jvcInternalResponseMsg)));
        }

        IEnumerator<Microsoft.Ccr.Core.ITask> ProcessConnectResponse(System.Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg, JVCHttpResponseMsg jvcResponseMsg)
        {
            System.Guid generatedGuid = System.Guid.Empty;
            string model = "";

            System.Exception ex = null;
            try
            {
                // Exceptions from the lookups or GUID generation are only captured here. C#
                // forbids a yield return inside a try block that has a catch clause, so they are
                // handled after the block.
                generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(jvcResponseMsg.ParamValuePairList.Find(EJVCMsgParam.E_JVCMsg_param_network_interface_mac).Value);
                model = jvcResponseMsg.ParamValuePairList.Find(EJVCMsgParam.E_JVCMsg_param_system_model).Value;
            }
            catch (Exception exc)
            {
                ex = exc;
            }
 
            if (ex != null)
            {
                yield return (new SafeIterativeTask(() => HandleConnectException(ex, responseMsg)));
            }
            else if (responseMsg.IsOk())
            {
                // If the retrieval left responseMsg not OK, neither branch runs and the response
                // keeps the status the retriever set.
                yield return (new SafeIterativeTask(() => base.ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, model)));
            }
        }
    }
}
