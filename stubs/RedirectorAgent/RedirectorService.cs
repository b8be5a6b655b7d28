// Stand-in for the redirector agent (assembly Lantedor.StreamManagement.Agent), the service the Media
// Router role (053) creates on each server it routes streams through. The real agent relays RTP
// between RTSP peers; this one has no media: it keeps the outputs and limits the role gives it and
// reports them in the status XML the role reads, so that the role's own choice of server, route
// and output is what a run shows. Written from 053's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.ServiceModel.Publishing;
using Lantedor.StreamManagement.Agent.Configuration;
using Lantedor.StreamManagement.Agent.Interface;
using Lantedor.StreamManagement.StreamingStatus;

namespace Lantedor.StreamManagement.Agent
{
    public class RedirectorService : LantedorService, IRedirectorService
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, StreamInputList> m_outputs = new Dictionary<string, StreamInputList>(StringComparer.OrdinalIgnoreCase);
        private StreamFilterAgentConfig m_config;

        public Task InitializeAsync(StreamFilterAgentConfig config)
        {
            if (config == null)
                throw new ArgumentNullException(nameof(config));
            lock (m_lock)
            {
                m_config = config;
                foreach (var output in config.Outputs)
                    m_outputs[output.Key] = output.Value;
            }
            ServiceLogger.TraceInformation("Redirector {0} redirects {1} output(s): {2}", ServiceId, m_outputs.Count, string.Join(", ", config.Outputs.Keys));
            return Task.FromResult(true);
        }

        public Task<string> GetXmlStatusAsync()
        {
            var status = new AgentStatus();
            lock (m_lock)
            {
                foreach (var output in m_outputs)
                {
                    var input = output.Value.FirstOrDefault();
                    var redirector = new RedirectorStatus
                    {
                        LantedorServiceId = ServiceId,
                        MachineName = Environment.MachineName,
                        RtspPort = m_config == null ? -1 : m_config.RtspPort,
                        RtpPort = m_config == null ? 0 : m_config.RtpPort,
                        ThreadStatus = "OK",
                    };
                    redirector.StreamInputStatus.Uri = input == null ? null : input.Uri;
                    redirector.StreamInputStatus.StreamCount = input == null ? 0 : 1;
                    redirector.StreamInputStatus.NetworkInputStatus.NetworkTransport = input == null ? default(Sentinel.Common.Config.Enumerations.NetworkTransports) : input.Transport;
                    redirector.StreamInputStatus.NetworkInputStatus.Session = output.Key;
                    if (m_config != null)
                    {
                        redirector.IsCommonBandwidthLimit = m_config.IsCommonBandwidthLimit;
                        redirector.LiveBandwidthHardLimit = m_config.LiveBandwidthHardLimit;
                        redirector.PlaybackBandwidthHardLimit = m_config.PlaybackBandwidthHardLimit;
                    }
                    status.Redirectors.Add(redirector);
                }
            }
            return Task.FromResult(status.ToString());
        }

        public Task UpdateLimitsAsync(int maximumLiveOutput, int maximumPlaybackOutput, bool isCommonBandwidthLimit,
            decimal liveBandwidthSoftLimit, decimal liveBandwidthHardLimit, decimal playbackBandwidthSoftLimit, decimal playbackBandwidthHardLimit)
        {
            lock (m_lock)
            {
                if (m_config == null)
                    m_config = new StreamFilterAgentConfig();
                m_config.MaximumLiveOutput = maximumLiveOutput;
                m_config.MaximumPlaybackOutput = maximumPlaybackOutput;
                m_config.IsCommonBandwidthLimit = isCommonBandwidthLimit;
                m_config.LiveBandwidthSoftLimit = liveBandwidthSoftLimit;
                m_config.LiveBandwidthHardLimit = liveBandwidthHardLimit;
                m_config.PlaybackBandwidthSoftLimit = playbackBandwidthSoftLimit;
                m_config.PlaybackBandwidthHardLimit = playbackBandwidthHardLimit;
            }
            return Task.FromResult(true);
        }
    }
}
