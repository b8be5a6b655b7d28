// Written from its callers: the content builders of 039, 043 and 054 (Build from fields, from objects or from an
// input, the object types of saved contents, the sub-contents of a source, their kind and priority).
using System;
using System.Collections;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents.Extensions
{
    /// <summary>
    /// A builder of tile contents, for one kind of entity or event: the workspace asks each builder, by priority,
    /// for the content of what is dropped on or sent to a tile; a builder that does not know it answers null.
    /// </summary>
    public class ContentBuilderExtensionBase : Lantedor.Epsilon.Common.Interfaces.Extensibility.IContentBuilderExtension
    {
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The workspace's Directory connection, or null before Initialize.</summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get { return Workspace != null ? Workspace.Proxy : null; }
        }

        /// <summary>The kinds of content the builder makes.</summary>
        public virtual ContentTypes ContentTypes
        {
            get { return ContentTypes.Default; }
        }

        /// <summary>The order in which builders are asked: the higher first.</summary>
        public virtual int Priority
        {
            get { return 0; }
        }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        /// <summary>The content of the input: event fields go to Build(FieldsCollection), a list of objects to Build(IEnumerable); else null.</summary>
        public virtual ITileContentGroup Build(object input)
        {
            var fields = input as FieldsCollection;
            if (fields != null)
            {
                return Build(fields);
            }

            var data = input as IEnumerable;
            return data != null && !(input is string) ? Build(data) : null;
        }

        /// <summary>The type of a saved content by its type name, or null when the builder does not make it.</summary>
        /// <summary>Adds to the query what the contents this extension builds for the entity will read, to load it ahead.</summary>
        public virtual void FillPrefetchQuery(Lantedor.Sentinel.Common.Interfaces.ReportQuery.IEntityQuery query, Guid entity, int queryId)
        {
        }

        public virtual Type GetObjectType(string objectTypeName)
        {
            return null;
        }

        /// <summary>The contents of the source shown under the parent group, and the one to show first; null when the builder has none.</summary>
        public virtual IList<ITileContent> BuildSubContents(Guid source, ITileContentGroup parent, FieldsCollection fields, out ITileContent current)
        {
            current = null;
            return null;
        }

        /// <summary>The content of a list of objects, or null.</summary>
        protected virtual ITileContentGroup Build(IEnumerable data)
        {
            return null;
        }

        /// <summary>The content of an event's fields, or null.</summary>
        protected virtual ITileContentGroup Build(FieldsCollection data)
        {
            return null;
        }

        /// <summary>The group of the entity an event came from (its SourceEntityGuid field), initialized with the
        /// workspace; the event's content shows it beside the event (054's and 039's event content builders).</summary>
        protected IEntityContentGroup BuildSourceEntityContent(FieldsCollection fields)
        {
            var group = new EntityContentGroup(fields.GetValueOrDefault<Guid>("SourceEntityGuid"), new ITileContent[0]);
            group.Initialize(Workspace);
            return group;
        }

        /// <summary>True when the field of this name holds an id (not the empty one).</summary>
        protected static bool IsValidGuidField(FieldsCollection data, string name)
        {
            return data != null && data.GetValueOrDefault<System.Guid>(name) != System.Guid.Empty;
        }
    }
}
