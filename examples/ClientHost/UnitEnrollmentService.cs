// The client application's unit enrolment service: the enrollers the modules hold (one a unit type), the units they
// list as the system's, and the enrolments the enrollers send to the roles, kept as pending until the enrollers report
// them. No unit discovery is in this checkout (the modules' UnitDiscovery assemblies are absent), so the units listed
// are those the enrollers find in the Directory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Platform.Interfaces.Unit;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Routables.Actions.Unit;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace ClientHost
{
    public class UnitEnrollmentService : IUnitEnrollmentService
    {
        private readonly IWorkspace m_workspace;
        private readonly TextWriter m_log;
        private readonly List<IUnitEnroller> m_enrollers = new List<IUnitEnroller>();
        private readonly List<KeyValuePair<UnitType, IUnitExtension>> m_extensions = new List<KeyValuePair<UnitType, IUnitExtension>>();
        private readonly Dictionary<Guid, DiscoveredUnit> m_units = new Dictionary<Guid, DiscoveredUnit>();
        private bool m_listed;
        private readonly List<IUnitAddStatus> m_pending = new List<IUnitAddStatus>();

        public UnitEnrollmentService(IWorkspace workspace, TextWriter log)
        {
            m_workspace = workspace;
            m_log = log;
        }

        public event NotifyCollectionChangedEventHandler DiscoveredUnitsChanged;

        /// <summary>The units each enroller lists as the system's, asked when first read after a change.</summary>
        public IEnumerable<DiscoveredUnit> DiscoveredUnits
        {
            get
            {
                if (!m_listed)
                {
                    m_listed = true;
                    m_units.Clear();
                    foreach (DiscoveredUnit unit in m_enrollers.SelectMany(e => e.GetEnrolledUnits()))
                        m_units[unit.Id] = unit;
                }
                return m_units.Values.ToList();
            }
        }

        public IEnumerable<IUnitEnroller> UnitEnrollers { get { return m_enrollers; } }

        /// <summary>The enrolments the enrollers sent, as their enrollers show them, updated as the roles answer.</summary>
        public IList<IUnitAddStatus> PendingEnrollments { get { return m_pending.AsReadOnly(); } }

        /// <summary>
        /// Creates and initializes the enrollers among a module's classes (the service must be registered first: they
        /// ask the workspace for it); the module's unit extensions serve the unit type of its enroller.
        /// </summary>
        public void AddEnrollers(IEnumerable<Type> types)
        {
            var added = new List<IUnitEnroller>();
            foreach (Type type in types.Where(t => typeof(IUnitEnroller).IsAssignableFrom(t)))
            {
                var enroller = (IUnitEnroller)Activator.CreateInstance(type);
                enroller.Initialize(m_workspace);
                enroller.AddUnitStatusChanged += OnAddUnitStatusChanged;
                m_enrollers.Add(enroller);
                added.Add(enroller);
                m_log.WriteLine("{0}: enrols {1} units", type.FullName, enroller.UnitType);
            }

            foreach (Type type in types.Where(t => typeof(IUnitExtension).IsAssignableFrom(t)))
            {
                var extension = (IUnitExtension)Activator.CreateInstance(type);
                foreach (IUnitEnroller enroller in added)
                    m_extensions.Add(new KeyValuePair<UnitType, IUnitExtension>(enroller.UnitType, extension));
            }
        }

        public IEnumerable<T> GetExtensions<T>(UnitType unitType) where T : class
        {
            return m_extensions.Where(pair => pair.Key == unitType).Select(pair => pair.Value).OfType<T>();
        }

        public void NotifyAddUnitAction(IBORole role, AddUnitInfo unitInfo, Guid partition, Guid user, Guid application, bool isManualAdd)
        {
            IUnitAddStatus status = m_enrollers.Select(e => e.BuildUnitAddStatus(unitInfo)).FirstOrDefault(s => s != null);
            if (status != null)
                m_pending.Add(status);
            m_log.WriteLine("enrolment of {0}:{1} sent", unitInfo.Address, unitInfo.Port);
        }

        public string GetManufacturerName(Guid extensionId)
        {
            return m_extensions.Select(pair => pair.Value).Where(e => e.Id == extensionId).Select(e => e.Name).FirstOrDefault();
        }

        public bool CanUpgrade(Guid unitId, Guid extensionId, IPAddress address, int commandPort, bool firmwareUpgradeSupported)
        {
            return firmwareUpgradeSupported && address != null && commandPort > 0 && GetManufacturerName(extensionId) != null;
        }

        public bool CanRebootUnit(DiscoveredUnit unit)
        {
            return unit.RebootSupported && unit.Ip != null;
        }

        /// <summary>An enroller's statuses replace the pending ones of the same unit address and port; a unit enrolled
        /// joins the system's, so the pages are told to read the units again.</summary>
        private void OnAddUnitStatusChanged(object sender, IList<IUnitAddStatus> statuses)
        {
            foreach (IUnitAddStatus status in statuses)
            {
                m_pending.RemoveAll(s => s.UnitAddress == status.UnitAddress && s.UnitPort == status.UnitPort);
                m_pending.Add(status);
                m_log.WriteLine("enrolment of {0}: {1} {2}", status.UnitAddress, status.ProgressState, status.Status);
            }

            if (statuses.Any(s => s.IsFinished && s.IsSuccess))
            {
                m_listed = false;
                DiscoveredUnitsChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
