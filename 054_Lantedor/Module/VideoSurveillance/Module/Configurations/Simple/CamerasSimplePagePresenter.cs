// Written from its callers in 054 (the simple cameras page: discovery toggled by one button, a discovered unit added
// from its row): the units the workspace's unit enrolment service discovered, and their enrolment by the enroller of
// their unit type.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.VideoSurveillance.Module.Configurations.Simple
{
    public class CamerasSimplePagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>The units discovered while discovering, one item each.</summary>
        public ObservableCollection<DiscoveredUnitItem> DiscoveredUnits { get; } = new ObservableCollection<DiscoveredUnitItem>();

        public bool IsDiscovering { get; private set; }

        private IUnitEnrollmentService EnrollmentService => ((Lantedor.Workspace.IWorkspace)Workspace)?.Services.Get<IUnitEnrollmentService>();

        public override IConfigurationSubPageView CreateView()
        {
            return new CamerasSimplePage();
        }

        /// <summary>Lists the units the service discovered, and those it discovers until StopDiscovering.</summary>
        public void StartDiscovering()
        {
            var service = EnrollmentService;
            if (service == null || IsDiscovering)
                return;
            service.DiscoveredUnitsChanged += OnDiscoveredUnitsChanged;
            IsDiscovering = true;
            RefreshDiscoveredUnits();
        }

        public void StopDiscovering()
        {
            var service = EnrollmentService;
            if (service != null)
                service.DiscoveredUnitsChanged -= OnDiscoveredUnitsChanged;
            IsDiscovering = false;
        }

        /// <summary>Has the enroller of the unit's type add it to the system (through its manual add when asked).</summary>
        public void AddUnit(DiscoveredUnitItem item, bool manually)
        {
            var enroller = EnrollmentService?.UnitEnrollers.FirstOrDefault(e => e.UnitType == item.UnitType);
            if (enroller == null || item.Unit == null)
                return;
            if (manually)
                enroller.ManuallyAddUnit(item.Unit);
            else
                enroller.AddUnit(item.Unit);
        }

        private void OnDiscoveredUnitsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshDiscoveredUnits();
        }

        private void RefreshDiscoveredUnits()
        {
            var service = EnrollmentService;
            DiscoveredUnits.Clear();
            foreach (var unit in service.DiscoveredUnits)
                DiscoveredUnits.Add(new DiscoveredUnitItem(Workspace, unit, service));
        }
    }
}
