using System;
using System.IO;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's add-cardholder wizard creates its credentials as TBOCredential (AddCardholderWizardStateMachine), its door
    // page reads the door it was given as a TBODoor (DoorPropertyPagePresenter.LoadDoor) and its area page the door's
    // access points as TBOAccessPoint: the entities the workspace's proxy gives are those classes and write the entity.
    public class ConcreteEntitiesTests
    {
        [Fact]
        public void The_wizards_credential_is_written_and_the_door_and_its_access_point_are_the_classes_the_pages_cast_to()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"));
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            var alice = new Guid("b2c4d6e8-5f7a-4b1c-9d3e-1a2b3c4d5e18");

            var credential = workspace.Proxy.EntityManager.CreateEntity<TBOCredential>(EntityType.Credential);
            credential.Name = "Alice's badge";
            credential.UniqueID = "12:1002";
            credential.AccessStatus = AccessStatus.Active;
            credential.Cardholder = alice;
            Assert.True(proxy.UpdateDS());
            var readBack = proxy.GetEntity<IBOCredential>(credential.EntityGuid);
            Assert.Equal("12:1002", readBack.UniqueID);
            Assert.Equal(alice, readBack.Cardholder);

            var door = workspace.Proxy.EntityManager.GetEntity<IBODoor>(new Guid("c4e92b17-3f8a-4d61-b0a5-6e2d7c9f1a14"));
            Assert.Equal(0u, ((TBODoor)door).DoorHeldOpenMaxValue);
            door.FetchDoorSides(out var entrance, out _);
            Assert.Empty(((TBOAccessPoint)entrance).GetNormalRules());
        }
    }
}
