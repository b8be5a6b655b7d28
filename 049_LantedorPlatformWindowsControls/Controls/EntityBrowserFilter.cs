// Written from its callers in 049 (the views' Refresh).
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// The text an entity browser is filtered with: an entity is kept when its name holds the
    /// text, whatever the case.
    /// </summary>
    public class EntityBrowserFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityBrowserFilter"/> class.
        /// </summary>
        public EntityBrowserFilter(string text)
        {
            Text = text ?? string.Empty;
        }

        /// <summary>
        /// Gets the text searched in the entity names.
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Gets a value indicating whether the filter keeps every entity.
        /// </summary>
        public bool IsEmpty => string.IsNullOrWhiteSpace(Text);

        /// <summary>
        /// Tells whether the filter keeps an entity.
        /// </summary>
        public bool Matches(IBOEntity entity)
        {
            if (IsEmpty)
            {
                return true;
            }

            return entity != null && entity.Name != null && entity.Name.IndexOf(Text.Trim(), StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
