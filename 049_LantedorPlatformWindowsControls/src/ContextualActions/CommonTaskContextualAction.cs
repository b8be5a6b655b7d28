namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.Application;

    #endregion

    /// <summary>
    /// Defines the contracts for contextual actions usable in the common task context, ie. the configuration task.
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    public abstract class CommonTaskContextualAction : ContextualAction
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
            get { return new List<Guid> { ContextualActionContextGuids.Configuration }; }
        }

        #endregion

        #region Operations

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="context">The context in which the action can be executed.</param>
        /// <returns><code>true</code> when sucessfully executed; otherwise <code>false</code>.</returns>
        public abstract bool Execute(IConfigurationContextualActionContext context);

        #endregion

        #region Contextual operations

        /// <summary>
        /// Indicates whether the given context is supported, ie. does not have the right number of operands or operandes
        /// having the correct type.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns>true when the given context is supported; false otherwise.</returns>
        public virtual bool CanExecute(IConfigurationContextualActionContext context)
        {
            return true;
        }

        /// <summary>
        /// Indicates whether the contextual action can be executed in the given context.
        /// </summary>
        /// <param name="context">The context in which the action will be executed.</param>
        /// <returns>true when the action can be execute; false otherwise.</returns>
        public sealed override bool CanExecute(IContextualActionContext context)
        {
            var commonTask = context as IConfigurationContextualActionContext;
            if (commonTask != null)
            {
                // Lookups on a deleted entity can throw while the menu is being prepared; the
                // action is then shown as disabled instead of crashing.
                try
                {
                    return CanExecute(commonTask);
                }
                catch (Exception)
                {
                    // CanExecute is called each time the right-click context menu (item or item background)
                    // is just about to be shown in the config page The result is used to
                    // enable or disable the menu item(s) corresponding to the contextual
                    // action(s). Calling guid of a deleted item will return an error in the sdk.
                    // Since the item does not exist, the right-click context menu cannot be shown
                    // for it, so catching the exception is just a precaution.
                }
            }

            // Also returned for contexts that are not configuration contexts.
            return false;
        }

        /// <summary>
        /// Executes the contextual action.
        /// </summary>
        /// <param name="context">The context in which the action will be executed.</param>
        /// <returns>true when the action can be executed; false otherwise.</returns>
        public sealed override bool Execute(IContextualActionContext context)
        {
            var commonTask = context as IConfigurationContextualActionContext;
            // A context of the wrong type reports failure and never reaches the typed Execute.
            return commonTask != null && Execute(commonTask);
        }

        #endregion

        #region Helper operations

        /// <summary>
        /// Gets the entity type of the first item in selectedEntities.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns>The type.</returns>
        protected EntityType GetEntityType(IConfigurationContextualActionContext context)
        {
            // System is the fallback when the selection is empty or the first entity cannot be
            // found.
            EntityType entityType = EntityType.System;
            if (context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                // Only the first selected entity is checked, so a mixed selection reports the type
                // of its first item.
                IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(context.SelectedEntities[0]);
                if (entity != null)
                {
                    entityType = entity.Type;
                }
            }

            return entityType;
        }

        /// <summary>
        /// Gets the underlying guid of the given one.
        /// </summary>
        /// <param name="guid">The guid.</param>
        /// <returns>The underlying guid.</returns>
        protected Guid GetUnderlyingGuid(Guid guid)
        {
            // Only administrators get guids remapped; for other users the guid is returned
            // unchanged.
            if (Proxy.IsAdministrator)
            {
                IBOArea area = Proxy.EntityManager.GetEntity<IBOArea>(guid);
                if (area != null && area.IsFederatedDirectory)
                {
                    // Prevent federation of in federation (is federated directory)
                    foreach (Guid parentGuid in area.HierarchicalParents)
                    {
                        IBOArea parent = Proxy.EntityManager.GetEntity<IBOArea>(parentGuid);
                        if (parent != null && parent.IsFederatedDirectory)
                        {
                            // A federated directory nested inside another federated directory maps
                            // to Guid.Empty, which finds no entity downstream.
                            return Guid.Empty;
                        }
                    }

                    // If a role, get master guid
                    return area.Owners.MasterRole;
                }
            }

            // Guids that are not federated directories pass through unchanged.
            return guid;
        }
        #endregion
    }
}
