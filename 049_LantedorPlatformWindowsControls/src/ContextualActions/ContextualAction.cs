namespace Lantedor.Platform.Windows.Controls.ContextualActions
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Interfaces.ContextualActions;
    using Lantedor.Platform.Resources;
    using Lantedor.Platform.Windows.Data.ContextualActions;
    using static Lantedor.Sentinel.Common.Enumerations.Images;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Windows.Data.FeatureManager;

    #endregion

    /// <summary>
    /// This class defines a contextual action.
    /// </summary>
    public abstract class ContextualAction : DependencyObject, IContextualAction
    {
        #region Fields

        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ContextualAction));
        public static readonly DependencyProperty SplitMenuProperty = DependencyProperty.Register("SplitMenu", typeof(ContextMenu), typeof(ContextualAction));
        /// <summary>
        /// An action with no type set is scoped to EntityType.System.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(EntityType), typeof(ContextualAction), new PropertyMetadata(EntityType.System));
#pragma warning disable SA1202 // Elements must be ordered by access
        private static readonly DependencyPropertyKey IconPropertyKey = DependencyProperty.RegisterReadOnly("Icon", typeof(ImageSource), typeof(ContextualAction), new PropertyMetadata(null));
        /// <summary>
        /// Shape.Application is the default shape until a subclass sets another through the
        /// protected setter.
        /// </summary>
        private static readonly DependencyPropertyKey ShapePropertyKey = DependencyProperty.RegisterReadOnly("Shape", typeof(Shape), typeof(ContextualAction), new PropertyMetadata(Shape.Application));
