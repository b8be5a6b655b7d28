/*
 * Edits which access rules and unlock schedules apply to an elevator's floors, and keeps these
 * edits on the presenter until they are written back to the floor access points. On load,
 * LoadElevatorFromWorkspace rebuilds the floor list, then the rules, then the schedules. The rules
 * and schedules are read from each floor and inverted into per-rule or per-schedule floor lists.
 * An entry that covers every floor collapses into a single row whose Floor is Guid.Empty.
 * SaveState reverses this: it expands those rows back onto every floor and replaces each floor's
 * rules and coverages. The add and delete methods change only the in-memory collections and raise
 * FireConfigurationChanged so that a later save picks them up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Themes;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Elevator access sub page.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.Elevator)]
    public sealed class ElevatorAccessPagePresenter : ConfigurationSubPagePresenter
    {
        #region Properties

        /// <summary>
        /// Bound by the access page. The collection is created once in the constructor and then
        /// only cleared and refilled, so bindings to it stay attached.
        /// </summary>
        private static readonly DependencyProperty s_accessRulesProperty = DependencyProperty.Register("AccessRules", typeof(ObservableCollection<ElevatorAccessRule>), typeof(ElevatorAccessPagePresenter));
        private static readonly DependencyProperty s_unlockSchedulesProperty = DependencyProperty.Register("UnlockSchedules", typeof(ObservableCollection<ElevatorUnlockSchedule>), typeof(ElevatorAccessPagePresenter));
        /// <summary>
        /// Registered read-only, so only this presenter can set it, through the key; it starts as
        /// false until RefreshAvailability runs.
        /// </summary>
        private static readonly DependencyPropertyKey s_canModifyElevatorProperty = DependencyProperty.RegisterReadOnly("CanModifyElevator", typeof(bool), typeof(ElevatorAccessPagePresenter), new PropertyMetadata(false));

        public ObservableCollection<ElevatorAccessRule> AccessRules
        {
            get { return (ObservableCollection<ElevatorAccessRule>)GetValue(s_accessRulesProperty); }
            private set { SetValue(s_accessRulesProperty, value); }
        }

        public bool CanModifyElevator
        {
            // Reads go through the public DependencyProperty of the key, while writes must use the
            // key itself.
            get { return (bool)GetValue(s_canModifyElevatorProperty.DependencyProperty); }
            private set { SetValue(s_canModifyElevatorProperty, value); }
        }

        public ObservableCollection<ElevatorUnlockSchedule> UnlockSchedules
        {
            get { return (ObservableCollection<ElevatorUnlockSchedule>)GetValue(s_unlockSchedulesProperty); }
            private set { SetValue(s_unlockSchedulesProperty, value); }
        }

        public IBOElevator Elevator { get; private set; }

        public ElevatorAccessPage ElevatorAccessPage
        {
            get { return (ElevatorAccessPage)SpecificPage; }
        }

        /// <summary>
        /// Each read wraps m_floors in a new read-only view. Callers see live changes but cannot
        /// add or remove floors.
        /// </summary>
        public ReadOnlyObservableCollection<ElevatorFloor> Floors
        {
            get { return new ReadOnlyObservableCollection<ElevatorFloor>(m_floors); }
        }

        /// <summary>
        /// Only changes to the Children flag are reported to this page by the base class's
        /// monitoring.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            get { return ValidFlags.Children; }
        }

        public override int Priority
        {
            get { return 400; }
        }

        #endregion

        #region C'tor

        public ElevatorAccessPagePresenter()
        {
            Name = TLanguage.GetString(9111);
            Icon = (ImageSource)ImageProvider.GetImageSource(Images.SmallImage.Elevator);
            AccessRules = new ObservableCollection<ElevatorAccessRule>();
            UnlockSchedules = new ObservableCollection<ElevatorUnlockSchedule>();
        }

        #endregion

        #region Methods

        #region AccessRule

        /// <summary>
        /// Opens an entity browser limited to access point rules. Selected rules are added as
        /// all-floor rows, and the change is raised once, only when the dialog is accepted.
        /// </summary>
        public void AddAccessRule()
        {
            using (EntityBrowserDlg dlg = new EntityBrowserDlg())
            {
                dlg.Initialize(Workspace);

                dlg.EntityTypes.Add(EntityType.AccessPointRule);
                dlg.SelectableEntityTypes.Add(EntityType.AccessPointRule);

                // A rule already applied to all floors (Floor is Guid.Empty) is hidden from the
                // browser. A rule tied to specific floors can still be picked, which adds an
                // all-floor row for it.
                foreach (ElevatorAccessRule accessRule in AccessRules)
                {
                    if (accessRule.Floor == Guid.Empty)
                    {
                        dlg.ExcludedEntities.Add(accessRule.Guid);
                    }
                }

                if (dlg.ShowDialog() == true)
                {
                    foreach (Guid entityGuid in dlg.SelectedEntities)
                    {
                        AddAccessRule(entityGuid, Guid.Empty);
                    }
                    FireConfigurationChanged();
                }
            }
        }

        public void DeleteAccessRule(ElevatorAccessRule accessRule)
        {
            AccessRules.Remove(accessRule);
            FireConfigurationChanged();
        }

        /// <summary>
        /// Builds one rule row. The name is read from the access point rule entity, and Presenter
        /// links the row back to this page.
        /// </summary>
        private void AddAccessRule(Guid accessRuleGuid, Guid floorGuid)
        {
            ElevatorAccessRule accessRule = new ElevatorAccessRule();
            IBOAccessPointRule accessPointRule = Proxy.EntityManager.GetEntity<IBOAccessPointRule>(accessRuleGuid);

            accessRule.Initialize();
            accessRule.Guid = accessRuleGuid;
            accessRule.Name = accessPointRule.Name;
            accessRule.Floor = floorGuid;
            accessRule.Presenter = this;
            AccessRules.Add(accessRule);
        }

        #endregion

        #region Unlock schedule

        public void AddUnlockSchedule()
        {
            using (EntityBrowserDlg dlg = new EntityBrowserDlg())
            {
                dlg.Initialize(Workspace);

                // The byte flag passed with the schedule type limits the browser to schedules that
                // allow unlocking.
                dlg.EntityTypes.Add(EntityType.Schedule, new[] { (byte)ScheduleControlFlags.AllowUnlocking });
                dlg.SelectableEntityTypes.Add(EntityType.Schedule);

                if (dlg.ShowDialog() == true)
                {
                    foreach (Guid entityGuid in dlg.SelectedEntities)
                    {
                        AddUnlockSchedule(entityGuid, Guid.Empty, UnlockMode.Default);
                    }
                    FireConfigurationChanged();
                }
            }
        }

        public void DeleteUnlockSchedule(ElevatorUnlockSchedule unlockSchedule)
        {
            UnlockSchedules.Remove(unlockSchedule);
            FireConfigurationChanged();
        }

        /// <summary>
        /// ForceAllFloors is true only for a VertX reader in Default mode. This relies on
        /// LoadReader having already set m_isReaderVertX.
        /// </summary>
        private void AddUnlockSchedule(Guid unlockScheduleGuid, Guid floorGuid, UnlockMode mode)
        {
            ElevatorUnlockSchedule unlockSchedule = new ElevatorUnlockSchedule();
            IBOSchedule schedule = Proxy.EntityManager.GetEntity<IBOSchedule>(unlockScheduleGuid);

            unlockSchedule.Initialize();
            unlockSchedule.Guid = unlockScheduleGuid;
            unlockSchedule.Name = schedule.Name;
            unlockSchedule.Floor = floorGuid;
            unlockSchedule.IsReaderVertX = m_isReaderVertX;
            unlockSchedule.Mode = mode;
            unlockSchedule.ForceAllFloors = m_isReaderVertX && (mode == UnlockMode.Default);
            unlockSchedule.Presenter = this;
            UnlockSchedules.Add(unlockSchedule);
        }

        #endregion

        #region Elevator

        public override IConfigurationSubPageView CreateView()
        {
            return new ElevatorAccessPage();
        }

        /// <summary>
        /// Local updates are skipped, and so is the base handler in that case. For remote updates,
        /// the page reloads at most once, and only when an access point that is a child of this
        /// elevator has its name or children changed.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (e.IsLocalUpdate)
            {
                return;
            }

            foreach (var updateData in e.Updates)
            {
                var floorKey = (Proxy.EntityManager.GetEntity<IBOElevator>(EntityGuid)).Children;

                if (updateData.EntityType == EntityType.AccessPoint)
                {
                    if (floorKey.Contains((updateData.EntityGuid)))
                    {
                        if (updateData.IsFlagSet(ValidFlags.Name) || updateData.IsFlagSet(ValidFlags.Children))
                        {
                            RefreshData();
                            break;
                        }
                    }
                }
            }

            base.OnProxyEntityInvalidated(sender, e);
        }

        public override void RefreshData()
        {
            LoadElevatorFromWorkspace();
        }

        /// <summary>
        /// The result of the base reset is returned unchanged. The elevator is reloaded after that
        /// reset so the page shows the stored data again.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            bool refreshRequired = base.ResetState(removeFromCache);

            LoadElevatorFromWorkspace();

            return refreshRequired;
        }

        protected override void SetReadOnly(bool isReadOnly)
        {
            base.SetReadOnly(isReadOnly);
            IBOElevator entity = Entity as IBOElevator;

            // The page is read-only when the caller asks for it, when the entity is not an
            // elevator, or when the elevator is synchronised.
            bool isReadOnlyCombined = isReadOnly || (entity == null || entity.Synchronised);
            ControlBehavior.SetIsReadOnly(SpecificPage, isReadOnlyCombined);
        }

        /// <summary>
        /// Floor data is written before base.SaveState runs, and State is Saving only while
        /// SaveElevatorToWorkspace writes it.
        /// </summary>
        protected override bool SaveState(bool beforeUnloading)
        {
            State = ModelState.Saving;

            SaveElevatorToWorkspace();
            State = ModelState.Up2Date;

            return base.SaveState(beforeUnloading);
        }
        #endregion

        /// <summary>
        /// Inverts a one-to-many mapping and adds each pair at most once. Example: calling it with
        /// floor A and [S1, S2] gives S1→[A] and S2→[A]; then calling it with floor B and [S1]
        /// turns S1 into [A, B].
        /// </summary>
        private void AddGuidsToReverseDictionnary(Guid guidKey, IEnumerable<Guid> guidList, Dictionary<Guid, List<Guid>> reverseDictionary)
        {
            foreach (var elementGuid in guidList)
            {
                List<Guid> accessPointlist;
                if (reverseDictionary.TryGetValue(elementGuid, out accessPointlist))
                {
                    if (!accessPointlist.Contains(guidKey))
                    {
                        accessPointlist.Add(guidKey);
                    }
                }
                else
                {
                    reverseDictionary.Add(elementGuid, new List<Guid> { guidKey });
                }
            }
        }

        /// <summary>
        /// Takes the reader from the first child that is an elevator-type access point with a
        /// device: it is that device's physical parent. If no reader unit is found, m_isReaderVertX
        /// keeps its previous value.
        /// </summary>
        private void LoadReader()
        {
            Guid readerGuid = Guid.Empty;
            foreach (Guid floorGuid in Elevator.Children)
            {
                IBOAccessPoint aP = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorGuid);
                if (aP != null && aP.AccessPointType == AccessPointType.Elevator)
                {
                    IBODevice aPDev = Proxy.EntityManager.GetEntity<IBODevice>(aP.Device);
                    if (aPDev != null)
                    {
                        readerGuid = aPDev.PhysicalParent;
                        break;
                    }
                }
            }
            IBOAccessControlUnit readerUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(readerGuid);
            if (readerUnit != null)
            {
                m_isReaderVertX = readerUnit.ExtensionType == (int)ExtensionType.VertX;
            }
        }

        /// <summary>
        /// LoadReader must run first, because AddUnlockSchedule reads m_isReaderVertX.
        /// </summary>
        private void LoadSchedules()
        {
            LoadReader();

            UnlockSchedules.Clear();

            // Each key is a schedule and its list holds the floors it covers. Unlocking coverages
            // and exception coverages are kept apart so each can be reloaded with its own mode.
            Dictionary<Guid, List<Guid>> floors4UnlockingScheduleDictionary = new Dictionary<Guid, List<Guid>>();
            Dictionary<Guid, List<Guid>> floors4UnlockingExceptionScheduleDictionary = new Dictionary<Guid, List<Guid>>();

            List<Guid> floorGuids = Elevator.GetFloors();

            foreach (Guid floorGuid in floorGuids)
            {
                IBOAccessPoint aP = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorGuid);

                AddGuidsToReverseDictionnary(floorGuid, aP.UnlockingCoverages, floors4UnlockingScheduleDictionary);
                AddGuidsToReverseDictionnary(floorGuid, aP.UnlockingExceptionsCoverages, floors4UnlockingExceptionScheduleDictionary);
            }

            LoadSchedules(floors4UnlockingScheduleDictionary, UnlockMode.Default);

            LoadSchedules(floors4UnlockingExceptionScheduleDictionary, UnlockMode.Exception);
        }

        /// <summary>
        /// A schedule covering as many floors as the elevator has becomes one all-floor row.
        /// Otherwise it becomes one row per covered floor. Example: with floors A, B and C, S1→[A,
        /// B, C] gives one row with Floor Guid.Empty, while S2→[A, C] gives two rows.
        /// </summary>
        private void LoadSchedules(Dictionary<Guid, List<Guid>> scheduleFloorsDictionary, UnlockMode mode)
        {
            foreach (KeyValuePair<Guid, List<Guid>> schedule4FloorPair in scheduleFloorsDictionary)
            {
                if (schedule4FloorPair.Value.Count == Elevator.GetFloors().Count)
                {
                    AddUnlockSchedule(schedule4FloorPair.Key, Guid.Empty, mode);
                }
                else
                {
                    foreach (Guid floorKey in schedule4FloorPair.Value)
                    {
                        AddUnlockSchedule(schedule4FloorPair.Key, floorKey, mode);
                    }
                }
            }
        }

        #region Floors

        /// <summary>
        /// Does a linear search of the loaded floors and returns null when no floor has the given
        /// Guid.
        /// </summary>
        public ElevatorFloor FindFloor(Guid floorGuid)
        {
            foreach (ElevatorFloor floor in Floors)
            {
                if (floor.Guid == floorGuid)
                    return floor;
            }
            return null;
        }

        #endregion

        private void LoadAccessRules()
        {
            AccessRules.Clear();

            // Maps each access rule to the floors that carry it. Whole-elevator rules can then be
            // recognised by count, as with schedules.
            Dictionary<Guid, List<Guid>> floors4AccessRuleDictionary = new Dictionary<Guid, List<Guid>>();

            List<Guid> floorGuids = Elevator.GetFloors();
            // Fetches the names of all floor access points in one batch before the loop reads each
            // one.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, floorGuids, EntityType.AccessPoint, ValidFlags.Name, SortingOption.SortByName);
            foreach (Guid floorGuid in floorGuids)
            {
                IBOAccessPoint aP = Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorGuid);

                AddGuidsToReverseDictionnary(floorGuid, aP.AccessPointRule, floors4AccessRuleDictionary);
            }

            // Example with three floors: rule R→[A, B, C] gives one all-floor row, and R2→[B]
            // gives one row for floor B.
            foreach (KeyValuePair<Guid, List<Guid>> accessRule4FloorPair in floors4AccessRuleDictionary)
            {
                if (accessRule4FloorPair.Value.Count == Elevator.GetFloors().Count)
                {
                    AddAccessRule(accessRule4FloorPair.Key, Guid.Empty);
                }
                else
                {
                    foreach (Guid floorKey in accessRule4FloorPair.Value)
                    {
                        AddAccessRule(accessRule4FloorPair.Key, floorKey);
                    }
                }
            }
        }

        /// <summary>
        /// State is Saving while data loads. If the elevator can't be found, the method returns
        /// early, leaving State at Saving and CanModifyElevator unchanged.
        /// </summary>
        private void LoadElevatorFromWorkspace()
        {
            State = ModelState.Saving;
            Elevator = Proxy.EntityManager.GetEntity<IBOElevator>(EntityGuid);
            // if the elevator is not loged!
            if (Elevator == null)
            {
                return;
            }
            // Floors are loaded before rules and schedules. Any exception sets State to Error. The
            // finally block still updates CanModifyElevator.
            try
            {
                LoadFloors();
                LoadAccessRules();
                LoadSchedules();
                State = ModelState.Up2Date;
            }
            catch
            {
                State = ModelState.Error;
            }
            finally
            {
                RefreshAvailability();
            }
        }

        /// <summary>
        /// Rebuilds m_floors in place so the bound view keeps the same collection.
        /// </summary>
        private void LoadFloors()
        {
            m_floors.Clear();

            //add a pseudo floor
            ElevatorFloor elevatorFloor = new ElevatorFloor
            {
                Name = TLanguage.GetString(1978),
                LogicalOrder = -1,
                Icon = ImageProvider.GetImageSource(Images.SmallImage.PseudoFloor)
            };
            // The pseudo floor gets no Guid and its LogicalOrder is -1. Rows whose Floor is
            // Guid.Empty apply to every floor.
            m_floors.Add(elevatorFloor);

            List<Guid> floorGuids = Elevator.GetFloors();
            // Fetches the children and logical order of every floor in one batch before the loop
            // reads them. Floors that can't be found are skipped.
            PrefetchHelper.PrefetchEntitiesStandard(Proxy, floorGuids, EntityType.AccessPoint, ValidFlags.Children | ValidFlags.LogicalOrder, SortingOption.SortByName);
            foreach (Guid elementGuid in floorGuids)
            {
                IBOAccessPoint floor = Proxy.EntityManager.GetEntity<IBOAccessPoint>(elementGuid);
                if (floor != null)
                {
                    ElevatorFloor elevatorFlor = new ElevatorFloor
                    {
                        Name = floor.Name,
                        Guid = floor.EntityGuid,
                        LogicalOrder = floor.LogicalOrder
                    };
                    m_floors.Add(elevatorFlor);
                }
            }

            SortFloors();
        }

        private void RefreshAvailability()
        {
            CanModifyElevator = !GetReadOnly();
        }

        /// <summary>
        /// Removes every rule from each floor, then adds back the rules listed in AccessRules, so a
        /// deleted row also disappears from the floors. A row whose floor is not in
        /// m_floorDictionary is not written.
        /// </summary>
        private void SaveAccessRules()
        {
            foreach (KeyValuePair<Guid, IBOAccessPoint> floorKeyPair in m_floorDictionary)
            {
                foreach (var ruleKey in floorKeyPair.Value.AccessPointRule)
                {
                    floorKeyPair.Value.RemoveRule(ruleKey);
                }
            }

            foreach (ElevatorAccessRule accessRule in AccessRules)
            {
                if (accessRule.Floor == Guid.Empty)
                {
                    //no floor selected, so all floors will have the access rule
                    foreach (KeyValuePair<Guid, IBOAccessPoint> floorKeyPair in m_floorDictionary)
                    {
                        floorKeyPair.Value.AddRule(accessRule.Guid);
                    }
                }
                else
                {
                    IBOAccessPoint blueFloor;
                    m_floorDictionary.TryGetValue(accessRule.Floor, out blueFloor);
                    if (blueFloor != null)
                    {
                        blueFloor.AddRule(accessRule.Guid);
                    }
                }
            }
        }

        /// <summary>
        /// The floor dictionary is rebuilt on every save from the elevator's current floors.
        /// SaveAccessRules and SaveUnlockSchedules both read it, so it must be filled before they
        /// are called.
        /// </summary>
        private void SaveElevatorToWorkspace()
        {
            if (Elevator == null)
            {
                return;
            }

            m_floorDictionary = new Dictionary<Guid, IBOAccessPoint>();
            foreach (Guid floorKey in Elevator.GetFloors())
            {
                m_floorDictionary.Add(floorKey, Proxy.EntityManager.GetEntity<IBOAccessPoint>(floorKey));
            }

            SaveAccessRules();
            SaveUnlockSchedules();
        }

        /// <summary>
        /// Turns the rows into floor→schedule lists, one per mode. An all-floor row expands to
        /// every floor. Rows in any mode other than Default or Exception are not written.
        /// </summary>
        private void SaveUnlockSchedules()
        {
            Dictionary<Guid, List<Guid>> floors4UnlockingScheduleDictionary = new Dictionary<Guid, List<Guid>>();
            Dictionary<Guid, List<Guid>> floors4UnlockingExceptionScheduleDictionary = new Dictionary<Guid, List<Guid>>();

            foreach (ElevatorUnlockSchedule unlockSchedule in UnlockSchedules)
            {
                if (unlockSchedule.Floor == Guid.Empty)
                {
                    switch (unlockSchedule.Mode)
                    {
                        case UnlockMode.Default:
                            AddGuidsToReverseDictionnary(unlockSchedule.Guid, Elevator.GetFloors(), floors4UnlockingScheduleDictionary);
                            break;
                        case UnlockMode.Exception:
                            AddGuidsToReverseDictionnary(unlockSchedule.Guid, Elevator.GetFloors(), floors4UnlockingExceptionScheduleDictionary);
                            break;
                    }
                }
                else
                {
                    switch (unlockSchedule.Mode)
                    {
                        case UnlockMode.Default:
                            AddGuidsToReverseDictionnary(unlockSchedule.Guid, unlockSchedule.Floor.ObjectToList(), floors4UnlockingScheduleDictionary);
                            break;
                        case UnlockMode.Exception:
                            AddGuidsToReverseDictionnary(unlockSchedule.Guid, unlockSchedule.Floor.ObjectToList(), floors4UnlockingExceptionScheduleDictionary);
                            break;
                    }
                }
            }

            // A floor with no schedule in a map gets an empty list, which clears any coverage it
            // had before.
            foreach (KeyValuePair<Guid, IBOAccessPoint> floorKeyPair in m_floorDictionary)
            {
                List<Guid> scheduleGuids;

                floors4UnlockingScheduleDictionary.TryGetValue(floorKeyPair.Key, out scheduleGuids);
                floorKeyPair.Value.UnlockingCoverages = scheduleGuids == null ? new List<Guid>() : scheduleGuids;

                floors4UnlockingExceptionScheduleDictionary.TryGetValue(floorKeyPair.Key, out scheduleGuids);
                floorKeyPair.Value.UnlockingExceptionsCoverages = scheduleGuids == null ? new List<Guid>() : scheduleGuids;
            }
        }

        /// <summary>
        /// Sorts a copy with the ElevatorFloor comparison, then writes the results back by index.
        /// This keeps the same collection instance that Floors wraps.
        /// </summary>
        private void SortFloors()
        {
            if (m_floors.Count > 1)
            {
                ElevatorFloor[] arrFloors = new ElevatorFloor[m_floors.Count];

                m_floors.CopyTo(arrFloors, 0);
                Array.Sort(arrFloors);

                for (int nIndex = 0; nIndex < arrFloors.Length; nIndex++)
                {
                    m_floors[nIndex] = arrFloors[nIndex];
                }
            }
        }
        #endregion

        #region Private Attributs

        private readonly ObservableCollection<ElevatorFloor> m_floors = new ObservableCollection<ElevatorFloor>();
        /// <summary>
        /// Holds the floor access points keyed by Guid. It is set only by SaveElevatorToWorkspace
        /// and then used by both save helpers.
        /// </summary>
        private Dictionary<Guid, IBOAccessPoint> m_floorDictionary;

        /// <summary>
        /// Set by LoadReader and copied into every unlock schedule row created afterward.
        /// </summary>
        bool m_isReaderVertX;

        #endregion
    }
}
