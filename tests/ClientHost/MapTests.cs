using System;
using System.IO;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Platform.Maps.Helpers;
using Lantedor.Platform.Maps.MapObjects;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Tests.ClientHost
{
    // (047's MapHost and its canvas are WPF controls, which Mono cannot load: the map task from MapPage to the licence's
    // refusal in GeographicMapCanvas.Load is followed through the code.)
    public class MapTests
    {
        [Fact]
        public void The_operators_map_is_an_image_map_and_the_map_service_finds_it_from_a_door_it_shows()
        {
            var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"), BOMap.Creators);
            var proxy = directory.Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));

            var map = proxy.EntityManager.GetEntity<IBOMap>(MapsHelper.GetDefaultSystemMap(proxy));
            Assert.Equal("Ground floor plan", map.Name);
            Assert.True(map.IsMapImage);

            var door = new Guid("c4e92b17-3f8a-4d61-b0a5-6e2d7c9f1a14");
            var service = new MapService(new ClientWorkspace(proxy, ApplicationType.SecurityDesk));
            Assert.Null(service.SelectAreaFromEntity(door));
            map.MapObjects.Add(new MODoor { Link = door });
            Assert.Same(map, service.SelectAreaFromEntity(door));
        }
    }
}
