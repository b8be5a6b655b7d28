/*
 * Tests TCP reachability from the sending side. Start creates one TcpClient per link configuration
 * and runs a timer that fires every WaitInterval, trying to connect each client to its link's
 * destination. The retries end when any connection succeeds, Stop has been called, the retry count
 * is reached or TimeOut has elapsed. Success is only logged and flagged, and no result event is
 * raised here. Initialize must run before Start, and the same two-minute one-shot auto-destroy
 * timer applies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    public class TcpSenderService : LantedorService, ITcpSenderService
    {
        private Timer m_autoDestroyTimer;

        private int m_autoDestroyTimerValue = 2 * 60 * 1000; // two minutes

        private List<LinkConfiguration> m_linkConfigurations;

        /// <summary>
        /// Stop sets this flag, and the timer tick reads it. The tick, not Stop, closes the client
        /// and disposes the timer.
        /// </summary>
        private bool m_stop;

        /// <summary>
        /// A single flag for the whole service, set by any link's connect callback. Once set, the
        /// next tick disposes the retry timer.
        /// </summary>
        private bool m_success;

        public TcpSenderService()
            : base()
        {
            m_autoDestroyTimer = new Timer(OnAutoDestroyTimer, null, m_autoDestroyTimerValue, 0);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            m_autoDestroyTimer.Dispose();
        }

        private void OnAutoDestroyTimer(object obj)
        {
            ServiceDomain.AutoDestroy();
        }

        /// <summary>
        /// Initializes the service.
        /// </summary>
        /// <param name="linkConfigurations">The tcp link configurations.</param>
        public void Initialize(List<LinkConfiguration> linkConfigurations)
        {
            m_linkConfigurations = linkConfigurations;
        }

        /// <summary>
        /// Starts the service.
        /// </summary>
        /// <param name="testTimout">The timeout of the test.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        public void Start(TestParameters testTimout)
        {
            ServiceLogger.TraceInformation("Start sending");
            // Each configuration gets its own client, created unconnected.
            var tcpSenderInfos = m_linkConfigurations.Select(link => new TcpSenderInfo(new TcpClient(), link)).ToList();

            // Declared before assignment so the tick callback can dispose its own timer.
            Timer timer = null;
            // Counts checks over all senders, one per sender per tick. With two links and
            // RetryCount 6, the limit trips at the second sender of tick three, after five connect
            // attempts in all.
            int currentTry = 0;
            var testBegin = DateTime.UtcNow;

            timer = new Timer(_ =>
            {
                foreach (var tcpSenderInfo in tcpSenderInfos)
                {
                    lock (tcpSenderInfo.SynchRoot)
                    {
                        // The first check that hits a stop condition disposes the timer, closes
                        // this sender's client and returns from the whole tick.
                        if (m_success || m_stop ||
                            ++currentTry >= testTimout.RetryCount ||
                            DateTime.UtcNow - testBegin > testTimout.TimeOut)
                        {
                            ServiceLogger.TraceInformation("closing");
                            timer.Dispose();
                            tcpSenderInfo.TcpSender.Close();
                            return;
                        }

                        // Connects while holding this sender's lock, so the connect callback for
                        // the same client waits until the tick releases it.
                        ConnectSenders(tcpSenderInfo);
                    }
                }
            });

            // The timer is created unscheduled and only started here, so the variable is assigned
            // before any tick can dispose it. The first tick runs immediately, then one every
            // WaitInterval.
            timer.Change(TimeSpan.Zero, testTimout.WaitInterval);
            // Restarts the two-minute auto-destroy countdown.
            m_autoDestroyTimer.Change(m_autoDestroyTimerValue, 0);
        }
        /// <summary>
        /// Stops the service.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "The method must not throw an exception.")]
        public void Stop()
        {
            try
            {
                ServiceLogger.TraceInformation("service stopping");
                // This only sets the flag, and it takes effect at the next timer tick.
                m_stop = true;
            }
            finally
            {
                AutoDestroy();
            }
        }

        [SuppressMessage("Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private void ConnectSenders(TcpSenderInfo tcpSenderInfo)
        {
            var clientLock = tcpSenderInfo.SynchRoot;
            var client = tcpSenderInfo.TcpSender;
            var linkConfiguration = tcpSenderInfo.LinkConfiguration;
            try
            {
                ServiceLogger.TraceInformation("trying to connect to {0}", linkConfiguration.Link.Destination);

                // The callback may run on another thread. It takes the same per-sender lock as the
                // tick, so EndConnect never interleaves with a tick for this client.
                client.BeginConnect(linkConfiguration.Link.Destination.Address, linkConfiguration.Link.Destination.Port, async =>
                {
                    try
                    {
                        lock (clientLock)
                        {
                            // EndConnect throws when the connection is refused or fails. That is
                            // caught below and logged as a failed connection, and a later tick
                            // tries again.
                            client.EndConnect(async);
                            if (client.Connected)
                            {
                                ServiceLogger.TraceInformation("connection successfull to {0}", linkConfiguration.Link.Destination);
                                m_success = true;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ServiceLogger.TraceInformation("connection failed to {0}", linkConfiguration.Link.Destination);
                    }
                }, null);
            }
            catch (Exception e)
            {
                // Synchronous failures from BeginConnect are logged here, and the next tick
                // retries.
                ServiceLogger.TraceInformation(e, e.Message);
            }
        }

        /// <summary>
        /// Implements INetworkDetectionService.ServiceId explicitly through the inherited
        /// ServiceId.
        /// </summary>
        string INetworkDetectionService.ServiceId
        {
            get { return ServiceId; }
        }
    }
}
