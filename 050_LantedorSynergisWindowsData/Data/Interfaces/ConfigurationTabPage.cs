// The tab pages of the configuration pages, written from their callers in 049 (ConfigurationPage).
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Windows.Data.Interfaces
{
    /// <summary>A control whose edits are saved or discarded together.</summary>
    public interface ICommittableControl
    {
        /// <summary>Gets whether the control holds edits that are neither saved nor discarded.</summary>
        bool HasConfigurationChanged { get; }

        /// <summary>Saves the edits; true when they were saved.</summary>
        bool CommitConfiguration();

        /// <summary>Saves the edits; true when they were saved. endingModifications is true when the user chose to save while leaving the entity.</summary>
        bool CommitConfiguration(bool endingModifications);

        /// <summary>Discards the edits; true when they were discarded.</summary>
        bool RollbackConfiguration();
    }

    /// <summary>The tab page a configuration page shows its displayed entity in.</summary>
    public interface IConfigurationTabPage : ICommittableControl
    {
        /// <summary>Gets the entity the tab page shows, or null.</summary>
        IBOEntity Entity { get; }

        /// <summary>Gets or sets whether the tab page's configuration page is the active page.</summary>
        bool IsActive { get; set; }

        /// <summary>Brings the tab page to the front and gives it the keyboard focus.</summary>
        void BringToFocus();
    }
}
