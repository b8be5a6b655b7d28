using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.ModuleVideo.Components.TileViewers;
using Lantedor.Epsilon.ModuleVideo.Video;
using Lantedor.Synergis;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Plugins;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Interaction logic for StillFrameViewer.xaml
    /// </summary>
    public partial class StillFrameViewer : TilePluginBase, ITileViewerView
    {
        #region Fields

        /// <summary>
        /// The frame time is shown at the bottom unless a value is set.
        /// </summary>
        public static readonly DependencyProperty FrameTimeVerticalAlignmentProperty =
            DependencyProperty.Register("FrameTimeVerticalAlignment", typeof(VerticalAlignment), typeof(StillFrameViewer), new PropertyMetadata(VerticalAlignment.Bottom));

        private bool m_isPresenterInitialized;

        #endregion

        #region Constructors & Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="StillFrameViewer"/> class.
        /// </summary>
        public StillFrameViewer()
        {
            // The presenter is created before InitializeComponent, so it already exists by the
            // time the markup is loaded.
            Presenter = new StillFramePresenter();
            InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <inheritdoc/>
        public IContentInfoViewer ContentInfoViewer
        {
            // This viewer adds no content info viewer.
            get { return null; }
        }

        /// <summary>
        /// Gets the list of context menu items that this view wants to have integrated in the tile's context menu.
        /// </summary>
        /// <remarks>This list can contain null elements which mean to add a horizontal separation in the menu.</remarks>
        public System.Collections.Generic.IList<Control> ContextMenuItems
        {
            // This viewer adds no context menu items.
            get { return null; }
        }

        /// <summary>
        /// Gets or sets the vertical alignment
        /// </summary>
        public VerticalAlignment FrameTimeVerticalAlignment
        {
            get { return (VerticalAlignment)GetValue(FrameTimeVerticalAlignmentProperty); }
            set { SetValue(FrameTimeVerticalAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets this viewer's placement in the tile view.
        /// </summary>
        /// <remarks>
        /// This determines the view's Z-ordering.
        /// </remarks>
        /// <value>The view placement.</value>
        public TileViewPlacement Placement
        {
            // Background placement keeps the frame below other tile views in Z-order.
            get { return TileViewPlacement.Background; }
        }

        /// <summary>
        /// Gets the video presenter used to play the video streams.
        /// </summary>
        /// <value>The video presenter.</value>
        public StillFramePresenter Presenter { get; private set; }

        /// <inheritdoc/>
        Visibility ITileViewerView.Visibility
        {
            get { return base.Visibility; }
            set { base.Visibility = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Presenter != null)
                {
                    // The animation is stopped before the presenter is disposed.
                    Presenter.Animate(false);
                    Presenter.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <inheritdoc/>
        public void Update(Synergis.Common.Interfaces.Tiles.IStillFrameContent content)
        {
            if (content != null)
            {
                if (Workspace != null && Presenter != null)
                {
                    // The presenter is initialized once per viewer, on the first non-null content
                    // that arrives while a workspace is set; later updates only pass new content.
                    // Content that arrives before a workspace is set is not shown and does not
                    // mark the presenter as initialized.
                    if (!m_isPresenterInitialized)
                    {
                        // The time zone service is read from the workspace, so initialization has
                        // to wait until the workspace is set and cannot happen in the constructor.
                        var timeZoneService = Workspace.Services.Get<ITimeZoneService>();
                        Presenter.Initialize(Proxy, timeZoneService);
                        m_isPresenterInitialized = true;
                    }

                    if (Presenter != null)
                    {
                        Presenter.SetContent(content);
                    }
                }
            }
            else
            {
                // Clearing the content stops the animation but keeps the presenter and its
                // initialized state, so later content is shown without initializing it again.
                Presenter.Animate(false);
            }
        }

        public override void Update(ITilePluginContext context)
        {
            base.Update(context);

            // Any current data that is not still frame content arrives as null and takes the same
            // path as cleared content.
            Update(CurrentData as IStillFrameContent);
        }

        #endregion
    }

    /// <summary>
    /// Builder for the <see cref="StillFrameViewer"/> tile view.
    /// </summary>
    public sealed class StillFrameViewerBuilder : TileViewerBuilder
    {
        #region Public Properties

        /// <inheritdoc/>
        public override string Name
        {
            get { return "Still frame viewer"; }
        }

        /// <inheritdoc/>
        public override System.Guid UniqueId
        {
            // This identifier is fixed and must stay the same across builds, because a new Guid on
            // each call would give the builder a different identity every time.
            get { return new System.Guid("{3E951E0E-C6AC-4845-87DE-C9F5563088F5}"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Indicates if this view builder can create views which support the specified context.
        /// </summary>
        /// <param name="context">The tile plugin context.</param>
        /// <returns><b>True</b> if we support the content; <b>False</b> otherwise.</returns>
        public override bool IsSupported(ITilePluginContext context)
        {
            // Without a workspace the builder never claims support, because the views it creates
            // need the workspace for their services.
            if (Workspace != null)
            {
                ITileContent content = context.Content;
                var stillFrameContent = content as IStillFrameContent;
                // Still frame content with an empty durations list is rejected, so this viewer
                // only handles content that has at least one frame duration.
                if (stillFrameContent != null && stillFrameContent.Durations.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc/>
        public override ITileViewerView CreateView()
        {
            var viewer = new StillFrameViewer();
            viewer.Initialize(Workspace);
            return viewer;
        }

        #endregion
    }
}
