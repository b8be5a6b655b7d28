using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Lantedor.StreamManagement.Role.EntityManagement;
using Xunit;
using Host = global::ServerHost.ServerHost;

namespace Tests.MediaRouter
{
    /// <summary>053's role as the server host loads it from its Directory file.</summary>
    public class MediaRouterRoleTests
    {
        [Fact]
        public void The_role_starts_its_database_and_reports_it_unreachable()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            using (var host = new Host(Path.Combine(baseDirectory, "Lantedor.StreamManagement.Role.dll"), Path.Combine(baseDirectory, "directories", "053.xml"), TextWriter.Null))
            {
                var role = (Lantedor.StreamManagement.Role.MediaRouterRole)host.Role;
                // The role's configuration XML of the Directory file.
                Assert.Equal(15554, role.RtspPort);
                Assert.Equal("239.192.0.1:47806", role.StartMulticastEndPoint.ToString());

                // The database is started while the role loads; the stream locator waits for it.
                var item = role.HealthComponent.DiagnosticItems["Database"].ToString();
                Assert.StartsWith("Error: Database 'StreamLocatorSQL' on server '(local)\\SQLExpress' is Disconnected", item);
                Assert.EndsWith("(ConnectionFailed)", item);
            }
        }

        [Fact]
        public void A_servers_certificate_is_answered_as_the_Directory_file_names_it()
        {
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            var router = new X509Certificate2(File.ReadAllBytes(Path.Combine(baseDirectory, "MediaRouter", "Data", "router.pfx")), "test", X509KeyStorageFlags.Exportable);
            Directory.CreateDirectory("/tmp/053");
            File.WriteAllBytes("/tmp/053/router.crt", router.RawData);
            using (var host = new Host(Path.Combine(baseDirectory, "Lantedor.StreamManagement.Role.dll"), Path.Combine(baseDirectory, "directories", "053.xml"), TextWriter.Null))
            {
                // As the stream management context builds it on the role's Directory connection.
                var provider = new SecurityCenterProxyInterface(host.Proxy, host.Role.RoleEntityGuid, router);
                // With SecureServer, a redirector's token is bound to the certificate built from this answer.
                var certificate = new X509Certificate2(Convert.FromBase64String(provider.GetLantedorServerCertificate(Guid.Parse("5b1f0a6e-2c44-4f3a-9d0e-1a2b3c4d5e01"))));
                Assert.Equal(router.Thumbprint, certificate.Thumbprint);
            }
        }
    }
}
