/*
 * A workspace window that hands credential creation to the m_credentialEnrollment component.
 * Initialize passes the workspace to that component. The CreateCredentials command is enabled only
 * while the workspace is connected and the component allows creation, and at that point the
 * component's error message is copied into a bindable property. Running the command calls the
 * component, and both Cancel and disposal dispose it.
 */
using Lantedor.Diagnostics;
using Lantedor.Epsilon.Common.Interfaces.Module;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment;
using Lantedor.Platform.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.AccessControl.Module.Pages.Credential.Management.Panes
{
    /// <summary>
    /// Dialog that enrolls a new Credential based on selection.
    /// </summary>
    public partial class CredentialEnrollmentDlg : WorkspaceWindow
    {
        /// <summary>The storage for the dependency property <see cref="CredentialErrorMessageProperty"/>.</summary>
        public static readonly DependencyProperty CredentialErrorMessageProperty = DependencyProperty.Register(nameof(CredentialErrorMessage), typeof(string), typeof(CredentialEnrollmentDlg), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// The CanExecute and Executed handlers below answer this routed command.
        /// </summary>
        public static RoutedUICommand CreateCredentialsCommand = new RoutedUICommand(nameof(CreateCredentialsCommand), nameof(CreateCredentialsCommand), typeof(CredentialEnrollmentDlg));

		/// <summary>
		/// Gets or sets the CredentialErrorMessage.  This is a dependency property.
		/// </summary>
		public string CredentialErrorMessage
		{
			get => (string)GetValue(CredentialErrorMessageProperty);
		    set => SetValue(CredentialErrorMessageProperty, value);
		}

		/// <summary/>
		public CredentialEnrollmentDlg()
		{
			InitializeComponent();
		}

		/// <inheritdoc cref="Lantedor.Platform.Windows.Controls.WorkspaceWindow.Dispose(bool)"/>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// Removing the bindings keeps command queries from reaching the handlers, which
				// read the component that is disposed next.
				CommandBindings.Clear();
				m_credentialEnrollment.Dispose();
			}
		}

		/// <summary>
		/// Finalizer for the class. CLR semantics. See http://msdn.microsoft.com/en-us/library/0s02sezb.aspx
		/// </summary>
		~CredentialEnrollmentDlg()
		{
			// Passing false skips the managed cleanup branch, so the finalizer never touches
			// m_credentialEnrollment.
			Dispose(disposing: false);
			MemoryProfiler.RemoveInstance(this);
		}

		private void OnCommandCreateCredentialsCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// If there is no workspace or it is disconnected, CanExecute keeps its default of
			// false and the error message keeps its last value.
			if (Workspace is object && ((Lantedor.Workspace.IWorkspace)Workspace).IsConnected)
			{
				e.CanExecute = m_credentialEnrollment.CanCreateCredentials;
				CredentialErrorMessage = m_credentialEnrollment.CredentialErrorMessage;
			}
			// Marking the query handled stops it from routing on to outer elements.
			e.Handled = true;
		}

		private void OnCommandCreateCredentialsExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			m_credentialEnrollment.CreateCredentials();
			e.Handled = true;
		}

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            // The component is released before the window closes.
            m_credentialEnrollment.Dispose();
            Close();
        }

        /// <inheritdoc cref="Lantedor.Platform.Windows.Controls.WorkspaceWindow.Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)"/>
        public override void Initialize(IWorkspace workspace)
		{
			base.Initialize(workspace);
			// The component receives the workspace only after the base window has initialized with
			// it.
			m_credentialEnrollment.Initialize(workspace);
        }
    }
}
