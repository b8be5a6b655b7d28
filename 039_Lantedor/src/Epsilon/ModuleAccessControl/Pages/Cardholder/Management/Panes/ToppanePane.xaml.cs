using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Resources;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management.Panes
{
    /// <summary>
    /// Interaction logic for ToppanePane.xaml
    /// </summary>
    public partial class TopPane : System.Windows.Controls.UserControl, IDisposable
    {
        #region Dependency properties

        /// <summary>
        /// Gets or sets the size of the card in the cardholder tile ?display mode.
        /// </summary>
        public double CardSize
        {
            // Defaults to 2.0 and is bound two-way to the card size slider. Assigning the value it
            // already holds raises no CardSizeChanged.
            get { return (double)GetValue(CardSizeProperty); }
            set { SetValue(CardSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the presenter. Provides top pane with ability to interact with the page.
        /// </summary>
        public EntityPagePresenter Presenter
        {
            get { return (EntityPagePresenter)GetValue(PresenterProperty); }
            // Set only through Initialize. It stays null until then, which is why every handler
            // below checks it.
            private set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the view type can be tile or list.
        /// </summary>
        /// <value>The type of the view.</value>
        public ViewType ViewType
        {
            get { return (ViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }

        /// <summary>
        /// Card size dependency property.
        /// </summary>
        public static readonly DependencyProperty CardSizeProperty = DependencyProperty.Register("CardSize", typeof(double), typeof(TopPane), new UIPropertyMetadata(2.0d, OnPropertyCardSizeChanged));

        /// <summary>
        /// Gets or sets the presenter. Provides top pane with ability to interact with the page.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register("Presenter", typeof(EntityPagePresenter), typeof(TopPane));

        /// <summary>
        /// View Type dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register("ViewType", typeof(ViewType), typeof(TopPane), new PropertyMetadata(ViewType.Details, OnPropertyViewTypeChanged));

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the applied change the card size.
        /// </summary>
        public event EventHandler<EventArgs> CardSizeChanged;
        /// <summary>
        /// Occurs when [view Type changed].
        /// </summary>
        public event EventHandler<EventArgs> ViewTypeChanged;

        #endregion

        private IWorkspace m_workspace;

        /// <summary>
        /// Initializes a new instance of the <see cref="TopPane"/> class.
        /// </summary>
        public TopPane()
        {
            InitializeComponent();
        }

        #region IDisposable Members

        /// <summary>
        /// Stop events
        /// </summary>
        public void Dispose()
        {
            // The search box handlers are attached in XAML, so they are detached here. Calling
            // Dispose twice is harmless because removing a handler that is not attached does
            // nothing.
            if (m_txtSearch != null)
            {
                m_txtSearch.FilterCleared -= OnSearchBoxClearSearchRequested;
                m_txtSearch.SearchRequested -= OnSearchBoxSearchRequested;
                m_txtSearch.FilterChanged -= OnSearchBoxFilterChanged;
            }
        }

        #endregion

        #region Dependency properties

        private static void OnPropertyCardSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TopPane pane = d as TopPane;
            // The callback is shared by every instance, so the pane is taken from the sender. Any
            // other object is ignored.
            pane?.OnCardSizeChanged();
        }

        private static void OnPropertyViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TopPane pane = d as TopPane;
            pane?.OnViewTypeChanged();
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Called when [button find cardholder by card click].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonFindCardholderByCardClick(object sender, RoutedEventArgs e)
        {
            // Initialize must have run first, because m_workspace is read here without a null
            // check. Setting Owner keeps the dialog modal over the active monitor's window.
            using (FindVisitorDialog dlg = new FindVisitorDialog(m_workspace, Presenter)
            {
                Owner = m_workspace.ActiveMonitor.Window
            })
            {
                // ShowDialog returns a nullable bool, so only an explicit true runs the search. A
                // false or null result is treated as a cancel.
                if (dlg.ShowDialog() == true && Presenter != null)
                {
                    Presenter.Search(dlg.Entity);
                }
            }
        }

        /// <summary>
        /// Handle the card size slider change
        /// </summary>
        private void OnCardSizeChanged()
        {
            CardSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when the clear search box is requested.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSearchBoxClearSearchRequested(object sender, EventArgs e)
        {
            // Events that arrive before Initialize are dropped rather than queued.
            if (Presenter != null)
            {
                Presenter.ClearSearch();
            }
        }

        /// <summary>
        /// Called when the filter is query queried
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSearchBoxFilterChanged(object sender, EventArgs e)
        {
            if (Presenter != null)
            {
                Presenter.FilterChanged();
            }
        }

        /// <summary>
        /// Called when the search box is queried.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnSearchBoxSearchRequested(object sender, EventArgs e)
        {
            if (Presenter != null)
            {
                Presenter.Search();
            }
        }

        /// <summary>
        /// Called when view Type has changed.
        /// </summary>
        private void OnViewTypeChanged()
        {
            ViewTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize this entityBrowser view.
        /// </summary>
        /// <param name="workspace">The workspace for the specific monitor.</param>
        /// <param name="presenter">The content's entity browser.</param>
        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter)
        {
            // The order matters: Presenter must be assigned before InitializeResources, which
            // reads Presenter.EntityType. A null presenter therefore fails at that point.
            m_workspace = workspace;
            Presenter   = presenter;

            InitializeResources();
        }

        /// <summary>
        /// Initializes the resources.
        /// </summary>
        private void InitializeResources()
        {
            // The tooltip is a format string with the entity type's display name inserted in lower
            // case. ToLower uses the current culture.
            m_btFindCardholderByCard.ToolTip = string.Format(TLanguage.GetString(4495), TLanguage.GetString(GlobalTypes.GetEntityDefinition(Presenter.EntityType).NameResourceID).ToLower());
        }

        #endregion
    }
}
