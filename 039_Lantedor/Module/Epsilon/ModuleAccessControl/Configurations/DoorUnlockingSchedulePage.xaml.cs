// The door unlocking schedule page's code-behind in its plainest form (the checkout has the presenter only): the
// add command picks schedules in the entity browser, the remove command takes the selected ones off the list the
// toolbar holds.
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    public partial class DoorUnlockingSchedulePage
    {
        public DoorUnlockingSchedulePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The toolbar arrives as the command parameter, and its Content decides the target: the
        /// coverage list gets the picked schedules, and any other content sends them to the
        /// exception list. With no presenter or toolbar, a cancelled dialog or nothing picked, it
        /// returns and leaves the command unhandled.
        /// </summary>
        private void OnAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var toolbar = e.Parameter as EditableListToolbar;
            if (Presenter == null || toolbar == null)
                return;
            using (var browser = new EntityBrowserDlg())
            {
                browser.Initialize(Workspace);
                browser.EntityTypes.Add(EntityType.Schedule);
                browser.SelectableEntityTypes.Add(EntityType.Schedule);
                // Schedules already on either list are excluded, so a schedule cannot be added
                // twice or to both lists.
                browser.ExcludedEntities.AddRange(Presenter.UnlockingCoveragesEntities);
                browser.ExcludedEntities.AddRange(Presenter.UnlockingExceptionCoveragesEntities);
                if (browser.ShowDialog() != true || browser.SelectedEntities.Count == 0)
                    return;
                if (toolbar.Content == m_lvUnlockingCoverages)
                    Presenter.InsertUnlockingCoverageEntities(browser.SelectedEntities);
                else
                    Presenter.InsertUnlockingExceptionCoverageEntities(browser.SelectedEntities);
            }
            e.Handled = true;
        }

        private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var toolbar = e.Parameter as EditableListToolbar;
            var list = toolbar?.Content as ListView;
            if (Presenter == null || list == null)
                return;
            // The selection is copied before removal, so the presenter's changes do not alter what
            // is being read. Every selected item must be an EntityItem, or the cast throws.
            var selected = list.SelectedItems.Cast<EntityItem>().ToList();
            // The list's identity picks the presenter method, and an empty selection still reaches
            // it as an empty list.
            if (list == m_lvUnlockingCoverages)
                Presenter.RemoveUnlockingEntities(selected);
            else
                Presenter.RemoveUnlockingExceptionEntities(selected);
            e.Handled = true;
        }
    }
}
