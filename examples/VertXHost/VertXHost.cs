using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.HID.VertX.Secure;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Directory.StandIn;
using Lantedor.Sentinel.DeviceExtension;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.DeviceExtension.VertX;
using Extension = Lantedor.AccessControl.Extensions.HID.VertX.Secure.Extension;

namespace VertXHost
{
    /// <summary>
    /// VertXHost DIRECTORY.xml [SCRIPT]: does the Access Manager's unit-management part for the
    /// VertX extension. It connects to the Directory stand-in as the file's first server, creates
    /// the extension of a unit of the file and runs typed commands, one per line, from SCRIPT or
    /// standard input. It prints what the extension reports (enrolment steps, unit events,
    /// disconnections, synchronization requests) and each command's outcome.
    /// </summary>
    public class Host : IOutPortOfExtensionEvents, ICreationProgressReport, IAccessControlDataModel, IDisposable
    {
        private readonly TextWriter m_output;
        private readonly DirectoryServer m_directory;
        private readonly DirectoryProxy m_proxy;
        private readonly XDocument m_file;
        /// <summary>
        /// Loopback until connect replaces it. Simulate always dials this address.
        /// </summary>
        private IPAddress m_unitAddress = IPAddress.Loopback;

        public Host(string directoryPath, TextWriter output)
        {
            m_output = output;
            m_file = XDocument.Load(directoryPath);
            m_directory = DirectoryServer.Load(directoryPath);
            m_proxy = m_directory.Connect(ApplicationType.Undefined);
            m_proxy.LogonAsServer(m_directory.FindAll(EntityType.Server).First().EntityGuid);
            // AccessManagerRole is static, so this value is shared by every extension in the
            // process. First throws when the file has no role.
            DeviceExtensionBase.AccessManagerRole = m_directory.FindAll(EntityType.Role).First().EntityGuid;
        }

        public Extension Extension { get; private set; }

        public void Print(string what, params object[] values)
        {
            lock (m_output) m_output.WriteLine(what + ": " + string.Join(" ", values));
        }

        /// <summary>
        /// These callbacks print what the extension reports. The unit GUID each one receives is not
        /// printed.
        /// </summary>
        public void OnUnitEvent(Guid? unitGuid, EventLogMessage message) => Print("Event", message.GetType().Name, message);
        public void OnUnitDisconnected(Guid? unitGuid, string reason) => Print("Disconnected", reason);
        public void OnDescriptorUpdated(Guid? unitGuid, string xmlData) => Print("Descriptor", "updated");
        public void OnFirmwareUpgrade(Guid? unitGuid, string state, DateTime timestampUtc, string details) => Print("Firmware", state, details);
        public void OnOfflineSynchronizationRequested(Guid? unitGuid, OfflineSynchronizationOperationType type) => Print("SyncRequested", type);
        public void ReportStep(int stringId, string[] arguments) => Print("Step", stringId, string.Join(" ", arguments ?? new string[0]));
        public void ReportFailure(string error) => Print("Failure", error);

