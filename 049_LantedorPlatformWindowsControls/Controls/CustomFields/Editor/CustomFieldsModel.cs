using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.CustomFields.Editor
{
    /// <summary>
    /// The custom field values of an entity being created or edited (or, with an empty guid, the default values of
    /// the entities of a type), as the custom fields editor shows and changes them.
    /// </summary>
    public class CustomFieldsModel : DependencyObject
    {
        public CustomFieldsModel(Lantedor.Workspace.IWorkspace workspace, Guid entity, EntityType entityType)
        {
            Workspace = workspace;
            Entity = entity;
            EntityType = entityType;
        }

        public Lantedor.Workspace.IWorkspace Workspace { get; }

        public Guid Entity { get; }

        public EntityType EntityType { get; }

        /// <summary>The values entered, by custom field.</summary>
        public IDictionary<Guid, object> Values { get; } = new Dictionary<Guid, object>();
    }
}
