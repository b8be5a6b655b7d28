/*
 * Code-behind for the visitor management view. A splitter holds an advanced search pane on its
 * left and a grid of top, right and bottom panes on its right, plus a cardholder creator used for
 * editing. The constructor finds the panes by position, and Initialize stores the workspace and
 * presenter and passes them to the creator and to each pane. Changes in the top pane are copied to
 * the right pane, and the chosen view type is saved in the workspace options and read back on the
 * next initialization. IsInEditMode tracks whether the creator is open, and Dispose unhooks events
 * and releases every pane.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management.Panes;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Monitors;
using Lantedor.Workspace.Options;
using Single = Lantedor.Workspace.Monitors.Single;
using BottomPane = Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Management.Panes.BottomPane;

#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Management
{
    /// <summary>
    /// Interaction logic for VisitorManagementPageView.xaml
    /// </summary>
    public partial class VisitorManagementPageView : IDisposable
    {
        /// <summary>
        /// True while the cardholder creator is open: ShowCardholderEditor sets it and
        /// OnCreatorClosed clears it.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(VisitorManagementPageView));

        private AdvancedSearchPane m_advancedSearchPane;
        private BottomPane m_bottomPane;
        private FieldLayout m_page;
        private RightPane m_rightPane;
        private TopPane m_topPane;

        public bool IsInEditMode
        {
            get
            {
                return (bool)GetValue(IsInEditModeProperty);
            }
            set
            {
                SetValue(IsInEditModeProperty, value);
            }
        }

        /// <summary>
        /// Gets the presenter associated with this view page
        /// </summary>
        public EntityPagePresenter Presenter
        {
            get; private set;
        }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace
        {
            get; private set;
        }


        #region Constructor / Destructor / Dispose

        /// <summary>
        /// Initializes a new instance of the VisitorManagementPageView class.
        /// </summary>
        public VisitorManagementPageView()
        {
            InitializeComponent();

            // If the left control is of any other type, this field stays null, which the null
            // checks in InitializePanes and Dispose allow for.
            m_advancedSearchPane = m_splitter.LeftControl as AdvancedSearchPane;

            // The three panes are located by child index: 0 is top, 1 is right and 2 is bottom.
            // Reordering the grid's children in the markup would leave the wrong pane or null in
            // each field, and each later use checks for null.
            Grid content = m_splitter.RightControl as Grid;
            if (content != null)
            {
                m_topPane = content.Children[0] as TopPane;
                m_rightPane = content.Children[1] as RightPane;
                m_bottomPane = content.Children[2] as BottomPane;
            }

            // Registers the instance for memory profiling, and the finalizer removes it again.
            MemoryProfiler.AddInstance(this);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Indicates whether or not this object is disposing.</param>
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
                    // The top pane's handlers are removed before it is disposed, so its events can
                    // no longer reach this view.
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
                    // The splitter's children are detached before the reference is dropped, so the
                    // splitter no longer holds the released panes.
                    m_splitter.LeftControl = null;
                    m_splitter.RightControl = null;
                    m_splitter = null;
                }

                if (m_cardholderCreator != null)
                {
                    // The Closed handler is removed before the creator is disposed.
                    m_cardholderCreator.Closed -= OnCreatorClosed;
                    m_cardholderCreator.Dispose();
                }

                Presenter = null;
                m_page = null;
            }
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~VisitorManagementPageView()
        {
            // Finalization touches no managed members and only removes the profiler registration
            // made in the constructor.
            Dispose(false);
            MemoryProfiler.RemoveInstance(this);
        }


        /// <summary>
        /// Column selection is delegated to the right pane. Without a right pane, the arguments are
        /// left as received.
        /// </summary>
        public void OnCommandSelectColumnsCanExecute(EvaluateCommandEventArgs args)
        {
            if (m_rightPane != null)
            {
                m_rightPane.OnCommandSelectColumnsCanExecute(args);
            }
        }

        public void OnCommandSelectColumnsExecuted(ExecuteCommandEventArgs args)
        {
            if (m_rightPane != null)
            {
                m_rightPane.OnCommandSelectColumnsExecuted(args);
            }
        }

        public void OnCommandToggleSelectorPaneCanExecute(EvaluateCommandEventArgs e)
        {
            // CanExecute is only ever set to true here, when the active monitor's active page is a
            // PageLayoutBase. Otherwise it keeps its incoming value, and the event is marked
            // handled in both cases.
            IMonitor monitor = Workspace.ActiveMonitor;
            if (monitor.ActivePage is PageLayoutBase)
            {
                e.CanExecute = true;
            }
            e.Handled = true;
        }

        public void OnCommandToggleSelectorPaneExecuted(ExecuteCommandEventArgs args)
        {
            PageLayoutBase page = Workspace.ActiveMonitor.ActivePage as PageLayoutBase;
            if (page != null)
            {
                // Flips the selector pane on whichever page is active, which need not be the page
                // that owns this view.
                page.IsSelectorPaneVisible = !page.IsSelectorPaneVisible;
            }
            args.Handled = true;
        }

        private void OnCreatorClosed(object sender, EventArgs e)
        {
            IsInEditMode = false;
            // After the creator closes, the search is re-run only when the presenter's ForceFilter
            // is true.
            if (Presenter.ForceFilter)
            {
                Presenter.RefreshSearch();
            }
        }


        private void OnTopPaneCardSizeChanged(object sender, EventArgs e)
        {
            if (m_rightPane != null)
            {
                // Keeps the right pane's card size in step with the top pane's selection.
                m_rightPane.CardSize = m_topPane.CardSize;
            }
        }

        private void OnTopPaneViewTypeChanged(object sender, EventArgs e)
        {
            if (m_rightPane != null)
            {
                m_rightPane.ViewType = m_topPane.ViewType;
                // The view type is persisted in the workspace options under CardManagement /
                // VisitorManagementViewType, the same key InitializePanes reads to restore it.
                Workspace.Options["CardManagement"]["VisitorManagementViewType"] = m_topPane.ViewType;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Delete)
            {
                // The Delete key starts deletion only when the presenter's CanDeleteEntity allows
                // it for the current selection.
                if (Presenter.CanDeleteEntity)
                {
                    Presenter.OnDeleteEntity();
                }
            }
        }

        /// <summary>
        /// Initializes the view with the specified workspace and presenter
        /// </summary>
        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter, FieldLayout page)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Guard.ArgumentNotNull(presenter, "presenter");

            // The workspace and presenter are stored before the creator and panes are initialized,
            // because InitializePanes reads them from these properties.
            Workspace = workspace;
            Presenter = presenter;
            m_page = page;

            m_cardholderCreator.Initialize(Workspace, Presenter.EntityType);

            InitializePanes();
        }

        public void ShowCardholderEditor(Guid cardholderGuid, List<Guid> availableGuid)
        {
            // The entity and the Guid list are set before the creator gets focus and edit mode is
            // switched on.
            m_cardholderCreator.Entity = cardholderGuid;
            m_cardholderCreator.AvailableEntities = availableGuid;
            m_cardholderCreator.SetInitialFocus();
            IsInEditMode = true;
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
                // Subscribing happens before the saved view type is applied. If setting ViewType
                // raises ViewTypeChanged, the handler therefore also runs for the restored value.
                SubscribeTopPane();
                var viewType = Workspace.Options["CardManagement"]["VisitorManagementViewType"];
                // The type check skips a missing or differently typed option, which leaves the top
                // pane's own default in place.
                if (viewType is ViewType)
                {
                    m_topPane.ViewType = (ViewType)viewType;
                }
            }
            if (m_rightPane != null)
            {
                // The right pane also receives the owning page that VisitorManagementPage passed
                // to Initialize.
                m_rightPane.Initialize(Workspace, Presenter, m_page);
            }
            if (m_bottomPane != null)
            {
                m_bottomPane.Initialize(Presenter);
            }

            m_splitter.IsCollapsed = true;
        }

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
                m_topPane.ViewTypeChanged -= OnTopPaneViewTypeChanged;
                m_topPane.CardSizeChanged -= OnTopPaneCardSizeChanged;
            }
        }
        #endregion
    }
}
