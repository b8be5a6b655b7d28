namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Synergis.Common.Interfaces.Pages;

    #endregion

    /// <summary>
    /// Defines a contextual action context for the add entity page.
    /// </summary>
    public sealed class AddEntityContextualActionContext : ContextualActionContext, IAddEntityContextualActionContext
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="AddEntityContextualActionContext"/> class.
        /// </summary>
        /// <param name="target">The target element.</param>
        /// <param name="page">The configuration page.</param>
        /// <param name="selectedEntities">The selection state.</param>
        public AddEntityContextualActionContext(UIElement target, IConfigurationPage page, IList<Guid> selectedEntities)
            : base(target)
        {
            // Neither the page nor the selection is checked for null; actions using them must
            // allow for that.
            Page = page;
            // The list is kept by reference, so later changes by the caller show up in this
            // context.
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
            get { return ContextualActionContextGuids.AddEntity; }
        }

        /// <summary>
        /// Gets the configuration page.
        /// </summary>
        public IConfigurationPage Page { get; private set; }

        /// <summary>
        /// Gets the selection state.
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }

        #endregion
    }
}
