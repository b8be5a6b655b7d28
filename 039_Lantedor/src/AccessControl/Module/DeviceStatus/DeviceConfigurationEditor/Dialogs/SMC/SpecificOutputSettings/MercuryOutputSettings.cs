/*
 * Edits the normally-open setting of a Mercury output, stored as serialized XML in the output
 * descriptor's SpecificXmlInfo. RefreshData loads it, and SaveData writes it back through
 * SMCOutputEditorPresenter.AlterOutputDescriptor. A change to NormallyOpen is reported to the
 * presenter once the presenter's initialization has completed.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.InterfaceModule.Mercury;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificOutputSettings
{
    public partial class MercuryOutputSettings : UserControl, ISpecificSettings
    {
        public static readonly DependencyProperty NormallyOpenProperty = 
            DependencyProperty.Register("NormallyOpen", typeof (bool), typeof (MercuryOutputSettings), 
                new PropertyMetadata(true, OnNormallyOpenChangedCallback));

        /// <summary>
        /// The presenter is held in a dependency property rather than a field, and the change path
        /// reads it through Presenter.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty = DependencyProperty.Register(
            "Presenter", typeof (SMCOutputEditorPresenter), typeof (MercuryOutputSettings));

        private readonly IOutput m_outputDescriptor;

        public SMCOutputEditorPresenter Presenter
        {
            get { return (SMCOutputEditorPresenter) GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        public bool NormallyOpen
        {
            get { return (bool) GetValue(NormallyOpenProperty); }
            set { SetValue(NormallyOpenProperty, value); }
        }

        /// <summary>
        /// Leaves Presenter and the descriptor null, so the change callback and RefreshData need
        /// the other constructor.
        /// </summary>
        public MercuryOutputSettings()
        {
            InitializeComponent();
        }

        public MercuryOutputSettings(IOutput outputDescriptor, SMCOutputEditorPresenter outputPresenter)
        {
            InitializeComponent();
            Presenter = outputPresenter;
            m_outputDescriptor = outputDescriptor;
        }

        private static void OnNormallyOpenChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var mercuryOutputSettings = dependencyObject as MercuryOutputSettings;
            mercuryOutputSettings?.OutputPropertyChangedCallback();
        }

        public void OutputPropertyChangedCallback()
        {
            // Changes made before the presenter reports InitializationCompleted are dropped, not
            // queued or replayed later.
            if (Presenter.InitializationCompleted == false)
            {
                return;
            }

            Presenter.OnPropertyChanged();
        }

        public void RefreshData()
        {
            // A null result keeps NormallyOpen at its current value, true on a fresh control.
            var mercuryOutputSpecificXml = MercuryOutputSpecificXml.Deserialize(m_outputDescriptor.SpecificXmlInfo);
            if (mercuryOutputSpecificXml == null)
            {
                return;
            }
            
            NormallyOpen = mercuryOutputSpecificXml.MercuryNormallyOpen;
        }

        public bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device)
        {
            // Replaces SpecificXmlInfo with XML holding only MercuryNormallyOpen, even when it was
            // null before. The method returns true on every path.
            SMCOutputEditorPresenter.AlterOutputDescriptor(deviceExtensionDescriptor, device, descriptor =>
            {
                if (descriptor != null)
                {
                    descriptor.SpecificXmlInfo = new MercuryOutputSpecificXml
                    {
                        MercuryNormallyOpen = NormallyOpen
                    }.Serialize();
                }
            });

            return true;
        }
    }
}
