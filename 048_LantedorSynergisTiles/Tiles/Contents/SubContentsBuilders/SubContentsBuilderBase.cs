// Written from its callers: the content builders of 039 and 054 choose one for a source entity, initialize it,
// let it add the contents of the source and read the one to show first.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Synergis.Tiles.Contents.SubContentsBuilders
{
    /// <summary>Adds the contents that show a source entity (a camera, a sequence, a cardholder) to a tile's list.</summary>
    public abstract class SubContentsBuilderBase
    {
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The content to show first, or null for the first of the list.</summary>
        public ITileContent CurrentTileContent { get; protected set; }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        /// <summary>Adds the contents of the source, built with the fields, to the list.</summary>
        public abstract void Build(IBOEntity source, FieldsCollection fields, ref List<ITileContent> contents);
    }
}
