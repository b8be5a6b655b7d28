namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;

    #endregion

    /// <summary>
    /// Defines the sitemap contextual action context.
    /// </summary>
    public sealed class EntityBrowserContextualActionContext : ContextualActionContext, IEntityBrowserContextualActionContext
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="EntityBrowserContextualActionContext"/>.
        /// </summary>
        /// <param name="target">The target element.</param>
        /// <param name="selectedEntities">The selection state.</param>
        public EntityBrowserContextualActionContext(UIElement target, IList<Guid> selectedEntities)
            : base(target)
        {
            // The list is kept by reference and may be null, since it is not checked.
            SelectedEntities = selectedEntities;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the unique identifier of the context.
        /// </summary>
        public override Guid Id
        {
            // This Id is what lets an action list this context among its SupportedContexts.
            get { return ContextualActionContextGuids.EntityBrowser; }
        }

        /// <summary>
        /// Gets the entities selected in the sitemap.
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }

        #endregion
    }
}
