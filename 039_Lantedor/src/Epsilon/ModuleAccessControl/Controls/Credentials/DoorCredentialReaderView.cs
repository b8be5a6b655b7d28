using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Credentials;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Data.Diagnostics;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials;

public class DoorCredentialReaderView : UserControl, IDisposable, IComponentConnector
{
	public static readonly DependencyProperty CardDetectedProperty = DependencyProperty.Register("CardDetected", typeof(bool), typeof(DoorCredentialReaderView), new PropertyMetadata(false, OnPropertyCardDetectedChanged));

	private readonly DispatcherTimer m_cardDetectedTimer;

	public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(CardReaderStatus), typeof(DoorCredentialReaderView), new PropertyMetadata(CardReaderStatus.SelectADoor));

	private IBOAccessPoint m_accessPointAlpha;

	private IBOAccessPoint m_accessPointOmega;

	private ICredential m_credential;

	private TEventFilter m_eventFilter;

	private Guid m_existingCredentialFound;

	private Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

	internal DoorCredentialReaderView ctl;

	internal ComboEntityBrowser m_cbDoors;

	private bool _contentLoaded;

	public bool CardDetected
	{
		get
		{
			return (bool)GetValue(CardDetectedProperty);
		}
		set
		{
			SetValue(CardDetectedProperty, value);
		}
	}

	public bool IsValid { get; set; }

	public CardEntryControlType OperationMode { get; set; }

	public CardReaderStatus Status
	{
		get
		{
			return (CardReaderStatus)GetValue(StatusProperty);
		}
		set
		{
			SetValue(StatusProperty, value);
		}
	}

	public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

	public DoorCredentialReaderView()
	{
		InitializeComponent();
		m_cardDetectedTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, OnCardDetectedTimerTicked, Dispatcher);
	}

	public void Dispose()
	{
		m_workspace.Proxy.EntityManager.ClearFilter(m_eventFilter);
		UnsubscribeProxyEvents();
		if (m_cbDoors != null)
		{
			m_cbDoors.SelectionChanged -= OnDoorsComboBoxSelectionChanged;
			m_cbDoors.Dispose();
			m_cbDoors = null;
		}
	}

	private static void OnPropertyCardDetectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		if (d is DoorCredentialReaderView doorCredentialReaderView)
		{
			doorCredentialReaderView.OnCardDetectedChanged();
		}
	}

	private void OnCardDetectedChanged()
	{
		if (CardDetected)
		{
			Status = CardReaderStatus.Enter;
			m_cardDetectedTimer.Start();
		}
		else
		{
			Status = CardReaderStatus.Waiting;
		}
	}

	private void OnCardDetectedTimerTicked(object sender, EventArgs e)
	{
		CardDetected = false;
		m_cardDetectedTimer.Stop();
	}

	private void OnDoorsComboBoxSelectionChanged(object sender, EventArgs e)
	{
		if (m_workspace.Proxy != null)
		{
			IBODoor entity = m_workspace.Proxy.EntityManager.GetEntity<IBODoor>(m_cbDoors.SelectedEntity);
			if (entity != null)
			{
				entity.FetchDoorSides(out m_accessPointAlpha, out m_accessPointOmega);
				m_workspace.Options["CredentialReader"]["SelectedDoor"] = entity.EntityGuid;
				Status = CardReaderStatus.Waiting;
			}
		}
	}

	private void OnProxyRoutableReceived(object sender, RoutableReceivedEventArgs e)
	{
		if (!(e.Routable is Event @event) || e.Routable.RoutableType != RoutableType.V1Event)
		{
			return;
		}
		if ((m_accessPointAlpha != null && m_accessPointAlpha.EntityGuid.Equals(@event.SourceEntity)) || (m_accessPointOmega != null && m_accessPointOmega.EntityGuid.Equals(@event.SourceEntity)))
		{
			m_credential = null;
			m_existingCredentialFound = Guid.Empty;
			switch (@event.Type)
			{
			case EventType.AccessGranted:
				if (e.Routable is AccessEvent grantedEvent && grantedEvent.Credentials.Any())
				{
					ProcessCredentialRetrieved(grantedEvent.Credentials[0]);
				}
				break;
			case EventType.AccessDenied:
			{
				switch ((AccessPointDeniedEventSubType)@event.SubType)
				{
				case AccessPointDeniedEventSubType.CardholderInactive:
					if (e.Routable is AccessPointCardholderInactiveEvent accessPointCardholderInactiveEvent && accessPointCardholderInactiveEvent.Credentials.Any())
					{
						ProcessCredentialRetrieved(accessPointCardholderInactiveEvent.Credentials[0]);
					}
					break;
				case AccessPointDeniedEventSubType.CredentialUnassigned:
				case AccessPointDeniedEventSubType.CardholderDisabled:
				case AccessPointDeniedEventSubType.CredentialDisabled:
				case AccessPointDeniedEventSubType.CredentialExpired:
				case AccessPointDeniedEventSubType.UnassignedCredential:
				{
					if (!(e.Routable is AccessPointCredentialStatusEvent accessPointCredentialStatusEvent))
					{
						break;
					}
					Guid credentialGuid = accessPointCredentialStatusEvent.CredentialGuid;
					ProcessCredentialRetrieved(credentialGuid);
					break;
				}
				case AccessPointDeniedEventSubType.UnknownCredential:
					if (e.Routable is AccessPointCredentialUnknownEvent accessPointCredentialUnknownEvent)
					{
						ICredential credential = TCredentialUtils.BuildFromXml(accessPointCredentialUnknownEvent.XmlCredential, CredentialType.Card);
						ProcessCredentialRetrieved(credential);
					}
					break;
				case AccessPointDeniedEventSubType.InvalidPIN:
					if (e.Routable is AccessPointDeniedByInvalidPINEvent accessPointDeniedByInvalidPINEvent)
					{
						ICredential credential = TCredentialUtils.BuildFromXml(accessPointDeniedByInvalidPINEvent.XmlCredential, CredentialType.Card);
						ProcessCredentialRetrieved(credential);
					}
					break;
				default:
				{
					if (e.Routable is AccessEvent deniedEvent && deniedEvent.Credentials.Any())
					{
						ProcessCredentialRetrieved(deniedEvent.Credentials[0]);
					}
					break;
				}
				}
				break;
			}
			}
		}
	}

	public void Activate()
	{
		SubscribeProxyEvents();
	}

	public void Deactivate()
	{
		UnsubscribeProxyEvents();
	}

	public CredentialEntry GetCredential()
	{
		if (m_existingCredentialFound != Guid.Empty)
		{
			return new CredentialEntry(m_existingCredentialFound);
		}
		if (m_credential != null)
		{
			return new CredentialEntry(m_credential);
		}
		return null;
	}

	public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
	{
		Guard.ArgumentNotNull(workspace, "workspace");
		m_workspace = workspace;
		InitializeDoorsComboBox();
		InitializeProxyFilter();
	}

	private void InitializeDoorsComboBox()
	{
		if (m_cbDoors != null)
		{
			m_cbDoors.SelectionChanged -= OnDoorsComboBoxSelectionChanged;
			m_cbDoors.Initialize(m_workspace);
			m_cbDoors.EntityTypes.Clear();
			m_cbDoors.SelectableEntityTypes.Clear();
			m_cbDoors.EntityTypes.Add(EntityType.Door, new byte[0]);
			m_cbDoors.SelectableEntityTypes.Add(EntityType.Door);
			m_cbDoors.Refresh();
			m_cbDoors.SelectionChanged += OnDoorsComboBoxSelectionChanged;
			object obj = m_workspace.Options["CredentialReader"]["SelectedDoor"];
			if (obj is Guid guid && guid != Guid.Empty)
			{
				m_cbDoors.SelectEntity(guid);
			}
		}
	}

	private void InitializeProxyFilter()
	{
		AppFilter filter = m_workspace.Proxy.EntityManager.GetFilter();
		m_eventFilter = filter.InternalEventFilter;
		TEventFilter tEventFilter = new TEventFilter();
		TEventFilter internalEventFilter = m_workspace.Proxy.EntityManager.GetFilter().InternalEventFilter;
		foreach (EventType value in Enum.GetValues(typeof(EventType)))
		{
			if ((int)value > 512 && (int)value < 665 && !internalEventFilter.Contains(value))
			{
				tEventFilter.Add(value);
			}
		}
		m_eventFilter = tEventFilter;
		m_workspace.Proxy.EntityManager.AddFilter(tEventFilter);
	}

	private void ProcessCredentialRetrieved(ICredential credential)
	{
		m_credential = credential;
		ProcessCredentialRetrieved(Guid.Empty, credential);
	}

	private void ProcessCredentialRetrieved(Guid credential)
	{
		m_existingCredentialFound = credential;
		ProcessCredentialRetrieved(credential, null);
	}

	private void ProcessCredentialRetrieved(Guid entity, ICredential credential)
	{
		try
		{
			bool acceptsCardInput = OperationMode == CardEntryControlType.Automatic || OperationMode == CardEntryControlType.CardInput;
			bool acceptsUsername = OperationMode == CardEntryControlType.Automatic || OperationMode == CardEntryControlType.Username;
			IsValid = (acceptsUsername && entity != Guid.Empty) || (acceptsCardInput && credential != null);
			CardDetected = entity != Guid.Empty || credential != null;
			if (CredentialRetrieved == null)
			{
				return;
			}
			if (credential != null)
			{
				CredentialRetrieved(this, new CredentialEntryEventArgs(new CredentialEntry(credential)));
			}
			else if (entity != Guid.Empty)
			{
				CredentialRetrieved(this, new CredentialEntryEventArgs(new CredentialEntry(entity)));
			}
		}
		catch (Exception ex)
		{
			ApplicationDiagnostic.Trace("Exception in RFIDUsbCrdentialReaderView.xaml.cs (ProcessCredentialRetrieved(entity, credential))", ex);
		}
	}

	private void SubscribeProxyEvents()
	{
		if (m_workspace.Proxy != null)
		{
			m_workspace.Proxy.RoutableReceived += OnProxyRoutableReceived;
		}
	}

	private void UnsubscribeProxyEvents()
	{
		if (m_workspace.Proxy != null)
		{
			m_workspace.Proxy.RoutableReceived -= OnProxyRoutableReceived;
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri uri = new Uri("/Lantedor.AccessControl.Module;component/controls/credentials/doorcredentialreaderview.xaml", UriKind.Relative);
			Application.LoadComponent(this, uri);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			ctl = (DoorCredentialReaderView)target;
			break;
		case 2:
			m_cbDoors = (ComboEntityBrowser)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
