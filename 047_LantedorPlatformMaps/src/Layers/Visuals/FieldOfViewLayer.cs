namespace Lantedor.Platform.Maps.Layers.Visuals
{
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Mapping.Controls;
    using Lantedor.Mapping.Interface;
    using Lantedor.Platform.Maps.Controls;
    using Lantedor.Platform.Maps.Monitoring;
    using Lantedor.Platform.Maps.Layers;
    using Lantedor.Sentinel.Resources;
    using System.Windows;
    using System.Windows.Media;
    using Lantedor.Workspace;
    using Lantedor.Mapping.Interface.Layers;
    using Lantedor.Workspace.Interfaces;
    using IMapObjectView = Lantedor.Platform.Interfaces.Maps.IMapObjectView;

    /// <summary>
    /// Field of view layer
    /// </summary>
    public sealed class FieldOfViewLayer : MapVisualsLayer, IWorkspaceExtension
    {
        #region Dependency Properties

        /// <summary>
        /// The is monitoring property
        /// </summary>
        public static readonly DependencyProperty IsMonitoringProperty =
            DependencyProperty.Register(
                "IsMonitoring",
                typeof(bool),
                typeof(FieldOfViewLayer),
                new PropertyMetadata(true, OnIsMonitoringPropertyChanged));

        #endregion
        #region Constructors and destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldOfViewLayer"/> class.
        /// </summary>
        public FieldOfViewLayer()
        {
            // The layer always uses the fixed field-of-view layer id.
            this.Id = DefaultMapLayers.FovId;
            DisplayName = TLanguage.GetString(12332);
        }
        #endregion

        #region Public methods and operators

        /// <summary>
        /// Add visual in the layer
        /// </summary>
        /// <param name="visual">The visual to be added.</param>
        public override void AddVisual(Visual visual)
        {
            base.AddVisual(visual);
            // base.AddVisual runs first, and Contains confirms it was accepted. Any accepted
            // visual must be a FieldOfViewAdorner or the cast throws. Visuals added before
            // Initialize are never registered with monitoring.
            if (Contains(visual))
            {
                if (m_fovMonitoring != null)
                {
                    this.m_fovMonitoring.AddItem((FieldOfViewAdorner)visual);
                }
            }
        }

        /// <summary>
        /// Clear all resources and controled with this class.
        /// </summary>
        public override void Clear()
        {
            // Monitoring drops its items before the base removes the children.
            if (m_fovMonitoring != null)
            {
                m_fovMonitoring.ClearItems();
            }

            base.Clear();
        }

        /// <summary>
        /// Initialize this instance.
        /// </summary>
        /// <param name="workspace"></param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // workspace must also implement the Epsilon IWorkspace, or this cast throws.
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            m_fovMonitoring = new MapFieldOfViewsMonitoring();
            m_fovMonitoring.Initialize(workspace);
            m_fovMonitoring.IsMonitoring = IsMonitoring;
        }

        /// <summary>
        /// Insert a new child in the layer
        /// </summary>
        /// <param name="index">The index position</param>
        /// <param name="item">The map object</param>
        public override void InsertChild(int index, IMapObjectView item)
        {
            base.InsertChild(index, item);
            // Same rule as AddVisual: the item must be a FieldOfViewAdorner, and it is registered
            // only after Initialize.
            if (Contains(item))
            {
                if (m_fovMonitoring != null)
                {
                    this.m_fovMonitoring.AddItem((FieldOfViewAdorner)item);
                }
            }
        }

        /// <summary>
        /// Remove a visual from the layer
        /// </summary>
        /// <param name="item">Visual to be removed</param>
        public override void RemoveVisual(Visual item)
        {
            // Unregistering happens before base removal, while Contains still reports the item.
            if (Contains(item))
            {
                if (m_fovMonitoring != null)
                {
                    this.m_fovMonitoring.RemoveItem((FieldOfViewAdorner)item);
                }
            }

            base.RemoveVisual(item);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Invalidate all field of view
        /// </summary>
        public void InvalidateFieldOfViews()
        {
            foreach (var child in Children)
            {
                // Children that are not field-of-view adorners are skipped.
                if (child is FieldOfViewAdorner)
                {
                    ((FieldOfViewAdorner)child).UpdateFieldOfView();
                }
            }
        }

        /// <summary>
        /// On if monitoring property changed
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The args</param>
        private static void OnIsMonitoringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fieldOfViewLayer = d as FieldOfViewLayer;
            if (fieldOfViewLayer != null)
            {
                fieldOfViewLayer.OnIsMonitoringChanged();
            }
        }

        /// <summary>
        /// If on is monitoring changed
        /// </summary>
        private void OnIsMonitoringChanged()
        {
            // Before Initialize, a change is not forwarded to monitoring.
            if (m_fovMonitoring!=null)
            {
                this.m_fovMonitoring.IsMonitoring = IsMonitoring;
            }

        }

        /// <summary>
        /// Dispose resources.
        /// </summary>
        /// <param name="disposing">True when called explicitly.</param>
        protected override void Dispose(bool disposing)
        {
            // Monitoring is disposed before the base layer.
            if (disposing && this.m_fovMonitoring != null)
            {
                m_fovMonitoring.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Workspace.
        /// </summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether is monitoring
        /// </summary>
        public bool IsMonitoring
        {
            get { return (bool)GetValue(IsMonitoringProperty); }
            set { SetValue(IsMonitoringProperty, value); }
        }
        #endregion

        #region Data Members

        /// <summary>
        /// Filed of view manager
        /// </summary>
        private MapFieldOfViewsMonitoring m_fovMonitoring;

        #endregion
    }
}
