using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace Lantedor.Synergis.Common.Interfaces.EntityBrowser
{
    /// <summary>
    /// Fills the pop-up menu of an entity browser (a configuration page sets its own). Written from its
    /// implementation in 049 (EntityBrowserDefaultMenuProvider) and ConfigurationPage.
    /// </summary>
    public interface IEntityBrowserMenuProvider
    {
        /// <summary>Initializes the provider with the workspace; called before AddMenuItems.</summary>
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace);

        /// <summary>Adds the menu items for the selected entities of the browser (target) to <paramref name="items"/>.</summary>
        void AddMenuItems(IList items, IList<Guid> selectedEntities, UIElement target, bool supportSorting, bool addCustom);
    }
}
