using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Unit
{
    /// <summary>
    /// Represent a unit item
    /// </summary>
    public class UnitItem : EntityConfigItem
    {
        #region Static properties

        #region DependencyProperty

        /// <summary>
        /// Identifies the <see cref="CanAddDoor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanAddDoorProperty =
            DependencyProperty.Register("CanAddDoor", typeof(bool), typeof(UnitItem), new PropertyMetadata(false));
        /// <summary>
        /// Identifies the <see cref="DoorsText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DoorsTextProperty =
            DependencyProperty.Register("DoorsText", typeof(string), typeof(UnitItem), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Identifies the <see cref="Ip"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IpProperty =
            DependencyProperty.Register("Ip", typeof(string), typeof(UnitItem), new PropertyMetadata(null));
        /// <summary>
        /// Identifies the <see cref="LoadingDoors"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LoadingDoorsProperty =
            DependencyProperty.Register("LoadingDoors", typeof(bool), typeof(UnitItem), new PropertyMetadata(false));
        
        /// <summary>
        /// Identifies the <see cref="RunningState"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RunningStateProperty =
            DependencyProperty.Register("RunningState", typeof(RunningState), typeof(UnitItem), new PropertyMetadata(default(RunningState)));
        
        /// <summary>
        /// Identifies the <see cref="CanReboot"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanRebootProperty =
            DependencyProperty.Register("CanReboot", typeof(bool), typeof(EntityConfigItem), new PropertyMetadata(false));

        #endregion
        #endregion

        #region Properties

        #region DependencyProperty

        /// <summary>
        /// Gets/sets CanAddDoor 
        /// </summary>
        public bool CanAddDoor
        {
            get { return (bool)GetValue(CanAddDoorProperty); }
            set { SetValue(CanAddDoorProperty, value); }
        }

        /// <summary>
        /// Gets the doors.
        /// </summary>
        public ReadOnlyObservableCollection<EntityItem> Doors
        {
            // Each read wraps the same backing collection in a new read-only view; changes to
            // m_doors still show through it.
            get { return new ReadOnlyObservableCollection<EntityItem>(m_doors); }
        }

        /// <summary>
        /// Gets/sets DoorsText 
        /// </summary>
        public string DoorsText
        {
            get { return (string)GetValue(DoorsTextProperty); }
            set { SetValue(DoorsTextProperty, value); }
        }

        /// <summary>
        /// Gets/sets Ip 
        /// </summary>
        public string Ip
        {
            get { return (string)GetValue(IpProperty); }
            set { SetValue(IpProperty, value); }
        }

        /// <summary>
        /// Gets/sets LoadingDoors 
        /// </summary>
        public bool LoadingDoors
        {
            get { return (bool)GetValue(LoadingDoorsProperty); }
            set { SetValue(LoadingDoorsProperty, value); }
        }

        /// <summary>
        /// Gets the mac address.
        /// </summary>
        /// <value>
        /// The mac address.
        /// </value>
        public PhysicalAddress MAC { get; private set; }
        /// <summary>
        /// Gets the manufaturerIcon.
        /// </summary>
        /// <value>
        /// The manufaturerIcon.
        /// </value>
        public ImageSource ManufacturerIcon { get; private set; }

        
        /// <summary>
        /// Gets/sets RunningState 
        /// </summary>
        public RunningState RunningState
        {
            get { return (RunningState)GetValue(RunningStateProperty); }
            set { SetValue(RunningStateProperty, value); }
        }

        /// <summary>
        /// Gets /sets if the unit can be rebooted.
        /// </summary>
        public bool CanReboot
        {
            get { return (bool)GetValue(CanRebootProperty); }
            set { SetValue(CanRebootProperty, value); }
        }
        #endregion

        /// <summary>
        /// Gets the additional search field.
        /// </summary>
        /// <value>
        /// The additional search field.
        /// </value>
        public override string AdditionalSearchField
        {
            get { return Ip; }
        }
        #endregion

        /// <summary>
        /// Filled only by BuildDoorsList, which rebuilds it from scratch on the UI thread.
        /// </summary>
        private readonly ObservableCollection<EntityItem> m_doors = new ObservableCollection<EntityItem>();
        /// <summary>
        /// Type of the fetch step still awaited; EntityType.Empty means no step is pending.
        /// </summary>
        private EntityType m_currentTypeFetched;
        /// <summary>
        /// Number of replies still awaited for the current fetch step.
        /// </summary>
        private int m_pendingFetches;
        /// <summary>
        /// Set once the whole unit-to-door fetch chain has finished; door events are ignored until
        /// then.
        /// </summary>
        private bool m_doorsLoaded;

        #region Constructors / Destructors / Initializations

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitItem"/> class.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="workspace">The workspace.</param>
        /// <param name="fetcher">The fetcher.</param>
        /// <param name="deleter">The deleter.</param>
        public UnitItem(IDatastoreProxy proxy, Guid entity, IWorkspace workspace, EntityConfigFetcher fetcher, EntityDeleter deleter) :
            base(proxy, entity, workspace, fetcher, deleter)
        {
            var entityAsUnit = m_boEntity as IBOAccessControlUnit;
            if (entityAsUnit != null)
            {
                //try getting the manufacturer icon for current unit
                var unitExtensionService = Workspace.Services.Get<IUnitExtensionService>();
                if (unitExtensionService != null)
                {
                    ManufacturerIcon = unitExtensionService.GetIcon(entityAsUnit.Manufacturer);
                }
                Ip = entityAsUnit.IPAddress;
                RunningState = entityAsUnit.RunningState;
                MAC = entityAsUnit.PhysicalAddress;
                // Doors can be added only to an unsynchronised unit, and only when the user may
                // create doors.
                CanAddDoor = !entityAsUnit.Synchronised && Workspace.Privileges.IsEntityCreationEnabled(EntityType.Door);
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when [invalidated].
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="type">The type.</param>
        /// <param name="flags">The flags.</param>
        protected override void OnInvalidated(Guid entity, EntityType type, ValidFlags flags)
        {
            base.OnInvalidated(entity, type, flags);

            var entityAsUnit = m_boEntity as IBOAccessControlUnit;
            if (entityAsUnit == null) return;

            switch (type)
            {
                case EntityType.AccessControlUnit:
                    // Unit events for other units are ignored.
                    if (entity != Guid) return;

                    //Item is the unit - Check for validity flags
                    if (flags.HasFlag(ValidFlags.Common))
                    {
                        Name = entityAsUnit.Name;
                    }

                    if (flags.HasFlag(ValidFlags.State)) RunningState = m_boEntity.RunningState;

                    if (flags.HasFlag(ValidFlags.NetworkAddress))
                    {
                        Ip = entityAsUnit.IPAddress;
                    }
                    break;

                case EntityType.Door:
                    // Door events are ignored until the initial load is done, because the door
                    // list would be rebuilt anyway when the Door fetch step completes.
                    if (m_doorsLoaded && Proxy != null)
                    {
                        // The door is checked against both lists: the loaded items catch doors
                        // that have left the unit, and the unit's own list catches newly added
                        // doors.
                        if (!m_doors.Select(d => d.Guid).Contains(entity) && !entityAsUnit.Doors.Contains(entity)) return;

                        if (Proxy.EntityManager.GetEntity<IBODoor>(entity) != null)
                        {
                            // A common change can be a rename, which needs only the text; a
                            // FilteredLegacySettings change can alter which doors belong to the
                            // unit, so the list is rebuilt.
                            if (flags.HasFlag(ValidFlags.Common))
                            {
                                UpdateDoorsText();
                            }
                            if (flags.HasFlag(ValidFlags.FilteredLegacySettings))
                            {
                                BuildDoorsList();
                            }
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Called when an item has been removed.
        /// </summary>
        /// <param name="entityGuid">The entity's guid.</param>
        /// <param name="entityType">The entity's type.</param>
        protected override void OnRemoved(Guid entityGuid, EntityType entityType)
        {
            base.OnRemoved(entityGuid, entityType);

            // Removal is checked only against doors already loaded; before the load finishes, the
            // final BuildDoorsList skips removed doors.
            if (entityType == EntityType.Door && m_doorsLoaded)
            {
                if (m_doors.Select(d => d.Guid).Contains(entityGuid))
                {
                    BuildDoorsList();
                }
            }
        }
        /// <summary>
        /// Called when [config response was received].
        /// </summary>
        /// <param name="request"></param>
        public override void ConfigResponseReceived(EntityConfigRequest request)
        {
            // Responses after the load are ignored, and so are responses for an earlier step than
            // the one awaited.
            if (m_doorsLoaded) return;

            if (request.Type != m_currentTypeFetched) return;

            // The step moves on only once every reply it awaits has arrived.
            if (System.Threading.Interlocked.Decrement(ref m_pendingFetches) > 0) return;

            // The step is cleared before the next fetch; FetchConfigs sets it again only when it
            // sends at least one request. A step with nothing to fetch leaves it Empty and ends
            // the chain.
            m_currentTypeFetched = EntityType.Empty;

            var unit = m_boEntity as IBOAccessControlUnit;
            if (unit != null)
            {
                // The steps run as a chain: unit, then its device groups, then their access
                // points, then its doors, then the door list is built. The last response for the
                // awaited type starts the next step.
                switch (request.Type)
                {
                    case EntityType.AccessControlUnit:
                        FetchConfigs(unit.Devices, EntityType.AccessPointGroup, (ValidFlags)17);
                        break;
                    case EntityType.AccessPointGroup:
                        // The access points of all the device groups are fetched in one call, so
                        // the step awaits all their replies and moves on at the last one.
                        //Fetch APs on the unit
                        FetchConfigs(unit.Devices.Select(apgGuid => Proxy.EntityManager.GetEntity<IBODevice>(apgGuid))
                            .Where(apg => apg != null).SelectMany(apg => apg.AccessPoint), EntityType.AccessPoint,
                            (ValidFlags)8);
                        break;
                    case EntityType.AccessPoint:
                        FetchConfigs(unit.Doors, EntityType.Door, ValidFlags.Common
                                                                  | ValidFlags.State
                                                                  | ValidFlags.NetworkAddress
                                                                  | (ValidFlags)0x401);
                        break;
                    case EntityType.Door:
                        BuildDoorsList();

                        break;
                }
            }

            // Loading is done only when the step just handled started no further fetch, which
            // happens after the Door step or after any step with no entities.
            m_doorsLoaded = m_currentTypeFetched == EntityType.Empty;

            // Responses may arrive off the UI thread, so the dependency property is set through
            // the dispatcher.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                LoadingDoors = !m_doorsLoaded;
            }));
        }

        public override void Update()
        {
            // Calling Update again after the load has finished does nothing. A repeat call during
            // the load sends the unit fetch again.
            if (!m_doorsLoaded)
            {
                LoadDoors();
                // Events are observed only for units and doors, which are the types OnInvalidated
                // handles.
                MonitoredEntityTypes = new EntityTypeCollection { { EntityType.AccessControlUnit }, { EntityType.Door } };
            }
        }

        /// <summary>
        /// Refreshes all commands
        /// </summary>
        public override void RefreshCommands()
        {
            base.RefreshCommands();

            if (Entity == null) return;

            // Rebooting needs the reset privilege on this unit, and the unit must be running.
            CanReboot = Workspace.Privileges.HasPrivilege(Guid, Privilege.ResetAccessControlUnits) && Entity.Running;
        }
        
        /// <summary>
        /// Builds the doors list.
        /// </summary>
        private void BuildDoorsList()
        {
            // Called from both fetch responses and entity events, which may run off the UI thread;
            // the observable collection and DoorsText must be changed on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                {
                    BuildDoorsList();
                }));
                return;
            }

            m_doors.Clear();

            var unit = m_boEntity as IBOAccessControlUnit;
            if (unit != null)
            {
                foreach (var door in unit.Doors)
                {
                    var boDoor = Proxy.EntityManager.GetEntity<IBODoor>(door);
                    // Doors that the entity manager does not return are left out of the list and
                    // the text.
                    if (boDoor != null)
                    {
                        m_doors.Add(new EntityItem(Proxy, boDoor));
                    }
                }
            }

            //Update the doors text
            UpdateDoorsText();
         }
        
        /// <summary>
        /// Fetches the configs with specified flags and configuration.
        /// </summary>
        /// <param name="entities">The entities.</param>
        /// <param name="type">The type.</param>
        /// <param name="flags">The flags.</param>
        private void FetchConfigs(System.Collections.Generic.IEnumerable<Guid> entities, EntityType type, ValidFlags flags)
        {
            var entityList = entities.ToList();
            System.Threading.Interlocked.Add(ref m_pendingFetches, entityList.Count);
            foreach (var entity in entityList)
            {
                //Set the entity currently fetched
                m_currentTypeFetched = type;
                // The type is set before each request, so a reply that arrives during the loop
                // still matches the step.
                ConfigFetcher.Fetch(new EntityConfigRequest { Entity = entity, Type = type, Requester = this, Flags = flags });
            }
        }

        /// <summary>
        /// Loads the doors.
        /// </summary>
        private void LoadDoors()
        {
            LoadingDoors = true;
            m_pendingFetches = 0;
            // The chain starts by fetching the unit itself; its response, of type
            // AccessControlUnit, starts the device group step.
            FetchConfigs(new System.Collections.Generic.List<Guid>() { Guid }, Type, (ValidFlags)4);
        }

        /// <summary>
        /// Updates the doors text.
        /// </summary>
        private void UpdateDoorsText()
        {
            // Names are joined with ", ", for example "Door A, Door B"; an empty list gives an
            // empty string.
            var sb = new StringBuilder();
            foreach (var door in m_doors)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(door.Name);
            }

            DoorsText = sb.ToString();
        }
        #endregion

    }
}
