namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    #endregion

    /// <summary>
    /// Defines a base class for the contextual action that is restricted to administrator of where the selected entity.
    /// </summary>
    [AccessReservedToAdmin(true)]
    public abstract class RestrictedCommonTaskContextualAction : CommonTaskContextualAction
    {
        #region Operations

        /// <summary>
        /// Indicates whether the given context is supported, ie. does not have the right number of operands or operandes
        /// having the correct type.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns>true when the given context is supported; false otherwise.</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            // Every check has to pass first; an empty or null selection, or a missing workspace or
            // proxy, disables the action.
            if (base.CanExecute(context) && context.SelectedEntities != null && context.SelectedEntities.Count > 0 && Workspace != null && Proxy != null)
            {
                foreach (Guid itemGuid in context.SelectedEntities)
                {
                    // Make sure the selected entity is a role (that is not a member of a federation).
                    Guid underlyingGuid = GetUnderlyingGuid(itemGuid);
                    // The lookup uses the underlying guid, so for a federated directory the check
                    // is made against its master role.
                    IBORole role = Proxy.EntityManager.GetEntity<IBORole>(underlyingGuid);
                    // Non-role entities are skipped. A role only blocks the action when the user
                    // is not an administrator, has no Administration privilege on it and is not
                    // its partition admin.
                    if (role != null
                        && !Proxy.IsAdministrator
                        && !Workspace.Privileges.HasPrivilege(underlyingGuid, EntityAccessLevel.Administration)
                        && !role.UserIsPartitionAdmin(Proxy.EntityManager.CurrentUser.EntityGuid))
                    {
                        // If the user is not an admin or a partition admin of the role, returns not able to execute.
                        return false;
                    }
                }

                // Reached only when no selected role denied access; a selection without any roles
                // is allowed.
                return true;
            }

            // If the context is not of appropriate form or not executing in the context of SecurityCenter, returns not able to execute.
            return false;
        }

        #endregion
    }
}
