/*
 * Code-behind for the cardholder management view. The constructor takes the pane controls out of
 * the XAML splitter. Initialize then hands the workspace and presenter to the cardholder creator
 * and to each pane, wires the top pane's events and restores the saved view type. Later, top pane
 * changes flow into the right pane and the workspace options, and column commands are forwarded to
 * the right pane. Initialize must run before the command handlers, OnCreatorClosed or OnKeyDown,
 * because they use Workspace or Presenter without null checks. Dispose(true) unhooks events and
 * releases every pane.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management.Panes;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Options;
using AdvancedSearchPane = Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes.AdvancedSearchPane;
using RightPane = Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management.Panes.RightPane;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management
{
    /// <summary>
    /// Interaction logic for CardholderManagementPageView.xaml
    /// </summary>
    public partial class CardholderManagementPageView : UserControl, IDisposable
    {
        #region Variables

        /// <summary>
        /// The pane fields are filled by the constructor with "as" casts, so any of them is null
        /// when the XAML child has another type; every later use checks for null first.
        /// </summary>
        private AdvancedSearchPane m_advancedSearchPane;
        private BottomPane m_bottomPane;
        private FieldLayout m_page;
        private RightPane m_rightPane;
        private TopPane m_topPane;

        /// <summary>
        /// Set to true by ShowCardholderEditor and back to false when the creator closes; its
        /// default is false.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty =
           DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(CardholderManagementPageView));
        #endregion

        #region Properties

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Gets the Presenter of this View
        /// </summary>
        public EntityPagePresenter Presenter { get; private set; }

        /// <summary>
        /// Gets the workspace
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderManagementPageView"/> class.
        /// </summary>
        public CardholderManagementPageView()
        {
            InitializeComponent();
            m_advancedSearchPane = m_splitter.LeftControl as AdvancedSearchPane;
            Grid rightPane = m_splitter.RightControl as Grid;
            if (rightPane != null)
            {
                // The children are read by position (0 top, 1 right, 2 bottom). Reordering the
                // grid in XAML leaves the wrong fields null, and with fewer than three children
                // the indexer throws.
                m_topPane = rightPane.Children[0] as TopPane;
                m_rightPane = rightPane.Children[1] as RightPane;
                m_bottomPane = rightPane.Children[2] as BottomPane;
            }

            // The instance stays registered with the profiler until the finalizer removes it.
            MemoryProfiler.AddInstance(this);
        }
        #endregion

        #region Destructor

        /// <summary>
        /// Dispose(false) releases nothing, because all cleanup sits under the disposing flag; the
        /// finalizer only unregisters from the profiler.
        /// </summary>
        ~CardholderManagementPageView()
        {
            Dispose(false);
            MemoryProfiler.RemoveInstance(this);
        }

        #endregion

        #region IDisposable members

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        /// <summary>
        /// Dispose all resources
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each pane field is set to null after disposal, so a later Dispose(true) skips
                // panes that were already released.
                if (m_advancedSearchPane != null)
                {
                    m_advancedSearchPane.Dispose();
                    m_advancedSearchPane = null;
                }

                // The handlers are detached before the top pane is disposed, so its events no
                // longer reach this view.
                if (m_topPane != null)
                {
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
                    // Clearing both splitter sides detaches the pane controls from the splitter
                    // before the reference is dropped.
                    m_splitter.LeftControl = null;
                    m_splitter.RightControl = null;
                    m_splitter = null;
                }

                if (m_cardholderCreator != null)
                {
                    // Closed is unhooked before disposal so OnCreatorClosed cannot run against a
                    // disposed view.
                    m_cardholderCreator.Closed -= OnCreatorClosed;
                    m_cardholderCreator.Dispose();
                }

                Presenter = null;
                m_page = null;
            }

        }

        #region Public Methods

        /// <summary>
        /// Called when we need to validate if the select columns command should be enabled
        /// </summary>
        /// <param name="args"></param>
        public void OnCommandSelectColumnsCanExecute(EvaluateCommandEventArgs args)
        {
            if (m_rightPane != null)
            {
                m_rightPane.OnCommandSelectColumnsCanExecute(args);
            }
        }

        /// <summary>
        /// Called when we need to process the selected columns command
        /// </summary>
        /// <param name="args"></param>
        public void OnCommandSelectColumnsExecuted(ExecuteCommandEventArgs args)
        {
            if (m_rightPane != null)
            {
                m_rightPane.OnCommandSelectColumnsExecuted(args);
            }
        }

        public void OnCommandToggleSelectorPaneCanExecute(EvaluateCommandEventArgs e)
        {
            // CanExecute is only ever set to true here, never false, and the event is marked
            // handled in both cases so routing stops at this view.
            if (Workspace.ActiveMonitor.ActivePage is PageLayoutBase)
            {
                e.CanExecute = true;
            }
            e.Handled = true;
        }

        public void OnCommandToggleSelectorPaneExecuted(ExecuteCommandEventArgs args)
        {
            var pageLayout = Workspace.ActiveMonitor.ActivePage as PageLayoutBase;
            if (pageLayout != null)
            {
                // Flips the selector pane's visibility on the active monitor's page, if that page
                // is a PageLayoutBase.
                pageLayout.IsSelectorPaneVisible = !pageLayout.IsSelectorPaneVisible;
            }
            args.Handled = true;
        }

        /// <summary>
        /// Called when the cardholder creator get closed.
        /// </summary>
        private void OnCreatorClosed(object sender, EventArgs e)
        {
            IsInEditMode = false;

            // The search is refreshed only when the presenter forces its filter, so the results
            // reflect edits made in the creator.
            if (Presenter.ForceFilter)
            {
                Presenter.RefreshSearch();
            }
        }

        private void OnTopPaneCardSizeChanged(object sender, EventArgs e)
        {
            if (m_rightPane != null)
            {
                // The right pane copies the card size from the top pane, which stays the source of
                // truth.
                m_rightPane.CardSize = m_topPane.CardSize;
            }
        }

        private void OnTopPaneViewTypeChanged(object sender, System.EventArgs e)
        {
            if (m_rightPane != null)
            {
                m_rightPane.ViewType = m_topPane.ViewType;

                // The view type is saved under "CardManagement"/"CardManagementViewType", the same
                // key InitializePanes reads back on the next initialization.
                IDependencyPropertyContainer cardManagementOptions = Workspace.Options["CardManagement"];
                cardManagementOptions["CardManagementViewType"] = m_topPane.ViewType;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Deletion also requires CanDeleteEntity to be true. For the cardholder presenter,
            // that property queries the selected cardholders and checks privileges before
            // OnDeleteEntity shows the confirmation box.
            if (e.Key == Key.Delete && Presenter.CanDeleteEntity)
            {
                Presenter.OnDeleteEntity();
            }
        }

        #endregion
        #region Public Methods

        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter, FieldLayout page)
        {
            // Only workspace and presenter are guarded; page may be null and is passed unchanged
            // to the right pane.
            Guard.ArgumentNotNull(workspace, "workspace");
            Guard.ArgumentNotNull(presenter, "presenter");

            Workspace = workspace;
            Presenter = presenter;

            m_page = page;

            // initialize the creator
            m_cardholderCreator.Initialize(Workspace, Presenter.EntityType);

            // The panes are set up after Workspace and Presenter are assigned, because every
            // pane's Initialize receives them.
            InitializePanes();
        }

        public void ShowCardholderEditor(Guid cardholderGuid, List<Guid> availableGuids)
        {
            // The controls are reset before the new entity is assigned, so values from the
            // previously edited cardholder do not carry over.
            m_cardholderCreator.ResetControls();

            m_cardholderCreator.Entity = cardholderGuid;
            // The guid list gives the editor the set of cardholders it can reach from the current
            // one.
            m_cardholderCreator.AvailableEntities = availableGuids;
            m_cardholderCreator.SetInitialFocus();

            IsInEditMode = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes Panes.
        /// </summary>
        private void InitializePanes()
        {
            if (m_advancedSearchPane != null)
                m_advancedSearchPane.Initialize(Workspace, Presenter);

            if (m_topPane != null)
            {
                m_topPane.Initialize(Workspace, Presenter);
                // Events are subscribed before the saved view type is applied. If that assignment
                // raises ViewTypeChanged, the handler pushes the value to the right pane and
                // writes it back to options.
                SubscribeTopPane();

                IDependencyPropertyContainer cardManagementOptions = Workspace.Options["CardManagement"];
                object viewType = cardManagementOptions["CardManagementViewType"];

                // The type test skips an unset or wrongly typed option, and the top pane keeps its
                // own default view.
                if (viewType is ViewType)
                    m_topPane.ViewType = (ViewType) viewType;
            }

            if (m_rightPane != null)
                m_rightPane.Initialize(Workspace, Presenter, m_page);

            if (m_bottomPane != null)
                m_bottomPane.Initialize(Presenter);

            // The splitter is collapsed once all panes have been initialized.
            m_splitter.IsCollapsed = true;
        }

        /// <summary>
        /// Subscribes the same two handlers that UnsubscribeTopPane removes, so both methods must
        /// be changed together.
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
                m_topPane.ViewTypeChanged -= OnTopPaneViewTypeChanged;
                m_topPane.CardSizeChanged -= OnTopPaneCardSizeChanged;
            }
        }
        #endregion
    }
}