        /// <summary>The cards of the file's Credential elements whose Units name the unit.</summary>
        public IList<UnitCredential> GetCredentials(Guid unitGuid)
        {
            // Units may list GUIDs separated by spaces or commas, compared with the lowercase
            // hyphenated form of unitGuid.ToString(), so an uppercase GUID in the file does not
            // match. A Credential without Units never matches, and one without Cardholder, Id,
            // Facility or Card makes the conversions throw.
            return m_file.Root.Elements("Credential")
                .Where(c => ((string)c.Attribute("Units") ?? string.Empty).Split(' ', ',').Contains(unitGuid.ToString()))
                .Select(c => new UnitCredential(Guid.Parse((string)c.Attribute("Cardholder")), Guid.Parse((string)c.Attribute("Id")), (int)c.Attribute("Facility"), (long)c.Attribute("Card")))
                .ToList();
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            var args = words.Skip(1).ToList();
            try
            {
                switch (words[0])
                {
                    case "web":
                        // Both settings are static on VertxSetupAccessor and switch it to http on
                        // the given port.
                        VertxSetupAccessor.Scheme = "http";
                        VertxSetupAccessor.Port = int.Parse(args[0]);
                        break;
                    case "connect":
                        var unit = Guid.Parse(args[0]);
                        m_unitAddress = IPAddress.Parse(args[1]);
                        // Syntax is "connect UNIT ADDRESS PASSWORD". The descriptor takes the unit
                        // GUID and the unit's name from the directory, which is null if the file
                        // lacks the unit.
                        Extension = new Extension(m_proxy, this, new Descriptor { UniqueID = unit.ToString(), Nickname = m_directory.Find(unit)?.Name }, this, "VertXHost") { UnitGuid = unit };
                        // Connects to port 4050 on the given address as admin, with the third
                        // argument as password. The fourth value is seed- plus the first eight hex
                        // digits of the unit GUID, so 0123abcd-... gives seed-0123abcd.
                        var info = new VertXExtensionConnectionInfo(new IPEndPoint(m_unitAddress, 4050), "admin", args[2], "seed-" + unit.ToString("N").Substring(0, 8), null, true);
                        // The token cancels after 60 seconds. Result blocks, and a failure arrives
                        // wrapped in an AggregateException.
                        using (var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(60)))
                        {
                            var result = Extension.ConnectAsync(DeviceExtensionBase.AccessManagerRole.Value, m_unitAddress, this, cancel.Token, new ExtensionConnectionParameters(info), true).Result;
                            Print("Connected", result?.GetType().Name, Extension.CurrentDescriptor.PhysicalAddress, "firmware", Extension.CurrentDescriptor.FirmwareVersion,
                                "inputs", Extension.InputExtensions.Count, "outputs", Extension.OutputExtensions.Count, "readers", Extension.ReaderExtensions.Count);
                        }
                        break;
                    case "unlock":
                        // Syntax is "unlock N [SECONDS]". It sends function 1 to output N with a
                        // duration that defaults to 5, and Answer spells out the returned code.
                        Print("Unlock", args[0], Answer(Extension.SetCommandOutputFunction(int.Parse(args[0]), 1, args.Count > 1 ? int.Parse(args[1]) : 5)));
                        break;
                    case "output":
                        // "output N on" sends function 2 with no duration, and any other second
                        // word sends 3.
                        Print("Output", args[0], args[1], Answer(Extension.SetCommandOutputFunction(int.Parse(args[0]), args[1] == "on" ? 2 : 3, 0)));
                        break;
                    case "maintenance":
                        // Two unsigned numbers select the logical input, and the third word is on,
                        // with anything else meaning off.
                        var logical = Extension.GetMaintenanceModeLogicalId(uint.Parse(args[0]), uint.Parse(args[1]));
                        Print("Maintenance", args[0], args[1], args[2], "logical input", logical, "result", Extension.SetLogicalInput(logical, args[2] == "on"));
                        break;
                    case "lockdown":
                        // The first flag is true only for on. Result blocks until the call
                        // completes.
                        Print("Lockdown", args[0], "sent", Extension.EngageLockdownAsync(args[0] == "on", false).Result);
                        break;
                    case "offlinelogs":
                        var logs = Extension.ProcessOfflineLogs(CancellationToken.None).Result;
                        Print("OfflineLogs", logs.Success ? "downloaded" : "failed", logs.LogEntries.Length, "entries", logs.InputLogEntries.Count, "input states");
                        foreach (var entry in logs.LogEntries)
                            Print("OfflineLog", entry);
                        break;
                    case "sync":
                        // "sync lockdown" limits the operation to lockdown, and no argument or any
                        // other word synchronizes everything.
                        var type = args.Count > 0 && args[0] == "lockdown" ? OfflineSynchronizationOperationType.Lockdown : OfflineSynchronizationOperationType.All;
                        var synced = Extension.SynchronizeAsync(new OfflineSynchronizationInfo(Extension.UnitGuid.Value, type), CancellationToken.None).Result;
                        Print("Synchronized", type, synced.CredentialCount, "cards", "warnings", string.Join("; ", synced.Warnings));
                        break;
                    case "input":
                        // A person at the door: the stand-in's input changes (its simulation request).
                        Print("Input", args[0], args[1], Simulate("SIM INPUT " + args[0] + " " + args[1]));
                        break;
                    case "wait":
                        Thread.Sleep(TimeSpan.FromSeconds(double.Parse(args[0])));
                        break;
                    case "quit":
                        return false;
                    default:
                        Print("Error", "unknown command " + words[0]);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Only one level of AggregateException is unwrapped, which covers the Result calls
                // above.
                var error = ex is AggregateException ? ex.InnerException : ex;
                Print("Error", words[0], error.GetType().Name, error.Message);
            }
            return true;
        }

        private static string Answer(int code)
        {
            // 1 becomes queued, 2 no change and 0 not supported. Any other value, say -4, prints
            // as error -4.
            return code == 1 ? "queued" : code == 2 ? "no change" : code == 0 ? "not supported" : "error " + code;
        }

        private string Simulate(string request)
        {
            // Each call opens a fresh TCP connection to the unit address on the same port the
            // connection info uses. It writes one ASCII line and returns the first reply line, or
            // null if the stream closes first.
            using (var client = new TcpClient())
            {
                client.Connect(m_unitAddress, 4050);
                var stream = client.GetStream();
                var bytes = Encoding.ASCII.GetBytes(request + "\n");
                stream.Write(bytes, 0, bytes.Length);
                var reader = new StreamReader(stream, Encoding.ASCII);
                return reader.ReadLine();
            }
        }

        public void Dispose()
        {
            // The extension is disposed before the proxy it was created with. Before connect it is
            // null and skipped.
            Extension?.Dispose();
            m_proxy.Dispose();
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: VertXHost DIRECTORY.xml [SCRIPT]");
                return 2;
            }
            using (var host = new Host(args[0], Console.Out))
            {
                var input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
                string line;
                // Reading stops at end of input or when quit makes Execute return false.
                while ((line = input.ReadLine()) != null && host.Execute(line))
                {
                }
            }
            return 0;
        }
    }
}
