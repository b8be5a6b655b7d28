using Lantedor.Epsilon.Common.Interfaces.Contents;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management.Panes;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management.Panes
{
    /// <summary>
    /// Interaction logic for TopPane.xaml
    /// </summary>
    public partial class TopPane : UserControl, IDisposable
    {
        /// <summary>
        /// Gets or sets the size ratio of the cards (it's between 1 and 2).
        /// </summary>
        public double CardSize
        {
            get { return (double)GetValue(CardSizeProperty); }
            set { SetValue(CardSizeProperty, value); }
        }
        /// <summary>
        /// Registered after the properties that use it; static fields initialize in textual order,
        /// and the accessors only run later on instances.
        /// </summary>
        public static readonly DependencyProperty CardSizeProperty =
            DependencyProperty.Register(nameof(CardSize), typeof(double), typeof(TopPane),
                new UIPropertyMetadata(2.0, OnPropertyCardSizeChanged));

        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register(nameof(Presenter), typeof(EntityPagePresenter), typeof(TopPane));

        /// <summary>
        /// Gets the current page presenter for the <see cref="CardholderPage" />
        /// </summary>
        /// <value>The page's presenter.</value>
        public EntityPagePresenter Presenter
        {
            get { return (EntityPagePresenter)GetValue(PresenterProperty); }
            // The setter is private, so Initialize is the only place the presenter is assigned.
            private set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Occurs when the CardSize of changed.
        /// </summary>
        public event EventHandler<EventArgs> CardSizeChanged;

        /// <summary>
        /// Occurs when the ViewType of changed.
        /// </summary>
        public event EventHandler<EventArgs> ViewTypeChanged;

        /// <summary>
        /// Gets or sets the type of the view (tiles or list).
        /// </summary>
        public ViewType ViewType
        {
            get { return (ViewType)GetValue(ViewTypeProperty); }
            set { SetValue(ViewTypeProperty, value); }
        }
        public static readonly DependencyProperty ViewTypeProperty =
            DependencyProperty.Register(nameof(ViewType), typeof(ViewType), typeof(TopPane),
                new PropertyMetadata(ViewType.Details, OnPropertyViewTypeChanged));

        private IWorkspace m_workspace;

        /// <summary>
        /// Constructor
        /// </summary>
        public TopPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only unsubscribes the search box; nothing else is released, and the presenter is
            // kept.
            if (m_txtSearch != null)
            {
                m_txtSearch.FilterCleared -= OnSearchBoxClearSearchRequested;
                m_txtSearch.SearchRequested -= OnSearchBoxSearchRequested;
                m_txtSearch.FilterChanged -= OnSearchBoxFilterChanged;
            }
        }

        /// <summary>
        /// Property <see cref="TopPane.CardSize"/> changed static callback.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Property changed event args.</param>
        private static void OnPropertyCardSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = d as TopPane;
            if (pane != null)
            {
                pane.OnCardSizeChanged();
            }
        }

        /// <summary>
        /// Property <see cref="TopPane.ViewType"/> changed static callback.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Property changed event args.</param>
        private static void OnPropertyViewTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pane = d as TopPane;
            if (pane != null)
            {
                pane.OnViewTypeChanged();
            }
        }

        private void OnButtonFindCardholderByCardClick(object sender, RoutedEventArgs e)
        {
            // The dialog is disposed when the using block ends, whether or not the user confirmed.
            using (FindVisitorDialog form = new FindVisitorDialog(m_workspace, Presenter))
            {
                // Assumes Initialize has run, since m_workspace is dereferenced here before the
                // presenter is ever checked.
                form.Owner = m_workspace.ActiveMonitor.Window;

                // Searches only when the dialog returned true, and ShowDialog can also return
                // false or null.
                if ((form.ShowDialog() == true) && (Presenter != null))
                {
                    Presenter.Search(form.Entity);
                }
            }
        }

        private void OnCardSizeChanged()
        {
            // Raised through the dependency property callback, so the event fires only when the
            // value actually changes and never on the default 2.0.
            if (CardSizeChanged != null)
            {
                CardSizeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On clear search.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnSearchBoxClearSearchRequested(object sender, EventArgs e)
        {
            if (Presenter != null)
            {
                Presenter.ClearSearch();
            }
        }

        /// <summary>
        /// On clear search.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnSearchBoxFilterChanged(object sender, EventArgs e)
        {
            if (Presenter != null)
            {
                Presenter.FilterChanged();
            }
        }

        /// <summary>
        /// On search.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void OnSearchBoxSearchRequested(object sender, EventArgs e)
        {
            if (Presenter != null)
            {
                Presenter.Search();
            }
        }

        private void OnViewTypeChanged()
        {
            // Like CardSizeChanged, this fires only on a real value change, so listeners get no
            // event for the initial Details view.
            if (ViewTypeChanged != null)
            {
                ViewTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Initialize the control
        /// </summary>
        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter)
        {
            // No null checks are made here, unlike in RightPane, so later handlers rely on the
            // caller passing valid objects.
            m_workspace = workspace;
            Presenter = presenter;
        }
    }
}
