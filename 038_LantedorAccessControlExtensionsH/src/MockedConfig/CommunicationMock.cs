/*
 * Simulates a controller connection in memory, with no network traffic. Connect, watchdog,
 * transfer and reboot calls either do nothing or return an already completed task, while the
 * command methods answer from fixed tables of replies matched on the command text. Each instance
 * builds a fake MAC from its id, which must parse as an IP address, and takes its local endpoint
 * from the host's first IPv4 address. The constructor starts a background loop that raises access
 * alarms for a credential read from the extension's database config once a "0060;" command has
 * been seen, and keeps running until Dispose sets the stop flag. A static instance count shared by
 * all instances sets how long that loop pauses between passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.DataTypes;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;
using Microsoft.FSharp.Core;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.MockedConfig
{
    /// <summary>
    /// Instances share static pacing state, so each one should be disposed to lower the shared
    /// count and to end its loop thread.
    /// </summary>
    public class CommunicationMock : ICommunicationClient, IDisposable
    {
        private readonly Extension m_extension;
        private readonly string m_id;

        /// <summary>
        /// Computed lazily and cached as n/60 seconds, where n is the number of live instances: 3
        /// instances give 0.05 s and 120 give 2 s. Across all instances this keeps roughly 60 loop
        /// passes per second. The constructor and Dispose clear the cache so that the next read
        /// uses the new count.
        /// </summary>
        private static TimeSpan DelayBetweenEvents
        {
            get
            {
                if (!s_delay.HasValue)
                {
                    // Clamping to 1 keeps the delay above zero when the count has dropped to zero
                    // or below, so a still-running loop cannot spin without sleeping.
                    var n = s_extensionCount < 1 ? 1 : s_extensionCount;
                    s_delay = TimeSpan.FromSeconds(n / 60.0);
                }
                return s_delay.Value;
            }
        }

        public CommunicationMock(string id, Extension extension)
        {
            // The count is raised before the cache is cleared, so the next read of
            // DelayBetweenEvents already includes this instance.
            Interlocked.Increment(ref s_extensionCount);
            s_delay = null;
            m_id = id;
            m_extension = extension;
            // First throws if the host resolves to no IPv4 address. Because the port is fixed,
            // every instance on one host reports the same local endpoint.
            var ip = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(a => a.AddressFamily == AddressFamily.InterNetwork);
            localEndPoint = new IPEndPoint(ip, 45854);
            macAddress = PhysicalAddress.Parse(GetMac(id).Replace(":", "-"));
            // The loop runs until Dispose is called.
            Task.Run(() => RaiseEventsAsync());
        }

        public string HostAddress { get; set; }
        private IPEndPoint localEndPoint { get; set; }
        private PhysicalAddress macAddress { get; set; }
        public IPEndPoint RemoteEndPoint { get; set; }

        /// <summary>
        /// The explicit interface members expose the private endpoint and MAC only to callers that
        /// hold the ICommunicationClient interface.
        /// </summary>
        IPEndPoint ICommunicationClient.LocalEndPoint
        {
            get { return localEndPoint; }
        }

        PhysicalAddress ICommunicationClient.MacAddress
        {
            get { return macAddress; }
        }

        public event EventHandler<EventArgs<Alarm>> Alarm;

        public event EventHandler<EventArgs<string>> Disconnected;

        public event EventHandler<EventArgs<string>> LogEvent;

        /// <summary>
        /// The loop checks m_disposed at the top of each pass, so it stops at most one pass and one
        /// sleep after this call.
        /// </summary>
        public void Dispose()
        {
            m_disposed = true;
            Interlocked.Decrement(ref s_extensionCount);
            s_delay = null;
        }

        public void ConnectVertX()
        {
        }

        /// <summary>
        /// The returned task already holds a Success result wrapping Unit, so awaiting it never
        /// yields. The token is ignored.
        /// </summary>
        public Task ConnectVertXAsync(CancellationToken token)
        {
            return Success();
        }

        public Task StartWatchDogAsync(CancellationToken token)
        {
            return Success();
        }

        public Task StopWatchDogAsync(CancellationToken token)
        {
            return Success();
        }

        /// <summary>
        /// The file copy runs synchronously before the completed task is returned, so any exception
        /// from DownloadFile is thrown by this call rather than stored in the task.
        /// </summary>
        public Task DownloadFileAsync(string remotePath, string localPath, CancellationToken token)
        {
            DownloadFile(remotePath, localPath);
            return Success();
        }

        /// <summary>
        /// No file is read and the result is always true.
        /// </summary>
        public Task<bool> UploadFileAsync(string remotePath, string localPath, CancellationToken token)
        {
            return Task.FromResult(UploadFile(remotePath, localPath));
        }

        public void Disconnect()
        {
        }

        /// <summary>
        /// The same fixed reply is returned for every chain value.
        /// </summary>
        public string DiscoverIVertXInterfaces(int chain)
        {
            return "1092;0029;0; 0 1 ffffffff a:;";
        }

        public bool UploadFileStream(string remotePath, Stream localFile)
        {
            return true;
        }

        /// <summary>
        /// Only the last '/' segment of the remote path is kept and is used as the name of an
        /// embedded resource. For example, "/mnt/apps/cfg/a.db" opens "MockedConfig.a.db".
        /// FileMode.Create creates the local file or truncates an existing one.
        /// </summary>
        public bool DownloadFile(string remotePath, string localPath)
        {
            var name = remotePath.Split('/');
            var actualName = name[name.Length - 1];
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("MockedConfig." + actualName))
            using (var fileStream = new FileStream(localPath, FileMode.Create))
            {
                stream.CopyTo(fileStream);
            }
            return true;
        }

        public string GetHiOModuleVersions()
        {
            return "1109;0034;0;EDM0;0.5.6;EWM0;0.7.9;";
        }

        public void RebootUnit()
        {
        }

        /// <summary>
        /// The command's kind flags are checked in order and the first match wins. The
        /// memory-expansion and available-memory queries share one disk-usage table, and any
        /// command that matches nothing returns an empty string.
        /// </summary>
        public string SendCommand(Command command)
        {
            if (command.IsCriticalTasksRunningCommand)
            {
                return "/mnt/apps/bin/monitor /mnt/apps/bin/commtask";
            }
            if (command.IsTestConnectivityCommand)
            {
                return string.Empty;
            }
            if (command.IsFirmwareLocationCommand)
            {
                return "AccessLocs     OutputLocs     V100_r201.hex  V200_r200.hex  V200_r202.hex\r\nInputLocs      V100_r200.hex  V100_r202.hex  V200_r201.hex";
            }
            if (command.IsMemoryExpansionTypeCommand || command.IsAvailableMemoryCommand)
            {
                return "Filesystem           1K-blocks      Used Available Use% Mounted on\r\nubi:rootfs1              12560     11404      1156  91% /\r\n/tmp                     30556         4     30552   0% /tmp\r\nubi0:apps1               29032      6000     23032  21% /mnt/apps\r\nubi0:transfer            19432        16     18404   0% /mnt/transfer\r\nnone                      2048       544      1504  27% /var/log";
            }
            if (command.IsRawCommand)
            {
                // These logging-restart commands are accepted with an empty reply and have no side
                // effect.
                if (command.CommandString == "logger restarting logging infrastructure" ||
                    command.CommandString == "pkill syslogd" ||
                    command.CommandString == "pkill klogd" ||
                    command.CommandString == "/etc/init.d/syslog start")
                {
                    return string.Empty;
                }
                // Any raw command ending in " restart" raises the task-started alarm burst on the
                // caller's thread, which first blocks for one second.
                if (command.CommandString.EndsWith(" restart"))
                {
                    RaiseTasksStartedAlarm();
                    return string.Empty;
                }
                // Each listing uses ten consecutive ids from m_nextProcessId, so the first call
                // shows PIDs 1–10 and the second shows 11–20, which makes every listing look like
                // freshly started processes.
                if (command.CommandString == "ps")
                {
                    var sb = new StringBuilder();
                    sb.AppendFormat("PID USER       VSZ STAT COMMAND\r\n    {0} root         0 SW   eventlogger\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   rs485_0\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   rs485_1\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   identtask\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   io_linker\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   localio\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   commtask\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   accesstask\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   pap\r\n", m_nextProcessId++);
                    sb.AppendFormat("    {0} root         0 SW   monitor", m_nextProcessId++);
                    return sb.ToString();
                }
            }
            return string.Empty;
        }

        public void SendVertXCommandNonBlocking(string command, string expectedResult)
        {
        }

        public void SendVertXCommandNonBlocking(string command)
        {
        }

        /// <summary>
        /// Branches are tested in order and the first match returns. The exact "0006;0023;0;2;"
        /// read requests must stay ahead of the generic prefix check near the end, or that check
        /// would answer them with zeros. Commands that match nothing return an empty string.
        /// </summary>
        public string SendVertXCommand(string command)
        {
            if (command.StartsWith("9990;")) //Unlock commands
            {
                return string.Empty;
            }
            if (command.StartsWith("0088;"))//Downloading device name
            {
                return "1088;0012;0;";
            }
            if (command.StartsWith("0018;"))//Set fresh mode
            {
                return "1018;0012;0;";
            }
            if (command.StartsWith("0007;"))//Get DHCP enabled
            {
                // The interface-status alarm is raised synchronously, before this reply reaches
                // the caller.
                RaiseInterfaceStatusAlarm();
                return "1007;0012;0;";
            }
            if (command.StartsWith("0107;"))//Set DHCP
            {
                return "1107;0012;0;";
            }
            if (command.StartsWith("0108;"))//store persistent config
            {
                return "1108;0012;0;";
            }
            if (command.StartsWith("0012;"))//Restart critical Tasks
            {
                // Blocks the caller for about one second while the task-started alarm burst is
                // raised.
                RaiseTasksStartedAlarm();
                return "1012;0012;0;";
            }
            if (command.StartsWith("0095;")) //Query input state
            {
                return "1095;0033;0;0;00 00 00 00 00 00 ;";
            }
            if (command.StartsWith("0060;")) //Install event handler
            {
                // Turns on alarm generation in the background loop. Nothing in this class sets the
                // flag back to false.
                m_raiseAccessEvents = true;
                return "1062;0016;-1206;";
            }
            if (command.StartsWith("0079;"))//Query Device Info
            {
                // The id fills two fields. The length field equals the whole reply's length:
                // "1079;" plus the four-digit field and its ';' make 10 characters, so a
                // 52-character str gives "0062". The d4 format pads to four digits but does not
                // cap the value.
                var str =
                    string.Format("{0};{1};{1};1;EH400;3.3.1.1168;04/14/2014;", GetMac(m_id), m_id);
                var stat = 10 + str.Length;

                return string.Format("1079;{0:d4};{1}", stat, str);
            }
            if (command.StartsWith("0019;"))//Set device time
            {
                // The reply always carries the current UTC time in MM;dd;yyyy;HH;mm;ss order, not
                // a time taken from the request.
                return string.Format("1019;0032;0;{0}", DateTime.UtcNow.ToString("MM;dd;yyyy;HH;mm;ss;"));
            }
            if (command.StartsWith("0014;"))//Reboot
            {
                return "1014;0012;0;";
            }
            // Each exact read request below has a fixed 16-hex-digit reply, and a request must
            // match character for character to get it.
            if (command == "0006;0023;0;2;0022;8;d;")
            {
                return "1006;0030;00;C800580200000000;";
            }
            if (command == "0006;0023;0;2;0024;8;d;")
            {
                return "1006;0030;00;5802000000000000;";
            }
            if (command == "0006;0023;0;2;0026;8;d;")
            {
                return "1006;0030;00;0000000000000000;";
            }
            if (command == "0006;0023;0;2;002A;8;d;")
            {
                return "1006;0030;00;0000000000000000;";
            }
            if (command == "0006;0023;0;2;0062;8;d;")
            {
                return "1006;0030;00;0000000000000000;";
            }
            if (command == "0006;0023;0;2;01A2;8;d;")
            {
                return "1006;0030;00;B004000000000000;";
            }
            if (command == "0006;0023;0;2;01AC;8;d;")
            {
                return "1006;0030;00;C800000000000000;";
            }
            if (command == "0006;0023;0;2;7702;8;d;")
            {
                return "1006;0030;00;FFFFFFFFAA000000;";
            }
            if (command == "0006;0023;0;2;7708;8;d;")
            {
                return "1006;0030;00;0000000000000000;";
            }
            if (command == "0006;0023;0;2;7710;8;d;")
            {
                return "1006;0030;00;00FFC5C400000000;";
            }
            if (command == "0006;0023;0;2;7711;8;d;")
            {
                return "1006;0030;00;FFC5C40000000000;";
            }
            if (command == "0006;0023;0;2;7714;8;d;")
            {
                return "1006;0030;00;00000000000000C4;";
            }
            if (command == "0006;0023;0;2;771A;8;d;")
            {
                return "1006;0030;00;00C400FFC5000000;";
            }
            if (command == "0006;0023;0;2;771B;8;d;")
            {
                return "1006;0030;00;C400FFC500000000;";
            }
            if (command == "0006;0023;0;2;771C;8;d;")
            {
                return "1006;0030;00;00FFC50000000000;";
            }
            if (command == "0006;0023;0;2;771D;8;d;")
            {
                return "1006;0030;00;FFC5000000000000;";
            }
            if (command == "0006;0023;0;2;772E;8;d;")
            {
                return "1006;0030;00;00FFC1C00000FFC1;";
            }
            if (command == "0006;0023;0;2;772F;8;d;")
            {
                return "1006;0030;00;FFC1C00000FFC1C0;";
            }
            if (command == "0006;0023;0;2;7730;8;d;")
            {
                return "1006;0030;00;C1C00000FFC1C000;";
            }
            if (command == "0006;0023;0;2;7731;8;d;")
            {
                return "1006;0030;00;C00000FFC1C00000;";
            }
            if (command == "0006;0023;0;2;7733;8;d;")
            {
                return "1006;0030;00;00FFC1C000000000;";
            }
            if (command == "0006;0023;0;2;7736;8;d;")
            {
                return "1006;0030;00;C000000000000000;";
            }
            if (command == "0006;0023;0;2;7737;8;d;")
            {
                return "1006;0030;00;0000000000000000;";
            }
            if (command == "0006;0023;0;2;77E8;8;d;")
            {
                return "1006;0030;00;0C000C0000000C0C;";
            }
            if (command == "0006;0023;0;2;77EA;8;d;")
            {
                return "1006;0030;00;0C0000000C0C0000;";
            }
            if (command == "0006;0023;0;2;77EF;8;d;")
            {
                return "1006;0030;00;0C00000000000000;";
            }
            if (command == "0006;0023;0;2;7E00;8;d;")
            {
                return "1006;0030;00;0100000000000000;";
            }
            if (command == "0006;0023;0;2;7E02;8;d;")
            {
                return "1006;0030;00;0000000000000000;";
            }
            // Any other read in this family gets an all-zero reply.
            if (command.StartsWith("0006;0023;0;2;"))//Unhandled
            {
                return "1006;0030;00;0000000000000000;";
            }
            if (command.StartsWith("0094;"))//Downloading
            {
                return "1094;0012;0;";
            }
            return string.Empty;
        }

        /// <summary>
        /// expectedResult is ignored, so the reply is the same as the one-argument overload's.
        /// </summary>
        public string SendVertXCommand(string command, string expectedResult)
        {
            return SendVertXCommand(command);
        }

        public void SetCredentials(IPEndPoint ipep, NetworkCredential cred)
        {
        }

        public void StartWatchDog()
        {
        }

        public void StopWatchDog()
        {
        }

        public bool UploadFile(string remotePath, string localPath)
        {
            return true;
        }

        /// <summary>
        /// Created once when the class is initialized and reused by every Success() result.
        /// </summary>
        private static readonly Unit Unit = MakeUnit();

        private static string GetMac(string id)
        {
            // Only the first four address bytes are used. IPAddress.Parse throws FormatException
            // when the id is not an IP address.
            var bytes = IPAddress.Parse(id).GetAddressBytes();
            return string.Format("00:00:{0:X2}:{1:X2}:{2:X2}:{3:X2}", bytes[0], bytes[1], bytes[2], bytes[3]);
        }

        private static Unit MakeUnit()
        {
            // Passing true lets Activator use a non-public constructor, so a Unit value can be
            // created from C#.
            return (Unit)Activator.CreateInstance(typeof(Unit), true);
        }

        private static Task<SuccessFailure<Unit, ConnectionFailureType>> Success()
        {
            // Wraps the shared Unit in the Success case of the result union, inside an already
            // completed task.
            return Task.FromResult<SuccessFailure<Unit, ConnectionFailureType>>(new SuccessFailure<Unit, ConnectionFailureType>.Success(Unit));
        }

        private static Task<SuccessFailure<string, ConnectionFailureType>> Success(string message)
        {
            return Task.FromResult<SuccessFailure<string, ConnectionFailureType>>(new SuccessFailure<string, ConnectionFailureType>.Success(message));
        }

        private static TimeSpan? s_delay;
        private static int s_extensionCount;
        /// <summary>
        /// Zero means no credential has been found yet. Once set, the value is kept and the
        /// reflection lookup is not repeated.
        /// </summary>
        private uint m_credentialIdForAlarms;
        private bool m_raiseAccessEvents;
        /// <summary>
        /// Volatile so that the loop thread sees the write made by Dispose on another thread.
        /// </summary>
        private volatile bool m_disposed;

        /// <summary>
        /// Produces "HH:mm:ss UTC MM/dd/yyyy;" followed by the MAC. The escaped slashes keep a
        /// literal '/' whatever date separator the current culture uses.
        /// </summary>
        private string GetAlarmMiddleStuff()
        {
            return string.Format("{0} UTC {1};{2}", DateTime.UtcNow.ToString("HH:mm:ss"),
                DateTime.UtcNow.ToString("MM\\/dd\\/yyyy"), GetMac(m_id));
        }

        private void RaiseAlarm(string alarm)
        {
            Alarm(this, new EventArgs<Alarm>(new Alarm(TimeSpan.Zero, alarm)));
        }

        private void RaiseDisconnected(string disconnection)
        {
            Disconnected(this, new EventArgs<string>(disconnection));
        }

        private void LogDebug(string msg)
        {
            LogEvent(this, new EventArgs<string>(msg));
        }

        /// <summary>
        /// Runs on a thread-pool thread started by the constructor and blocks that thread with
        /// Thread.Sleep between passes until m_disposed is set.
        /// </summary>
        private void RaiseEventsAsync()
        {
            while (!m_disposed)
            {
                if (m_raiseAccessEvents)
                {
                    // A null ConfigManager, or a DatabaseConfig that is not a DatabaseConfigBase,
                    // gives a null dbConfig, and that pass raises no alarms.
                    var dbConfig = m_extension.ConfigManager == null
                        ? null
                        : (m_extension.ConfigManager.DatabaseConfig as DatabaseConfigBase);
                    if (m_credentialIdForAlarms == 0 && dbConfig != null)
                    {
                        // The private m_credentials field is read through reflection. If the field
                        // is absent or is not a SortedDictionary of this type, the lookup yields
                        // nothing and no alarms are raised.
                        var credsField = dbConfig.GetType().GetField("m_credentials",
                            BindingFlags.NonPublic | BindingFlags.Instance);
                        if (credsField != null)
                        {
                            var list =
                                credsField.GetValue(dbConfig) as
                                    SortedDictionary<uint, DatabaseConfigBase.Credential>;
                            if (list != null && list.Count > 0)
                            {
                                // First() on the sorted dictionary picks the credential with the
                                // smallest key.
                                m_credentialIdForAlarms = list.First().Value.InternalId;
                            }
                        }
                    }
                    if (m_credentialIdForAlarms != 0 && dbConfig != null)
                    {
                        // Three alarms are raised per pass. The first one switches a field between
                        // "20" and "24" depending on whether the local clock's second is even.
                        RaiseAlarm(string.Format("1060;002045;1;20;2;{2};200;{0};0;0;{1}",
                            GetAlarmMiddleStuff(),
                            m_credentialIdForAlarms, DateTime.Now.Second % 2 == 0 ? "20" : "24"));
                        RaiseAlarm(string.Format("1060;002046;19;20;6;2;200;{0};0;0;1002;1", GetAlarmMiddleStuff()));
                        RaiseAlarm(string.Format("1060;002047;19;20;6;2;200;{0};0;0;1002;0", GetAlarmMiddleStuff()));
                    }
                }
                // The sleep runs on every pass, including passes that raise nothing, so an idle
                // loop still wakes at the shared rate.
                Thread.Sleep(DelayBetweenEvents);
            }
        }

        private void RaiseInterfaceStatusAlarm()
        {
            RaiseAlarm(string.Format("1060;002098;11;20;3;122;200;{0};0;1", GetAlarmMiddleStuff()));
        }

        private void RaiseTasksStartedAlarm()
        {
            // The doubled braces leave a literal "{0}" in baseString, and each later Format call
            // fills it; for example, Format(baseString, 3) puts 3 in that field. The timestamp is
            // taken before the sleep, so all nine alarms carry the same time.
            var baseString = string.Format("1060;002045;10;20;{{0}};1;200;{0};3.3.1.1168", GetAlarmMiddleStuff());
            // This one-second pause blocks whichever thread sent the command.
            Thread.Sleep(1000);
            RaiseAlarm(string.Format(baseString, 3));
            RaiseAlarm(string.Format(baseString, 4));
            RaiseAlarm(string.Format(baseString, 5));
            RaiseAlarm(string.Format(baseString, 6));
            RaiseAlarm(string.Format(baseString, 2));
            RaiseAlarm(string.Format(baseString, 9));
            RaiseAlarm(string.Format(baseString, 1));
            RaiseAlarm(string.Format(baseString, 7));
            RaiseAlarm(string.Format(baseString, 98));
        }

        /// <summary>
        /// NewRawCommand creates the raw case of the command union, so only SendCommand's
        /// raw-command branch can match.
        /// </summary>
        public string SendRawCommand(string command)
        {
            return SendCommand(Command.NewRawCommand(command));
        }

        /// <summary>
        /// Shared by every "ps" listing on this instance and advanced by ten per listing.
        /// </summary>
        int m_nextProcessId = 1;

        /// <summary>
        /// Returns a fixed success reply without doing any work.
        /// </summary>
        public string PreIndexDB()
        {
            return "1107;0012;0;";
        }

        /// <summary>
        /// The command is ignored and a fixed reply is returned.
        /// </summary>
        public string FirmwareUpgrade(FirmwareUpgradeCommand command)
        {
            return "1114;0012;0;";
        }

        /// <summary>
        /// Nothing is deleted and the result is always true.
        /// </summary>
        public bool DeleteFile(string value)
        {
            return true;
        }
    }
}
