/*
 * A WPF user control for STid reader options that exposes its presenter and a communication mode
 * as dependency properties. A mode change passes from the static callback to an instance handler,
 * which forwards it to the presenter's OnPropertyChanged. That forwarding only happens once the
 * presenter reports InitializationCompleted. Loading and saving do no work in this control.
 */
using Lantedor.AccessControl.Common.Enumerations;
using Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings
{
    public partial class STidReaderSettings : UserControl, ISpecificSettings
    {
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register("Presenter", typeof(SMCReaderEditorPresenter), typeof(STidReaderSettings));

        /// <summary>
        /// Starts at the enum's default value. Setting the same value again does not run the
        /// callback.
        /// </summary>
        public static readonly DependencyProperty STidCommunicationModeProperty = DependencyProperty.Register("STidCommunicationMode", typeof(STidCommunicationMode), typeof(STidReaderSettings), new PropertyMetadata(default(STidCommunicationMode), OnSTidCommunicationModeChangedCallback));

        private readonly IReader m_readerDescriptor;

        public SMCReaderEditorPresenter Presenter
        {
            get
            {
                return (SMCReaderEditorPresenter)GetValue(PresenterProperty);
            }
            set
            {
                SetValue(PresenterProperty, value);
            }
        }

        public STidCommunicationMode STidCommunicationMode
        {
            get
            {
                return (STidCommunicationMode)GetValue(STidCommunicationModeProperty);
            }
            set
            {
                SetValue(STidCommunicationModeProperty, value);
            }
        }

        /// <summary>
        /// The mode handler reads Presenter, so a presenter must be in place before the mode
        /// changes. The parameterless constructor assigns none.
        /// </summary>
        public STidReaderSettings(IReader readerDescriptor, SMCReaderEditorPresenter readerPresenter)
        {
            InitializeComponent();
            m_readerDescriptor = readerDescriptor;
            Presenter = readerPresenter;
        }

        public STidReaderSettings()
        {
            InitializeComponent();
        }

        public void RefreshData()
        {
        }

        /// <summary>
        /// Writes nothing to the given device and returns true whatever the arguments.
        /// </summary>
        public bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device)
        {
            return true;
        }

        private static void OnSTidCommunicationModeChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (dependencyObject is STidReaderSettings sTidReaderSettings)
            {
                sTidReaderSettings.OnSTidCommunicationModePropertyChanged();
            }
        }

        /// <summary>
        /// While the presenter is still initializing, mode values are accepted silently and no
        /// change notice is sent.
        /// </summary>
        public void OnSTidCommunicationModePropertyChanged()
        {
            if (Presenter.InitializationCompleted)
            {
                Presenter.OnPropertyChanged();
            }
        }
    }
}
