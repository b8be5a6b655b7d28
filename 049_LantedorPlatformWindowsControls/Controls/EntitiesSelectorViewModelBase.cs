using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The model of a list of entities the user adds to and removes from (a cardholder's groups): the entity types
    /// offered, those selected, those not offered, and whether the selection may be removed.
    /// </summary>
    public abstract class EntitiesSelectorViewModelBase
    {
        protected EntitiesSelectorViewModelBase(IWorkspace workspace, IList<Guid> excludedEntities)
        {
            Workspace = workspace;
            ExcludedEntities = excludedEntities ?? new List<Guid>();
        }

        public IWorkspace Workspace { get; }

        /// <summary>The entity types the user picks among.</summary>
        public EntityTypeCollection EntityTypes { get; set; } = new EntityTypeCollection();

        /// <summary>The entities the list is not to offer.</summary>
        public IList<Guid> ExcludedEntities { get; }

        public IList<Guid> SelectedEntities { get; set; } = new List<Guid>();

        /// <summary>True when the selection may be removed from the list; an empty selection may not.</summary>
        protected virtual bool CanRemoveSelectedEntities()
        {
            return SelectedEntities != null && SelectedEntities.Count > 0;
        }

        /// <summary>Lets the model constrain the search that picks entities to add.</summary>
        protected virtual void OnBeforeQueryLaunched(object sender, BeforeQueryLaunchedEventArgs e)
        {
        }
    }
}
