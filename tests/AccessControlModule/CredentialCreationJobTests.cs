using System;
using System.IO;
using ClientHost;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's cardholder creator writes a new credential through the credential model, as its credentials tab and the
    // credential creator do, and the Directory reads it back. (Its cardholder model holds a WPF picture that Mono cannot
    // load, so the cardholder's own creation is followed through the code.)
    public class CredentialCreationJobTests
    {
        [Fact]
        public void A_credential_created_through_the_model_is_the_cardholders_once_written_and_read_back()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            var alice = new Guid("b2c4d6e8-5f7a-4b1c-9d3e-1a2b3c4d5e18");

            var model = new CredentialModel(workspace);
            model.Initialize(Guid.Empty);
            model.Name = "Alice's second card";
            model.Cardholder = alice;
            model.ExpirationDate = new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            Assert.NotNull(model.ToEntity());
            Assert.True(proxy.UpdateDS());

            var readBack = new CredentialModel(workspace);
            readBack.Initialize(model.Entity);
            Assert.Equal("Alice's second card", readBack.Name);
            Assert.Equal(alice, readBack.Cardholder);
            Assert.Equal(model.ExpirationDate, readBack.ExpirationDate);
            Assert.Equal(AccessStatus.Active, readBack.AccessStatus);
            Assert.Contains(model.Entity, proxy.GetEntity<IBOCardholder>(alice).Credentials);
        }
    }
}
