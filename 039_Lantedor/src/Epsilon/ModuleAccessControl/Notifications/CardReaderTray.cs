/*
 * Shows a card-reader notification tray that reacts to credentials read at the default card
 * reader. CreateView builds the tray view and a popup placed against it, then attaches to the
 * reader entry control supplied by the credential management service. A read of an existing
 * credential loads that credential and its cardholder, raises the tray's count to one, and fills
 * the popup's commands for a visitor, another cardholder or an unassigned credential before
 * opening it. Closing the popup drops the count back to zero, and Dispose detaches both event
 * handlers.
 */
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands;
using Lantedor.Platform.Windows.Controls.Notifications;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Workspace.Monitors.Notifications;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications
{
	/// <summary>
	/// Class CardReaderTray.
	/// </summary>
	[FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
	[NotificationTray(20)]
	[SupportedApplicationType(ApplicationType.Sentinel)]
	public sealed class CardReaderTray : NotificationTrayBase
	{
		#region Fields

		// Created together in CreateView; the popup is reused for every read rather than rebuilt.
		private CardReaderTrayPopup m_cardReaderTrayPopup;
		private CardReaderTrayView m_cardReaderTrayView;
		// Stays null when the service or its default reader control is absent, so the unsubscribe
		// helper checks it before detaching.
		private ICredentialEntryControl m_credentialEntryControl;

		#endregion

		#region NotificationTrayBase Implementation

		#region Properties

		/// <summary>
		/// Gets the name of the tray.
		/// </summary>
		public override string Name
		{
			get { return "Card Reader Tray"; }
		}

		/// <summary>
		/// Gets the supported behaviors.
		/// </summary>
		public override IList<NotificationTrayBehavior> SupportedBehaviors
		{
			get { return new List<NotificationTrayBehavior> { NotificationTrayBehavior.CategorySpecificView }; }
		}

		/// <summary>
		/// Gets the unique id.
		/// </summary>
		public override Guid UniqueId
		{
			// A new Guid is parsed on each get, but always from the same text, so the tray's
			// identity never changes between calls.
			get { return new Guid("{A67034A9-57FB-488E-98A6-4C51B57F0191}"); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Releases all resources used by this <see cref="Control"/>.
		/// </summary>
		public override void Dispose()
		{
			// Both unsubscribe helpers check for null because CreateView may have built neither
			// the popup nor the reader control.
			base.Dispose();
			UnsubscribeTrayPopup();
			UnSubscribeCardReaderEntryControl();
		}

		/// <summary>
		/// Creates and initializes the view.
		/// </summary>
		/// <returns>The tray's UIElement view.</returns>
		protected override UIElement CreateView()
		{
			// Building needs a workspace and the UI thread; otherwise nothing is created and the
			// field is returned as it stands, null if it was never built.
			if (Workspace != null && Dispatcher.CheckAccess())
			{
				// The view
				m_cardReaderTrayView = new CardReaderTrayView();
				m_cardReaderTrayView.Initialize(Workspace);

				// The popup
				m_cardReaderTrayPopup = new CardReaderTrayPopup();
				m_cardReaderTrayPopup.Initialize(Workspace, m_cardReaderTrayView);
				SubscribeTrayPopup();

				// setup of the credential entry control
				ICredentialManagementService credentialManagementService = Workspace.Services.Get<ICredentialManagementService>();
				if (credentialManagementService != null)
				{
					m_credentialEntryControl = credentialManagementService.GetDefaultCardReaderEntryControl();
					if (m_credentialEntryControl != null)
					{
						// The reader control is put in input, read-only mode before the handler is
						// attached.
						m_credentialEntryControl.OperationMode = CardEntryControlType.Input;
						m_credentialEntryControl.ReadOnlyMode = true;
						SubscribeCardReaderEntryControl();
					}
				}
			}

			return m_cardReaderTrayView;
		}
		#endregion

		#endregion

		#region Event Handlers

		private void CardReaderTrayPopupClosed(object sender, EventArgs e)
		{
			// Resetting the count when the user closes the popup lets the tray drop its
			// notification.
			Hide();
		}

		private void OnReaderCredentialRetrieved(object sender, CredentialEntryEventArgs e)
		{
			// Entries flagged as new are skipped; only credentials that already exist are looked
			// up.
			if (e.CredentialEntry.IsNew)
			{
				return;
			}

			// Find the credential and related cardholder
			IBOCredential credential = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(e.CredentialEntry.Entity);
			if (credential != null)
			{
				Guid cardholderGuid = credential.Cardholder;

				// The tray is shown before the cardholder lookup, so an unassigned credential
				// still raises it.
				Show();
				IBOCardholder cardholder = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderGuid);
				if (cardholder != null)
				{
					// Visitors get a VisitorModel; ShowPopup later reads the model's EntityType to
					// choose the visitor commands.
					CardholderModel model = cardholder.IsVisitor ? new VisitorModel(Workspace) : new CardholderModel(Workspace);
					model.Initialize(cardholderGuid);

					ShowPopup(model, credential);
				}
				else
				{
					ShowPopup(credential);
				}
			}
		}

		#endregion

		#region Private Methods

		private void Hide()
		{
			// Hide and Show differ only in the count they set, zero or one, before
			// RefreshVisibility runs.
			NotificationsCount = 0;
			RefreshVisibility();
		}

		private void Show()
		{
			NotificationsCount = 1;
			RefreshVisibility();
		}

		private void ShowPopup(CardholderModel cardholderModel, IBOCredential boCredential)
		{
			if (boCredential == null)
			{
				return;
			}

			// The popup is reused, so the commands from the previous read are removed first.
			m_cardReaderTrayPopup.Commands.Clear();

			// Can be a unassigned credential. In such case the cardholder will be null
			if (cardholderModel != null)
			{
				m_cardReaderTrayPopup.Cardholder = cardholderModel;
				// Visitors get checkout and visitor management; any other cardholder gets
				// cardholder management plus card return, which needs a fresh CredentialModel for
				// this credential.
				if (cardholderModel.EntityType == EntityType.Visitor)
				{
					m_cardReaderTrayPopup.Commands.Add(new VisitorCheckoutCommand(Workspace, cardholderModel.Entity));
					m_cardReaderTrayPopup.Commands.Add(new OpenVisitorManagementCommand(Workspace));
				}
				else
				{
					m_cardReaderTrayPopup.Commands.Add(new OpenCardholderManagementCommand(Workspace, cardholderModel.Entity));

					CredentialModel credentialModel = new CredentialModel(Workspace);
					credentialModel.Initialize(boCredential.EntityGuid);
					m_cardReaderTrayPopup.Commands.Add(new OpenCardReturnCommand(Workspace, cardholderModel, credentialModel));
				}

			}
			else
			{
				m_cardReaderTrayPopup.Credential = boCredential;
			}

			// Added in every branch, so an unassigned credential ends up with this single command.
			m_cardReaderTrayPopup.Commands.Add(new OpenCredentialManagementCommand(Workspace, boCredential.EntityGuid));

			// Opening raises the popup's Opened handler, which activates the monitor window and
			// starts the flashing state.
			m_cardReaderTrayPopup.IsOpen = true;
		}

		private void ShowPopup(IBOCredential boCredential)
		{
			ShowPopup(null, boCredential);
		}

		private void SubscribeTrayPopup()
		{
			m_cardReaderTrayPopup.PopupClosed += CardReaderTrayPopupClosed;
		}

		private void SubscribeCardReaderEntryControl()
		{
			m_credentialEntryControl.CredentialRetrieved += OnReaderCredentialRetrieved;
		}

		private void UnsubscribeTrayPopup()
		{
			if (m_cardReaderTrayPopup != null)
			{
				m_cardReaderTrayPopup.PopupClosed -= CardReaderTrayPopupClosed;
			}
		}

		private void UnSubscribeCardReaderEntryControl()
		{
			if (m_credentialEntryControl != null)
			{
				m_credentialEntryControl.CredentialRetrieved -= OnReaderCredentialRetrieved;
			}
		}

		#endregion
	}
}
