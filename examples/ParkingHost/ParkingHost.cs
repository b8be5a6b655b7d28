/*
 * Runs a parking module from a line-based command script against a directory loaded from a file,
 * and echoes everything as "Kind: values" lines. Before any command runs, the constructor wires
 * three feeds into Print: routables the directory sends, attribute invalidations seen by a second
 * connection, and trace lines. Execute splits each line into positional words and name=value pairs
 * and dispatches on the first word. config may come before or after start, while read, reset,
 * enforce and query need the module that start creates. Reads enter the in-memory ReadStore before
 * the module sees them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Lantedor;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Directory.StandIn;
using Lantedor.LicensePlateManagement.Interfaces;
using Lantedor.ParkingManagement;
using Lantedor.ParkingManagement.Services;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;

namespace ParkingHost
{
    /// <summary>
    /// ParkingHost DIRECTORY.xml [SCRIPT]: does the LPR role's part for its parking module. It
    /// connects to the Directory stand-in as the file's first server, creates the module with
    /// ParkingManagementModule.Create (which initializes it) and runs typed commands, one per line,
    /// from SCRIPT or standard input. It prints the events the module sends, the occupancy it
    /// notifies on the zones, its diagnostics and its traces.
    /// </summary>
    public class Host : ISupportDiagnostic, IDisposable
    {
        private readonly TextWriter m_output;
        private readonly DirectoryServer m_directory;
        private readonly DirectoryProxy m_proxy;
        private readonly XmlAutoVu m_configuration = new XmlAutoVu();
        /// <summary>The last session of each plate, as the session traces name them.</summary>
        private static readonly Dictionary<string, Guid> s_sessions = new Dictionary<string, Guid>();
        /// <summary>
        /// Supplies internal ids for reads given without Id=. Interlocked.Increment returns the new
        /// value, so the first such read gets 1001 and the next 1002.
        /// </summary>
        private long m_nextReadId = 1000;

        public Host(string directoryPath, TextWriter output)
        {
            m_output = output;
            // Trace.Listeners is process-wide, so this listener sees every Trace write from any
            // component, and that is the only way s_sessions gets filled. AutoFlush pushes each
            // trace line out as soon as it is written.
            Trace.Listeners.Add(new FirstLinesListener(output));
            Trace.AutoFlush = true;
            m_directory = DirectoryServer.Load(directoryPath);
            m_directory.RoutableSent += (s, e) => Print("Event", Describe(e.Routable));
            m_proxy = m_directory.Connect(ApplicationType.Undefined);
            // Logs on as the first Server entity in the file. First throws when there is none, so
            // construction fails before any command is read.
            m_proxy.LogonAsServer(m_directory.FindAll(EntityType.Server).First().EntityGuid);
            var watcher = m_directory.Connect(ApplicationType.Undefined);
            // The handler prints only updates on Lpr-typed entities that carry the attributes
            // flag. It looks each one up by GUID and casts it to BOParkingZone to read its
            // counters.
            watcher.EntityInvalidated += (s, e) =>
            {
                foreach (var update in e.Updates.Where(u => u.EntityType == EntityType.Lpr && u.IsFlagSet(ValidFlags.Attributes)))
                {
                    var zone = (BOParkingZone)m_directory.Find(update.EntityGuid);
                    Print("Occupancy", zone.Name, $"vehicles={zone.Vehicles}/{zone.Capacity} violations={zone.Violations} enforced={zone.EnforcedVehicles}");
                }
            };
        }

        public IParkingManagementModule Module { get; private set; }
        public ReadStore Reads { get; } = new ReadStore();

        public void Print(string what, params object[] values)
        {
            // Commands, the directory handlers and the trace listener all print here, and locking
            // the writer keeps each line whole if they run at the same time.
            lock (m_output) m_output.WriteLine(what + ": " + string.Join(" ", values));
        }

        private static string Describe(object routable)
        {
            if (routable is InsertActivityTrailsAction trails)
                return "ActivityTrail " + string.Join(", ", trails.InsertList.Select(t => $"{t.Activity} on {t.ImpactedEntityName}: {t.Description}"));
            // Any other routable is shown by reflection, using its public non-indexed properties
            // minus those declared on Event itself. A routable with properties A and B prints as
            // its type name, then A=... B=....
            var properties = routable.GetType().GetProperties().Where(p => p.DeclaringType != typeof(Event) && p.GetIndexParameters().Length == 0);
            return routable.GetType().Name + " " + string.Join(" ", properties.Select(p => p.Name + "=" + p.GetValue(routable)));
        }

        public void AddOrUpdateDiagnostic(string key, Result result, string message, string details) => Print("Diagnostic", key, result, message, details);

        public void RemoveDiagnostic(string key) => Print("Diagnostic", key, "cleared");

        /// <summary>Runs one command; false for quit.</summary>
        public bool Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            // Words containing = become case-insensitive named values, split at the first = only,
            // so a=b=c gives a with b=c. A repeated name makes ToDictionary throw, and because
            // this runs before the try the exception leaves Execute. For "read D P Id=5", named is
            // {Id: 5} and args is [D, P].
            var named = words.Skip(1).Where(w => w.Contains('=')).Select(w => w.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1], StringComparer.OrdinalIgnoreCase);
            var args = words.Skip(1).Where(w => !w.Contains('=')).ToList();
            try
            {
                switch (words[0])
                {
                    case "config":
                        foreach (var pair in named)
                        {
                            // Each name is looked up first on the configuration object itself and
                            // otherwise on its parking-management settings. GetProperty matches
                            // case exactly, and an unknown name leaves property null, so the next
                            // line throws and an Error is printed.
                            var target = typeof(XmlAutoVu).GetProperty(pair.Key) != null ? (object)m_configuration : m_configuration.ModulesSettings.ParkingManagement;
                            var property = target.GetType().GetProperty(pair.Key);
                            // TimeSpan properties take TimeSpan.Parse text such as 00:05:00. Every
                            // other type goes through Convert.ChangeType.
                            property.SetValue(target, property.PropertyType == typeof(TimeSpan) ? TimeSpan.Parse(pair.Value) : Convert.ChangeType(pair.Value, property.PropertyType));
                        }
                        // Before start there is no module, so the settings only wait in
                        // m_configuration until Create receives them. After start they are pushed
                        // to the running module.
                        Module?.UpdateConfiguration(m_configuration);
                        Print("Config", string.Join(" ", named.Select(p => p.Key + "=" + p.Value)));
                        break;
                    case "start":
                        // Create receives the proxy, the first argument's GUID, a connection
                        // string (the second argument or a built-in one), the configuration, this
                        // host as diagnostic sink, and the read store.
                        Module = ParkingManagementModule.Create(m_proxy, Guid.Parse(args[0]),
                            args.Count > 1 ? args[1] : "Server=127.0.0.1,1433;Database=Parking;User Id=sa;Password=parking;Connect Timeout=2",
                            m_configuration, this, Reads);
                        Print("Started", args[0]);
                        break;
                    case "traces":
                        DebugMethodContext.SubscribeLogger(LogSeverity.ALL, args.Count > 0 ? args[0] : "Lantedor.ParkingManagement");
                        break;
                    case "read":
                        // Id= sets the internal id, otherwise the counter supplies it. A read with
                        // only a device argument has no plate, State= defaults to QC, and Motion=
                        // becomes a RelativeMotion attribute in AttributesXml.
                        var read = new LprReadEvent
                        {
                            Id = Guid.NewGuid(),
                            InternalId = named.TryGetValue("Id", out var id) ? long.Parse(id) : Interlocked.Increment(ref m_nextReadId),
                            DeviceId = Guid.Parse(args[0]),
                            Plate = args.Count > 1 ? new LprPlate { Value = args[1], State = named.TryGetValue("State", out var state) ? state : "QC" } : null,
                            Timestamp = DateTime.UtcNow,
                            TimestampUtcImported = DateTime.UtcNow,
                            LprThumbnailImage = new byte[] { 1 },
                            ContextThumbnailImage = new byte[] { 2 },
                            AttributesXml = named.TryGetValue("Motion", out var motion) ? $"<Attributes><Attribute name=\"RelativeMotion\">{motion}</Attribute></Attributes>" : null,
                        };
                        // The read is stored first because the module got this same ReadStore at
                        // Create, so any lookup it makes there while processing finds this read.
                        Reads.Add(read);
                        // Wait blocks until processing ends and wraps any failure in an
                        // AggregateException, which the catch unwraps.
                        Module.ProcessReadAsync(read).Wait();
                        Print("Read", read.InternalId, read.Plate?.Value ?? "(no plate)", "done");
                        break;
                    case "reset":
                        var reset = ActionBuilder.Build(ActionType.ResetParkingZoneInventory);
                        reset.Recipient = Guid.Parse(args[0]);
                        Module.ProcessActionAsync(reset).Wait();
                        Print("Action", "ResetParkingZoneInventory", args[0], "done");
                        break;
                    case "enforce":
                        List<Guid> sessions;
                        // After the recipient GUID, each argument is either a plate, for which its
                        // last traced session is used, or a GUID taken as it is. "enforce Z
                        // ABC123" works only after a trace line naming a session for ABC123;
                        // otherwise Guid.Parse fails and an Error is printed.
                        lock (s_sessions)
                            sessions = args.Skip(1).Select(a => s_sessions.TryGetValue(a, out var session) ? session : Guid.Parse(a)).ToList();
                        var enforce = new EnforceInLotViolationAction { Recipient = Guid.Parse(args[0]), SessionIds = sessions };
                        Module.ProcessActionAsync(enforce).Wait();
                        Print("Action", "EnforceInLotViolation", args[0], "done");
                        break;
                    case "query":
                        // sessions and events pick their own query types. Any other first word,
                        // occupancy included, gives an occupancy query.
                        ParkingQuery query = args[0] == "sessions" ? new SessionsQuery() : args[0] == "events" ? (ParkingQuery)new EventsQuery() : new OccupancyQuery();
                        query.ParkingZones = args.Skip(1).Select(Guid.Parse).ToList();
                        query.Plates = named.TryGetValue("Plate", out var plate) ? new List<string> { plate } : new List<string>();
                        // The window runs from one hour before now to one hour after it.
                        query.TimeRange = new DataRange<DateTime>(DateTime.UtcNow.AddHours(-1), DateTime.UtcNow.AddHours(1));
                        var result = Module.ProcessReportQueryAsync(query).Result;
                        Print("Query", query.ReportQueryType, result.ReportError, result.DataSet == null ? "no data" :
                            string.Join(" ", result.DataSet.Tables.Cast<System.Data.DataTable>().Select(t => t.TableName + "=" + t.Rows.Count)));
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[0])));
                        break;
                    case "quit":
                        return false;
                    default:
                        Print("Unknown command", words[0]);
                        break;
                }
            }
            catch (Exception e)
            {
                // Prints the inner exception when there is one, so failures from Wait and Result
                // show their real type. A missing argument shows as ArgumentOutOfRangeException,
                // and a module command before start shows as NullReferenceException.
                Print("Error", words[0], (e.InnerException ?? e).GetType().Name, (e.InnerException ?? e).Message);
            }
            return true;
        }

        /// <summary>
        /// The module is disposed first because it was created over m_proxy.
        /// </summary>
        public void Dispose()
        {
            (Module as IDisposable)?.Dispose();
            m_proxy.Dispose();
        }

        /// <summary>Writes each trace with the first line of its exception, not the stack, and notes the sessions it names.</summary>
        private class FirstLinesListener : TextWriterTraceListener
        {
            public FirstLinesListener(TextWriter writer) : base(writer) { }

            public override void WriteLine(string message)
            {
                // Captures the GUID and plate from lines such as "Session (guid) for vehicle
                // ABC123". A later session for the same plate replaces the earlier one.
                var session = System.Text.RegularExpressions.Regex.Match(message, @"Session \(([0-9a-f-]{36})\) for vehicle (\S+)");
                if (session.Success)
                    lock (s_sessions) s_sessions[session.Groups[2].Value] = Guid.Parse(session.Groups[1].Value);
                // Keeps at most the first two lines (the message and the exception's first line)
                // and trims trailing whitespace, including a carriage return.
                base.WriteLine(string.Join(Environment.NewLine, message.Split('\n').Take(2)).TrimEnd());
            }
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ParkingHost DIRECTORY.xml [SCRIPT]");
                return 2;
            }
            using (var host = new Host(args[0], Console.Out))
            using (var input = args.Length > 1 ? new StreamReader(args[1]) : Console.In)
            {
                string line;
                // Reading stops at end of input or when quit makes Execute return false. The
                // usings then dispose the module, the proxy and the reader.
                while ((line = input.ReadLine()) != null && host.Execute(line))
                {
                }
            }
            return 0;
        }
    }
}
