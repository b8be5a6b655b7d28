namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder.Management
{
    using System;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Pages;
    using Lantedor.Epsilon.Common.Interfaces.Serialization;
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Windows.Data.Layouts;
    using Lantedor.Workspace.Commands;
    using Lantedor.Workspace.Monitors;
    using Lantedor.Workspace.Pages;
    using Sentinel.Common.Enumerations;
    using Sentinel.Common.Interfaces.Pages;

    [TaskConfiguration(ApplicationType.SecurityCenterSynergis, ApplicationType.Server, IsUnique = true),
     FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a"),
     PrivilegeSecurity("DC0C0983-C737-4aa7-BA1E-798C4010C4E5"),
     Task("{143E7C21-0032-49d4-9BFF-8EF3150E3BE8}", 3607, "{8CC914B6-C950-4843-88BA-E0BCEB0B3A63}", Images.SmallImage.CardholderTask, Images.LargeImage.CardholderCreationTask, 4800, 7032, TechnologyType.AccessControl, false),
     SerializationServiceSurrogate(typeof(CardholderPageSerializationData))]
    public class CardholderManagementPage : FieldLayout, IUserTaskPage
    {
        /// <summary>
        /// Also used as the DataContract name of the serialization data, so changing it would
        /// change how saved layouts are named.
        /// </summary>
        public const string TypeName = "CardholderPage";

        /// <summary>
        /// Created in Initialize, so it is null until then and again after Dispose; view creation
        /// passes it to the view as it stands.
        /// </summary>
        CardholderManagementPagePresenter m_presenter;
        CardholderManagementPageView m_view;

        /// <summary>
        /// Gets the value indicating if the page can be saved into a task.
        /// </summary>
        public bool CanExecuteSaveAsTask
        {
            // Always false, so this page is never saved into a task.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the current view, regardless of if it has been created or not.
        /// </summary>
        public CardholderManagementPageView CurrentView
        {
            get { return (CardholderManagementPageView)GetValue(CurrentViewProperty); }
            set { SetValue(CurrentViewProperty, value); }
        }

        /// <summary>
        /// Gets a boolean indicating if the page can be disposed.
        /// </summary>
        public override bool IsDisposable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a boolean indicating if the page can be renamed.
        /// </summary>
        public override bool IsRenamable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a boolean indicating whether the page can be serialized.
        /// A serializable page is a page that can be serialized into a config block
        /// </summary>
        public override bool IsSerializable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the type of the user task associated to this page.
        /// </summary>
        public Type TaskType
        {
            get { return GetType(); }
        }

        /// <summary>
        /// Gets or sets the user task associated to this page.
        /// </summary>
        public Guid UserTask { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public CardholderManagementPage()
        {
            // The selector pane starts visible; restored layout data or the toggle command may
            // change it later.
            IsSelectorPaneVisible = true;
        }

        /// <summary>
        /// Dispose this workspace extension
        /// </summary>
        /// <param name="disposing">true to also free the managed objects</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view is disposed before the presenter because the view was initialized with
                // the presenter and may still reach it while it shuts down.
                if (m_view != null)
                {
                    m_view.Dispose();
                    m_view = null;
                }

                if (m_presenter != null)
                {
                    // Unhooked before disposing so a late request cannot reach the view after it
                    // has been set to null.
                    m_presenter.CreationViewRequested -= OnCreationViewRequested;
                    m_presenter.Dispose();
                    m_presenter = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when the layout (or one of its children) is activated in a monitor.
        /// </summary>
        /// <param name="monitor">Monitor that the layout has been activated in.</param>
        public override void OnActivated(IMonitor monitor)
        {
            EnsureViewIsCreated();
        }

        void OnCreationViewRequested(object sender, DetailViewRequestArgs e)
        {
            // Assumes the view exists; it is created on activation, so a request raised before the
            // first activation would find it null.
            m_view.ShowCardholderEditor(e.Entity, e.Entities);
        }

        void OnSelectColumnsCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (m_view != null)
            {
                m_view.OnCommandSelectColumnsCanExecute(args);
            }
            // Marked handled even without a view, so the command stops here and goes no further up
            // the chain.
            args.Handled = true;
        }

        void OnSelectColumnsCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (m_view != null)
            {
                m_view.OnCommandSelectColumnsExecuted(args);
            }
            // Handled even when no view exists yet, so no outer handler runs for this page.
            args.Handled = true;
        }

        void OnToggleSelectorCommandEvaluated(IWorkspaceCommand command, Lantedor.Workspace.Commands.EvaluateCommandEventArgs args)
        {
            // Unlike the select-columns handlers, these leave the event unhandled, so an outer
            // handler may still act on it.
            if (m_view != null)
            {
                m_view.OnCommandToggleSelectorPaneCanExecute(args);
            }
        }

        void OnToggleSelectorCommandExecuted(IWorkspaceCommand command, Lantedor.Workspace.Commands.ExecuteCommandEventArgs args)
        {
            if (m_view != null)
            {
                m_view.OnCommandToggleSelectorPaneExecuted(args);
            }
        }

        /// <summary>
        /// Deserialize the layout using the surrogate pattern.
        /// </summary>
        /// <param name="workspace">Workspace for this page.</param>
        /// <param name="obj">Data object containing the required information to deserialize this page.</param>
        /// <returns>The deserialized page.</returns>
        public override object DeserializeSurrogate(IWorkspace workspace, object obj)
        {
            // Any PageLayoutBaseSerializationData is accepted, not only this page's own type;
            // other data leaves the page unchanged, and the page is returned either way.
            if (obj is PageLayoutBaseSerializationData data)
            {
                ApplySerializationData(data);
            }
            return this;
        }

        /// <summary>
        /// Initialize component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The presenter is built after base initialization so that it receives the workspace.
            m_presenter = new CardholderManagementPagePresenter();
            m_presenter.Initialize(Workspace);

            m_presenter.CreationViewRequested += OnCreationViewRequested;
        }

        /// <summary>
        /// Serialize the page using the surrogate pattern.
        /// </summary>
        /// <returns>Serialized object containing the required information to serialize this page. This object is passed to DeserializeSurrogate when deserializing this page.</returns>
        public override object SerializeSurrogate()
        {
            // The page's own data type is written so that its DataContract name and namespace and
            // its surrogate link bring the data back to this page.
            var data = new CardholderPageSerializationData();
            FillSerializationData(data);
            return data;
        }

        protected override void AddCommandHandlers()
        {
            base.AddCommandHandlers();

            // Both commands are routed to the view, which may not exist yet; each handler checks
            // for that.
            AddCommandHandler(WorkspaceCommands.SelectColumns, OnSelectColumnsCommandEvaluated, OnSelectColumnsCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleSelector, OnToggleSelectorCommandEvaluated, OnToggleSelectorCommandExecuted);
        }

        /// <summary>
        /// Creates the root view of the page. This will only get called once, with the
        /// first call to EnsureViewIsCreated.
        /// </summary>
        /// <returns>
        /// Returns the root view of the page.
        /// </returns>
        protected override System.Windows.UIElement CreateView()
        {
            // The view is built once and reused, so later calls only republish it through
            // CurrentView.
            if (m_view == null)
            {
                m_view = new CardholderManagementPageView();
                m_view.Initialize(Workspace, m_presenter, this);
            }
            // Set on every call, so CurrentView always points at the view the page has just
            // returned.
            CurrentView = m_view;
            return m_view;
        }

        /// <summary>
        /// Registered under the name "View", not "CurrentView", so bindings and styles that use the
        /// property name must say "View".
        /// </summary>
        public static readonly System.Windows.DependencyProperty CurrentViewProperty = System.Windows.DependencyProperty.Register("View", typeof(CardholderManagementPageView), typeof(CardholderManagementPage));

        /// <summary>
        /// This wrapper object is used to protect the serialized structure from the actual internal implementation.
        /// </summary>
        [System.Runtime.Serialization.DataContract(Name = TypeName, Namespace = "Lantedor.Epsilon.ModuleAccessControl.Pages.Cardholder"),
         SerializationServiceSurrogate(typeof(CardholderManagementPage))]
        protected class CardholderPageSerializationData : FieldLayoutSerializationData
        {
        }
    }
}
