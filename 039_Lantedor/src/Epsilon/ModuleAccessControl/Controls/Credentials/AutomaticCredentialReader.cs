using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Credentials;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;
using Lantedor.Workspace;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials;

[CredentialEntryControl(4413, CardEntryControlType.Automatic)]
public class AutomaticCredentialReader : UserControl, ICredentialEntryControl, IDisposable, IComponentConnector
{
	private readonly ObservableCollection<ICredentialReader> m_availableCredentialReaders = new ObservableCollection<ICredentialReader>();

	private readonly IList<ICredentialReader> m_credentialReaders = new List<ICredentialReader>();

	public static readonly DependencyProperty SelectedCredentialReaderProperty = DependencyProperty.Register("SelectedCredentialReader", typeof(ICredentialReader), typeof(AutomaticCredentialReader), new PropertyMetadata(null, OnPropertySelectedCredentialReaderChanged));

	public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(UIElement), typeof(AutomaticCredentialReader));

	private readonly Dictionary<Guid, UIElement> m_views = new Dictionary<Guid, UIElement>();

	private bool m_isLoading;

	private int m_lock;

	private Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

	private bool m_readOnlyMode;

	internal AutomaticCredentialReader ctl;

	private bool _contentLoaded;

	public int BatchCreationMaximum { get; set; }

	public ReadOnlyObservableCollection<ICredentialReader> CredentialReaders => new ReadOnlyObservableCollection<ICredentialReader>(m_availableCredentialReaders);

	public bool IsBatchEntryEnabled { get; set; }

	public bool IsValid => SelectedCredentialReader?.IsValid ?? false;

	public CardEntryControlType OperationMode
	{
		get
		{
			return SelectedCredentialReader?.OperationMode ?? CardEntryControlType.Automatic;
		}
		set
		{
			RefreshAvailability(value);
			if (SelectedCredentialReader != null)
			{
				SelectedCredentialReader.OperationMode = value;
			}
		}
	}

	public ICardholderModel Cardholder { get; set; }

	public bool ReadOnlyMode
	{
		get
		{
			return m_readOnlyMode;
		}
		set
		{
			m_readOnlyMode = value;
			if (SelectedCredentialReader != null)
			{
				SelectedCredentialReader.ReadOnlyMode = m_readOnlyMode;
			}
		}
	}

	public ICredentialReader SelectedCredentialReader
	{
		get
		{
			return (ICredentialReader)GetValue(SelectedCredentialReaderProperty);
		}
		set
		{
			SetValue(SelectedCredentialReaderProperty, value);
		}
	}

	public UIElement View
	{
		get
		{
			return (UIElement)GetValue(ViewProperty);
		}
		set
		{
			SetValue(ViewProperty, value);
		}
	}

	public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

	public AutomaticCredentialReader()
	{
		InitializeComponent();
	}

	public void Dispose()
	{
		foreach (ICredentialReader credentialReader in m_credentialReaders)
		{
			if (credentialReader != null)
			{
				credentialReader.CredentialRetrieved -= OnCredentialRetrieved;
				credentialReader.Deactivate();
			}
		}
		SelectedCredentialReader = null;
		foreach (UIElement value in m_views.Values)
		{
			if (value is IDisposable)
			{
				(value as IDisposable).Dispose();
			}
		}
		m_views.Clear();
		View = null;
	}

	private static void OnPropertySelectedCredentialReaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		AutomaticCredentialReader automaticCredentialReader = d as AutomaticCredentialReader;
		if (automaticCredentialReader != null)
		{
			automaticCredentialReader.Deactivate(e.OldValue as ICredentialReader);
			automaticCredentialReader.OnSelectedCredentialReaderChanged();
			automaticCredentialReader.Activate(e.NewValue as ICredentialReader);
		}
	}

	private void OnCredentialRetrieved(object sender, CredentialEntryEventArgs e)
	{
		if (CredentialRetrieved == null || Interlocked.CompareExchange(ref m_lock, 1, 0) != 0)
		{
			return;
		}
		if (e.CredentialEntry != null && e.CredentialEntry.Credential != null)
		{
			ICredential credential = ValidateCredential(e.CredentialEntry.Credential);
			if (credential != null)
			{
				CredentialRetrieved(sender, new CredentialEntryEventArgs(new CredentialEntry(credential)));
			}
		}
		else
		{
			CredentialRetrieved(sender, e);
		}
		m_lock = 0;
	}

	private void OnSelectedCredentialReaderChanged()
	{
		if (SelectedCredentialReader != null)
		{
			if (!m_isLoading)
			{
				m_workspace.Options["CredentialReader"]["CredentialReaderType"] = SelectedCredentialReader.UniqueId;
			}
			if (!m_views.ContainsKey(SelectedCredentialReader.UniqueId))
			{
				UIElement value = SelectedCredentialReader.CreateView();
				m_views.Add(SelectedCredentialReader.UniqueId, value);
			}
			View = m_views[SelectedCredentialReader.UniqueId];
			SelectedCredentialReader.ReadOnlyMode = ReadOnlyMode;
		}
	}

	public CredentialEntry GetCredential()
	{
		return null;
	}

	public void Initialize(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
	{
		m_workspace = workspace;
		InitializeCredentialReaders();
	}

	public void LoadUserSettings()
	{
	}

	public void RefreshAvailability(CardEntryControlType operationMode)
	{
		m_isLoading = true;
		m_availableCredentialReaders.Clear();
		foreach (ICredentialReader credentialReader in m_credentialReaders)
		{
			if (credentialReader.IsAvailable && credentialReader.SupportsOperationMode(operationMode))
			{
				m_availableCredentialReaders.Add(credentialReader);
			}
		}
		if (SelectedCredentialReader == null && m_availableCredentialReaders.Count > 0)
		{
			Guid defaultReaderGuid = GetDefaultReaderGuid();
			foreach (ICredentialReader availableCredentialReader in m_availableCredentialReaders)
			{
				if (defaultReaderGuid == availableCredentialReader.UniqueId)
				{
					SelectedCredentialReader = availableCredentialReader;
				}
			}
			if (SelectedCredentialReader == null)
			{
				SelectedCredentialReader = m_availableCredentialReaders.FirstOrDefault();
			}
		}
		m_isLoading = false;
	}

	public void SaveUserSettings()
	{
	}

	private void Activate(ICredentialReader reader)
	{
		if (reader != null)
		{
			reader.CredentialRetrieved += OnCredentialRetrieved;
			reader.Activate();
		}
	}

	private void Deactivate(ICredentialReader reader)
	{
		if (reader != null)
		{
			reader.Deactivate();
			reader.CredentialRetrieved -= OnCredentialRetrieved;
		}
	}

	private Guid GetDefaultReaderGuid()
	{
		Guid result = Guid.Empty;
		object obj = m_workspace.Options["CredentialReader"]["CredentialReaderType"];
		if (obj is Guid guid && guid != Guid.Empty)
		{
			result = guid;
		}
		return result;
	}

	private void InitializeCredentialReaders()
	{
		m_isLoading = true;
		if (m_credentialReaders != null)
		{
			m_credentialReaders.Clear();
			ReadOnlyCollection<Lantedor.Workspace.Components.IComponent> readOnlyCollection = m_workspace.Components[Lantedor.Synergis.Common.Interfaces.Components.Components.CredentialReader];
			if (readOnlyCollection != null)
			{
				foreach (ICredentialReader current in readOnlyCollection.OfType<ICredentialReader>().OrderBy((ICredentialReader c) => c.Priority))
				{
					if (current.SupportsOperationMode(OperationMode))
					{
						m_credentialReaders.Add(current);
					}
				}
			}
		}
		m_isLoading = false;
	}

	private ICredential ValidateCredential(ICredential credential)
	{
		TUndecodedWiegand tUndecodedWiegand = credential as TUndecodedWiegand;
		if (tUndecodedWiegand == null)
		{
			return credential;
		}
		List<CardFormatDefinition> list = CardFormatProvider.Instance.FindCardFormat(tUndecodedWiegand.BitField);
		if (list.Count == 1)
		{
			credential = new TUndecodedWiegand(list[0], tUndecodedWiegand.RawData);
		}
		else if (list.Count > 1 && View.IsVisible)
		{
			using CardFormatSelectorDlg cardFormatSelectorDlg = new CardFormatSelectorDlg();
			cardFormatSelectorDlg.Owner = m_workspace.ActiveMonitor.Window;
			cardFormatSelectorDlg.Selector.SetFormat(list);
			if (cardFormatSelectorDlg.ShowDialog() != true)
			{
				return null;
			}
			if (cardFormatSelectorDlg.Selector.Credential != null)
			{
				credential = new TUndecodedWiegand(cardFormatSelectorDlg.Selector.CardFormat, tUndecodedWiegand.RawData);
			}
		}
		return credential;
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri uri = new Uri("/Lantedor.AccessControl.Module;component/controls/credentials/automaticcredentialreader.xaml", UriKind.Relative);
			Application.LoadComponent(this, uri);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		if (connectionId == 1)
		{
			ctl = (AutomaticCredentialReader)target;
		}
		else
		{
			_contentLoaded = true;
		}
	}
}
