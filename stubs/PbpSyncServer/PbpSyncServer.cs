// Plain stand-in for the pay-by-plate sync server (a server of its own, not here): the four
// operations 045's IMobilePBPService calls, over WCF BasicHttp on 127.0.0.1, answered from a
// small permit table of its own. It uses 045's data contracts.
//   PbpSyncServer PORT [PERMITFILE]    PERMITFILE lines: permitGuid;plate;state;expiryUtc (ISO 8601)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using Lantedor.ParkingManagement.PbpSync;

namespace PbpSyncServer
{
    /// <summary>The server side of IMobilePBPService (same contract name, synchronous operations).</summary>
    [ServiceContract(Name = "IMobilePBPService")]
    public interface IMobilePbpServer
    {
        [OperationContract]
        bool Ping();

        [OperationContract]
        LastChanceLookupResult IsPermitHitValid(Guid entity, Plate plate, ICollection<Plate> sharedPermitHitPlates);

        [OperationContract]
        ICollection<IsPermitHitsValidResult> IsPermitHitsValid(ICollection<PermitHit> permitHits);

        [OperationContract]
        void ActivateMatching(bool activate, List<Guid> plateContainers);
    }

    public class PermitEntry
    {
        public Guid Permit;
        public string Plate;
        public string State;
        public DateTime ExpiryUtc;
    }

    /// <summary>
    /// A permit hit is invalid (the vehicle has paid) while the permit holds the plate and has not
    /// expired; valid (a violation) otherwise. Permits not activated for matching are not ready;
    /// permits the table does not know are not found.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class PbpServer : IMobilePbpServer
    {
        private readonly List<PermitEntry> m_permits;
        private readonly HashSet<Guid> m_activated = new HashSet<Guid>();

        public PbpServer(IEnumerable<PermitEntry> permits)
        {
            m_permits = permits.ToList();
        }

        public bool Ping() => true;

        public void ActivateMatching(bool activate, List<Guid> plateContainers)
        {
            Console.WriteLine($"ActivateMatching {activate}: {string.Join(", ", plateContainers ?? new List<Guid>())}");
            lock (m_activated)
                foreach (var container in plateContainers ?? new List<Guid>())
                    if (activate) m_activated.Add(container); else m_activated.Remove(container);
        }

        public LastChanceLookupResult IsPermitHitValid(Guid entity, Plate plate, ICollection<Plate> sharedPermitHitPlates)
        {
            return Check(new PermitHit { PlateContainer = entity, Plate = plate }).LastChanceLookupResult;
        }

        public ICollection<IsPermitHitsValidResult> IsPermitHitsValid(ICollection<PermitHit> permitHits)
        {
            return permitHits.Select(Check).ToList();
        }

        private IsPermitHitsValidResult Check(PermitHit hit)
        {
            var result = new IsPermitHitsValidResult { PermitHit = hit, MatchedPlates = new List<MatchedPlate>() };
            bool activated;
            lock (m_activated)
                activated = m_activated.Contains(hit.PlateContainer);
            var entries = m_permits.Where(p => p.Permit == hit.PlateContainer).ToList();
            if (!entries.Any())
                result.LastChanceLookupResult = LastChanceLookupResult.PermitNotFoundError;
            else if (!activated)
                result.LastChanceLookupResult = LastChanceLookupResult.MatcherNotReady;
            else
            {
                var paid = entries.Where(p => string.Equals(p.Plate, hit.Plate?.PlateNumber, StringComparison.OrdinalIgnoreCase)
                                              && p.ExpiryUtc > DateTime.UtcNow).ToList();
                result.LastChanceLookupResult = paid.Any() ? LastChanceLookupResult.HitInvalid : LastChanceLookupResult.HitValid;
                result.MatchedPlates = paid.Select(p => new MatchedPlate
                {
                    PlateNumber = p.Plate, PlateState = p.State, PermitId = p.Permit.ToString(), ExpiryDate = p.ExpiryUtc,
                }).ToList();
            }
            Console.WriteLine($"IsPermitHitsValid {hit.Plate?.PlateNumber} on {hit.PlateContainer}: {result.LastChanceLookupResult}");
            return result;
        }
    }

    public static class Program
    {
        public static ServiceHost Start(int port, IEnumerable<PermitEntry> permits)
        {
            var host = new ServiceHost(new PbpServer(permits), new Uri($"http://127.0.0.1:{port}"));
            host.AddServiceEndpoint(typeof(IMobilePbpServer), new BasicHttpBinding(), string.Empty);
            host.Open();
            return host;
        }

        public static IEnumerable<PermitEntry> ReadPermits(string path)
        {
            return File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split(';')).Select(f => new PermitEntry
            {
                Permit = Guid.Parse(f[0]), Plate = f[1], State = f[2],
                ExpiryUtc = DateTime.Parse(f[3], null, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal),
            });
        }

        public static void Main(string[] args)
        {
            var permits = args.Length > 1 ? ReadPermits(args[1]) : new PermitEntry[0];
            using (var host = Start(int.Parse(args[0]), permits))
            {
                Console.WriteLine($"Pay-by-plate sync stand-in on http://127.0.0.1:{args[0]}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
