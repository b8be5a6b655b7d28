/*
 * Hosts a credential management page split into an advanced search pane on the left and a grid of
 * top, right and bottom panes on the right, plus a credential editor. The constructor takes the
 * panes out of the splitter by position. Initialize must run before commands or handlers are used,
 * because it sets the workspace and presenter, wires each pane and subscribes to the top pane.
 * View type and card size changes in the top pane are copied to the right pane, and the view type
 * is saved to and restored from workspace options. Dispose unsubscribes, disposes each pane and
 * drops the references.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management.Panes;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using RightPane = Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management.Panes.RightPane;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management
{
    /// <summary>
    /// Interaction logic for CredentialManagementPageView.xaml.
    /// </summary>
    public partial class CredentialManagementPageView : UserControl, IDisposable
    {
        #region Public Dependency Properties

        /// <summary>
        /// Defaults to false. InitializeCredentials and ShowEditor set it to true, and
        /// OnCreatorClosed sets it back to false.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(CredentialManagementPageView));

        #endregion

        #region Public Properties

        public bool IsInEditMode { get { return (bool)GetValue(IsInEditModeProperty); } set { SetValue(IsInEditModeProperty, value); } }

        public EntityPagePresenter Presenter { get; private set; }

        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Private Members

        private AdvancedSearchPane m_advancedSearchPane;
        private BottomPane m_bottomPane;
        private FieldLayout m_page;
        private RightPane m_rightPane;
        private TopPane m_topPane;

        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialManagementPageView"/> class.
        /// </summary>
        public CredentialManagementPageView()
        {
            InitializeComponent();
            // The as casts give null if the markup holds other control types, and every later use
            // of a pane checks for null first.
            m_advancedSearchPane = m_splitter.LeftControl as AdvancedSearchPane;
            var rightPane = m_splitter.RightControl as Grid;
            if (rightPane != null)
            {
                // Panes are found by child index 0, 1 and 2. Reordering the grid children makes
                // these casts null, so those panes are silently skipped. Fewer than three children
                // throws.
                m_topPane = rightPane.Children[0] as TopPane;
                m_rightPane = rightPane.Children[1] as RightPane;
                m_bottomPane = rightPane.Children[2] as BottomPane;
            }
            // This registration is undone only in the finalizer.
            MemoryProfiler.AddInstance(this);
        }

        #endregion

        #region Public Methods

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only the disposing path releases anything. The finalizer passes false, so it cleans up
        /// nothing here.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_advancedSearchPane != null)
                {
                    m_advancedSearchPane.Dispose();
                    m_advancedSearchPane = null;
                }

                if (m_topPane != null)
                {
                    // Unsubscribing comes before disposing, so the top pane no longer holds
                    // handlers that point back at this view.
                    UnsubscribeTopPane();
                    m_topPane.Dispose();
                    m_topPane = null;
                }

                if (m_rightPane != null)
                {
                    m_rightPane.Dispose();
                    m_rightPane = null;
                }

                if (m_bottomPane != null)
                {
                    m_bottomPane.Dispose();
                    m_bottomPane = null;
                }

                if (m_splitter != null)
                {
                    // Clearing both sides detaches the panes from the splitter after they are
                    // disposed.
                    m_splitter.LeftControl = null;
                    m_splitter.RightControl = null;
                    m_splitter = null;
                }

                if (m_credentialCreator != null)
                {
                    // Removes the close handler before disposing the editor, so a late Closed
                    // event cannot reach this view.
                    m_credentialCreator.Closed -= OnCreatorClosed;
                    m_credentialCreator.Dispose();
                }

                Presenter = null;
                m_page = null;
            }
        }

        ~CredentialManagementPageView()
        {
            Dispose(false);
            MemoryProfiler.RemoveInstance(this);
        }

        /// <summary>
        /// Evaluates if the SelectColumns command can be executed in current context.
        /// </summary>
        public void OnCommandSelectColumnsCanExecute(EvaluateCommandEventArgs args)
        {
            // Passes the command to the right pane. Without a right pane, args stays as it came
            // in.
            if (m_rightPane != null)
            {
                m_rightPane.OnCommandSelectColumnsCanExecute(args);
            }
        }

        /// <summary>
        /// Execute the SelectColumns command.
        /// </summary>
        public void OnCommandSelectColumnsExecuted(ExecuteCommandEventArgs args)
        {
            if (m_rightPane != null)
            {
                m_rightPane.OnCommandSelectColumnsExecuted(args);
            }
        }

        public void OnCommandToggleSelectorPaneCanExecute(EvaluateCommandEventArgs e)
        {
            // Workspace must already be set by Initialize. CanExecute is only ever set to true,
            // never to false.
            if (Workspace.ActiveMonitor.ActivePage is PageLayoutBase)
            {
                e.CanExecute = true;
            }

            // Handled is set whether or not the command can run, so routing stops here.
            e.Handled = true;
        }

        public void OnCommandToggleSelectorPaneExecuted(ExecuteCommandEventArgs args)
        {
            var page = Workspace.ActiveMonitor.ActivePage as PageLayoutBase;
            if (page != null)
            {
                // Toggles the monitor's active page, which is not necessarily this view's own
                // layout.
                page.IsSelectorPaneVisible = !page.IsSelectorPaneVisible;
            }

            args.Handled = true;
        }

        #endregion

        #region Private Event Handling Methods

        private void OnCreatorClosed(object sender, CloseEventArgs e)
        {
            IsInEditMode = false;

            // Closing the editor always leaves edit mode. The search is rerun only when the
            // presenter forces a filter.
            if (Presenter.ForceFilter)
            {
                Presenter.RefreshSearch();
            }
        }


        private void OnTopPaneCardSizeChanged(object sender, EventArgs e)
        {
            if (m_rightPane != null)
            {
                // Copies the size from the top pane, which must still be set while it is
                // subscribed.
                m_rightPane.CardSize = m_topPane.CardSize;
            }
        }

        private void OnTopPaneViewTypeChanged(object sender, EventArgs e)
        {
            if (m_rightPane != null)
            {
                m_rightPane.ViewType = m_topPane.ViewType;
                // Saves the choice under the same option keys that InitializePanes reads, so the
                // view type is restored next time.
                Workspace.Options["CardManagement"]["CredManagementViewType"] = m_topPane.ViewType;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Delete deletes the entity only when the presenter allows it. Other keys are ignored.
            if (e.Key == Key.Delete && Presenter.CanDeleteEntity)
            {
                Presenter.OnDeleteEntity();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the controls from this panel.
        /// </summary>
        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter, FieldLayout page)
        {
            // The page argument is not checked, and a null page is passed to the right pane as is.
            Guard.ArgumentNotNull(workspace, "workspace");
            Guard.ArgumentNotNull(presenter, "presenter");
            Workspace = workspace;
            Presenter = presenter;
            m_page = page;

            // The editor is set up before the panes, because the bottom pane may open it through
            // this view.
            m_credentialCreator.Initialize(Workspace);

            InitializePanes();
        }

        public void InitializeCredentials(CredentialEntry credential)
        {
            // Loads the given credential into the editor and enters edit mode, but unlike
            // ShowEditor it does not set focus.
            m_credentialCreator.InitializeCredential(credential);
            IsInEditMode = true;
        }

        public void ShowEditor(Guid credentialGuid)
        {
            // Guid.Empty means no credential was chosen, so the bottom pane shows its credential
            // menu and edit mode stays unchanged. Any other guid loads that credential, focuses
            // the editor and enters edit mode.
            if (credentialGuid == Guid.Empty)
            {
                m_bottomPane.ShowCredentialMenu();
            }
            else
            {
                m_credentialCreator.InitializeCredential(credentialGuid);
                m_credentialCreator.SetInitialFocus();
                IsInEditMode = true;
            }
        }

        private void InitializePanes()
        {
            if (m_advancedSearchPane != null)
            {
                m_advancedSearchPane.Initialize(Workspace, Presenter);
            }

            if (m_topPane != null)
            {
                m_topPane.Initialize(Workspace, Presenter);
                // The saved view type is applied only when the stored option is a ViewType. A
                // missing value or one of another type leaves the pane's own default.
                SubscribeTopPane();
                object viewType = Workspace.Options["CardManagement"]["CredManagementViewType"];
                if (viewType is ViewType)
                {
                    m_topPane.ViewType = (ViewType)viewType;
                }
            }

            if (m_rightPane != null)
            {
                m_rightPane.Initialize(Workspace, Presenter, m_page);
            }

            if (m_bottomPane != null)
            {
                // The bottom pane also receives this view, so it can reach the view's public
                // methods.
                m_bottomPane.Initialize(Workspace, Presenter, this);
            }

            // The splitter starts collapsed on every initialization.
            m_splitter.IsCollapsed = true;
        }

        /// <summary>
        /// Must be matched by UnsubscribeTopPane. Dispose calls that before the top pane is
        /// disposed.
        /// </summary>
        private void SubscribeTopPane()
        {
            if (m_topPane != null)
            {
                m_topPane.ViewTypeChanged += OnTopPaneViewTypeChanged;
                m_topPane.CardSizeChanged += OnTopPaneCardSizeChanged;
            }
        }

        private void UnsubscribeTopPane()
        {
            if (m_topPane != null)
            {
                // Uses the same handler instances that SubscribeTopPane added, so they are removed
                // exactly.
                m_topPane.ViewTypeChanged -= OnTopPaneViewTypeChanged;
                m_topPane.CardSizeChanged -= OnTopPaneCardSizeChanged;
            }
        }

        #endregion
    }
}
