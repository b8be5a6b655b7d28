/*
 * Extends the device dialog with the default state of a video unit output device. RefreshData
 * casts the device into m_device and copies its DefaultState into the dependency property.
 * SaveData writes the property back to the device. When the device is not a video unit output
 * device, both steps leave it alone and IsVideoUnitDevice stays false.
 */
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Config;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.VideoSurveillance.Module.Dialogs
{
	public partial class VideoOutputDeviceDlg : DeviceWorkspaceWindow
	{
		private IBOVideoUnitOutputDevice m_device;


		public IODefaultState DefaultState
		{
			get
			{
				return (IODefaultState)GetValue(DefaultStateProperty);
			}
			set
			{
				SetValue(DefaultStateProperty, value);
			}
		}

		public bool IsVideoUnitDevice
		{
			get
			{
				return (bool)GetValue(IsVideoUnitDeviceProperty);
			}
			set
			{
				SetValue(IsVideoUnitDeviceProperty, value);
			}
		}

		/// <summary>
		/// Changes to DefaultState go to OnPropertyValueChanged, which is defined outside this
		/// file.
		/// </summary>
		public static readonly DependencyProperty DefaultStateProperty = DependencyProperty.Register("DefaultState", typeof(IODefaultState), typeof(VideoOutputDeviceDlg), new PropertyMetadata(IODefaultState.Off, OnPropertyValueChanged));

		public static readonly DependencyProperty IsVideoUnitDeviceProperty = DependencyProperty.Register("IsVideoUnitDevice", typeof(bool), typeof(VideoOutputDeviceDlg), new PropertyMetadata(false));

		public VideoOutputDeviceDlg(Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
			: base(workspace)
		{
			InitializeComponent();
			// The focus call is queued at Input priority, so it runs after the constructor returns
			// and higher-priority dispatcher work has finished.
			base.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(delegate
			{
				txtName.Focus();
				txtName.SelectAll();
			}));
		}

		public override void SaveData()
		{
			base.SaveData();
			if (m_device != null)
			{
				// m_device is set only by RefreshData, so nothing is written until a refresh has
				// found a video unit output device.
				m_device.DefaultState = DefaultState;
			}
		}

		protected override void RefreshData()
		{
			base.RefreshData();
			m_device = (Device as IBOVideoUnitOutputDevice);
			if (m_device != null)
			{
				// IsLoading is forced on while the loaded values are assigned, so the DefaultState
				// change callback sees a load in progress. It is then restored to its previous
				// value, which keeps any outer loading state intact.
				bool isLoading = base.IsLoading;
				base.IsLoading = true;
				IsVideoUnitDevice = true;
				DefaultState = m_device.DefaultState;
				base.IsLoading = isLoading;
			}
		}
	}
}
