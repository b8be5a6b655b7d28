// The client application's tile content builder service: the modules' content builders (their IContentBuilderExtension
// classes), asked by priority, the higher first, for the content of an entity, an event's fields or any input.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Extensibility;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using Lantedor.Synergis.Windows.Data;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace ClientHost
{
    public class TileContentBuilderService : ITileContentBuilderService
    {
        private readonly IWorkspace m_workspace;
        private readonly List<IContentBuilderExtension> m_builders = new List<IContentBuilderExtension>();

        public TileContentBuilderService(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>The builders, in the order they are asked: the higher priority first, then the order added.</summary>
        public IList<IContentBuilderExtension> Builders { get { return m_builders.AsReadOnly(); } }

        /// <summary>Creates and adds the content builders the modules discovered.</summary>
        public void Add(IEnumerable<ModuleBase> modules)
        {
            foreach (Type type in modules.SelectMany(m => m.DiscoveredTypes).Where(t => typeof(IContentBuilderExtension).IsAssignableFrom(t)))
            {
                if (type.GetConstructor(Type.EmptyTypes) != null)
                    Add((IContentBuilderExtension)Activator.CreateInstance(type));
            }
        }

        /// <summary>Initializes the builder with the workspace and puts it after those of its priority or higher.</summary>
        public void Add(IContentBuilderExtension builder)
        {
            builder.Initialize(m_workspace);
            int index = m_builders.FindIndex(b => b.Priority < builder.Priority);
            m_builders.Insert(index < 0 ? m_builders.Count : index, builder);
        }

        public ITileContentGroup Build(object input)
        {
            return Ask(m_builders, input);
        }

        public ITileContentGroup Build(FieldsCollection fields)
        {
            return Ask(m_builders, fields);
        }

        /// <summary>The content of the builders that make that type of content.</summary>
        public ITileContentGroup Build(FieldsCollection fields, ContentTypes type)
        {
            return Ask(m_builders.Where(b => (b.ContentTypes & type) == type), fields);
        }

        public ITileContentGroup Build(Guid entityGuid)
        {
            FieldsCollection fields = FieldsOf(entityGuid);
            return fields == null ? null : Build(fields);
        }

        public ITileContentGroup Build(Guid entityGuid, ContentTypes type)
        {
            FieldsCollection fields = FieldsOf(entityGuid);
            return fields == null ? null : Build(fields, type);
        }

        public ITileContentGroup Build(IBOEntity entity, ContentTypes type)
        {
            return entity == null ? null : Build(FieldsOf(entity), type);
        }

        /// <summary>An entity's id is built as the entity; any other text is asked of the builders as it is.</summary>
        public ITileContentGroup Build(string content)
        {
            Guid entityGuid;
            return Guid.TryParse(content, out entityGuid) ? Build(entityGuid) : Build((object)content);
        }

        public IList<ITileContent> BuildSubContents(Guid source, FieldsCollection fields)
        {
            ITileContent current;
            return BuildSubContents(source, null, fields, out current);
        }

        /// <summary>The sub-contents of every builder, by priority; current is the first a builder names.</summary>
        public IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            current = null;
            var contents = new List<ITileContent>();
            foreach (ContentBuilderExtensionBase builder in m_builders.OfType<ContentBuilderExtensionBase>())
            {
                ITileContent first;
                IList<ITileContent> built = builder.BuildSubContents(source, parent, fields, out first);
                if (built != null)
                    contents.AddRange(built);
                if (current == null)
                    current = first;
            }

            return contents.Count == 0 ? null : contents;
        }

        /// <summary>A drag of an entity carries its content.</summary>
        public object BuildDraggableObject(Guid entityGuid, object source)
        {
            return Build(entityGuid);
        }

        public object BuildDraggableObject(Guid entityGuid, object source, ContentTypes type)
        {
            return Build(entityGuid, type);
        }

        /// <summary>The fields an entity is built from: its id as the source entity and under its type's key (CameraGuid,
        /// IntrusionAreaGuid, ...: each name of its type; a door's under AccessPointGroupGuid too, the key its content
        /// reads); null when the Directory does not know it.</summary>
        private FieldsCollection FieldsOf(Guid entityGuid)
        {
            IBOEntity entity = m_workspace.Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
            return entity == null ? null : FieldsOf(entity);
        }

        private static FieldsCollection FieldsOf(IBOEntity entity)
        {
            var fields = new FieldsCollection();
            fields.SetValue(FieldKeys.SourceEntityGuid, entity.EntityGuid);
            foreach (string name in Enum.GetNames(typeof(EntityType)).Where(n => Enum.Parse(typeof(EntityType), n).Equals(entity.Type)))
                fields.SetValue(name + "Guid", entity.EntityGuid);
            if (entity.Type == EntityType.Door)
                fields.SetValue("AccessPointGroupGuid", entity.EntityGuid);
            return fields;
        }

        private static ITileContentGroup Ask(IEnumerable<IContentBuilderExtension> builders, object input)
        {
            foreach (IContentBuilderExtension builder in builders)
            {
                ITileContentGroup content = builder.Build(input);
                if (content != null)
                    return content;
            }

            return null;
        }
    }
}
