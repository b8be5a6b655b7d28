using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Lantedor.IntrusionDetection.Ddk.Diagnostics
{
    /// <summary>
    /// <see cref="IDiagnosticTask"/> implementing a network troubleshooting test: Ping
    /// </summary>
    public class PingDiagnostic : IDiagnosticTask
    {
        /// <summary>
        /// The defaults apply only when a constructor does not set the field: 4 pings, 1 second
        /// apart.
        /// </summary>
        readonly string m_host = "";
        readonly int m_pingsCount = 4;
        readonly TimeSpan m_delayBetweenPings = TimeSpan.FromSeconds(1);

        /// <summary>
        /// <see cref="PingDiagnostic"/> constructor
        /// </summary>
        /// <param name="host">Host name to ping to</param>
        /// <param name="pingsCount">Number of ping sequences to send to the host</param>
        public PingDiagnostic(string host, int pingsCount)
        {
            m_host = host;
            m_pingsCount = pingsCount;
        }

        /// <summary>
        /// <see cref="PingDiagnostic"/> constructor
        /// </summary>
        /// <param name="host">Host name to ping to</param>
        public PingDiagnostic(string host)
        {
            m_host = host;
        }

        /// <summary>
        /// <see cref="PingDiagnostic"/> constructor
        /// </summary>
        /// <param name="host">Host name to ping to</param>
        /// <param name="pingsCount">Number of ping sequences to send to the host</param>
        /// <param name="delayBetweenPings">Delay between ping sequences</param>
        public PingDiagnostic(string host, int pingsCount, TimeSpan delayBetweenPings)
        {
            m_host = host;
            m_pingsCount = pingsCount;
            m_delayBetweenPings = delayBetweenPings;
        }

        /// <summary>
        /// Perform the ping test to the host, described in the constructor invokation
        /// </summary>
        /// <returns></returns>
        public async Task<IDiagnosticTaskResult> PerformDiagnosticAsync()
        {
            var results = new List<PingReply>();

            // At least one ping is always sent, even if the count is zero or negative, because the
            // exit test comes after the first send.
            for (var i = 0; ; i++)
            {
                Console.WriteLine($"pinging {m_host}");
                var ping = new System.Net.NetworkInformation.Ping();
                // The pings run one after another, each with the default timeout. A host that
                // cannot be resolved throws PingException, which ends the whole diagnostic.
                results.Add(await ping.SendPingAsync(m_host));

                // The loop exits right after the last ping, so no delay is added at the end. For
                // example, 4 pings take 3 delays.
                if (i >= m_pingsCount - 1)
                {
                    break;
                }

                // This delay is on top of the time each reply takes, so the total runs to about
                // (count - 1) delays plus every round trip.
                await Task.Delay(m_delayBetweenPings);
            }

            return new PingDiagnosticResult(m_host, results);
        }
    }

    /// <summary>
    /// The result of the ping test done by <see cref="PingDiagnostic"/>
    /// </summary>
    public class PingDiagnosticResult : IDiagnosticTaskResult
    {
        /// <summary>
        /// The average rountrip time of all the Ping requests made, in milliseconds
        /// </summary>
        public double Average { get; private set; }
        /// <summary>
        /// The host to ping to, literally what the user requested
        /// </summary>
        public string Host { get; private set; }
        /// <summary>
        /// Total number of lost request. We always receive <see cref="Received"/>=<see cref="Sent"/>-<see cref="Lost"/>, as we either have a response, or not.
        /// </summary>
        public int Lost { get; private set; }
        /// <summary>
        /// The maximum of all the rountrip time of the requests performed by the diagnostic.
        /// </summary>
        public long Maximum { get; private set; }
        /// <summary>
        /// The minimum of all the rountrip time of the requests performed by the diagnostic.
        /// </summary>
        public long Minimum { get; private set; }
        /// <summary>
        /// Number of responses to the Ping Requests performed by the diagnostic.
        /// </summary>
        public int Received { get; private set; }
        /// <summary>
        /// Number of Ping Requests sent in total by the diagnostic.
        /// </summary>
        public int Sent { get; private set; }
        /// <summary>
        /// The Standard Deviation calculated from all the rountrip time of the requests performed by the diagnostic.
        /// </summary>
        public double StdDev { get; private set; }

        /// <summary>
        /// Constructs a DiagnosticResult from a given host and a list of <see cref="PingReply"/>s.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="replys"></param>
        public PingDiagnosticResult(string host, IEnumerable<PingReply> replys)
        {
            Host = host;
            var pingReplys = replys.ToList();

            // Only replies with Success status count as received; timeouts and unreachable replies
            // count as lost.
            var successfulPings = pingReplys.Where(x => x.Status == IPStatus.Success).ToList();
            var times = successfulPings.Select(x => x.RoundtripTime).ToList();

            Sent = pingReplys.Count;
            Received = successfulPings.Count();
            Lost = Sent - Received;

            // With no successful reply, all the timing statistics stay 0.
            if (Received != 0)
            {
                Minimum = times.Min();
                Maximum = times.Max();
                // The sum is taken in long and then divided as a double. For example, times 10, 20
                // and 40 give a total of 70 and an average of 23.33.
                double total = times.Aggregate(0L, (a, c) => a + c);
                Average = total / Received;

                // StdDev, like Min, Max and Average, uses only successful replies.
                StdDev = CalculateStdDev(times.Select(x => (double)x));
            }
        }

        /// <summary>
        /// <see cref="object.ToString()"/> override for human readibility
        /// </summary>
        /// <returns>a printable report.</returns>
        public override string ToString()
        {
            return $"Sent = {Sent}, Received = {Received}, Lost = {Lost}\n" +
                   $"Minimum = {Minimum}ms, Maximum = {Maximum}ms, Average = {Average:F2}ms, StdDev = {StdDev:F2}ms";
        }

        /// <summary>
        /// The sample standard deviation divides by n - 1. For example, values 10, 20 and 30 give
        /// the square root of 200/2, which is 10.
        /// </summary>
        private double CalculateStdDev(IEnumerable<double> values)
        {
            double avg;
            double ret = 0;
            // The values are materialized once, so the sequence is not enumerated again for the
            // average, the sum and the count.
            var valuesList = values as IList<double> ?? values.ToList();
            if (valuesList.Any())
            {
                //Compute the Average     
                avg = valuesList.Average();
                //Perform the Sum of (value-avg)_2_2      
                var sum = valuesList.Sum(d => Math.Pow(d - avg, 2));
                //Put it all together      
                ret = Math.Sqrt((sum) / (valuesList.Count() - 1));
            }
            // Returns 0 for empty input. A single value divides 0 by 0, which gives NaN.
            return ret;
        }
    }
}
