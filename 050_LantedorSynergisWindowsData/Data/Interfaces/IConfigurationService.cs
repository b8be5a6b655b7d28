// Written from its callers: 039's module (extension-specific unit pages) and contextual actions, and 054's.
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Synergis.Windows.Data.Interfaces
{
    /// <summary>
    /// The configuration application's service (registered by the host that shows entities' configuration pages):
    /// it shows an entity, creates the add-entity wizard of a type, and asks the modules for the pages it adds to an
    /// entity's tabs.
    /// </summary>
    public interface IConfigurationService
    {
        /// <summary>Raised as an entity's configuration tabs are built, for modules to add their own pages.</summary>
        event EventHandler<AddAdditionalConfigurationPageEventArgs> AddAdditionalConfigurationPages;

        /// <summary>Shows the entity's configuration pages.</summary>
        void DisplayEntity(Guid entity);

        /// <summary>The add-entity wizard of the type; null when no module offers one.</summary>
        WizardStateMachine CreateEntityWizard(EntityType entityType);
    }
}
