/*
 * Displays one CameraConnection. When the DataContext becomes a CameraConnection, the control
 * links both ways with it, restricts the entity browser to cameras, selects the connection's
 * camera, registers with the items container and shows the preset tag. The Edit and Remove buttons
 * raise events; Edit passes the connection as sender and Remove passes the control.
 * InvokeSelectionChanged relays a browser selection change as SelectionChanged, carrying the
 * connection. Dispose detaches these handlers and disposes the browser.
 */
using Lantedor.Epsilon.Common.Infrastructure;

using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.Directory.Proxy.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
	/// <summary>
	/// Interaction logic for CameraConnectionCtl.xaml
	/// </summary>
	public partial class CameraConnectionCtl : UserControl, IDisposable
	{
		#region Data Members

		/// <summary>
		/// Notified through OnItemInserted each time a CameraConnection data context is applied.
		/// </summary>
		readonly CameraConnectionItemsCtl m_itemsContainer;

		#endregion

		#region Constructor

		public CameraConnectionCtl(CameraConnectionItemsCtl itemsContainer)
		{
			InitializeComponent();

			DataContextChanged += OnDataContextChanged;
			
			m_itemsContainer = itemsContainer;
		}

		#endregion

		#region Events

		public event EventHandler Edit;
		public event EventHandler Remove;

		public event EventHandler<CameraConnectionSelectionChangedEventArgs> SelectionChanged;

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);			
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				// A null m_ceBrowser means the control is already disposed, so a second call does
				// nothing.
				if (m_ceBrowser != null)
				{
					//Disable all event handlers
					DataContextChanged -= OnDataContextChanged;
					Edit = Remove = null;
					SelectionChanged = null;
					m_ceBrowser.SelectionChanged -= InvokeSelectionChanged;

					m_ceBrowser.Dispose();
					m_ceBrowser = null;
				}
			}
		}

		#endregion

		public CameraConnection CameraConnection { get; set; }

		#region Events

		void OnButtonEditClick(object sender, RoutedEventArgs e)
		{
			if (Edit != null)
			{
				// The sender is the CameraConnection, not this control, unlike Remove.
				Edit(CameraConnection, e);
			}
		}

		void OnButtonRemoveClick(object sender, RoutedEventArgs e)
		{
			if (Remove != null)
			{
				Remove(this, e);
			}
		}

		#endregion

		void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Any other DataContext, including null, is ignored and leaves the earlier link in
			// place.
			var associatedCamera = DataContext as CameraConnection;

			if (associatedCamera != null)
			{
				// This back-link lets CameraConnection.UpdateExtraTag and Dispose reach this
				// control.
				associatedCamera.Control = this;
				CameraConnection = associatedCamera;

				// Reads CameraConnection.Workspace, so CameraConnection must be assigned first.
				InitializeComboEntityBrowser();

				// The camera is prefetched and selected only when the browser's selection differs
				// from the connection's.
				if (m_ceBrowser.SelectedEntity != associatedCamera.Selection)
				{
					PrefetchHelper.PrefetchEntitiesStandard(m_ceBrowser.Workspace.Proxy, new[] { associatedCamera.Selection }, EntityType.Camera, ValidFlags.Full, SortingOption.SortedList);
					m_ceBrowser.SelectEntity(associatedCamera.Selection);
				}

				// Runs on every applicable DataContext change, so the container may be notified
				// more than once for the same control.
				m_itemsContainer.OnItemInserted(this);

				if (CameraConnection.CameraPtzCommand != null)
				{
					// Same tag format as CameraConnection.UpdateExtraTag, except that a preset of
					// -1 leaves the existing tag instead of clearing it.
					if (CameraConnection.CameraPtzCommand.Preset != -1)
						m_ceBrowser.ExtraTextTag = "  (" + TLanguage.GetString(710) + " " + CameraConnection.CameraPtzCommand.Preset + ")";
				}
			}
		}

		void InitializeComboEntityBrowser()
		{
			// We must call Initialize first.
			m_ceBrowser.Initialize(CameraConnection.Workspace);

			// Clearing before adding keeps cameras as the only selectable type, even when this
			// method runs again.
			m_ceBrowser.SelectableEntityTypes.Clear();
			m_ceBrowser.SelectableEntityTypes.Add(EntityType.Camera);
			m_ceBrowser.Refresh();
		}

		void InvokeSelectionChanged(object sender, EventArgs e)
		{
			if (SelectionChanged != null)
			{
				// The browser's sender is passed on unchanged; the args carry this control's
				// CameraConnection.
				SelectionChanged(sender, new CameraConnectionSelectionChangedEventArgs(CameraConnection));
			}
		}

		#region Classes

		public sealed class CameraConnectionSelectionChangedEventArgs : EventArgs
		{
			public CameraConnection CameraConnection { get; private set; }

			public CameraConnectionSelectionChangedEventArgs(CameraConnection cameraConnection)
			{
				CameraConnection = cameraConnection;
			}
		}

		#endregion
	}
}
