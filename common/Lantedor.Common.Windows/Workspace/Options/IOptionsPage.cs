// Written from its implementations in 054 (the vault and CCTV keyboard option pages): what every option page does.
using System;
using System.Windows;

namespace Lantedor.Workspace.Options
{
    /// <summary>A page of the workspace's options dialog: it loads its settings, checks and saves them, or drops the changes.</summary>
    public interface IOptionsPage
    {
        /// <summary>The page as the dialog shows it.</summary>
        UIElement View { get; }

        /// <summary>Raised when the user changes a setting.</summary>
        event EventHandler<ModifiedEventsArgs> Modified;

        void Load();

        /// <summary>False when a setting cannot be saved as it is.</summary>
        bool Validate();

        void Save();

        void Cancel();
    }
}
