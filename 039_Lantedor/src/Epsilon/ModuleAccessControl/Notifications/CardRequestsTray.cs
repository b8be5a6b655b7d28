using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.ModuleAccessControl.Services;
using Lantedor.Platform.Windows.Controls.Notifications;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using System;
using System.ComponentModel;
using System.Windows;
using Lantedor.Workspace;
using Lantedor.Workspace.Monitors.Notifications;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications
{
	/// <summary>
	/// Manages the tray displaying card requests.
	/// </summary>
	[FeatureAvailability(new[] { "b0587a28-8377-42c8-ace5-a6a115f55a10" })]
	[NotificationTray(100)]
	public sealed class CardRequestsTray : NotificationTrayBase
	{
		private ICredentialManagementService m_credentialManagementService;

		#region NotificationTrayBase Implementation

		#region Properties

		/// <summary>
		/// Gets the name of the tray.
		/// </summary>
		public override string Name
		{
			get { return TLanguage.GetString(8572); } // Card request(s)
		}

		/// <summary>
		/// Gets the unique identifier of the window.
		/// </summary>
		/// <returns>An unique identifier.</returns>
		public override Guid UniqueId
		{
			get { return new Guid("{B66037BA-1E05-4D56-A630-80DD9AE62173}"); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			UnsubscribeProxy();
			RemoveBindings();
		}

		/// <summary>
		/// Raises the WorkspaceInitialized event.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnWorkspaceInitialized(InitializedEventArgs e)
		{
			base.OnWorkspaceInitialized(e);
			// The service is fetched here, not in CreateView, so the counter works before any view
			// exists.
			m_credentialManagementService = Workspace.Services.Get<ICredentialManagementService>();
			AddBindings();
			SubscribeProxy();
		}

		/// <summary>
		/// Creates and initializes the view.
		/// </summary>
		/// <returns>The tray's UIElement view.</returns>
		protected override UIElement CreateView()
		{
			CardRequestsTrayView view = null;
			if (Workspace != null)
			{
				view = new CardRequestsTrayView();
				view.Initialize(Workspace);
			}
			return view;
		}

		#endregion

		#endregion

		#region Event Handlers

		private void OnCredentialRequestsCountChanged(object sender, EventArgs e)
		{
			// Mirrors the service's request count; any positive value makes the tray show.
			NotificationsCount = m_credentialManagementService.CredentialRequestsCount;
		}

		private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
		{
			// Entity invalidations can arrive before a workspace or proxy exists, so they are
			// ignored then.
			if (Workspace == null || Workspace.Proxy == null)
				return;

			foreach (EventUpdateData subUpdate in e.Updates)
			{
				//Entity updates on Role or Logged-in user to be automatically be notify by changes.
				if ((subUpdate.EntityType == EntityType.Role && subUpdate.IsFlagSet(ValidFlags.Deleted)) ||
					(subUpdate.EntityGuid == Workspace.Proxy.CurrentUserGuid && subUpdate.IsFlagSet(ValidFlags.Deleted)))
				{
					RefreshVisibility();
					return;
				}
			}
		}

		#endregion

		#region Private Methods

		private void AddBindings()
		{
			var descriptor = DependencyPropertyDescriptor.FromProperty(CredentialManagementService.CredentialRequestsCountPropertyKey.DependencyProperty, typeof(CredentialManagementService));

			if (descriptor != null)
			{
				// Update the already existing card requests
				NotificationsCount = m_credentialManagementService.CredentialRequestsCount;

				descriptor.AddValueChanged(m_credentialManagementService, OnCredentialRequestsCountChanged);
			}
		}

		private void RemoveBindings()
		{
			var descriptor = DependencyPropertyDescriptor.FromProperty(CredentialManagementService.CredentialRequestsCountPropertyKey.DependencyProperty, typeof(CredentialManagementService));

			// The service is null when the workspace never initialized; then nothing was added.
			if (descriptor != null && m_credentialManagementService != null)
			{
				descriptor.RemoveValueChanged(m_credentialManagementService, this.OnCredentialRequestsCountChanged);
			}
		}

		private void SubscribeProxy()
		{
			Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
		}

		private void UnsubscribeProxy()
		{
			// Removing a handler that was never added is a no-op, so this is harmless if
			// SubscribeProxy never ran.
			Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
		}

		#endregion
	}
}
