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

        /// <summary>The field values the editor shows, one per custom field of the entity type (the editor fills it).</summary>
        public List<Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems.TypedFieldItemValueBase> CustomFieldItems { get; } = new List<Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems.TypedFieldItemValueBase>();

        /// <summary>True when every field value is valid (a mandatory field has a value).</summary>
        public bool IsValid()
        {
            return CustomFieldItems.TrueForAll(item => item.IsValueValid());
        }
    }
}
