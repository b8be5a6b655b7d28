// Written from its caller in 039 (the map's people count opens the people counting task and preselects the area on
// it): the people counting page. Its XAML and code-behind were not shipped; this is its plainest working form: the
// areas that count people, with their counts, and the cardholders in the selected area (the page's items, 039's own).
// No [Task] registration: its name, category and image ids are not in the checkout.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Layouts;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.People
{
    public class PeopleCountingPage : PageLayoutBase
    {
        /// <summary>The areas with access control, each with its people count.</summary>
        public ObservableCollection<PeopleCountingAreaItem> Areas { get; } = new ObservableCollection<PeopleCountingAreaItem>();

        /// <summary>The cardholders counted in the selected area.</summary>
        public ObservableCollection<PeopleCountingCardholderItem> Cardholders { get; } = new ObservableCollection<PeopleCountingCardholderItem>();

        /// <summary>The selected area; Guid.Empty when none.</summary>
        public Guid SelectedArea { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            Areas.Clear();
            var proxy = Workspace?.Proxy;
            if (proxy == null)
                return;
            foreach (var area in proxy.EntityManager.GetEntityList(EntityType.Area).Select(id => proxy.EntityManager.GetEntity<IBOArea>(id)))
            {
                if (area != null && area.AccessControlSupport)
                    Areas.Add(new PeopleCountingAreaItem(proxy, area));
            }
        }

        /// <summary>Selects the area and lists the cardholders it counts.</summary>
        public void SelectArea(Guid area)
        {
            SelectedArea = area;
            Cardholders.Clear();
            var proxy = Workspace?.Proxy;
            var boArea = proxy?.EntityManager.GetEntity<IBOArea>(area);
            if (boArea == null || !boArea.PeopleCountEnabled)
                return;
            foreach (var record in boArea.PeopleCount)
            {
                var cardholder = proxy.EntityManager.GetEntity<IBOCardholder>(record.Cardholder);
                if (cardholder != null)
                    Cardholders.Add(new PeopleCountingCardholderItem(proxy, cardholder));
            }
        }

        protected override UIElement CreateView()
        {
            var areas = new ListBox { ItemsSource = Areas, DisplayMemberPath = "Name" };
            areas.SelectionChanged += (sender, e) =>
            {
                var item = areas.SelectedItem as PeopleCountingAreaItem;
                if (item != null)
                    SelectArea(item.EntityGuid);
            };
            var panel = new DockPanel();
            DockPanel.SetDock(areas, Dock.Left);
            panel.Children.Add(areas);
            panel.Children.Add(new ListBox { ItemsSource = Cardholders, DisplayMemberPath = "Name" });
            return panel;
        }
    }
}
