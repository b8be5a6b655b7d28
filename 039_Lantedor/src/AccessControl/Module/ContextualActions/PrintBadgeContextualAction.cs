/*
 * Offers a badge-printing action for selected cardholders or credentials. CanExecute allows it
 * only with the PrintBadges privilege and, for credentials, only when no loaded credential is a
 * PIN, password or user-name type. Execute turns the selection into one list of GUIDs and hands
 * that list to the workspace's IPrintService: each cardholder's credentials (or the cardholder
 * itself when it has none), or else the selected credentials as they are.
 */
namespace Lantedor.AccessControl.Module.ContextualActions
{
    using System;
    using System.Collections.Generic;
    using Lantedor.AccessControl.Interfaces.Services;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Controls.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.Credentials;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Contextual action to print a badge.
    /// </summary>
    [ContextualAction(160, "{D368524A-19E4-4021-B135-67EFBBA43C6E}")]
    public sealed class PrintBadgeContextualAction : CommonTaskContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("{994e9538-26f7-4d4e-9711-17fce7f8af56}");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrintBadgeContextualAction"/> class.
        /// </summary>
        public PrintBadgeContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.PrintBadge);
            Name = TLanguage.GetString(2340);
        }

        /// <summary>
        /// Determines whether the contextual action can be executed
        /// </summary>
        /// <param name="context">The context of the action</param>
        /// <returns>True, if it can be executed, otherwise false</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            if (!base.CanExecute(context))
            {
                return false;
            }

            // The type comes from the base helper for the context; only Cardholder and Credential
            // can lead to true, and any other type falls through to the final false.
            EntityType entityType = GetEntityType(context);
            switch (entityType)
            {
                case EntityType.Cardholder:
                    // For cardholders only the privilege matters, whatever the number selected.
                    return Workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.PrintBadges);
                case EntityType.Credential:
                    // A single loaded credential of a keyboard-entry type (PIN, password, or user
                    // name with password) turns the action off for the whole selection;
                    // credentials that fail to load are skipped rather than blocking it.
                    foreach (Guid cred in context.SelectedEntities)
                    {
                        IBOCredential iboCred = Proxy.EntityManager.GetEntity<IBOCredential>(cred);
                        if (iboCred == null)
                        {
                            continue;
                        }

                        switch (iboCred.CredentialType)
                        {
                            case CredentialType.Pin:
                            case CredentialType.Pin_UserName_Password:
                            case CredentialType.Password:
                            case CredentialType.UserName_Password:
                                return false;
                        }
                    }

                    // Reached only when no loaded credential has one of those types.
                    return Workspace.Privileges.HasPrivilege(Synergis.Common.Enumerations.Privilege.PrintBadges);
            }

            return false;
        }

        /// <summary>
        /// Executes the action
        /// </summary>
        /// <param name="context">Context of the action</param>
        /// <returns>True if already handled, otherwise false</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            if (context.SelectedEntities == null)
            {
                // With no selection the action is reported as not handled.
                return false;
            }

            // Force selected entities to be cardholders
            List<Guid> cardholders = new List<Guid>();
            // Both flags start true, and each loaded entity clears the flag for the type it is
            // not. A mix of cardholders and credentials therefore clears both flags, and the list
            // sent to the print service stays empty.
            bool soleCardholder = true;
            bool soleCredential = true;

            // Every selected entity is resolved here; one that does not load is skipped.
            foreach (Guid selectedGuid in context.SelectedEntities)
            {
                var baseEntity = Proxy.EntityManager.GetEntity<IBOEntity>(selectedGuid);
                if (baseEntity == null)
                {
                    continue;
                }

                EntityType type = baseEntity.Type;
                if (type != EntityType.Cardholder)
                {
                    soleCardholder = false;
                }

                if (type != EntityType.Credential)
                {
                    soleCredential = false;
                }
            }

            // A cardholder with credentials contributes each credential's GUID instead of its own,
            // and one without credentials contributes its own GUID. For example, cardholder A with
            // two credentials and cardholder B with none give three GUIDs: A's two credentials,
            // then B.
            if (soleCardholder)
            {
                foreach (Guid guid in context.SelectedEntities)
                {
                    IBOCardholder cardholder = Proxy.EntityManager.GetEntity<IBOCardholder>(guid);
                    if (cardholder != null)
                    {
                        if (cardholder.Credentials.Count == 0)
                        {
                            cardholders.Add(guid);
                        }
                        else
                        {
                            cardholders.AddRange(cardholder.Credentials);
                        }
                    }
                }
            }

            if (soleCredential)
            {
                // Selected credentials are passed on unchanged.
                cardholders.AddRange(context.SelectedEntities);
            }

            // With no print service registered nothing is printed, but Execute still reports the
            // action as handled.
            IPrintService printService = Workspace.Services.Get<IPrintService>();
            if (printService != null)
            {
                printService.PrintBadge(cardholders);
            }

            return true;
        }
    }
}
