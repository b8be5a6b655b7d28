// The configuration page as the entity browser, drag and drop and contextual actions see it, written from their callers in 049.
using System;
using System.Collections;

namespace Lantedor.Synergis.Common.Interfaces.Pages
{
    /// <summary>A page of a configuration task (custom items are the pages of a sub-task that are not entity lists).</summary>
    public enum TaskCustomItem
    {
        /// <summary>The access-control configuration task's own items (039).</summary>
        AccessControl,
    }

    /// <summary>A Config Tool page: an entity browser on one side and the displayed entity's tab pages on the other.</summary>
    public interface IConfigurationPage
    {
        /// <summary>Gets or sets the tab page that shows the displayed entity, or null.</summary>
        object CurrentTabPage { get; set; }

        /// <summary>Gets the sub-items (custom pages) of the selected navigation item.</summary>
        IList CustomItems { get; }

        /// <summary>Gets the items of the page's navigation bar.</summary>
        IList NavigationBarItems { get; }

        /// <summary>Gets or sets the items selected in the entity browser.</summary>
        IEnumerable SelectedItems { get; set; }

        /// <summary>
        /// Asks the user to save or discard pending edits: true when there is nothing left to save,
        /// false when saving or discarding failed, null when the user cancelled.
        /// </summary>
        bool? EndModifications();

        /// <summary>Shows the entity in the page; Guid.Empty clears it.</summary>
        void DisplayEntity(Guid entity);

        /// <summary>The entity the page shows; Guid.Empty when none (039's add-credential action hands it to its wizard).</summary>
        Guid DisplayedEntity { get; }
    }
}