#pragma warning restore SA1202 // Elements must be ordered by access

        /// <summary>
        /// The execute command.
        /// </summary>
        public static RoutedCommand ExecuteCommand = new RoutedCommand();
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="ContextualAction"/>.
        /// </summary>
        protected ContextualAction()
        {
            // Actions without the attribute sort last, since int.MaxValue is the highest priority
            // value.
            Priority = int.MaxValue;

            // Sets the priority of the action if it is defined.
            object[] attributes = GetType().GetCustomAttributes(typeof(ContextualActionAttribute), true);
            // Exactly one attribute is required, and Group stays Guid.Empty when none is found.
            if (attributes.Length == 1)
            {
                var attribute = attributes[0] as ContextualActionAttribute;
                if (attribute != null)
                {
                    Priority = attribute.Priority;
                    Group = attribute.Group;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the unique identifier of the contextual action. The identifier must be unique within its own type,
        /// can be used to pass command to the action, or to store preference for sorting.
        /// </summary>
        public abstract Guid Id { get; }

        /// <summary>
        /// Gets the context supported by this action. The action will only be included in the contextual action once
        /// it can be validated that all the supported contexts are part of the contextual action being built.
        /// </summary>
        public abstract IList<Guid> SupportedContexts { get; }

        /// <summary>
        /// Gets the group that owns this action.
        /// </summary>
        public Guid Group { get; private set; }

        /// <summary>
        /// Gets the action icon.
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
            get { return (Shape)GetValue(ShapePropertyKey.DependencyProperty); }
            protected set { SetValue(ShapePropertyKey, value); }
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
        /// Gets/sets the split menu.
        /// </summary>
        public ContextMenu SplitMenu
        {
            get { return (ContextMenu)GetValue(SplitMenuProperty); }
            set { SetValue(SplitMenuProperty, value); }
        }

        /// <summary>
        /// Gets/sets the entity type that the action is scoped for.
        /// </summary>
        public EntityType Type
        {
            get { return (EntityType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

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
            Proxy = workspace.Proxy;
        }

        /// <summary>
        /// Builds the action menu item.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="context">The context.</param>
        /// <returns>The menu item.</returns>
        public static MenuItem BuildMenuItem(IContextualAction action, IContextualActionContext context)
        {
            // The context is stored in the menu item and passed to Execute when the item is
            // clicked.
            return new ContextualActionMenuItem(action, context);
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

        /// <summary>
        /// Indicates whether the given context is supported, ie. does not have the right number of operands or operandes
        /// having the correct type.
        /// </summary>
        /// <param name="context">The context to evaluate.</param>
        /// <returns>true when the given context is supported; false otherwise.</returns>
        public virtual bool CanExecute(IContextualActionContext context)
        {
            // By default every context is accepted; subclasses can override this to narrow it.
            return true;
        }

        /// <summary>
        /// The execute operation.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>true if the action execution is complete, false to let the translator kicks in if needed.</returns>
        public abstract bool Execute(IContextualActionContext context);

        /// <summary>
        /// Clones the contextual action.
        /// </summary>
        /// <returns>The contextual action.</returns>
        public IContextualAction Clone()
        {
            // A null clone is returned as it is when the type cannot be created, for example when
            // it has no parameterless constructor.
            var clone = CreateInstanceCore() as ContextualAction;
            if (clone != null)
            {
                CloneCore(clone);
            }

            return clone;
        }

        /// <summary>
        /// The interface implementation forwards to the typed Clone so both paths give the same
        /// result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Clones the contextual action.
        /// </summary>
        /// <param name="clone">The contextual action clone.</param>
        protected virtual void CloneCore(IContextualAction clone)
        {
            var action = clone as ContextualAction;
            if (action != null)
            {
                // The clone is initialized against the same workspace first, so its Proxy and
                // Workspace are ready before the values are copied.
                clone.Initialize(Workspace);
                // Only Icon and Name are copied; Type, SplitMenu and Shape keep their defaults.
                action.Icon = Icon;
                action.Name = Name;
            }
        }

        /// <summary>
        /// Creates a instance.
        /// </summary>
        /// <returns>The instance.</returns>
        protected virtual IContextualAction CreateInstanceCore()
        {
            Type type = GetType();
            IContextualAction instance = null;

            try
            {
                // The true argument allows a non-public parameterless constructor to be used.
                instance = Activator.CreateInstance(type, true) as IContextualAction;
            }
            catch
            {
            }

            return instance;
        }
        #endregion

        /// <summary>
        /// Defines a context menu item for a contextual action.
        /// </summary>
        private class ContextualActionMenuItem : MenuItem
        {
            #region Fields

            private readonly IContextualAction m_action;
            private readonly IContextualActionContext m_context;

            #endregion

            #region Constructors

            /// <summary>
            /// Creates a new instance of the <see cref="ContextualActionMenuItem"/> class.
            /// </summary>
            /// <param name="action">The action.</param>
            /// <param name="context">The context.</param>
            public ContextualActionMenuItem(IContextualAction action, IContextualActionContext context)
            {
                // The style is set explicitly so this item looks like every other MenuItem in the
                // application resources.
                Style = Application.Current.Resources[typeof(MenuItem)] as Style;

                m_action = action;
                m_context = context;

                Header = action.Name;

                ImageSource imageSource;
                // In compact mode the icon is drawn from the action's Shape at 16 pixels in the
                // foreground brush, not taken from Icon.
                if (FeatureAvailabilityManager.IsSecurityCenterCompact)
                {
                    imageSource = ShapeProvider.GetImageSource(action.Shape, 16, Application.Current.TryFindResource("ForegroundBrush") as SolidColorBrush);
                }
                else
                {
                    imageSource = action.Icon;
                }

                // With no image the item keeps only its text header.
                if (imageSource == null)
                {
                    return;
                }

                // The image is capped at 16x16 and scales both up and down to fit that box.
                var image = new Image
                {
                    Source = imageSource,
                    Stretch = Stretch.Uniform,
                    StretchDirection = StretchDirection.Both,
                    MaxHeight = 16,
                    MaxWidth = 16,
                };

                RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);

                Icon = image;
            }

            #endregion

            #region Event override operations

            /// <summary>
            /// Called when executed.
            /// </summary>
            protected override void OnClick()
            {
                base.OnClick();
                // The result of Execute is ignored here; the click always closes the menu through
                // base.OnClick.
                m_action.Execute(m_context);
            }

            #endregion
        }
    }
}
