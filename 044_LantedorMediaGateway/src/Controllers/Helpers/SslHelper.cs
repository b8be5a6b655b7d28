using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Net.Http
{
    /// <summary>Binds a certificate to an HTTPS port of the machine's HTTP server.</summary>
    public static class SslHelper
    {
        /// <summary>
        /// Binds the certificate (by its hash, in the local machine's store) to the address and
        /// port with the system's HTTP configuration tool.
        /// </summary>
        /// <exception cref="PlatformNotSupportedException">Outside Windows, whose HTTP server holds the bindings.</exception>
        /// <exception cref="InvalidOperationException">The binding failed.</exception>
        public static void BindCertificate(string ipAddress, int port, byte[] certificateHash, StoreName storeName)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                throw new PlatformNotSupportedException("Certificates are bound to ports by Windows' HTTP server.");
            var hash = string.Concat(certificateHash.Select(b => b.ToString("x2")));
            var arguments = $"http add sslcert ipport={ipAddress}:{port} certhash={hash} appid={{{Guid.NewGuid()}}} certstorename={storeName}";
            using (var process = Process.Start(new ProcessStartInfo("netsh", arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException($"netsh {arguments} ended with {process.ExitCode}.");
            }
        }
    }
}
