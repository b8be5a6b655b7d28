// Written from its callers in 049 (EntityBrowserPopup, ConfigurationPage, BrowserItem).
using System;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The base of the items shown for an entity (browser items, list items): the entity's id and
    /// type.
    /// </summary>
    public abstract class EntityItem : DependencyObject, IEntityItem
    {
        /// <summary>Gets the id of the entity.</summary>
        public abstract Guid Guid { get; }

        /// <summary>Gets the type of the entity.</summary>
        public abstract EntityType Type { get; }
    }
}
