// Written from its callers in 054, 039 and 043 (content builders: the kinds they make, their order, a tile
// group built from the fields of an event or an entity).
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Tiles.Contents.Extensions
{
    public class ContentBuilderExtensionBase
    {
        /// <summary>The kinds of content this builder makes.</summary>
        public virtual ContentTypes ContentTypes { get { return ContentTypes.Live; } }

        /// <summary>The order among the builders of one kind: the lowest is asked first.</summary>
        public virtual int Priority { get { return 0; } }

        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy { get { return Workspace == null ? null : Workspace.Proxy; } }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>The tile group for the fields of an event or entity, or null when this builder makes none for them.</summary>
        protected virtual ITileContentGroup Build(FieldsCollection data)
        {
            return null;
        }
    }
}
