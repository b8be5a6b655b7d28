/*
 * Implements the Sunapi unit driver. It reads driver and unit configuration files from the
 * assembly's directory, widens the process HTTP connection limit, and probes a device by fetching
 * its system device-info page. Connect derives a unit GUID from the reported MAC address and
 * parses the reported device type, then passes both to ProcessConnectResponse. CreateUnit turns an
 * NVR type into a SunapiNvrUnit that shares the driver's event manager, which is only built in
 * Init.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using SunapiCommon;
using SunapiCommon.Http;

namespace SunapiUnitDriver
{
    public class SunapiUnitDriver : AbstractUnitDriver
    {
        private readonly SunapiHttpPageRetriever m_httpPageRetriever;
        private SunapiEventManager m_eventManager;
        private readonly SunapiDriverConfiguration m_driverConfig;
        private bool m_disposed;

        public SunapiUnitDriver(SunapiHttpPageRetriever pageRetriever = null)
        {
            // m_driverConfig is filled through the out parameter, which is how the readonly field
            // gets assigned in the constructor.
            LoadDriverConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SunapiDriverConfiguration.xml"), out m_driverConfig);
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SunapiUnitConfiguration.xml"));

            
            // The limit is process-wide and only ever raised: with a configured 10 and a current 2
            // it becomes 10, while a configured 1 leaves it at 2.
            if (m_driverConfig.SystemNetServicePointManagerDefaultConnectionLimit > System.Net.ServicePointManager.DefaultConnectionLimit)
            {
                System.Net.ServicePointManager.DefaultConnectionLimit =
                    m_driverConfig.SystemNetServicePointManagerDefaultConnectionLimit;
            }
            

            m_httpPageRetriever = pageRetriever ?? new SunapiHttpPageRetriever();
        }

        public override void Init(IUnitDriverCallbacks comAdapter, DispatcherQueue dispatcherQueue)
        {
            base.Init(comAdapter, dispatcherQueue);
            // Built after base.Init rather than in the constructor, because it is handed
            // m_comAdapter, the callbacks supplied through Init.
            m_eventManager = new SunapiEventManager(m_comAdapter, UnitDriverName, m_driverConfig.EventManagerInterval, m_driverConfig.EventManagerGraceDelay);
        }

        protected override void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_eventManager.Dispose();
                }

                m_disposed = true;
            }
            base.Dispose(disposing);
        }

        public override bool DriverCreatesCaps => false;

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // Connect passes this value to GenerateGuidFromMacAddr, so changing it changes the
            // input for every MAC-derived unit GUID.
            const uint sunapi = 0x82;
            return sunapi;
        }

        public override string DriverName => UnitDriverName;

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // The cast throws if the optional argument is null or not a DeviceType.
            DeviceType modelType = (DeviceType)optionnal;
            
            switch (modelType)
            {
                case DeviceType.NVR:
                    // Only NVR devices get a unit, and the model name is written into
                    // connectParams before the unit is built. Every other type returns null.
                    connectParams.ModelName = "SRM-872";
                    return new SunapiNvrUnit(connectParams, m_comAdapter, m_dispatcherQueue, m_eventManager);
            }

            return null;
        }

        public const string UnitDriverName = "Sunapi";

       

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            DebugTrace.Info(UnitDriverName, unitGuid, "SunapiUnitDriver::Connect: Enter.");
            var requestMsg = new SunapiCgiRequestMsg(connectParams, SunapiMsgCgi.System, SunapiMsgSubmenu.DeviceInfo,
                SunapiMsgAction.View, null);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            // The retriever writes the status into responseMsg and the parsed parameters into
            // internalResponseMsg, which the code below reads.
            yield return new SafeIterativeTask(() => m_httpPageRetriever.
                GetWebPage(requestMsg, responseMsg, internalResponseMsg));
                
            // Process the result if we have a response.
            Exception intException = null;
            Guid generatedGuid = Guid.Empty;
            string deviceTypeStr = string.Empty;
            DeviceType deviceType = default(DeviceType);
            // The exception is only stored here because C# forbids yield return inside a try block
            // that has a catch clause. The handling task is yielded afterwards.
            try
            {
                if (responseMsg.IsOk())
                {
                    // We need a unique ID for this device
                    var macAddr = internalResponseMsg.Params.GetValue(SunapiMsgParam.MacAddress);
                    if (!string.IsNullOrEmpty(macAddr))
                    {
                        generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(), macAddr);
                    }
                    else
                    {
                        responseMsg.SetErrorInfo(StatusCode.InvalidResponseFromUnit,
                            "Connected to a device but no MAC address returned.");
                    }

                    deviceTypeStr = internalResponseMsg.Params.GetValue(SunapiMsgParam.DeviceType);

                    // Upper-casing makes the match case-insensitive: "nvr" becomes "NVR" and
                    // parses to DeviceType.NVR. An empty or unmatched value leaves deviceType at
                    // its default.
                    if (string.IsNullOrEmpty(deviceTypeStr) || !Enum.TryParse(deviceTypeStr.ToUpperInvariant(), out deviceType))
                    {
                        responseMsg.SetErrorInfo(StatusCode.UnitModelNotSupported,
                            $"Device type returned by unit is unknown: '{deviceTypeStr}'");
                    }
                }
            }
            catch (Exception e)
            {
                intException = e;
            }

            // When responseMsg was not OK the parsing is skipped, so ProcessConnectResponse
            // receives Guid.Empty and the default device type along with the error status.
            if (intException != null)
            {
                // Handle the exception
                yield return new SafeIterativeTask(() => HandleConnectException(intException, responseMsg));
            }
            else
            {
                // Handle the result, even if it's an error.
                yield return new SafeIterativeTask(() =>
                    ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, deviceType));
            }

            DebugTrace.Info(UnitDriverName, unitGuid, "SunapiUnitDriver::Connect: Exit.");
            
        }
    }
}
