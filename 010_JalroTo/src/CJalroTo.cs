/*
 * Unit driver that splits on model name. C-20e and C-23e connect through MxIP over UDP, using a
 * manager created once per control port and shared by all units on that port. Every other model
 * connects by fetching an HTTP ping page. For MxIP models, Connect asks for the MAC address and
 * then the model name, checks the model, and derives the unit GUID from the MAC. For other models,
 * the GUID comes from IP and port once the page check passes. CreateUnit picks the matching unit
 * class and also sets the DriverCreatesCaps flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using JalroTo.Messages;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using MPEGTSDepacketizer;

namespace JalroTo
{
    public class CJalroTo : AbstractUnitDriver
    {
        /// <summary>
        /// Used both as the trace source and as the value of DriverName.
        /// </summary>
        public const string UnitDriverName = "Siqura";
        private const string MODELNAME_C23 = "C-23e";
        private const string MODELNAME_C20 = "C-20e";
        /// <summary>
        /// Keyed by remote control port, so units reached on the same port share one manager and
        /// its receive loop. The shown code never removes entries.
        /// </summary>
        private readonly Dictionary<int, BratetraDalvofenMxIpManager> m_mxIpManagerDict = new Dictionary<int, BratetraDalvofenMxIpManager>();
        private bool m_driverCreatesCaps = true;
        private readonly object m_mxIpManagerLock = new object();

        public CJalroTo()
        {
            // The units configuration is read from an XML file beside the assembly when the driver
            // is constructed.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetCallingAssemblyPath(), "BratetraDalvofenUnitConfiguration.xml"));
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // Passed to GenerateGuidFromIpAddrAndPort in ProcessConnectResponse when building
            // GUIDs for HTTP-connected units.
            return 2;
        }

        private BratetraDalvofenMxIpManager GetMxIpManager(ConnectParams connectParams)
        {
            int remotePort = (int)connectParams.ControlPort;
            BratetraDalvofenMxIpManager mxIpManager;
            lock (m_mxIpManagerLock)
            {
                // Lookup, creation, start and insert all happen under the lock. Two concurrent
                // connects on one port therefore get one manager, started only once.
                if (!m_mxIpManagerDict.TryGetValue(remotePort, out mxIpManager))
                {
                    mxIpManager = new BratetraDalvofenMxIpManager(remotePort, m_dispatcherQueue);
                    mxIpManager.StartReceiving();
                    m_mxIpManagerDict.Add(remotePort, mxIpManager);
                }
            }

            return mxIpManager;
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, Object optionnal)
        {
            // The flag is reset on every call, so DriverCreatesCaps reflects only the most
            // recently created unit: false for C-20e or C-23e, true otherwise.
            m_driverCreatesCaps = true;
            if (IsMPEG2Model(connectParams.ModelName))
            {
                m_driverCreatesCaps = false;
                var mxIpManager = GetMxIpManager(connectParams);

                // IsMPEG2Model has already matched one of these two exact names, so one of the two
                // branches always returns.
                if (connectParams.ModelName.Equals(MODELNAME_C23))
                {
                    // ref passes the local variable; the unit receives the same shared manager
                    // held in the dictionary.
                    return new BratetraDalvofenMpeg2UnitC23(connectParams, m_comAdapter, m_dispatcherQueue, ref mxIpManager);
                }
                if (connectParams.ModelName.Equals(MODELNAME_C20))
                {
                    return new BratetraDalvofenMpeg2UnitC20(connectParams, m_comAdapter, m_dispatcherQueue, ref mxIpManager);
                }
            }

            return new BratetraDalvofenUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        /// <summary>
        /// Gathers the answers to the two MxIP get requests made by Connect. Replies are matched on
        /// their Group and Var bytes. The MAC reply fills the GUID and the model-name reply fills
        /// ModelName; other replies are ignored.
        /// </summary>
        internal class BratetraDalvofenMpeg2UnitInfoRetriever : IBratetraDalvofenMxIpUnitCallback
        {
            private Guid m_unitGuid;
            public Guid GetUnitGuid() { return m_unitGuid; }
            public string ModelName { get; private set; }

            public IEnumerator<ITask> OnReceiveMxIpMessage(BratetraDalvofenMxIpResponseMsg msg)
            {

                var group = (BratetraDalvofenMessageHelper.MsgGroup) msg.Group;
                var var = (BratetraDalvofenMessageHelper.MsgVar) msg.Var;

                if (group == BratetraDalvofenMessageHelper.MsgGroup.Info)
                {
                    if (var == BratetraDalvofenMessageHelper.MsgVar.ModelName)
                    {
                        ModelName = msg.Data;
                    }
                }
                else if (group == BratetraDalvofenMessageHelper.MsgGroup.MacAddress)
                {
                    if (var == BratetraDalvofenMessageHelper.MsgVar.MacAddress)
                    {
                        // The MAC text from the reply payload becomes the unit GUID. Without this
                        // reply the GUID stays Guid.Empty.
                        m_unitGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(msg.Data);
                    }
                }
                yield break;
            }
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            if (IsMPEG2Model(connectParams.ModelName))
            {
                var unitInfoRetriever = new BratetraDalvofenMpeg2UnitInfoRetriever();
                var mxIpManager = GetMxIpManager(connectParams);

                // The MAC is requested first, then the model name. Each task completes before the
                // next starts, and both replies go to the same retriever.
                yield return new SafeIterativeTask(
                    () => mxIpManager.SendMxIpGetMessage(connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.MacAddress, (byte)BratetraDalvofenMessageHelper.MsgVar.MacAddress, unitInfoRetriever)
                );
                yield return new SafeIterativeTask(
                    () => mxIpManager.SendMxIpGetMessage(connectParams, (byte)BratetraDalvofenMessageHelper.MsgGroup.Info, (byte)BratetraDalvofenMessageHelper.MsgVar.ModelName, unitInfoRetriever)
                );

                var generatedGuid = unitInfoRetriever.GetUnitGuid();

                //check model name
                string modelName = unitInfoRetriever.ModelName?.Replace(" " , "");
                // A null model name, meaning no reply arrived, also fails this check.
                if (!(modelName != null && modelName.StartsWith(connectParams.ModelName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    DebugTrace.Warning(UnitDriverName, System.Guid.Empty, "Modelname " + modelName + " does not match " + connectParams.ModelName);
                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnitModelNotSupported, "Error wrong model");
                    yield break;
                }

                // No MAC reply leaves an empty GUID; connect then ends without processing and
                // reports an error.
                if (generatedGuid.Equals(Guid.Empty))
                {
                    DebugTrace.Warning(UnitDriverName, System.Guid.Empty, "No MAC address received for " + connectParams.ModelName);
                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnitConnectionFailure, "Error no MAC address received");
                    yield break;
                }

                // The five-argument overload receives the MAC-derived GUID and the configured
                // model name.
                yield return new SafeIterativeTask(
                    () => ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName)
                );
            }
            else
            {
                //This connection mode is used for the MPEG-4 units
                BratetraDalvofenHttpPageRetriever retriever;
                // Declared before the try because yield return cannot sit in a try block that has
                // a catch.
                RequestMsg httpRequestMsg;
                try
                {
                    retriever = new BratetraDalvofenHttpPageRetriever();

                    //get Url with credentials
                    var urlWithCreds = GetUnitCapabilitiesConfiguration(connectParams.ModelName).Configuration.InternalCapabilities.GetPairOfType(ParameterType.MxIpPingCmd);

                    httpRequestMsg = new SimpleHttpRequestMsg(connectParams, urlWithCreds.Value);
                }
                catch (Exception e)
                {
                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnitError, e.Message);
                    yield break;
                }

                //Use Siqura method to ping using MXIP
                yield return new SafeIterativeTask(
                    () => retriever.GetWebPage(httpRequestMsg, responseMsg)
                );

                yield return new SafeIterativeTask(
                    () => ProcessConnectResponse(unitGuid, connectParams, responseMsg)
                );
            }
        }

        /// <summary>
        /// Builds the GUID from IP, control port and disambiguator 2. A failure is captured and
        /// handled outside the try, again because yield return cannot appear there. If there is no
        /// exception and the status is not OK, nothing further is done.
        /// </summary>
        private IEnumerator<ITask> ProcessConnectResponse(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            var generatedGuid = Guid.Empty;
            Exception exception = null;
            try
            {
                generatedGuid =
                    CommonGuidHelpers.GenerateGuidFromIpAddrAndPort(
                        GetDriverGuidDisambiguator(),
                        connectParams.IPv4Obj, 
                        connectParams.ControlPort);
            }
            catch (Exception e)
            {
                exception = e;
            }

            if (exception != null)
            {
                yield return new SafeIterativeTask(
                    () => HandleConnectException(exception, responseMsg)
                );
            }
            else if (responseMsg.IsOk())
            {
                yield return new SafeIterativeTask(
                    () =>
                        ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid,
                            connectParams.ModelName)
                );
            }

        }

        /// <summary>
        /// Reports the value set by the latest CreateUnit call.
        /// </summary>
        public override bool DriverCreatesCaps { get { return m_driverCreatesCaps; } }
        public override string DriverName { get { return UnitDriverName; } }

        /// <summary>
        /// Exact, case-sensitive comparison; a null model name throws NullReferenceException.
        /// </summary>
        private static bool IsMPEG2Model(String modelName)
        {
            return modelName.Equals(MODELNAME_C20) || modelName.Equals(MODELNAME_C23);
        }
    }
}
