// The Archiver role's process class, missing from the first commit: the shortest start its
// callers imply (ArchiverAgentBridge, ArchiverAgent.OnInitialize, the agent's service domain
// name). For each server of the role in the Directory (a Server whose Parents name the role) it
// creates the ArchiverAgent service in that server's domain "ArchiverAgent_{server}", bridges it,
// initializes it with the cameras of that server (Cameras whose Parents name the server), links
// it to the role and hands it its configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Archiver.Entities;
using Lantedor.RoleManagement;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Archiver.Role
{
    [RoleServiceProperty("ArchiverRole", LoadingStrategyType.Dynamic, IsSingleInstance = false, ProcessName = "Lantedor.ArchiverRole")]
    [RoleProperty("{5A0E7C1B-9D42-4E1F-8B6A-2C3D4E5F6071}", false, 0, 0, Images.SmallImage.Role_Archiver, Images.LargeImage.NetworkRtsp)]
    public class ArchiverRole : RoleService
    {
        internal const string AgentServiceId = "ArchiverAgent";
        private const string AgentProcessName = "Lantedor.ArchiverAgent";

        private readonly List<ArchiverAgentBridge> m_bridges = new List<ArchiverAgentBridge>();

        /// <summary>The bridges to the role's agents, one per server.</summary>
        public IEnumerable<ArchiverAgentBridge> Agents { get { return m_bridges; } }

        protected override void OnRoleLoaded()
        {
            var entities = SharedProxy.EntityManager;
            var role = entities.GetEntity<IBORole>(RoleEntityGuid);
            var servers = entities.GetEntityList(EntityType.Server)
                .Select(id => entities.GetEntity<IBOEntity>(id))
                .Where(server => server != null && server.Parents.Contains(RoleEntityGuid))
                .ToList();
            for (int i = 0; i < servers.Count; i++)
                StartAgent(role, servers[i], i);
        }

        private void StartAgent(IBORole role, IBOEntity server, int index)
        {
            var entities = SharedProxy.EntityManager;
            var domain = new ServiceDomainCreationInfo(AssemblySet.DefaultId, AgentServiceId + "_" + server.EntityGuid,
                LoadingStrategyType.AppDomainPerService, AgentProcessName);
            IArchiverAgent agent;
            ServicePortal.CreateServiceHostProxy(Lantedor.ServiceModel.GSpot.GSpotProtocol.CreateUri(server.EntityGuid.ToString()))
                .CreateServiceIfNotExist<ArchiverAgent, IArchiverAgent>(domain, AgentServiceId, out agent);

            var bridge = new ArchiverAgentBridge(server.EntityGuid);
            bridge.SetArchiverAgent(agent);

            var cameras = entities.GetEntityList(EntityType.Camera)
                .Select(id => entities.GetEntity<IBOEntity>(id))
                .Where(camera => camera != null && camera.Parents.Contains(server.EntityGuid))
                .Select(camera => new Entity(camera.EntityGuid, camera.Name, EntityType.Camera))
                .ToList();
            // The first server of the role is its primary archiver; the others stand by in order.
            var config = new OmnicastArchiverConfig
            {
                AgentId = server.EntityGuid,
                ServerId = server.EntityGuid,
                HostName = server.Name,
                RoleId = RoleEntityGuid,
                RoleName = role == null ? string.Empty : role.Name,
                IsPrimaryArchiver = index == 0,
                ArchivingPriority = index + 1,
                // The archiver's own database on its server, reached with the service's Windows
                // account (no SQL user): the agent compares these four values on each update.
                DatabaseConfiguration = new Common.DatabaseConfigurationXml
                {
                    DatabaseInstance = @"(local)\sqlexpress",
                    DatabaseName = "Archiver",
                    DatabaseUser = string.Empty,
                    DatabasePassword = string.Empty,
                }
            };
            // One disk group of one disk, the machine's temporary folder: the engine writes under
            // its path ("LantedorArchives", then the role's name).
            var disks = new OmnicastArchiverConfig.DiskList { Guid = RoleEntityGuid, Name = "Default" };
            disks.Disks.Add(new OmnicastArchiverConfig.Disk(System.IO.Path.GetTempPath(), System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LantedorArchives"), 0, true, true));
            config.DiskGroups.Add(disks);
            bridge.Initialize(config, cameras);
            bridge.AssociateWithRole(ServiceUri, RoleEntityGuid);
            bridge.UpdateConfig(config);
            m_bridges.Add(bridge);
        }

        protected override Task OnDisposeAsync()
        {
            foreach (var bridge in m_bridges)
                bridge.Dispose();
            m_bridges.Clear();
            return Task.FromResult(true);
        }
    }
}
