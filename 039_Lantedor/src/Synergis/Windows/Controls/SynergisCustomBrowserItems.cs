using System.ComponentModel;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Modules;
using Lantedor.Synergis.Resources;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Synergis.Windows.Controls
{
    /// <summary>
    /// An AccessPointRule browser item
    /// </summary>
    [EntityBrowserItem(EntityType.AccessPointRule)]
    public class AccessPointRuleBrowserItem : BrowserItem
    {
        /// <summary>
        ///     The property <see cref="Positive"/> identifier.
        /// </summary>
        public static readonly DependencyProperty PositiveProperty =
            DependencyProperty.Register("Positive", typeof(bool), typeof(AccessPointRuleBrowserItem),
                new PropertyMetadata(true, OnPropertyPositiveChanged));

        /// <summary>
        /// Gets or sets whether or not the access point rule is positive or negative.
        /// </summary>
        /// <value>
        /// <c>true</c> if the rule is positive; otherwise, <c>false</c>.
        /// </value>
        [Category("Editable Properties")]
        public bool Positive
        {
            get => (bool)GetValue(PositiveProperty);

            set => SetValue(PositiveProperty, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessPointRuleBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="entity">The entity.</param>
        public AccessPointRuleBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity as IBOAccessPointRule)
        {
            // The placeholder child gives the node an expander before its real children are
            // loaded; removing it leaves the rule shown as a leaf.
            Children.Add(Empty);
        }

        /// <summary>
        /// Called when [property positive changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The dependency object change event args.</param>
        private static void OnPropertyPositiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered for this type only, but the cast keeps a foreign sender
            // from throwing.
            if (d is AccessPointRuleBrowserItem item)
            {
                item.OnPositiveChanged();
            }
        }

        /// <inheritdoc />
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            // Update Positive flag
            if (m_boEntity is IBOAccessPointRule accessPointRule && flags.HasFlag(ValidFlags.BasicProperties))
            {
                // Positive is copied only when basic properties were refreshed, so other
                // invalidations leave the icon alone; equal values raise no change and no rebuild.
                Positive = accessPointRule.Positive;
            }
        }

        /// <summary>
        /// Called when [positive changed].
        /// </summary>
        private void OnPositiveChanged()
        {
            // The icon depends on rule polarity, so it is rebuilt on every actual change of
            // Positive, including the first load that differs from the default of true.
            RebuildEntityIcon();
        }
    }
    
        /// <summary>
    /// Credential browser item
    /// </summary>
    [EntityBrowserItem(EntityType.Credential)]
    public class CredentialBrowserItem : BrowserItem
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <value>The unique identifier.</value>
        protected override string UniqueIdentifier => " 05" + base.UniqueIdentifier;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="entity">The entity.</param>
        public CredentialBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) : base(workspace, presenter, entity as IBOCredential)
        {
            if (entity is IBOCredential iBOCredential)
            {
                // IsActive is set here as well as on invalidation so the item shows the correct
                // state before any refresh arrives.
                IsActive = iBOCredential.AccessStatus == AccessStatus.Active;
            }
        }

        /// <inheritdoc />
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            if (m_boEntity is IBOCredential iBOCredential && flags.HasFlag(ValidFlags.BasicProperties))
            {
                // Any status other than Active, including unknown values, makes the item inactive.
                IsActive = iBOCredential.AccessStatus == AccessStatus.Active;
            }
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();

            if (m_boEntity is IBOCredential iBOCredential)
            {
                // Update recomputes activity after the base refresh so a manual update cannot
                // leave a stale value from construction.
                IsActive = iBOCredential.AccessStatus == AccessStatus.Active;
            }
        }
    }

        /// <summary>
    /// Door browser item
    /// </summary>
    [EntityBrowserItem(EntityType.Door)]
    public class DoorBrowserItem : BrowserItem
    {
        /// <summary>
        /// The property <see cref="IsOpened"/> identifier
        /// </summary>
        public static readonly DependencyProperty IsOpenedProperty =
            DependencyProperty.Register("IsOpened", typeof(bool), typeof(DoorBrowserItem),
                new PropertyMetadata(false, OnPropertyIsOpenedChanged));

        /// <summary>
        /// If the door is open
        /// </summary>
        public bool IsOpened
        {
            get => (bool)GetValue(IsOpenedProperty);
            set => SetValue(IsOpenedProperty, value);
        }

        /// <inheritdoc />
        public override ValidFlags MonitoredValidFlags => base.MonitoredValidFlags |
                                                          ValidFlags.DoorState |
                                                          ValidFlags.AlarmsAssociationWhenOpen;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="entity">The entity.</param>
        public DoorBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) :
            base(workspace, presenter, entity as IBODoor)
        {
            // Door nodes also get a placeholder child so they can be expanded lazily.
            Children.Add(Empty);
        }

        /// <summary>
        /// Called when [property open changed].
        /// </summary>
        /// <param name="d">The dependency object.</param>
        /// <param name="e">The dependency object change event args.</param>
        private static void OnPropertyIsOpenedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is DoorBrowserItem item)
            {
                item.OnIsOpenedChanged();
            }
        }

        /// <inheritdoc />
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            // Only DoorState invalidations carry the opened flag; this works because
            // MonitoredValidFlags adds DoorState, and dropping it there stops these updates.
            if (m_boEntity is IBODoor iBODoor && flags.HasFlag(ValidFlags.DoorState))
            {
                IsOpened = iBODoor.DoorOpened;
            }
        }

        /// <summary>
        /// Called when [open changed].
        /// </summary>
        private void OnIsOpenedChanged()
        {
            // The door icon reflects the open state, so each change of IsOpened rebuilds it.
            RebuildEntityIcon();
        }
    }
    
            /// <summary>
    /// Elevator browser item
    /// </summary>
    [EntityBrowserItem(EntityType.Elevator)]
    public class ElevatorBrowserItem : BrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ElevatorBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="entity">The entity.</param>
        public ElevatorBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity) :
            base(workspace, presenter, entity as IBOElevator)
        {
            // Elevators take the placeholder child and monitor door state like doors, but keep no
            // opened flag of their own.
            Children.Add(Empty);
        }

        /// <inheritdoc />
        public override ValidFlags MonitoredValidFlags => base.MonitoredValidFlags |
                                                          ValidFlags.DoorState |
                                                          ValidFlags.AlarmsAssociationWhenOpen;
    }
}
