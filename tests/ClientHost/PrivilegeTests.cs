/*
 * Checks that a workspace built over a Directory loaded from XML answers privilege queries per
 * entity. A privilege holds on an entity only when the logged-on user has it and the entity sits
 * in a partition the user may see. The XML is written to a temporary file, loaded and connected,
 * and the workspace is built after a successful logon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ClientHost;
using Lantedor.Directory.StandIn;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Tests.ClientHost
{
    public class PrivilegeTests
    {
        /// <summary>
        /// Two partitions each hold one camera, and the only user sees the first partition alone
        /// and holds just AddBookmark, so every expectation below follows from these two facts.
        /// </summary>
        const string Xml = @"<Directory>
  <Partition Id='1a000000-0000-0000-0000-000000000001' Name='Lobby area' />
  <Partition Id='1a000000-0000-0000-0000-000000000002' Name='Back office' />
  <Camera Id='1a000000-0000-0000-0000-000000000003' Name='Lobby' Partitions='1a000000-0000-0000-0000-000000000001' />
  <Camera Id='1a000000-0000-0000-0000-000000000004' Name='Safe' Partitions='1a000000-0000-0000-0000-000000000002' />
  <User Id='1a000000-0000-0000-0000-000000000005' Name='operator' Password='operator' Partitions='1a000000-0000-0000-0000-000000000001' Privileges='AddBookmark' />
</Directory>";

        [Fact]
        public void An_entitys_privilege_follows_the_users_privileges_and_the_partitions_it_may_see()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, Xml);
            var proxy = DirectoryServer.Load(path).Connect(ApplicationType.SecurityDesk);
            Assert.True(proxy.Logon("operator", "operator"));
            var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
            Guid lobby = new Guid("1a000000-0000-0000-0000-000000000003"), safe = new Guid("1a000000-0000-0000-0000-000000000004");

            // 054's VideoContent coerces CanAddBookmark and CanSaveAndPrintSnapshots so.
            Assert.True(workspace.HasPrivilege(lobby, Privilege.AddBookmark));
            Assert.False(workspace.HasPrivilege(lobby, Privilege.SaveAndPrintSnapshots));
            // The second camera lies outside the user's partitions, so both a privilege the user
            // holds and plain View access are refused on it.
            Assert.False(workspace.HasPrivilege(safe, Privilege.AddBookmark));
            Assert.False(workspace.HasPrivilege(safe, EntityAccessLevel.View));

            ICollection<Guid> partitions;
            // The out collection lists the partitions where the user holds the privilege; a
            // privilege the user lacks yields an empty collection, not null.
            workspace.GetPartitionsWithPrivilege(Privilege.AddBookmark.Id, out partitions);
            Assert.Equal(new[] { new Guid("1a000000-0000-0000-0000-000000000001") }, partitions);
            workspace.GetPartitionsWithPrivilege(Privilege.SaveAndPrintSnapshots.Id, out partitions);
            Assert.Empty(partitions);
            File.Delete(path);
        }
    }
}
