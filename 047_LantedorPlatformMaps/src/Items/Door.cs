/*
 * Places a door entity on a map and mirrors its lock, open and maintenance state into dependency
 * properties for the template. Initialize, or a change of entity id, looks up the door business
 * object and refreshes the linked entities. SupportsEvent uses those linked entities to accept
 * events raised by related sources. Update and invalidation both run UpdateState and UpdateIcon,
 * and the prefetch methods request the door's states plus its lock's feedback. The context menu
 * puts the unlock and unlock-schedule override commands ahead of the base items.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Media.Reporting;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.Common;
    using Lantedor.Platform.Maps.Helpers;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Datastore;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.Fields;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Workspace.Commands;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Shapes;

    [MapLayer("{2B3D0068-F7E6-4472-951E-57D9C5AAACDC}", DiagnosticId.AccessControl_ResetDoorLockOptionsTimeOnDoor, 2800)]
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public class Door : EntityMapItem
    {
        // Entities related to the door, taken from MapsHelper. It stays null until a lookup runs
        // with a proxy and a non-empty id outside designer mode.
        List<Guid> m_linkedEntities;
        // Door business object; state and icon updates do nothing while it is null.
        private IBODoor m_boDoor;

        public static readonly DependencyProperty IsDoorOpenProperty;
        public static readonly DependencyProperty IsLockedProperty;
        public static readonly DependencyProperty IsUnlockedForMaintenanceProperty;
        public static readonly DependencyProperty IsLockAvailableProperty;

        // Shared open and closed door images, loaded once in the static constructor.
        public static BitmapSource DoorOpened { get; }
        public static BitmapSource DoorClosed { get; private set; }

        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }
        public bool IsDoorOpen
        {
            get { return (bool)GetValue(IsDoorOpenProperty); }
            set { SetValue(IsDoorOpenProperty, value); }
        }
        public bool IsUnlockedForMaintenance
        {
            get { return (bool)GetValue(IsUnlockedForMaintenanceProperty); }
            set { SetValue(IsUnlockedForMaintenanceProperty, value); }
        }
        public bool IsLockAvailable
        {
            get { return (bool)GetValue(IsLockAvailableProperty); }
            set { SetValue(IsLockAvailableProperty, value); }
        }
        public override Guid LayerId
        {
            get
            {
                return new Guid("{2B3D0068-F7E6-4472-951E-57D9C5AAACDC}");
            }
        }

        public override IList<Guid> LinkedEntities
        {
            get { return m_linkedEntities; }
        }

        public override IList<EntityType> SupportedEntityTypes
        {
            // Only door entities can back this item.
            get { return new List<EntityType>() { EntityType.Door }; }
        }

        public override Guid Type
        {
            get { return EntityTypeId.Door; }
        } 
        
        static Door()
        {
            IsDoorOpenProperty = DependencyProperty.Register("IsDoorOpen", typeof(bool), typeof(Door), new PropertyMetadata(false));
            IsLockedProperty = DependencyProperty.Register("IsLocked", typeof(bool), typeof(Door), new PropertyMetadata(false));
            IsUnlockedForMaintenanceProperty = DependencyProperty.Register("IsUnlockedForMaintenance", typeof(bool), typeof(Door), new PropertyMetadata(false));
            IsLockAvailableProperty = DependencyProperty.Register("IsLockAvailable", typeof(bool), typeof(Door), new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Door), new FrameworkPropertyMetadata(typeof(Door)));
            DoorOpened = ImageProvider.GetImageSource(Images.LargeImage.ACUDoor3);
            DoorClosed = ImageProvider.GetImageSource(Images.LargeImage.ACUDoor2);
        }

        public Door()
        {
        }

        public Door(Guid entityId) : base(entityId)
        {
        }

        // Builds the item from a stored door map object; no extra fields are copied.
        public Door(MODoor door) : base(door)
        {
        }

        public override void OnApplyTemplate()
        {
            // The selection ellipse is assigned before the base template handling runs.
            EllipseSelection = Template.FindName("PART_Ellipse", this) as Ellipse;
            base.OnApplyTemplate();
        }

        protected override void OnEntityIdChanged()
        {
            base.OnEntityIdChanged();
            if (Proxy != null)
            {
                // Reloads the business object for the new id; without a proxy the old one is kept.
                // Linked entities are refreshed either way, subject to their own guards.
                m_boDoor = Proxy.EntityManager.GetEntity<IBODoor>(EntityId);
            }
            UpdateLinkedEntities();
        }

        protected override void OnInvalidated(MapObjectValidFlags flags, bool isLocalUpdate)
        {
            base.OnInvalidated(flags, isLocalUpdate);
            // Invalidation refreshes the state and icon from the business object, as Update does.
            UpdateState();
            UpdateIcon();
        }

        public override void Initialize(IWorkspace workspace, IMapInstance mapInstance)
        {
            base.Initialize(workspace, mapInstance);
            if (workspace != null)
            {
                // Same lookup as on an entity id change, run once the workspace proxy is
                // available.
                m_boDoor = workspace.Proxy.EntityManager.GetEntity<IBODoor>(EntityId);
            }
            UpdateLinkedEntities();
        }

        private void UpdateLinkedEntities()
        {
            // With no proxy, an empty id, or in designer mode, the previous list stays, possibly
            // null.
            if ((Proxy == null) || m_entityId == Guid.Empty || IsInDesignerMode)
            {
                return;
            }
            m_linkedEntities = MapsHelper.GetLinkedEntities(Proxy, m_entityId);
        }

        public override bool IsUpdateRequired(EventUpdateData updateData)
        {
            // Flags are OR-ed onto the base result, so any one reason forces an update; only
            // events for this door add reasons.
            bool isUpdateRequired = base.IsUpdateRequired(updateData);
            if (updateData.EntityGuid == EntityId)
            {
                isUpdateRequired |= updateData.ValidFlag.HasFlag(ValidFlags.CustomizedIcon);
                isUpdateRequired |= updateData.ValidFlag.HasFlag(ValidFlags.ExtendedForXPDevice);
                // A custom icon that differs from the one last applied also forces an update.
                isUpdateRequired |= m_boDoor != null && m_boDoor.CustomIcon != m_customIconId;
            }
            return isUpdateRequired;
        }

        public override IEnumerable<PrefetchQueryData> Prefetch()
        {
            // One query for the door itself, covering base, custom, state and
            // scheduled-notification data.
            return new List<PrefetchQueryData> { new PrefetchQueryData(m_entityId, ValidFlags.BaseProperties | 
                ValidFlags.CustomProperties | ValidFlags.DoorStates | ValidFlags.NotificationScheduled) };
        }

        public override IEnumerable<PrefetchQueryData> PrefetchExtended(IDatastoreProxy proxy)
        {
            if (proxy != null)
            {
                // Looks up the door through the generic entity call and asks for feedback data on
                // its lock entity. Returns null when there is no proxy, no door or no lock.
                var door = proxy.EntityManager.GetEntity<IBOEntity>(EntityId) as IBODoor;
                if (door != null && door.DoorLock != null)
                {
                    return new List<PrefetchQueryData> { new PrefetchQueryData(door.DoorLock.EntityGuid, ValidFlags.Feedbacks) };
                }
            }
            return null;
        }

        public override void Update(EventUpdateData updateData)
        {
            base.Update(updateData);
            // Without a business object only the base update runs.
            if (m_boDoor != null)
            {
                UpdateState();
                UpdateIcon();
            }
        }

        private void UpdateState()
        {
            if (m_boDoor != null)
            {
                // A lock counts as available only when one exists and is tied to a non-empty
                // device.
                IsLockAvailable = m_boDoor.DoorLock != null && m_boDoor.DoorLock.Device != Guid.Empty;
                IsLocked = m_boDoor.IsLocked;
                IsDoorOpen = m_boDoor.DoorOpened;
                // The LockOverride behavior drives the maintenance flag. The flag is written only
                // when it differs, and is left unchanged when the door has no such behavior.
                var behavior = m_boDoor.GetBehavior(BehaviorType.LockOverride);
                if (behavior != null && IsUnlockedForMaintenance != behavior.Active)
                {
                    IsUnlockedForMaintenance = behavior.Active;
                }
            }
        }

        private void UpdateIcon()
        {
            if (m_boDoor != null)
            {
                m_customIconId = m_boDoor.CustomIcon;
                // A custom icon loads the large entity image; otherwise Icon is cleared to null.
                if (m_customIconId != Guid.Empty)
                {
                    Icon = EntityImage.GetLargeImage(Proxy, m_entityId, false, false, m_customIconId);
                }
                else
                {
                    Icon = null;
                }
            }
        }

        public override bool SupportsEvent(FieldsCollection fields)
        {
            if (fields == null)
                return false;

            // Accepts events the base accepts, then events whose source entity or access control
            // unit is among the linked entities; empty ids never match.
            if (base.SupportsEvent(fields))
                return true;

            var sourceGuid = fields.GetValueOrDefault<Guid>("SourceEntityGuid");
            if (sourceGuid != Guid.Empty && m_linkedEntities != null && m_linkedEntities.Contains(sourceGuid))
                return true;

            var acuGuid = fields.GetValueOrDefault<Guid>("AccessControlUnitGuid");
            if (acuGuid != Guid.Empty && m_linkedEntities != null && m_linkedEntities.Contains(acuGuid))
                return true;

            return false;
        }

        protected internal override IList<System.Windows.Controls.Control> AppendContextMenuItems()
        {
            var items = new List<Control>();
            // The unlock command targets this door by id, runs locally and hides its shortcut
            // text.
            var unlockDoorMenuItem = new WorkspaceCommandMenuItem();
            unlockDoorMenuItem.Initialize(Workspace, WorkspaceCommands.UnlockDoor);
            unlockDoorMenuItem.IsInputGestureTextDisplayed = false;
            unlockDoorMenuItem.Parameter = EntityId;
            unlockDoorMenuItem.Scope = CommandScope.LocalOnly;
            items.Add(unlockDoorMenuItem);

            // Same setup for overriding the unlock schedule.
            var overrideUnlockScheduleMenuItem = new WorkspaceCommandMenuItem();
            overrideUnlockScheduleMenuItem.Initialize(Workspace, WorkspaceCommands.OverrideUnlockSchedule);
            overrideUnlockScheduleMenuItem.IsInputGestureTextDisplayed = false;
            overrideUnlockScheduleMenuItem.Parameter = EntityId;
            overrideUnlockScheduleMenuItem.Scope = CommandScope.LocalOnly;
            items.Add(overrideUnlockScheduleMenuItem);

            // Door commands come first, followed by the base menu items.
            items.AddRange(base.AppendContextMenuItems());
            return items;
        }

        protected override IMapObject CreateMapObject()
        {
            return new MODoor();
        }

        protected override void FillMapObject(IMapObject obj)
        {
            // Adds nothing door-specific to the stored map object.
            base.FillMapObject(obj);
        }
    }

}
