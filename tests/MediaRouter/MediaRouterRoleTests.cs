using System;
using System.IO;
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
    }
}
