// Written from its callers in 039 (the card reader alert's "open in credential manager" command opens it and shows
// the alert's credential): the credential management task page over the presenter and view of this folder, in the
// form of the cardholder management page beside it. The task's id and order are not in the checkout (a new id, the
// order after the cardholder page's); its name resource, images, feature and privilege are those of 040's credential
// manager report, the query this page runs.
namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management
{
    using System;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Tasks;
    using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Windows.Data.Layouts;
    using Lantedor.Workspace.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Sentinel.Common.Enumerations;
    using Sentinel.Common.Interfaces.Pages;

    [TaskConfiguration(ApplicationType.SecurityCenterSynergis, ApplicationType.Server, IsUnique = true),
     FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a"),
     PrivilegeSecurity("E06ECF58-BFCE-42C6-890A-C4761158BD20"),
     Task("{5D2E8C0A-4F1B-4E7D-9C3A-2B6F1A8E7D40}", 1147, "{8CC914B6-C950-4843-88BA-E0BCEB0B3A63}", Images.SmallImage.CredentialManager, Images.LargeImage.CredentialManager, 4801, false)]
    public class CredentialManagementPage : FieldLayout, IUserTaskPage
    {
        CredentialManagementPagePresenter m_presenter;
        CredentialManagementPageView m_view;

        /// <summary>Registered as "View", like the cardholder page's.</summary>
        public static readonly System.Windows.DependencyProperty CurrentViewProperty = System.Windows.DependencyProperty.Register("View", typeof(CredentialManagementPageView), typeof(CredentialManagementPage));

        public CredentialManagementPage()
        {
            IsSelectorPaneVisible = true;
        }

        public bool CanExecuteSaveAsTask => false;

        /// <summary>The page's view once it is created (on the first activation), else null.</summary>
        public CredentialManagementPageView CurrentView
        {
            get { return (CredentialManagementPageView)GetValue(CurrentViewProperty); }
            set { SetValue(CurrentViewProperty, value); }
        }

        public override bool IsDisposable => true;

        public override bool IsRenamable => false;

        public Type TaskType => GetType();

        public Guid UserTask { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            m_presenter = new CredentialManagementPagePresenter();
            m_presenter.Initialize(Workspace);
            m_presenter.CreationViewRequested += OnCreationViewRequested;
        }

        public override void OnActivated(IMonitor monitor)
        {
            EnsureViewIsCreated();
        }

        protected override void AddCommandHandlers()
        {
            base.AddCommandHandlers();
            AddCommandHandler(WorkspaceCommands.SelectColumns, OnSelectColumnsCommandEvaluated, OnSelectColumnsCommandExecuted);
            AddCommandHandler(WorkspaceCommands.ToggleSelector, OnToggleSelectorCommandEvaluated, OnToggleSelectorCommandExecuted);
        }

        protected override System.Windows.UIElement CreateView()
        {
            if (m_view == null)
            {
                m_view = new CredentialManagementPageView();
                m_view.Initialize(Workspace, m_presenter, this);
            }
            CurrentView = m_view;
            return m_view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_view != null)
                {
                    m_view.Dispose();
                    m_view = null;
                }
                if (m_presenter != null)
                {
                    m_presenter.CreationViewRequested -= OnCreationViewRequested;
                    m_presenter.Dispose();
                    m_presenter = null;
                }
            }
            base.Dispose(disposing);
        }

        void OnCreationViewRequested(object sender, DetailViewRequestArgs e)
        {
            EnsureViewIsCreated();
            m_view.ShowEditor(e.Entity);
        }

        void OnSelectColumnsCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            m_view?.OnCommandSelectColumnsCanExecute(args);
            args.Handled = true;
        }

        void OnSelectColumnsCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_view?.OnCommandSelectColumnsExecuted(args);
            args.Handled = true;
        }

        void OnToggleSelectorCommandEvaluated(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            m_view?.OnCommandToggleSelectorPaneCanExecute(args);
        }

        void OnToggleSelectorCommandExecuted(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            m_view?.OnCommandToggleSelectorPaneExecuted(args);
        }
    }
}
