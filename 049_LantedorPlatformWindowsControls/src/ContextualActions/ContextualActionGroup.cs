namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using static Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

    #endregion

    /// <summary>
    /// This class defines a group of contextual actions.
    /// </summary>
    public abstract class ContextualActionGroup : DependencyObject, IContextualActionGroup
    {
        #region Fields

        /// <summary>
        /// The name dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ContextualActionGroup));

        /// <summary>
        /// The icon key stays private so only this class and subclasses can set the icon, through
        /// the protected setter; outside code only reads it.
        /// </summary>
        private static readonly DependencyPropertyKey IconPropertyKey = DependencyProperty.RegisterReadOnly("Icon", typeof(ImageSource), typeof(ContextualActionGroup), new PropertyMetadata(null));

        /// <summary>
        /// The list is created once and never replaced, so callers that hold the Actions reference
        /// see every later add or remove.
        /// </summary>
        private readonly List<IContextualAction> m_actions = new List<IContextualAction>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="ContextualActionGroup"/>.
        /// </summary>
        protected ContextualActionGroup()
        {
            // Groups without the attribute sort last, since int.MaxValue is the highest priority
            // value.
            Priority = int.MaxValue;

            // Sets the priority of the action if it is defined.
            object[] attributes = GetType().GetCustomAttributes(typeof(ContextualActionGroupAttribute), true);
            // Exactly one attribute is required; if none is found the default priority stays in
            // place.
            if (attributes.Length == 1)
            {
                var attribute = attributes[0] as ContextualActionGroupAttribute;
                if (attribute != null)
                {
                    Priority = attribute.Priority;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the unique identifier of the contextual action group.
        /// </summary>
        public abstract Guid Id { get; }

        /// <summary>
        /// Gets the list of actions.
        /// </summary>
        public IList<IContextualAction> Actions
        {
            // This returns the live list rather than a copy, so callers can change the group's
            // contents directly.
            get { return m_actions; }
        }

        /// <summary>
        /// Gets the contextual action group icon.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconPropertyKey.DependencyProperty); }
            protected set { SetValue(IconPropertyKey, value); }
        }

        /// <summary>
        /// Gets the shape (<see cref="Shape"/>) of the action.
        /// </summary>
        public Shape Shape
        {
            // The UI does not use this property.
            get { return 0; }
        }

        /// <summary>
        /// Gets the name of the action.
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets the priority of the contextual action.
        /// </summary>
        public int Priority { get; private set; }

        /// <summary>
        /// Gets the datastore proxy.
        /// </summary>
        protected IDatastoreProxy Proxy { get; private set; }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        protected IWorkspace Workspace { get; private set; }

        #endregion

        #region Operations

        /// <summary>
        /// Initializes the action.
        /// </summary>
        /// <param name="workspace">The workspace in which the action is executed. This value cannot be null.</param>
        public virtual void Initialize(IWorkspace workspace)
        {
            // Initialize must run before any member that uses Workspace or Proxy, because both
            // stay null until then.
            Workspace = workspace;
            // A null workspace throws here, which is why the parameter must not be null.
            Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Builds the action menu item.
        /// </summary>
        /// <param name="group">The action.</param>
        /// <param name="context">The context.</param>
        /// <returns>The menu item.</returns>
        public static MenuItem BuildMenuItem(IContextualActionGroup group, IContextualActionContext context)
        {
            // The context is not used; a group menu item depends only on the group's icon and
            // name.
            return new ContextualActionGroupMenuItem(group);
        }

        /// <summary>
        /// Builds the action menu item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The menu item.</returns>
        public virtual MenuItem BuildMenuItem(IContextualActionContext context)
        {
            return BuildMenuItem(this, context);
        }

        #endregion

        /// <summary>
        /// Defines a context menu item for a contextual action group.
        /// </summary>
        private sealed class ContextualActionGroupMenuItem : MenuItem
        {
            #region Fields

            private readonly IContextualActionGroup m_group;

            #endregion

            #region Constructors

            /// <summary>
            /// Creates a new instance of the <see cref="ContextualActionGroupMenuItem"/> class.
            /// </summary>
            /// <param name="group">The action.</param>
            public ContextualActionGroupMenuItem(IContextualActionGroup group)
            {
                // The style is set explicitly so this item looks like every other MenuItem in the
                // application resources.
                Style = Application.Current.Resources[typeof(MenuItem)] as Style;

                m_group = group;

                // Stretch.None shows the icon at its own pixel size and keeps the menu from
                // scaling it up.
                var image = new Image
                {
                    Source = group.Icon,
                    Stretch = Stretch.None,
                };

                // Nearest-neighbour scaling keeps small bitmap icons sharp instead of blurring
                // them.
                RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);

                // The other Image(s) in the Application.Resources don't seem to have Stretch set to Uniform, and they do actually display at 16x16.
                // For some reason this one was displaying at 18x18 focused and normal, and 20x20 on mouse over. This fixe it.
                Icon = image;

                // The header is read once here, so a later change to the group's Name does not
                // update an item already built.
                Header = group.Name;
            }

            #endregion
        }
    }
}
