/*
 * Edits the generic settings of an access-control input: whether its contact is normally open and
 * its supervision mode. RefreshData reads them from the descriptor that DeviceExtensionManager
 * builds from the unit's extension type and the device's XML. It also sets flags for the
 * descriptor's supervision capability and for whether normally-open/closed may be changed.
 * SaveData writes the two settings back through SMCInputEditorPresenter.AlterInputDescriptor. A
 * change to NormallyOpen or Supervised is reported to the presenter through one shared callback,
 * and the presenter-taking constructor must be used before RefreshData, since it supplies the
 * device and unit.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Sentinel.DeviceExtension;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificInputSettings
{
    public partial class BaseInputSettings : UserControl, ISpecificSettings
    {
        /// <summary>
        /// The four resistance properties have no metadata, so they default to 0 and changing them
        /// does not notify the presenter; RefreshData and SaveData never touch them.
        /// </summary>
        public static readonly DependencyProperty ActiveHighProperty = DependencyProperty.Register("ActiveHigh", typeof (int), typeof (BaseInputSettings));

        public static readonly DependencyProperty ActiveLowProperty = DependencyProperty.Register("ActiveLow", typeof(int), typeof(BaseInputSettings));

        public static readonly DependencyProperty NormalHighProperty = DependencyProperty.Register("NormalHigh", typeof(int), typeof(BaseInputSettings));

        public static readonly DependencyProperty NormalLowProperty = DependencyProperty.Register("NormalLow", typeof(int), typeof(BaseInputSettings));

        /// <summary>
        /// Both capability flags default to false and are set only by RefreshData.
        /// </summary>
        public static readonly DependencyProperty Is3StateSupervisedActiveProperty = DependencyProperty.Register("Is3StateSupervisedActive", typeof(bool), typeof(BaseInputSettings), new PropertyMetadata(false));

        public static readonly DependencyProperty Is4StateSupervisedActiveProperty = DependencyProperty.Register("Is4StateSupervisedActive", typeof(bool), typeof(BaseInputSettings), new PropertyMetadata(false));

        /// <summary>
        /// Only NormallyOpen and Supervised carry the change callback. WPF calls it only when the
        /// effective value changes, so RefreshData loading the default true does not notify the
        /// presenter.
        /// </summary>
        public static readonly DependencyProperty NormallyOpenProperty = DependencyProperty.Register("NormallyOpen", typeof(bool), typeof(BaseInputSettings), new PropertyMetadata(true, InputPropertyChangedCallback));

        public static readonly DependencyProperty SupervisedProperty = DependencyProperty.Register("Supervised", typeof(ESupervisedInput), typeof(BaseInputSettings), new PropertyMetadata(ESupervisedInput.Unsupervised, InputPropertyChangedCallback));

        /// <summary>
        /// Loaded in RefreshData only from an ISMCInputDescriptor; for any other descriptor it
        /// stays at its current value, true on a fresh control.
        /// </summary>
        public static readonly DependencyProperty CanChangeNONCProperty = DependencyProperty.Register("CanChangeNONC", typeof (bool), typeof (BaseInputSettings), new PropertyMetadata(true));
        
        /// <summary>
        /// All three fields are set only by the presenter constructor and stay null after the
        /// parameterless one.
        /// </summary>
        private readonly IBODevice m_device;
        private readonly IBOAccessControlUnit m_unit;
        private readonly SMCInputEditorPresenter m_presenter;

        public int ActiveHigh
        {
            get { return (int) GetValue(ActiveHighProperty); }
            set { SetValue(ActiveHighProperty, value); }
        }

        public int ActiveLow
        {
            get { return (int) GetValue(ActiveLowProperty); }
            set { SetValue(ActiveLowProperty, value); }
        }

        public int NormalHigh
        {
            get { return (int) GetValue(NormalHighProperty); }
            set { SetValue(NormalHighProperty, value); }
        }

        public int NormalLow
        {
            get { return (int) GetValue(NormalLowProperty); }
            set { SetValue(NormalLowProperty, value); }
        }

        public bool Is3StateSupervisedActive
        {
            get { return (bool) GetValue(Is3StateSupervisedActiveProperty); }
            set { SetValue(Is3StateSupervisedActiveProperty, value); }
        }

        public bool Is4StateSupervisedActive
        {
            get { return (bool) GetValue(Is4StateSupervisedActiveProperty); }
            set { SetValue(Is4StateSupervisedActiveProperty, value); }
        }

        public bool NormallyOpen
        {
            get { return (bool) GetValue(NormallyOpenProperty); }
            set { SetValue(NormallyOpenProperty, value); }
        }

        public ESupervisedInput Supervised
        {
            get { return (ESupervisedInput) GetValue(SupervisedProperty); }
            set { SetValue(SupervisedProperty, value); }
        }

        public bool CanChangeNONC
        {
            get { return (bool)GetValue(CanChangeNONCProperty); }
            set { SetValue(CanChangeNONCProperty, value); }
        }

        /// <summary>
        /// Leaves device, unit and presenter null, so RefreshData and the change callback need the
        /// other constructor.
        /// </summary>
        public BaseInputSettings()
        {
            InitializeComponent();
        }

        public BaseInputSettings(SMCInputEditorPresenter inputPresenter)
        {
            InitializeComponent();
            m_device = inputPresenter.Device;
            m_unit = inputPresenter.AccessControlUnit;
            m_presenter = inputPresenter;
        }
        
        public void RefreshData()
        {
            // A null descriptor leaves NormallyOpen and Supervised at their current values.
            var inputDescriptor = DeviceExtensionManager.Instance.GetInput(m_unit.ExtensionType, m_device.XmlData);

            if (inputDescriptor != null)
            {           
                NormallyOpen = inputDescriptor.NormallyOpen;
                Supervised = inputDescriptor.Supervised;                   
            }

            // A descriptor that is null or not an ISMCInputDescriptor skips the capability flags
            // and CanChangeNONC entirely.
            var smcInputDescriptor = inputDescriptor as ISMCInputDescriptor;
            if (smcInputDescriptor != null)
            {
                // The flags are only ever set to true here. A capability of neither ThreeState nor
                // FourState leaves them at their earlier value, false on a fresh control.
                if (smcInputDescriptor.SupervisedCapability == ESupervisedInput.ThreeState)
                {
                    Is3StateSupervisedActive = true;
                }

                if (smcInputDescriptor.SupervisedCapability == ESupervisedInput.FourState)
                {
                    Is4StateSupervisedActive = true;
                }

                CanChangeNONC = smcInputDescriptor.CanChangeNONC;
            }
        }

        public bool SaveData(IDeviceExtensionDescriptor deviceExtensionDescriptor, IBODevice device)
        {
            // Only NormallyOpen and Supervised are written, and only when the descriptor passed to
            // the callback implements IInput. The method returns true on every path.
            SMCInputEditorPresenter.AlterInputDescriptor(deviceExtensionDescriptor, device, descriptor =>
            {
                var input = descriptor as IInput;
                if (input != null)
                {
                    input.NormallyOpen = NormallyOpen;
                    input.Supervised = Supervised;
                }
            });

            return true;
        }

        private static void InputPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs eventArgs)
        {
            // The null-conditional guards only the cast; m_presenter itself must be set.
            var baseInputSettings = d as BaseInputSettings;
            baseInputSettings?.m_presenter.OnPropertyChanged();
        }
    }
}
