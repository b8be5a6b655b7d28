using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleConfigTool.Configurations
{
    #region -- Class AreaChildItem --

    /// <summary>
    /// A child item (any element dragged to an area)
    /// </summary>
    public abstract class AreaChildItem : DependencyObject
    {
        #region Dependency Property Definition

        /// <summary>
        /// Dependency property definition for the <see cref="Group"/> property
        /// </summary>
        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof(EntityType), typeof(AreaChildItem));

        /// <summary>
        /// Dependency property definition for the <see cref="GroupName"/> property
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(AreaChildItem));

        /// <summary>
        /// Dependency property definition for the <see cref="Icon"/> property
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(AreaChildItem));

        /// <summary>
        /// Dependency property definition for the <see cref="Name"/> property
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(AreaChildItem));

        #endregion Dependency Property Definition

        #region Events

        /// <summary>
        /// Occurs when this item has been modified
        /// </summary>
        public event EventHandler Modified;

        #endregion Events

        #region Data Members

        private readonly IDatastoreProxy m_proxy;
        private Guid m_guidEntity;
        private readonly IBOArea m_boParent;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaChildItem" /> class.
        /// </summary>
        /// <param name="boEntity">The boEntity.</param>
        /// <param name="proxy">The proxy.</param>
        /// <param name="boParent">The boParent.</param>
        protected AreaChildItem(IBOEntity boEntity, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, IBOArea boParent)
        {
            // boEntity must not be null, because the constructor reads it directly.
            m_proxy = proxy;
            m_boParent = boParent;
            // The entity Guid is set only here.
            EntityGuid = boEntity.EntityGuid;
            Name = boEntity.Name;
            Group = boEntity.Type;

            // SetGroupName is virtual and runs here, before any derived constructor body. An
            // override must therefore not depend on fields set by the derived class.
            SetGroupName();

            // Needs the proxy. With a null proxy the icon stays unset.
            UpdateIcon();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the Guid of the entity
        /// </summary>
        /// <value>The Guid of the entity</value>
        public Guid EntityGuid
        {
            get
            {
                return m_guidEntity;
            }

            private set
            {
                m_guidEntity = value;
            }
        }

        /// <summary>
        /// Gets or sets the group corresponding to the current entity
        /// </summary>
        /// <value>The group corresponding to the current entity</value>
        public EntityType Group
        {
            get
            {
                return (EntityType)GetValue(GroupProperty);
            }

            set
            {
                SetValue(GroupProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the group
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName
        {
            get
            {
                return (string)GetValue(GroupNameProperty);
            }

            set
            {
                SetValue(GroupNameProperty, value);
            }
        }

        /// <summary>
        /// Gets an icon representing an entity
        /// </summary>
        /// <value>Small image for representing the given entity</value>
        public ImageSource Icon
        {
            get
            {
                return (ImageSource)GetValue(IconProperty);
            }

            protected set
            {
                SetValue(IconProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the entity
        /// </summary>
        /// <value>The name of the entity</value>
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }

            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// Gets the parent (A BOEntity of type IBOArea)
        /// </summary>
        /// <value>The parent.</value>
        protected IBOArea Parent
        {
            get
            {
                return m_boParent;
            }
        }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        protected IDatastoreProxy Proxy
        {
            get
            {
                return m_proxy;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Refreshes this item.
        /// </summary>
        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Refreshes the icon.
        /// Call when the entity has been freshly renamed or when the status has changed.
        /// </summary>
        public void UpdateIcon()
        {
            if (Proxy != null)
            {
                Icon = EntityImage.GetSmallImage(Proxy, m_guidEntity);
            }
        }

        /// <summary>
        /// Called when this item is modified.
        /// </summary>
        protected void OnModified()
        {
            if (Modified != null)
            {
                Modified(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the name of the group.
        /// </summary>
        protected virtual void SetGroupName()
        {
            // An entity the proxy cannot resolve leaves GroupName unset.
            IBOEntity boEntity = Proxy.EntityManager.GetEntity<IBOEntity>(m_guidEntity);
            if (boEntity != null)
            {
                EntityTypeDefinition entityTypeDef = GlobalTypes.GetEntityDefinition(boEntity.Type);
                GroupName = TLanguage.GetString(entityTypeDef.PluralNameUpperCaseResourceID);
            }
        }

        #endregion Methods
    }

    #endregion -- Class AreaChildItem --

    #region -- Class DoorItem --

    /// <summary>
    /// A door item
    /// </summary>
    public sealed class DoorItem : AreaChildItem
    {
        #region Routed Commands definition

        /// <summary>
        /// Swap door sides command
        /// </summary>
        public static RoutedUICommand SwapDoorSidesCommand = new RoutedUICommand("SwapDoorSides", "SwapDoorSides", typeof(DoorItem));

        #endregion Routed Commands definition

        #region Dependency Property Definition

        /// <summary>
        /// Dependency property definition for the <see cref="IsPerimeter"/> property
        /// </summary>
        public static readonly DependencyProperty IsPerimeterProperty = DependencyProperty.Register("IsPerimeter", typeof(bool), typeof(DoorItem), new PropertyMetadata(OnPropertyIsCaptiveChanged));

        /// <summary>
        /// Dependency property definition for the <see cref="SideA"/> property
        /// </summary>
        public static readonly DependencyProperty SideAProperty = DependencyProperty.Register("SideA", typeof(Guid), typeof(DoorItem));

        /// <summary>
        /// Dependency property definition for the <see cref="SideB"/> property
        /// </summary>
        public static readonly DependencyProperty SideBProperty = DependencyProperty.Register("SideB", typeof(Guid), typeof(DoorItem));

        #endregion Dependency Property Definition

        #region Data Members

        private readonly IBODoor m_boDoor;
        private readonly IBOAccessPoint m_boEntrance;
        private readonly IBOAccessPoint m_boExit;
        private readonly IBOAccessPoint m_boCaptive;
        /// <summary>
        /// True only during the constructor, so the initial IsPerimeter read from the stored groups
        /// is not written back to them.
        /// </summary>
        private readonly bool m_bInitializing;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorItem" /> class.
        /// </summary>
        /// <param name="boDoor">The BOD oor.</param>
        /// <param name="proxy">The proxy.</param>
        /// <param name="boParent">The boParent.</param>
        /// <param name="boEntrance">The boEntrance.</param>
        /// <param name="boExit">The boExit.</param>
        /// <param name="boCaptive">The boCaptive.</param>
        public DoorItem(IBODoor boDoor, IDatastoreProxy proxy, IBOArea boParent, IBOAccessPoint boEntrance, IBOAccessPoint boExit, IBOAccessPoint boCaptive)
            : base(boDoor, proxy, boParent)
        {
            // Must be set before Refresh. RefreshCaptive sets IsPerimeter, and that property's
            // change callback would otherwise edit the access point groups.
            m_bInitializing = true;
            m_boDoor = boDoor;
            m_boEntrance = boEntrance;
            m_boExit = boExit;
            m_boCaptive = boCaptive;
            Refresh();
            m_bInitializing = false;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the door is on the perimeter (not captive)
        /// </summary>
        /// <value>
        ///   <c>true</c> if the door is on the perimeter; otherwise, <c>false</c>.
        /// </value>
        public bool IsPerimeter
        {
            get
            {
                return (bool)GetValue(IsPerimeterProperty);
            }

            // Only RefreshCaptive assigns this. Outside construction, any change in value runs
            // OnIsCaptiveChanged and rewrites the groups. Assigning the current value does
            // nothing.
            private set
            {
                SetValue(IsPerimeterProperty, value);
            }
        }

        /// <summary>
        /// Gets A-side.
        /// </summary>
        /// <value>The A side.</value>
        public Guid SideA
        {
            get
            {
                return (Guid)GetValue(SideAProperty);
            }

            private set
            {
                SetValue(SideAProperty, value);
            }
        }

        /// <summary>
        /// Gets B side Guid.
        /// </summary>
        /// <value>The B side.</value>
        public Guid SideB
        {
            get
            {
                return (Guid)GetValue(SideBProperty);
            }

            private set
            {
                SetValue(SideBProperty, value);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public override void Refresh()
        {
            RefreshCaptive();
            RefreshSides();
        }

        /// <summary>
        /// Refreshes the captive.
        /// </summary>
        public void RefreshCaptive()
        {
            // The door counts as captive if any member of the captive group has this door as its
            // parent. An empty captive group leaves the door on the perimeter.
            bool bCaptive = false;

            // Look at the children of the captive access point group
            foreach (Guid guidChild in m_boCaptive.Children)
            {
                IBOAccessPoint boAPChild = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidChild);
                if (boAPChild != null && boAPChild.GetParentAPG() == EntityGuid)
                {
                    bCaptive = true;
                    break;
                }
            }

            IsPerimeter = !bCaptive;
        }

        /// <summary>
        /// Refreshes the sides.
        /// </summary>
        public void RefreshSides()
        {
            // Take the entrance and the exit of the door
            foreach (Guid guidAP in m_boDoor.Children)
            {
                IBOAccessPoint boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidAP);
                if (boAccessPoint != null)
                {
                    // Only door-type access points count as sides. An access point found in
                    // neither group keeps the previous side value, and one found in both groups
                    // becomes both sides.
                    if (boAccessPoint.AccessPointType == AccessPointType.Door)
                    {
                        // Look at the children of the entrance access point group
                        if (m_boEntrance.Children.Contains(guidAP))
                        {
                            SideA = guidAP;
                        }

                        if (m_boExit.Children.Contains(guidAP))
                        {
                            SideB = guidAP;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the sides.
        /// </summary>
        public void SwapSides()
        {
            try
            {
                // Both groups are edited together. EndEdit runs in the finally, so neither group
                // is left in edit mode if a change throws.
                m_boEntrance.BeginEdit();
                m_boExit.BeginEdit();

                // Both current sides leave their groups before either is added, so each group ends
                // with one side. For example, entrance {A} and exit {B} become entrance {B} and
                // exit {A}.
                m_boEntrance.RemoveChild(SideA);
                m_boExit.RemoveChild(SideB);

                m_boEntrance.AddChild(SideB);
                m_boExit.AddChild(SideA);
            }
            finally
            {
                m_boEntrance.EndEdit();
                m_boExit.EndEdit();
            }

            // Skipped when an edit throws, since the exception leaves the method after the
            // finally. SideA and SideB are re-read from the groups here.
            RefreshSides();
            OnModified();
        }

        private void OnIsCaptiveChanged()
        {
            // The constructor's first IsPerimeter assignment reflects stored data and must not be
            // written back.
            if (m_bInitializing)
            {
                return;
            }

            try
            {
                m_boCaptive.BeginEdit();
                m_boEntrance.BeginEdit();
                m_boExit.BeginEdit();

                if (IsPerimeter)
                {
                    // Side A of the door goes to the entrance group and side B to the exit group.
                    // SwapSides can reverse that afterwards.
                    Guid guidEntrance = Guid.Empty;
                    Guid guidExit = Guid.Empty;

                    // Take the entrance and the exit of the door
                    foreach (Guid guidAP in m_boDoor.Children)
                    {
                        IBOAccessPoint boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidAP);
                        if (boAccessPoint != null && boAccessPoint.AccessPointType == AccessPointType.Door)
                        {
                            if (boAccessPoint.AccessPointSide == AccessPointSide.A)
                            {
                                guidEntrance = guidAP;
                            }
                            else if (boAccessPoint.AccessPointSide == AccessPointSide.B)
                            {
                                guidExit = guidAP;
                            }
                        }
                    }

                    // Remove the door sides from the captive access point group
                    foreach (Guid guidAP in m_boDoor.Children)
                    {
                        // Both door sides leave the captive group, so RefreshCaptive will then
                        // read the door as perimeter.
                        IBOAccessPoint boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidAP);
                        if (boAccessPoint != null && Qualifies(boAccessPoint))
                        {
                            m_boCaptive.RemoveChild(guidAP);
                        }
                    }

                    m_boEntrance.AddChild(guidEntrance);
                    m_boExit.AddChild(guidExit);
                }
                else
                {
                    // Becoming captive: the current sides leave the entrance and exit groups, and
                    // every qualifying door side joins the captive group.
                    m_boEntrance.RemoveChild(SideA);
                    m_boExit.RemoveChild(SideB);

                    foreach (Guid guidAP in m_boDoor.Children)
                    {
                        IBOAccessPoint boAccessPoint = Proxy.EntityManager.GetEntity<IBOAccessPoint>(guidAP);
                        if (boAccessPoint != null && Qualifies(boAccessPoint))
                        {
                            m_boCaptive.AddChild(guidAP);
                        }
                    }
                }
            }
            finally
            {
                // Runs even when an edit throws, so no group stays in edit mode.
                m_boEntrance.EndEdit();
                m_boExit.EndEdit();
                m_boCaptive.EndEdit();
            }

            RefreshSides();
            OnModified();
        }

        /// <summary>
        /// Only a door-type access point on side A or B qualifies. Null does not qualify.
        /// </summary>
        private bool Qualifies(IBOAccessPoint boAP)
        {
            if (boAP == null)
            {
                return false;
            }

            return boAP.AccessPointType == AccessPointType.Door && (boAP.AccessPointSide == AccessPointSide.A || boAP.AccessPointSide == AccessPointSide.B);
        }

        /// <summary>
        /// Change callback of IsPerimeterProperty. WPF invokes it only when the value actually
        /// changes.
        /// </summary>
        private static void OnPropertyIsCaptiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DoorItem doorItem = d as DoorItem;
            if (doorItem != null)
            {
                doorItem.OnIsCaptiveChanged();
            }
        }

        /// <summary>
        /// Sets the name of the group.
        /// </summary>
        protected override void SetGroupName()
        {
            // Doors use a fixed group name, independent of the entity's type definition.
            GroupName = TLanguage.GetString(1915);
        }

        #endregion Methods
    }

    #endregion -- Class DoorItem --
}
