using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.ModuleAccessControl.Notifications.Commands;
using Lantedor.Platform.Tiles.Model;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Epsilon.ModuleAccessControl.Notifications
{
	/// <summary>
	/// Interaction logic for CardReaderTrayPopup.xaml
	/// </summary>
	public partial class CardReaderTrayPopup : UserControl, IDisposable
	{
		#region Static

		/// <summary>
		/// The default icon source.
		/// </summary>
		public static readonly ImageSource DefaultImageSource;

		/// <summary>
		/// Identifies the <see cref="DisplayName"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DisplayNameProperty =
			DependencyProperty.Register("DisplayName", typeof(string), typeof(CardReaderTrayPopup), new PropertyMetadata("Unassigned"));

		/// <summary>
		/// Identifies the <see cref="ExpirationDate"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ExpirationDateProperty =
			DependencyProperty.Register("ExpirationDate", typeof(DateTime), typeof(CardReaderTrayPopup), new PropertyMetadata(DateTime.MinValue));

		/// <summary>
		/// Identifies the <see cref="IsFlashing"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsFlashingProperty =
			DependencyProperty.Register("IsFlashing", typeof(bool), typeof(CardReaderTrayPopup), new PropertyMetadata(false));

		/// <summary>
		/// Identifies the <see cref="PictureSource"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PictureSourceProperty =
			DependencyProperty.Register("PictureSource", typeof(ImageSource), typeof(CardReaderTrayPopup), new PropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="Status"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty StatusProperty =
			DependencyProperty.Register("Status", typeof(AccessStatus), typeof(CardReaderTrayPopup), new PropertyMetadata(AccessStatus.Inactive));
		#endregion

		#region Fields
		/// <summary>
		/// Created once in Initialize; IsOpen and the open/close handlers need it, so Initialize
		/// must run before the popup is shown.
		/// </summary>
		private Windows.Controls.BubblePopup m_bubblePopup;
		private CardholderModel m_cardholder;
		private IBOCredential m_credential;
		private IWorkspace m_workspace;
		#endregion

		#region Public Events

		/// <summary>
		/// Occurs when the Popup is closed.
		/// </summary>
		public event EventHandler PopupClosed;

		#endregion

		#region Properties

		/// <summary>
		/// Gets the display name
		/// </summary>
		public string DisplayName
		{
			get { return (string)GetValue(DisplayNameProperty); }
			set { SetValue(DisplayNameProperty, value); }
		}

		/// <summary>
		/// Gets the expiration date.
		/// </summary>
		public DateTime ExpirationDate
		{
			get { return (DateTime)GetValue(ExpirationDateProperty); }
			set { SetValue(ExpirationDateProperty, value); }
		}

		/// <summary>
		/// Gets if the current Popup entity is flashing.
		/// </summary>
		public bool IsFlashing
		{
			get { return (bool)GetValue(IsFlashingProperty); }
			set { SetValue(IsFlashingProperty, value); }
		}

		/// <summary>
		/// Gets if the popup is open.
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return m_bubblePopup.IsOpen;
			}
			set
			{
				m_bubblePopup.IsOpen = value;
			}
		}

		/// <summary>
		/// Gets the cardholder picture source.
		/// </summary>
		public ImageSource PictureSource
		{
			get { return (ImageSource)GetValue(PictureSourceProperty); }
			set { SetValue(PictureSourceProperty, value); }
		}

		/// <summary>
		/// Gets the access status.
		/// </summary>
		public AccessStatus Status
		{
			get { return (AccessStatus)GetValue(StatusProperty); }
			set { SetValue(StatusProperty, value); }
		}

		/// <summary>
		/// Gets or sets the associated cardholder view model.
		/// </summary>
		public CardholderModel Cardholder
		{
			get { return m_cardholder; }
			set
			{
				// Setting the same model again is ignored, so the display fields are not
				// recomputed; a changed entity behind an equal reference is not refreshed.
				if (!Equals(m_cardholder, value))
				{
					m_cardholder = value;
					OnCardholderModified();
				}
			}
		}

		/// <summary>
		/// Gets or sets the associated credential view model.
		/// </summary>
		public IBOCredential Credential
		{
			get { return m_credential; }
			set
			{
				// Same rule as Cardholder: only a different credential recomputes the display
				// fields.
				if (!Equals(m_credential, value))
				{
					m_credential = value;
					OnCredentialModified();
				}
			}
		}

		/// <summary>
		/// Gets the popup tasks.
		/// </summary>
		public ObservableCollection<CardReaderCommand> Commands { get; private set; }
		#endregion

		#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="CardReaderTrayPopup"/> class.
		/// </summary>
		public CardReaderTrayPopup()
		{
			Commands = new ObservableCollection<CardReaderCommand>();
			InitializeComponent();
		}

		/// <summary>
		/// Releases any unmanaged objects and optionally manage objects.
		/// </summary>
		public void Dispose()
		{
			if (m_bubblePopup != null)
			{
				m_bubblePopup.Opened -= OnBubblePopupOpened;
				m_bubblePopup.Closed -= OnBubblePopupClosed;
			}
		}

		private void OnBubblePopupClosed(object sender, EventArgs e)
		{
			// The tray listens to this to drop its counter back to zero when the bubble closes.
			PopupClosed?.Invoke(this, e);
			IsFlashing = false;
		}

		private void OnBubblePopupOpened(object sender, EventArgs e)
		{
			// Bringing the monitor window forward makes the bubble visible to an operator working
			// in another window.
			m_workspace.ActiveMonitor.Window.Activate();
			m_workspace.ActiveMonitor.Window.Focus();

			IsFlashing = true;
		}

		private void OnCardholderModified()
		{
			// Clearing first restores the registered defaults ("Unassigned", Inactive,
			// DateTime.MinValue, no picture), so a null model shows an empty card rather than the
			// previous holder.
			ClearValue(DisplayNameProperty);
			ClearValue(StatusProperty);
			ClearValue(ExpirationDateProperty);
			ClearValue(PictureSourceProperty);

			if (Cardholder != null)
			{
				// Resource string 3602 is used as the format, with the first name as {0} and the
				// last name as {1}.
				DisplayName = string.Format(TLanguage.GetString(3602), Cardholder.Firstname, Cardholder.Lastname);
				Status = Cardholder.AccessStatus;
				ExpirationDate = Cardholder.ExpirationDate;

				// Associate a proper image depending of the curent cardholder picture or type, defined in Sentinel resource!
				if (Cardholder.Picture != null)
				{
					PictureSource = Cardholder.Picture;
				}
				else
				{
					PictureSource = Cardholder.EntityType == EntityType.Visitor
						? ImageProvider.GetImageSource(Images.LargeImage.Visitor)
						: ImageProvider.GetImageSource(Images.LargeImage.Personnel);
				}
			}
		}

		private void OnCredentialModified()
		{
			// Same reset as for a cardholder, so fields from an earlier read never leak into an
			// unassigned-card display.
			ClearValue(DisplayNameProperty);
			ClearValue(StatusProperty);
			ClearValue(ExpirationDateProperty);
			ClearValue(PictureSourceProperty);

			// Associate a proper image depending of the current cardholder or type, defined in Sentinel resource!
			if (Credential != null)
			{
				DisplayName = Credential.Name;
				Status = Credential.AccessStatus;
				// A credential without an expiration shows the property's default value.
				ExpirationDate = Credential.ExpirationDate;
				PictureSource = ImageProvider.GetImageSource(Images.LargeImage.CardReaderTray);
			}
		}

		private void OnTaskClick(object sender, RoutedEventArgs e)
		{
			FrameworkElement fe = sender as FrameworkElement;
			if (fe != null)
			{
				CardReaderCommand command = fe.DataContext as CardReaderCommand;
				if (command != null)
				{
					// The wait cursor is reset only if Execute returns; an exception leaves it
					// overridden.
					Mouse.OverrideCursor = Cursors.Wait;
					command.Execute();
					Mouse.OverrideCursor = null;
				}
			}

			// The popup closes after any task button, even if the sender carried no command.
			IsOpen = false;
		}        
		#endregion
		
		/// <summary>
		/// Initializes the specified <see cref="CardReaderTrayPopup"/>
		/// </summary>
		/// <param name="workspace">The active workspace.</param>
		/// <param name="parent">Parent window.</param>
		public void Initialize(IWorkspace workspace, UserControl parent)
		{
			m_workspace = workspace;
			// A second call only updates the workspace; the bubble and its handlers are created
			// once, so events are never doubly subscribed.
			if (m_bubblePopup == null)
			{
				var content = new Grid();
				// This control becomes the bubble's content, so it must not already have a parent.
				content.Children.Add(this);

				m_bubblePopup = new Windows.Controls.BubblePopup
				{
					BubbleContent = content,
					DesiredPosition = Windows.Controls.BubblePosition.InsideTop,
					PlacementTarget = parent,
					StaysOpen = true,
				};

				m_bubblePopup.Opened += OnBubblePopupOpened;
				m_bubblePopup.Closed += OnBubblePopupClosed;
			}
		}
	}
}
