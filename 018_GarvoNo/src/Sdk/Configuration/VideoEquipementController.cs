/*
 * Collects unit information as soon as the control connection on port 4001 opens. It sends the
 * system-info, video-port-stats and network-adapter commands in that order and stores each text
 * reply in its property. It stops sending once the shared responseMsg reports a failure.
 */
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;

namespace GarvoNo.Sdk.Configuration
{
    internal sealed class VideoEquipementController : ControllerBase
    {
        public string SystemInfo { get; private set; }

        public string VideoPortStats { get; private set; }

        public string NetworkAdapterInfos { get; private set; }

        public VideoEquipementController(DispatcherQueue dispatcherQueue)
            : base("VideoEquipementController", 4001, dispatcherQueue)
        {
        }

        protected override IEnumerator<ITask> OnConnected(ResponseMsg responseMsg)
        {
            FireOnDebugInfo("Getting unit system info...");
            yield return new SafeIterativeTask(() =>
                ProtocolClient.SendReceiveCommand(Protocol.GetSystemInfosCommand, s => SystemInfo = s, responseMsg));

            // Each step reads responseMsg as the previous exchange left it, so one failure leaves
            // the later properties null.
            if (responseMsg.IsOk())
            {
                FireOnDebugInfo("Getting video ports info...");
                yield return new SafeIterativeTask(() =>
                    ProtocolClient.SendReceiveCommand(Protocol.ReadVideoPortsStatsCommand, s => VideoPortStats = s, responseMsg));
            }

            if (responseMsg.IsOk())
            {
                FireOnDebugInfo("Getting network adapter info...");
                yield return new SafeIterativeTask(() =>
                    ProtocolClient.SendReceiveCommand(Protocol.NetworkAdapterInfosCommand, s => NetworkAdapterInfos = s, responseMsg));
            }

            // Logged whatever the outcome of the three exchanges.
            FireOnDebugInfo("Connection completed.");
        }
    }
}
