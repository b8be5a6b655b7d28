// Stand-in for the platform's Directory server (a server program that is not here): it holds the
// entities of one XML file, logs connections on against the users and servers it lists, passes
// the actions and events a connection sends to the host and to the other connections, tells
// every connection of entity changes, and routes report queries to the role that answers them.
// Its licence licenses nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryServer
    {
        private readonly Dictionary<Guid, BOEntity> m_entities = new Dictionary<Guid, BOEntity>();
        private readonly HashSet<BOEntity> m_changed = new HashSet<BOEntity>();
        private readonly List<DirectoryProxy> m_connections = new List<DirectoryProxy>();
        private int m_lastQueryId;

        public DirectoryServer()
        {
            SystemConfiguration = new BOSystemConfiguration(this, Guid.Empty);
            m_entities.Add(SystemConfiguration.EntityGuid, SystemConfiguration);
        }

        public BOSystemConfiguration SystemConfiguration { get; private set; }

        /// <summary>The makers of the entities of the types the host declares; null when it declares none.</summary>
        internal IDictionary<EntityType, Func<DirectoryServer, Guid, BOEntity>> Creators { get; private set; }

        /// <summary>An action or event a connection sent, with that connection.</summary>
        public event EventHandler<RoutableSentEventArgs> RoutableSent;

        /// <summary>A report query for a role; the role's host hands it to the role.</summary>
        public event EventHandler<ReportQueryRoutedEventArgs> ReportQueryRouted;

        /// <summary>
        /// Reads the entities of a Directory file: one element per entity, named by its type
        /// (Server, Role, Camera, VideoEncoderDevice, User, UserGroup, Application, Door, ParkingZone, ...),
        /// with Id and Name, Parents (ids, space-separated) and the attributes of its type;
        /// a SystemConfiguration element names the audited activities (AuditLog).
        /// </summary>
        /// <exception cref="InvalidDataException">An element names no entity type, or an entity has no Id.</exception>
        public static DirectoryServer Load(string path)
        {
            return Load(path, null);
        }

        /// <summary>
        /// Reads a Directory file as <see cref="Load(string)"/>; the entities of the types named in creators are made by
        /// them (a type whose interface the stand-in cannot declare, such as the client's map).
        /// </summary>
        public static DirectoryServer Load(string path, IDictionary<EntityType, Func<DirectoryServer, Guid, BOEntity>> creators)
        {
            var server = new DirectoryServer { Creators = creators };
            var root = XDocument.Load(path).Root;
            server.LoadCertificate((string)root.Attribute("Certificate"));
            foreach (var element in root.Elements())
                server.Add(EntityReader.Read(server, element));
            foreach (var entity in server.m_entities.Values.ToList())
            {
                foreach (var parent in entity.Parents.Select(server.Find).Where(p => p != null))
                    parent.AddChild(entity.EntityGuid);
                foreach (var parent in entity.HierarchicalParents.Select(server.Find).Where(p => p != null))
                    parent.AddHierarchicalChildren(entity.EntityGuid);
            }
            return server;
        }

        public void Add(BOEntity entity)
        {
            if (entity.Type == EntityType.SystemConfiguration) return;
            lock (m_entities)
                m_entities[entity.EntityGuid] = entity;
        }

        public BOEntity Find(Guid id)
        {
            lock (m_entities)
            {
                BOEntity entity;
                return m_entities.TryGetValue(id, out entity) ? entity : null;
            }
        }

        public List<BOEntity> FindAll(EntityType type)
        {
            lock (m_entities)
                return m_entities.Values.Where(e => e.Type == type && !e.Deleted).ToList();
        }

        /// <summary>The entity of that name (without case), or null.</summary>
        public BOEntity FindByName(string name)
        {
            lock (m_entities)
                return m_entities.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>A new connection, logged off, for an application of the given type.</summary>
        public DirectoryProxy Connect(ApplicationType applicationType)
        {
            var proxy = new DirectoryProxy(this, applicationType);
            lock (m_connections)
                m_connections.Add(proxy);
            return proxy;
        }

        internal void Disconnect(DirectoryProxy proxy)
        {
            lock (m_connections)
                m_connections.Remove(proxy);
        }

        private List<DirectoryProxy> Connections
        {
            get { lock (m_connections) return m_connections.ToList(); }
        }

        internal void NoteChanged(BOEntity entity)
        {
            lock (m_changed)
                m_changed.Add(entity);
        }

        internal bool HasChanges
        {
            get { lock (m_changed) return m_changed.Count > 0; }
        }

        /// <summary>Writes the noted edits: every connection is told, the writer as a local update.</summary>
        internal void Commit(DirectoryProxy writer)
        {
            List<EntityUpdate> updates;
            lock (m_changed)
            {
                updates = m_changed.Where(e => e.ChangedFlags != ValidFlags.None)
                    .Select(e => new EntityUpdate(e.EntityGuid, e.Type, e.ChangedFlags)).ToList();
                foreach (var entity in m_changed) entity.ChangedFlags = ValidFlags.None;
                m_changed.Clear();
            }
            if (updates.Count == 0) return;
            foreach (var connection in Connections)
                connection.RaiseEntityInvalidated(new EntityInvalidatedEventArgs(updates, connection == writer));
        }

        /// <summary>Tells every connection at once that the entity's data groups changed (a state the Directory keeps itself).</summary>
        internal void NoteStateChanged(BOEntity entity, ValidFlags flags)
        {
            var updates = new List<EntityUpdate> { new EntityUpdate(entity.EntityGuid, entity.Type, flags) };
            foreach (var connection in Connections)
                connection.RaiseEntityInvalidated(new EntityInvalidatedEventArgs(updates, false));
        }

        internal void Rollback()
        {
            List<BOEntity> changed;
            lock (m_changed)
            {
                changed = m_changed.ToList();
                m_changed.Clear();
            }
            foreach (var entity in changed) entity.Restore();
        }

        /// <summary>Deletes the entity and tells every connection; false when there is none.</summary>
        public bool Remove(Guid id)
        {
            BOEntity entity;
            lock (m_entities)
            {
                if (!m_entities.TryGetValue(id, out entity) || entity.Type == EntityType.SystemConfiguration) return false;
                m_entities.Remove(id);
            }
            entity.Deleted = true;
            var updates = new[] { new EventInsertData(id, entity.Type) };
            foreach (var connection in Connections)
                connection.RaiseEntityRemoved(new EntityRemovedEventArgs(updates));
            return true;
        }

        /// <summary>Passes an action or event on: to the host, and to the other connections.</summary>
        internal void Send(DirectoryProxy sender, Routable routable)
        {
            RoutableSent?.Invoke(this, new RoutableSentEventArgs(sender, routable));
            foreach (var connection in Connections.Where(c => c != sender))
                connection.RaiseRoutableReceived(routable);
        }

        /// <summary>Sends an action or event from the Directory itself (no connection).</summary>
        public void Send(Routable routable)
        {
            Send(null, routable);
        }

        /// <summary>Routes a report query to the role; returns the query's id.</summary>
        public int RouteReportQuery(Guid role, Guid querySource, IReportQuery query)
        {
            var id = System.Threading.Interlocked.Increment(ref m_lastQueryId);
            ReportQueryRouted?.Invoke(this, new ReportQueryRoutedEventArgs(id, role, querySource, query));
            return id;
        }

        internal int NextQueryId()
        {
            return System.Threading.Interlocked.Increment(ref m_lastQueryId);
        }
    }

    public class RoutableSentEventArgs : EventArgs
    {
        public RoutableSentEventArgs(DirectoryProxy sender, Routable routable)
        {
            Sender = sender;
            Routable = routable;
        }

        /// <summary>The connection that sent it; null when the Directory itself did.</summary>
        public DirectoryProxy Sender { get; private set; }
        public Routable Routable { get; private set; }
    }

    public class ReportQueryRoutedEventArgs : EventArgs
    {
        public ReportQueryRoutedEventArgs(int uniqueId, Guid role, Guid querySource, IReportQuery query)
        {
            UniqueId = uniqueId;
            Role = role;
            QuerySource = querySource;
            Query = query;
        }

        public int UniqueId { get; private set; }
        public Guid Role { get; private set; }
        public Guid QuerySource { get; private set; }
        public IReportQuery Query { get; private set; }
    }
}
