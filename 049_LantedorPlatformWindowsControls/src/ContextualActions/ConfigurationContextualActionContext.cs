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
    /// Defines the configuration contextual action context.
    /// </summary>
    public sealed class ConfigurationContextualActionContext : ContextualActionContext, IConfigurationContextualActionContext
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="ConfigurationContextualActionContext"/>.
        /// </summary>
        /// <param name="target">The target element.</param>
        /// <param name="page">The configuration page.</param>
        /// <param name="selectedEntities">The selection state.</param>
        public ConfigurationContextualActionContext(UIElement target, IConfigurationPage page, IList<Guid> selectedEntities)
            : base(target)
        {
            // Neither the page nor the selection is checked for null; configuration actions check
            // SelectedEntities for null before use.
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
            // This Id matches the one CommonTaskContextualAction lists in its SupportedContexts.
            get { return ContextualActionContextGuids.Configuration; }
        }

        /// <summary>
        /// Gets the configuration page.
        /// </summary>
        public IConfigurationPage Page { get; private set; }

        /// <summary>
        /// Gets the entities selected in the configuration page.
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }

        #endregion
    }
}
