namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Interfaces.SystemStatus.Providers;
    using Lantedor.Platform.Windows.Data.ContextualActions;

    #endregion

    /// <summary>
    /// Defines the contextual action context linked to the system status page.
    /// </summary>
    public sealed class SystemStatusContextualActionActionContext : ContextualActionContext, ISystemStatusContextualActionContext
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="SystemStatusContextualActionActionContext"/> class.
        /// </summary>
        /// <param name="target">The target element.</param>
        /// <param name="provider">The system status provider.</param>
        /// <param name="selectedEntities">The selection state.</param>
        public SystemStatusContextualActionActionContext(UIElement target, ISystemStatusProvider provider, IList<Guid> selectedEntities)
            : base(target)
        {
            // The provider may be null; actions that test its type must check for null first.
            Provider = provider;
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
            // This Id matches the one SystemStatusContextualAction lists in its SupportedContexts.
            get { return ContextualActionContextGuids.SystemStatus; }
        }

        /// <summary>
        /// Gets the system status provider.
        /// </summary>
        public ISystemStatusProvider Provider { get; private set; }

        /// <summary>
        /// Gets the selection context.
        /// </summary>
        public IList<Guid> SelectedEntities { get; private set; }

        #endregion
    }
}
