/*
 * Hosts the visitor management task page by owning a presenter that queries and edits cardholder
 * entities and a view that displays them, and connecting the two. Initialize creates the presenter
 * and subscribes to its CreationViewRequested event. CreateView builds the view once and hands it
 * the workspace, the presenter and this page, after which presenter requests go to the view's
 * cardholder editor. The SelectColumns workspace command is routed through the page to the view.
 * Page state is saved and restored through the nested serialization data type, and Dispose
 * releases the view before the presenter.
 */
#region

using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data.Layouts;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using Lantedor.Workspace.Pages;
using System;
using System.Runtime.Serialization;
using System.Windows;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;
using IPage = Lantedor.Workspace.Pages.IPage;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;


#endregion

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor.Management
{
    /// <summary>
    /// Visitor management task page
    /// </summary>
    [TaskAttribute("{76E460D5-FE5D-48ce-BEE9-6AE420D20229}", 1325, "{8CC914B6-C950-4843-88BA-E0BCEB0B3A63}", Images.SmallImage.SystemMonitoring, Images.LargeImage.SystemMonitoring, 4780, 7033, TechnologyType.Synergis, false)]
    [FeatureAvailability("BB21EDC0-271B-4424-B4AF-06774308049D")]
    [TaskConfigurationAttribute(ApplicationType.Sentinel, IsUnique = true)]
    [SerializationServiceSurrogate(typeof(VisitorPageSerializationData))]
    public class VisitorManagementPage : FieldLayout, IUserTaskPage
    {
        /// <summary>
        /// View dependency property
        /// </summary>
        public static readonly DependencyProperty CurrentViewProperty =
            DependencyProperty.Register("View", typeof(VisitorManagementPageView), typeof(VisitorManagementPage));


        #region Members

        /// <summary>
        /// Used as the data contract name of the serialization data, so renaming it changes the
        /// name under which saved pages are identified.
        /// </summary>
        public const String TypeName = "VisitorPage";

        /// <summary>
        /// Presenter instance
        /// </summary>
        private VisitorManagementPresenter m_presenter;

        /// <summary>
        /// View instance
        /// </summary>
        private VisitorManagementPageView m_view;

        /// <summary>
        ///  Serialization data for Visitor page
        /// </summary>
        [DataContract(Name = TypeName, Namespace = "Lantedor.Epsilon.ModuleAccessControl.Pages.Visitor")]
        [SerializationServiceSurrogate(typeof(VisitorManagementPage))]
        protected class VisitorPageSerializationData : FieldLayoutSerializationData
        {
        }

        #endregion

        #region Constructors / Destructor / Dispose

        /// <summary>
        /// Initializes a new instance of the VisitorManagementPage class.
        /// </summary>
        public VisitorManagementPage()
        {
            // The selector pane starts visible for every new page instance.
            IsSelectorPaneVisible = true;
        }

        /// <summary>
        /// Protected dispose method
        /// </summary>
        /// <param name="disposing">True if disposing, false if not</param>
        protected override void Dispose(bool disposing)
        {
            // Managed members are released only on an explicit dispose, while the base class is
            // disposed in both cases.
            if (disposing)
            {
                // Disposes the view
                if(m_view != null)
                {
                    m_view.Dispose();
                    m_view = null;
                }

                // Disposes the presenter
                if (m_presenter != null)
                {
                    // Unsubscribing before disposing stops the presenter from calling
                    // OnCreationViewRequested on this page once the view is gone.
                    m_presenter.CreationViewRequested -= OnCreationViewRequested;
                    m_presenter.Dispose();
                    m_presenter = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Ensures the view is created when the page is activated
        /// </summary>
        public override void OnActivated(IMonitor monitor)
        {
            EnsureViewIsCreated();
        }

        private void OnCreationViewRequested(object sender, DetailViewRequestArgs e)
        {
            // Opens the editor for the requested cardholder and passes along the list of Guids
            // from the event as the editor's available entities.
            m_view.ShowCardholderEditor(e.Entity, e.Entities);
        }

        private void OnSelectColumnsCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (m_view != null)
            {
                m_view.OnCommandSelectColumnsCanExecute(args);
            }
            // Marked handled whether or not a view exists yet. Without a view, CanExecute is left
            // as received.
            args.Handled = true;
        }

        private void OnSelectColumnsCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (m_view != null)
            {
                m_view.OnCommandSelectColumnsExecuted(args);
            }
            // Likewise marked handled even when there is no view to run the column selection.
            args.Handled = true;
        }

        #endregion

        #region Serialization
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // Accepts any PageLayoutBaseSerializationData, not only the visitor type. Anything
            // else is ignored and the page is returned unchanged.
            PageLayoutBaseSerializationData data = obj as PageLayoutBaseSerializationData;
            if (data != null)
            {
                ApplySerializationData(data);
            }

            return this;
        }

        /// <summary>
        /// Type of this task
        /// </summary>
        public Type TaskType
        {
            get
            {
                // Returns the runtime type, so a subclass reports itself rather than this class.
                return GetType();
            }
        }

        /// <summary>
        /// Guid of the user task for which we create this task
        /// </summary>
        public Guid UserTask
        {
            get;
            set;
        }

        public override object SerializeSurrogate()
        {
            // The base FillSerializationData populates the inherited fields. The visitor type adds
            // no fields of its own, only its contract name.
            VisitorPageSerializationData data = new VisitorPageSerializationData();
            FillSerializationData(data);

            return data;
        }

        #endregion

        #region IPage

        /// <summary> 
        /// If true user is able to use the save as task command.
        /// </summary>
        public bool CanExecuteSaveAsTask { get { return false; } }

        /// <summary>
        /// Indicates whether or not this page is disposable
        /// </summary>
        public override bool IsDisposable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// IsRenamable
        /// </summary>
        public override bool IsRenamable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Indicates whether or not this page supports serialization
        /// </summary>
        public override bool IsSerializable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Initializes the page
        /// </summary>
        public override void Initialize()
        {
            // The base page is initialized before the presenter is created, and the presenter is
            // initialized with the page's Workspace before its event is subscribed.
            base.Initialize();

            m_presenter = new VisitorManagementPresenter();
            m_presenter.Initialize(Workspace);
            m_presenter.CreationViewRequested += OnCreationViewRequested;
        }

        /// <summary>
        /// Adds command handlers
        /// </summary>
        protected override void AddCommandHandlers()
        {
            base.AddCommandHandlers();

            // Routes SelectColumns evaluation and execution to the handlers above, which forward
            // to the view.
            AddCommandHandler(WorkspaceCommands.SelectColumns, OnSelectColumnsCommandEvaluated,
                              OnSelectColumnsCommandExecuted);
        }

        /// <summary>
        /// Creates the UI
        /// </summary>
        /// <returns>The main control of the page</returns>
        protected override UIElement CreateView()
        {
            // The view is created and initialized once and reused on later calls. Its Initialize
            // guards against a null presenter, so this page's Initialize must have run first.
            if (m_view == null)
            {
                m_view = new VisitorManagementPageView();
                m_view.Initialize(Workspace, m_presenter, this);
            }

            // CurrentView is set on every call, so bindings always see the current view instance.
            CurrentView = m_view;
            return m_view;
        }

        /// <summary>
        /// Current view property
        /// </summary>
        public VisitorManagementPageView CurrentView
        {
            get
            {
                // Backed by CurrentViewProperty, whose registered name is View.
                return (VisitorManagementPageView)GetValue(CurrentViewProperty);
            }
            set
            {
                SetValue(CurrentViewProperty, value);
            }
        }
        #endregion
    }
}
