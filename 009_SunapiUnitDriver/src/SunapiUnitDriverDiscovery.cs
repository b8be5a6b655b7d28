/*
 * Exposes Sunapi device discovery to the host. A binary discovery client does the scanning, and
 * its DeviceFound and DiscoveryCompleted events are forwarded through m_comAdapter as discovery
 * events. Start and stop commands go to that client, while a reboot command is sent over HTTP as a
 * restart request to the System Power page. The event handlers are attached in the constructor and
 * detached on dispose, after discovery has stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiUnitDriver
{
    public class SunapiUnitDriverDiscovery : AbstractUnitDriverDiscovery
    {
        readonly SunapiUnitDriverBinaryDiscovery m_binaryDiscoveryClient;
        readonly HttpPageRetriever m_httpPageRetriever;
        private bool m_disposed;
        
        public SunapiUnitDriverDiscovery()
        {
            m_binaryDiscoveryClient = new SunapiUnitDriverBinaryDiscovery();
            m_binaryDiscoveryClient.DeviceFound += OnDeviceFound;
            m_binaryDiscoveryClient.DiscoveryCompleted += OnDiscoveryCompleted;

            // Typed as the base HttpPageRetriever. Only RebootUnit uses it.
            m_httpPageRetriever = new SunapiHttpPageRetriever();
        }

        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_binaryDiscoveryClient != null)
                    {
                        // Discovery is stopped before the handlers are detached and the client
                        // disposed, so no event arrives on a half-torn-down object.
                        m_binaryDiscoveryClient.StopDiscovery();
                        m_binaryDiscoveryClient.DeviceFound -= OnDeviceFound;
                        m_binaryDiscoveryClient.DiscoveryCompleted -= OnDiscoveryCompleted;
                        m_binaryDiscoveryClient.Dispose();
                    }
                }
            }
            m_disposed = true;
        }

        public override string DiscoveryName => "SunapiDiscovery";

        public override void SetDiscoverySpecificConfig(SetConfigParams configParams)
        {
            // DeviceDiscoverIpAddress, when given, replaces the scan address read from the file.
            m_binaryDiscoveryClient.ScanAddress = configParams?.Params.GetValue(ParameterType.DeviceDiscoverIpAddress) ?? m_binaryDiscoveryClient.ScanAddress;
        }

        public override void GetDiscoveryCaps(out OnDiscoveryGetCaps caps)
        {
            caps = new OnDiscoveryGetCaps();
            caps.Params.Add(new ParamValuePair(ParameterType.SupportsChangeDeviceIpAddress, true));
        }
     
        public override IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg)
        {
            // A null command returns without touching the status. Command types not listed below
            // still fall through to OK.
            if (command != null)
            {
                switch (command.DiscoveryCommandType)
                {
                    case DiscoveryCommandType.StartDiscovery:
                        m_binaryDiscoveryClient.StartDiscovery();
                        break;

                    case DiscoveryCommandType.StopDiscovery:
                        m_binaryDiscoveryClient.StopDiscovery();
                        break;

                    case DiscoveryCommandType.RebootUnit:
                        // The status is captured before the reboot request so that any change the
                        // request makes can be detected.
                        var statusBeforeReboot = responseMsg.ResponseParams.StatusCode;
                        yield return new SafeIterativeTask(() => RebootUnit(command, responseMsg));
                        // Keep any status recorded by the request
                        if (responseMsg.ResponseParams.StatusCode != statusBeforeReboot)
                        {
                            // Leaving here keeps the status recorded by the reboot request instead
                            // of overwriting it with OK below.
                            yield break;
                        }
                        break;
                }
                // Everything went fine
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
        }

        /// <summary>
        /// Accepts any configuration without reading it and reports success.
        /// </summary>
        public override IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg)
        {
            // Everything went fine
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }

        private void OnDeviceFound(OnDiscoveryEvent e)
        {
            // Found devices are forwarded under the entity GUID that the discovery client set on
            // the event.
            m_comAdapter.SendBackDiscoveryEvent(e.EntityGuid, e);
        }

        private void OnDiscoveryCompleted()
        {
            var @event = new OnDiscoveryEvent
            {
                DiscoveryEventType = DiscoveryEventType.DiscoveryCompleted,
            };

            // Completion is not tied to one unit, so it is sent with Guid.Empty.
            m_comAdapter.SendBackDiscoveryEvent(Guid.Empty, @event);
        }

        private IEnumerator<ITask> RebootUnit(DiscoveryCommand command, ResponseMsg responseMsg)
        {
            var parameters = new SunapiValuePairList();
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>
                .Build(SunapiMsgParam.Mode, "Restart"));
            // Connection details come from the command's own parameters. The request sends
            // Mode=Restart as a Control action to the System Power page.
            var requestMsg = new SunapiCgiRequestMsg(GetConnectParams(command.Params), SunapiMsgCgi.System, SunapiMsgSubmenu.Power, SunapiMsgAction.Control, parameters);
            
            var internalResponseMsg = new SunapiHttpResponseMsg();     
            // Any status the retriever writes into responseMsg is what SendDiscoveryCommand
            // compares against its saved value.
            yield return new SafeIterativeTask(() => m_httpPageRetriever.
                GetWebPage(requestMsg, responseMsg, internalResponseMsg));
        }
    }
}
