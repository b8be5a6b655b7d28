namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Interfaces.SystemStatus.Providers;
    using Lantedor.Platform.Windows.Data.ContextualActions;

    #endregion

    /// <summary>
    /// Defines a contextual action that can be used in the system status page.
    /// </summary>
    public abstract class SystemStatusContextualAction : ContextualAction, ISystemStatusContextualAction
    {
        #region Properties

        /// <summary>
        /// Gets the context supported by this action. The action will only be included in the contextual action once
        /// it can be validated that all the supported contexts are part of the contextual action being built.
        /// </summary>
        public override IList<Guid> SupportedContexts
        {
            // A new list is returned on each call, so callers may change it without affecting the
            // action.
            get { return new List<Guid> { ContextualActionContextGuids.SystemStatus }; }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="context">The context in which the action can be executed.</param>
        /// <returns><code>true</code> when sucessfully executed; otherwise <code>false</code>.</returns>
        public abstract bool Execute(ISystemStatusContextualActionContext context);

        #endregion

        #region Contextual operations

        /// <summary>
        /// Indicates whether the given context is supported, ie. does not have the right number of operands or operandes
        /// having the correct type.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns><code>true</code> when the context can be executed; otherwise <code>false</code>.</returns>
        public sealed override bool CanExecute(IContextualActionContext context)
        {
            // Other context types are rejected here, so subclasses only ever see system status
            // contexts.
            var systemStatus = context as ISystemStatusContextualActionContext;
            return systemStatus != null && CanExecute(systemStatus);
        }

        /// <summary>
        /// Indicates whether the given context is supported.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns><code>true</code> when the context can be executed; otherwise <code>false</code>.</returns>
        public virtual bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // By default every system status context is accepted; subclasses can override this to
            // narrow it.
            return true;
        }

        /// <summary>
        /// Executes the contextual action.
        /// </summary>
        /// <param name="context">The context in which the action is executed.</param>
        /// <returns><code>true</code> when sucessfully executed; otherwise <code>false</code>.</returns>
        public sealed override bool Execute(IContextualActionContext context)
        {
            var systemStatus = context as ISystemStatusContextualActionContext;
            // A context of the wrong type reports failure and never reaches the typed Execute.
            return systemStatus != null && Execute(systemStatus);
        }

        #endregion

        #region Helper operations

        /// <summary>
        /// Checks if the given provider is of the desired type.
        /// </summary>
        /// <param name="provider">The provider.</param>
        /// <param name="type">The type.</param>
        /// <returns>true if the provider is of the desired type, false if not.</returns>
        protected bool ProviderIsOfType(ISystemStatusProvider provider, Type type)
        {
            // This matches the provider's exact type, or a provider that derives from or implements
            // the given type.
            return type.IsAssignableFrom(provider.GetType()) || provider.GetType().IsSubclassOf(type);
        }

        #endregion
    }
}
