using System;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.Wizards.Credential;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Interfaces;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.AccessControl.Module.ContextualActions
{
    /// <summary>
    /// This contextual action will enable the user to add credential for a cardholder
    /// </summary>
    [ContextualAction(110, "{D368524A-19E4-4021-B135-67EFBBA43C6E}")]
    public sealed class AddCredentialFromCardholderContextualAction : CommonTaskContextualAction
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        /// <remarks> 
        /// This GUID needs to be immutable even in newer versions of the SDK so the tasks can track user preferences.
        /// </remarks>
        public override Guid Id
        {
            // A new Guid is built on each read from a fixed literal, so the value stays the same
            // across calls and instances.
            get
            {
                return new Guid("{4DBA71C4-208F-4CDC-BDBC-67DBF2669BBE}");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddCredentialFromCardholderContextualAction"/> class.
        /// </summary>
        public AddCredentialFromCardholderContextualAction()
        {
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Creator);
            Name = TLanguage.GetString(Tokens.IDS_TaskCardholderAddCredential);
        }

        /// <summary>
        /// Determines whether this instance can execute the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>true if this instance can execute the specified context; otherwise, false.</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            // Base checks run first so the privilege and entity lookups below are skipped when the
            // base already rejects the context.
            if (!base.CanExecute(context))
                return false;
            
            if (!Workspace.Privileges.HasPrivilege(Privilege.AddCredentials))
            {
                return false;
            }

            // The task is offered only when exactly one entity is selected and it resolves to a
            // cardholder; no selection, several, or an unknown id all yield false.
            var found = false;
            if (Proxy != null && context.SelectedEntities != null && context.SelectedEntities.Count == 1)
            {
                var id = context.SelectedEntities[0];
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(id);
                if (entity != null && entity.Type == EntityType.Cardholder)
                {
                    found = true;
                }

            }

            return found;
        }

        /// <summary>
        /// Executes the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>true if the wizard started; otherwise, false.</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            var configurationService = Workspace.Services.Get<IConfigurationService>();
            if (configurationService != null)
            {
                var wizardStateMachine = configurationService.CreateEntityWizard(EntityType.Credential);

                if (wizardStateMachine == null)
                    return false;

                var page = context.Page;
                // Pending edits on the page are ended before the modal wizard opens.
                page.EndModifications();

                using(var dialog = new WizardDialog(wizardStateMachine))
                {
                    dialog.Initialize(Workspace);
                    // The wizard receives the entity shown on the page, not the selected id
                    // checked in CanExecute.
                    dialog.StateMachine.InputState = new AddCredentialWizardStateMachine.Input(page.DisplayedEntity);
                    dialog.ShowDialog();

                    var outcome = dialog.StateMachine.Output as AddEntityWizardStateMachineOutput;

                    // A cancelled or non-add wizard leaves Output null or of another type, so the
                    // page stays where it was.
                    if (outcome?.JumpToConfiguration == true)
                    {
                        // With no created guid this passes Guid.Empty to DisplayEntity.
                        page.DisplayEntity(outcome.CreatedEntityGuids.FirstOrDefault());
                    }
                }

                // Returns true once the dialog ran, whether or not a credential was created.
                return true;
            }
            return false;
        }
    }
}
