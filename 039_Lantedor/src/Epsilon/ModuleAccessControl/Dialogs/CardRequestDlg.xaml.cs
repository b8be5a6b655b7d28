/*
 * Shows and saves a request for a credential identified by a Guid. The constructor creates an
 * empty Request before InitializeComponent, so the XAML bindings have an object from the start.
 * Initialize must then supply the workspace: it is passed to the m_cardRequest control and, when
 * the credential exists, that credential's stored request is copied into Request. Saving writes
 * the request back through the credential entity and refreshes the datastore.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
	using Lantedor.AccessControl.Windows.Controls.Credentials;
	using Lantedor.Platform.Windows.Controls;
	using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
	using Lantedor.Epsilon.ModuleAccessControl.Controls;
	using System;
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Dialog to display a credential request.
	/// </summary>
	public partial class CardRequestDlg : WorkspaceWindow
	{
		/// <summary>
		/// Guid.Empty means the credential is not stored yet, and RetrieveCredential then loads
		/// nothing.
		/// </summary>
		private readonly Guid m_credentialGuid;

		#region Constructor

		public CardRequestDlg(Guid credentialGuid)
		{
			m_credentialGuid = credentialGuid;
			Request = new CredentialRequestData();
			InitializeComponent();
		}

		#endregion

		#region Public properties

		public CredentialRequestData Request
		{
			get { return (CredentialRequestData)GetValue(CredentialRequestProperty); }
			set { SetValue(CredentialRequestProperty, value); }
		}

		#endregion

		public static readonly DependencyProperty CredentialRequestProperty =
			DependencyProperty.Register("Request", typeof(CredentialRequestData), typeof(CardRequestDlg), new PropertyMetadata(null));

		#region Event Listeners

		private void OnSaveCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Validity comes from the m_cardRequest control itself, not from Request.
			e.CanExecute = m_cardRequest.IsValid;
			e.Handled = true;
		}

		private void OnSaveExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// When the credential can't be found, nothing is written, but the dialog still closes.
			var credential = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(m_credentialGuid);
			if (credential != null)
			{
				// The credential XML is rebuilt from the request's credential before the request
				// is submitted.
				credential.XmlData = Lantedor.Sentinel.Credentials.TCredentialUtils.GetXml(Request.GetCredential());
				credential.RequestCredential(Request.ToBusinessObject());

				// Request has been added, we need to refresh to get the credential activation state
				Proxy.EntityManager.UpdateDS();
			}
			Close();
		}

		#endregion

		#region Public Methods

		public override void Initialize(IWorkspace workspace)
		{
			// The base class and the request control both need the workspace, and loading reads
			// Workspace, so this order is needed.
			Guard.ArgumentNotNull(workspace, "workspace");

			base.Initialize(workspace);

			m_cardRequest.Initialize(workspace);

			RetrieveCredential();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Copies only the reason, activation date and period, badge template and email flag.
		/// Request is left at its defaults when there is no credential or no stored request.
		/// </summary>
		private void RetrieveCredential()
		{
			// In the case the credential doesn't exist yet
			if (m_credentialGuid == Guid.Empty)
				return;

			var credential = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(m_credentialGuid);
			if (credential != null)
			{
				var request = credential.GetCredentialRequest();
				if (request != null)
				{
					Request.Reason = request.Reason;
					Request.ActivationDate = request.ActivationDate;
					Request.ActivationPeriod = request.ActivationPeriod;
					Request.SelectedBadge = request.BadgeTemplate;
					Request.SendEmailWhenReady = request.SendEmailWhenReady;
				}
			}
		}

		#endregion
	}
}
