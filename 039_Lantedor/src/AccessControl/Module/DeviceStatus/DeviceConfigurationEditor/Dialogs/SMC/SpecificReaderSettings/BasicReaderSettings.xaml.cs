/*
 * A WPF user control that edits a device's reader type. RefreshData copies the device's ReaderType
 * into the ReaderType dependency property, every change to that property notifies the presenter,
 * and SaveData writes the property back to the device. With the parameterless constructor, device
 * and presenter stay null, so refresh and save do nothing and changes notify no one.
 */
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Windows;
using System.Windows.Controls;
namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings
{
    public partial class BasicReaderSettings : UserControl, ISpecificSettings
    {
        /// <summary>
        /// The default is the enum value cast from 1. WPF runs the callback only when the effective
        /// value changes, so an assignment in RefreshData that changes the value also reaches the
        /// presenter.
        /// </summary>
        public static readonly DependencyProperty ReaderTypeProperty = DependencyProperty.Register("ReaderType", typeof(DeviceReaderType), typeof(BasicReaderSettings), new PropertyMetadata((DeviceReaderType)1, ReaderPropertyChangedCallback));

		private readonly IBODevice m_device;

		private readonly SMCReaderEditorPresenter m_presenter;

		public DeviceReaderType ReaderType
		{
			get
			{
				return (DeviceReaderType)GetValue(ReaderTypeProperty);
			}
			set
			{
				SetValue(ReaderTypeProperty, value);
			}
		}

		/// <summary>
		/// The device is taken from the presenter once, here. Later refreshes and saves use this
		/// device.
		/// </summary>
		public BasicReaderSettings(SMCReaderEditorPresenter presenter)
		{
			InitializeComponent();
			m_device = presenter.Device;
			m_presenter = presenter;
		}

		public BasicReaderSettings()
		{
			InitializeComponent();
		}

		private static void ReaderPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs eventArgs)
		{
			if (d is BasicReaderSettings basicReaderSettings)
			{
				basicReaderSettings.m_presenter?.OnPropertyChanged();
			}
		}

		public void RefreshData()
		{
			if (m_device != null)
			{
				ReaderType = m_device.ReaderType;
			}
		}

		/// <summary>
		/// Ignores both arguments, saves to the device captured in the constructor, and always
		/// reports success.
		/// </summary>
		public bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device)
		{
			if (m_device != null)
			{
				m_device.ReaderType = ReaderType;
			}
			return true;
		}
	}
}
