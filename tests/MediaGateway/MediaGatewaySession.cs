using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.MediaGateway
{
    /// <summary>
    /// 044 loaded by the server host on the servers of directories/044.xml, its camera's clip made
    /// first (five JPEG pictures at the path the file names), and a plain RTSP client.
    /// </summary>
    public sealed class MediaGatewaySession : IDisposable
    {
        public const string Camera = "5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b31";
        public const int RtspPort = 15554;
        public const int SecondWebPort = 18081;
        public static readonly Guid FirstServer = Guid.Parse("5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b01");
        public static readonly Guid SecondServer = Guid.Parse("5f0a3c1e-7d24-4b6a-9c55-1e2d3f4a5b02");
        private readonly BlockingCollection<string> m_lines = new BlockingCollection<string>();

        public MediaGatewaySession()
        {
            MakeClip("/tmp/044/lobby.mjpeg");
            MakeDirectoryCertificate("/tmp/044/directory.pfx");
            // As the host program runs a server: traces from warnings up.
            Lantedor.Diagnostics.Logging.GlobalLogManager.MinimumLevel = Lantedor.Diagnostics.Logging.LogLevel.Warning;
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            Host = new Host(Path.Combine(baseDirectory, "LantedorMediaGateway.dll"), Path.Combine(baseDirectory, "directories", "044.xml"), TextWriter.Null);
            Host.Received += (name, values) => m_lines.Add(name + ": " + string.Join(" ", values));
            // The agents start on the role's worker once the detector service exists.
            for (int i = 0; i < 40 && Regex.Matches(Command("RoleStatus"), "Current State = Listening").Count < 2; i++)
                Thread.Sleep(250);
        }

        public Host Host { get; }

        /// <summary>Runs a host command and gives what it printed for it.</summary>
        public string Command(string line)
        {
            while (m_lines.TryTake(out _))
            {
            }
            Host.Execute(line);
            var output = new StringBuilder();
            while (m_lines.TryTake(out var printed, 200))
                output.AppendLine(printed);
            return output.ToString();
        }

        /// <summary>One RTSP request on the connection and its whole answer.</summary>
        public static string Rtsp(Stream connection, string method, string url, int cseq, string headers = "")
        {
            var request = Encoding.ASCII.GetBytes($"{method} {url} RTSP/1.0\r\nCSeq: {cseq}\r\n{headers}\r\n");
            connection.Write(request, 0, request.Length);
            var answer = new StringBuilder();
            var buffer = new byte[8192];
            int contentLength = -1, bodyStart = -1;
            while (bodyStart < 0 || answer.Length - bodyStart < contentLength)
            {
                var read = connection.Read(buffer, 0, buffer.Length);
                if (read <= 0)
                    break;
                answer.Append(Encoding.ASCII.GetString(buffer, 0, read));
                var text = answer.ToString();
                if (bodyStart < 0 && text.Contains("\r\n\r\n"))
                {
                    bodyStart = text.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
                    var match = Regex.Match(text, @"Content-Length:\s*(\d+)", RegexOptions.IgnoreCase);
                    contentLength = match.Success ? int.Parse(match.Groups[1].Value) : 0;
                }
            }
            return answer.ToString();
        }

        public static TcpClient Connect()
        {
            var client = new TcpClient("127.0.0.1", RtspPort);
            client.ReceiveTimeout = 20000;
            return client;
        }

        private static void MakeClip(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var output = File.Create(path))
                for (int i = 1; i <= 5; i++)
                    using (var bitmap = new Bitmap(320, 240))
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.FromArgb(40 * i, 80, 120));
                        bitmap.Save(output, ImageFormat.Jpeg);
                    }
        }

        /// <summary>The web token the Directory issues to the operator of the file.</summary>
        public string WebToken()
        {
            var line = Command("webtoken operator operator").Trim();
            Assert.StartsWith("WebToken: ey", line);
            return line.Substring("WebToken: ".Length);
        }

        /// <summary>The RTSP port the role sends a live request for the camera to, from the first agent.</summary>
        public int Redirect(Guid camera, RequestedStreamUsage usage = RequestedStreamUsage.Live, string agent = null)
        {
            return ((IMediaGatewayRole)Host.Role).VerifyRequestRedirectionAsync(agent ?? AgentInfo.GetAgentUri(FirstServer),
                AddressFamily.InterNetwork, CommunicationProtocol.Rtsp, camera, usage).Result.RtspPort;
        }

        /// <summary>The Directory's certificate and key (a self-signed one, made with openssl), which signs the web tokens.</summary>
        private static void MakeDirectoryCertificate(string path)
        {
            var key = Path.ChangeExtension(path, ".key");
            var certificate = Path.ChangeExtension(path, ".crt");
            RunOpenSsl($"req -x509 -newkey rsa:2048 -nodes -keyout {key} -out {certificate} -days 30 -subj /CN=Directory");
            RunOpenSsl($"pkcs12 -export -in {certificate} -inkey {key} -out {path} -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
        }

        private static void RunOpenSsl(string arguments)
        {
            using (var process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        public void Dispose()
        {
            Host.Dispose();
        }
    }
}
