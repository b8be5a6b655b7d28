/*
 * Runs the dialog that pairs a temporary card with the holder of a lost card. The constructor gets
 * a card-reader entry control from the credential management service, shows it read-only and
 * subscribes to its CredentialRetrieved event. Each card read replaces TemporaryCard and sets a
 * status Message. The assign command stays enabled only while that card is unassigned, already
 * stored and not federated. Executing the command moves the cardholder to the temporary card, sets
 * its expiry, denies the lost card and stores the chosen day count for the current user.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
	using Lantedor.AccessControl.Interfaces.Services;
	using Lantedor.AccessControl.Windows.Controls.Credentials;
	using Lantedor.Platform.Windows.Controls;
	using Lantedor.Sentinel.Resources;
	using Lantedor.Synergis.Common.Enumerations;
	using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
	using Lantedor.Synergis.Windows.Data.Converters;
	using System;
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Interaction logic for AssignTempCardDlg.xaml
	/// </summary>
	public partial class AssignTempCardDlg : WorkspaceWindow
	{
		/// <summary>
		/// Stays null when the service is absent or returns no control. When set, it is shown
		/// inside m_cardReaderControl, and Dispose unsubscribes and disposes it.
		/// </summary>
		private ICredentialEntryControl m_credentialEntryControl;

		#region Public Constructors

		public AssignTempCardDlg(IWorkspace workspace, CredentialModel lostCard)
		{
			// The workspace is set before anything below reads Workspace, including
			// LoadPreferences and the service lookup.
			Initialize(workspace);
			this.InitializeComponent();

			this.LostCard = lostCard;

			// The name converter is taken from the XAML resources, so it exists only after
			// InitializeComponent. It needs the workspace to resolve entities, and is skipped if
			// the resource is missing or has another type.
			WorkspaceConverter converter = Resources["EntityToNameConverter"] as WorkspaceConverter;
			if (converter != null)
			{
				converter.Initialize(workspace);
			}

			// Replaces the registered defaults with the current user's last day count, if one was
			// stored.
			LoadPreferences();

			var service = Workspace.Services.Get<Lantedor.AccessControl.Interfaces.Services.ICredentialManagementService>();
			if (service != null)
			{
				m_credentialEntryControl = service.GetDefaultCardReaderEntryControl();

				if (m_credentialEntryControl != null)
				{
					m_cardReaderControl.Content = m_credentialEntryControl;
					// The control is used here only to read cards, not to type or edit them.
					m_credentialEntryControl.ReadOnlyMode = true;

					SubscribeCardReaderControl();
				}
			}

			// Days mode is selected on every open, even when a date was set from preferences.
			IsExpirationInDays = true;

			this.FlowDirection = TLanguage.CultureFlowDirection;
		}

		/// <summary>
		/// The handler is detached before the control is disposed, so the control no longer refers
		/// back to this dialog.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnsubscribeCardReaderControl();

				if (m_credentialEntryControl != null)
				{
					m_credentialEntryControl.Dispose();
					m_credentialEntryControl = null;
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region Public Properties

		public DateTime ExpirationDate
		{
			get { return (DateTime)GetValue(ExpirationDateProperty); }
			set { SetValue(ExpirationDateProperty, value); }
		}

		public int ExpirationDays
		{
			get { return (int)GetValue(ExpirationDaysProperty); }
			set { SetValue(ExpirationDaysProperty, value); }
		}

		public bool IsExpirationInDays
		{
			get { return (bool)GetValue(IsExpirationInDaysProperty); }
			set { SetValue(IsExpirationInDaysProperty, value); }
		}

		public CredentialModel LostCard
		{
			get { return (CredentialModel)GetValue(LostCardProperty); }
			set { SetValue(LostCardProperty, value); }
		}

		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		public CredentialModel TemporaryCard
		{
			get { return (CredentialModel)GetValue(TemporaryCardProperty); }
			set { SetValue(TemporaryCardProperty, value); }
		}

		#endregion Public Properties

		#region Public Fields

		public static readonly RoutedCommand AssignCardCommand = new RoutedCommand();

		/// <summary>
		/// This default is computed once, when the property is registered, so it is one day after
		/// that moment and not after the dialog opens. LoadPreferences recomputes it only when a
		/// stored count exists.
		/// </summary>
		public static readonly DependencyProperty ExpirationDateProperty =
			DependencyProperty.Register("ExpirationDate", typeof(DateTime), typeof(AssignTempCardDlg),
				new UIPropertyMetadata(DateTime.UtcNow.AddDays(1)));

		public static readonly DependencyProperty ExpirationDaysProperty =
			DependencyProperty.Register("ExpirationDays", typeof(int), typeof(AssignTempCardDlg),
				new UIPropertyMetadata(1));

		public static readonly DependencyProperty IsExpirationInDaysProperty =
			DependencyProperty.Register("IsExpirationInDays", typeof(bool), typeof(AssignTempCardDlg),
				new UIPropertyMetadata(true));

		public static readonly DependencyProperty LostCardProperty =
			DependencyProperty.Register("LostCard", typeof(CredentialModel), typeof(AssignTempCardDlg));

		public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(AssignTempCardDlg),
			new UIPropertyMetadata(TLanguage.GetString(4524)));

		public static readonly DependencyProperty TemporaryCardProperty =
			DependencyProperty.Register("TemporaryCard", typeof(CredentialModel), typeof(AssignTempCardDlg));

		#endregion

		#region Private Methods

		/// <summary>
		/// Before the window is loaded, CanExecute keeps its default of false. Handled is set
		/// either way, so the query stops here.
		/// </summary>
		private void OnAssignCardCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsLoaded)
			{
				e.CanExecute = (TemporaryCard != null) && (TemporaryCard.Cardholder == Guid.Empty) && !TemporaryCard.IsNew && !TemporaryCard.IsFederated;
			}

			e.Handled = true;
		}

		/// <summary>
		/// Expiry is counted from the activation time just set, or taken as the chosen date. For
		/// example, with ExpirationDays 3 and activation at 10:00 UTC, the card expires at 10:00
		/// UTC three days later. The lost card keeps its record but loses its cardholder's access:
		/// it is set to Denied with no expiry, and an Active Directory card is also flagged as
		/// overridden.
		/// </summary>
		private void OnAssignCardExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			TemporaryCard.AccessStatus = AccessStatus.Allowed;
			TemporaryCard.ActivationDate = DateTime.UtcNow;
			TemporaryCard.ExpirationMode = ExpirationMode.Date;
			if (IsExpirationInDays)
			{
				TemporaryCard.ExpirationDate = TemporaryCard.ActivationDate.AddDays(ExpirationDays);
			}
			else
			{
				TemporaryCard.ExpirationDate = ExpirationDate;
			}
			if (LostCard != null)
			{
				TemporaryCard.Cardholder = LostCard.Cardholder;
				if (LostCard.IsActiveDirectory)
				{
					LostCard.ActiveDirectoryOverride = true;
				}
				LostCard.AccessStatus = AccessStatus.Denied;
				LostCard.ExpirationMode = ExpirationMode.Never;
			}
			SavePreferences();
			DialogResult = true;
		}

		private void OnCloseExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}

		/// <summary>
		/// TemporaryCard is cleared first so the command turns off while the card is checked.
		/// Message starts as a general string and is overwritten for a new card, an entity that
		/// can't be found, a card that already has a holder or a card imported from an external
		/// system. A model is built in every case, and CanExecute applies its own checks.
		/// </summary>
		private void OnCredentialEntryControlCredentialRetrieved(object sender, CredentialEntryEventArgs e)
		{
			TemporaryCard = null;
			Message = TLanguage.GetString(4165);
			if (!e.CredentialEntry.IsNew)
			{
				var ibo = Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(e.CredentialEntry.Entity);
				if (ibo == null)
				{
					Message = TLanguage.GetString(4148);
				}
				else if (ibo.Cardholder != Guid.Empty)
				{
					Message = TLanguage.GetString(4487);
				}
				else if (ibo.IsImportedFromExternalSystem)
				{
					Message = TLanguage.GetString(5137);
				}
			}
			else
			{
				Message = TLanguage.GetString(4148);
			}

			var card = new CredentialModel(Workspace);
			card.Initialize(e.CredentialEntry);
			TemporaryCard = card;

			// Setting dependency properties does not requery commands, so this makes the assign
			// button reevaluate.
			CommandManager.InvalidateRequerySuggested();
		}

		private void LoadPreferences()
		{
			IBOUser user = Workspace.Proxy.EntityManager.CurrentUser;
			// Only a positive stored count is used. For example, a count of 5 sets ExpirationDays
			// to 5 and ExpirationDate to five days after the current UTC time.
			if (user != null && user.LastSelectedTemporaryCardExpiration > 0)
			{
				ExpirationDays = user.LastSelectedTemporaryCardExpiration;
				ExpirationDate = DateTime.UtcNow.AddDays(ExpirationDays);
			}
		}

		private void SavePreferences()
		{
			IBOUser user = Workspace.Proxy.EntityManager.CurrentUser;
			// Only the day count is stored, so a dialog closed in date mode saves whatever day
			// count it still holds.
			if (user != null && ExpirationDays > 0)
			{
				user.LastSelectedTemporaryCardExpiration = ExpirationDays;
			}
		}

		private void SubscribeCardReaderControl()
		{
			if (m_credentialEntryControl != null)
			{
				m_credentialEntryControl.CredentialRetrieved += OnCredentialEntryControlCredentialRetrieved;
			}
		}

		private void UnsubscribeCardReaderControl()
		{
			if (m_credentialEntryControl != null)
			{
				m_credentialEntryControl.CredentialRetrieved -= OnCredentialEntryControlCredentialRetrieved;
			}
		}

		#endregion Private Methods
	}
}
