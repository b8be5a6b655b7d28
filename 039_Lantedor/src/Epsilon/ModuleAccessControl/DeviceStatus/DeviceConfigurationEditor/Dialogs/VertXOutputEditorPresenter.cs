/*
 * Presenter behind the output editor dialog. It reads the output's board type, interface and
 * function code from the device's output descriptor, maps them to an EEPROM address, and shows the
 * minimum action time stored there. Initialize must run first: it loads the descriptors, fills
 * MinimumActionTime and creates the dialog, which ShowDialog then shows modally. On save the time
 * is converted back into an EEPROM setting, written into the descriptor, serialized into the
 * unit's SpecificExtensionXml and persisted through SaveState. MinimumActionTimeAvailable starts
 * true and is cleared whenever no address exists for the output.
 */
using System;
using System.Windows;
using Lantedor.AccessControl.Business.Extension;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;

namespace Lantedor.Epsilon.ModuleAccessControl.DeviceStatus.DeviceConfigurationEditor.Dialogs
{
    public class VertXOutputEditorPresenter : BaseDevicePresenter
    {
        #region MinimumActionTime
        /// <summary>
        /// Upper bound applied when a stored setting is converted to MinimumActionTime. At 40
        /// setting steps per unit it equals a setting of 64800, which still fits a ushort when
        /// written back.
        /// </summary>
        private const int MinimumTimeActionMaxValue = 1620;
        #endregion MinimumActionTime

        #region Private Properties

        private IOutput m_outputDescriptor;
        
        /// <summary>
        /// These three are copied from the OutputDescriptor in Initialize and otherwise keep their
        /// defaults. Together they select the EEPROM address and key every read and write of the
        /// setting.
        /// </summary>
        private BoardType m_eBoardType;
        private int m_nInterfaceID;
        private int m_nOutputID;
        private VertXOutputEditor m_outputEditor;

        #endregion
        #region Dependency Properties

        /// <summary>
        /// Starts true and is set to false by the MinTimeAddress getter whenever no address is
        /// found; nothing in this class sets it back to true.
        /// </summary>
        public static readonly DependencyProperty MinimumActionTimeAvailableProperty = DependencyProperty.Register(
            nameof(MinimumActionTimeAvailable),
            typeof(bool),
            typeof(VertXOutputEditorPresenter),
            new PropertyMetadata(true, PropertyChangedCallback));
            
        #region MinimumActionTime
        public static readonly DependencyProperty MinimumActionTimeProperty = DependencyProperty.Register(
            nameof(MinimumActionTime),
            typeof(int),
            typeof(VertXOutputEditorPresenter),
            new PropertyMetadata(0, PropertyChangedCallback));
        #endregion MinimumActionTime

        #endregion

        #region Public Properties

        #region MinimumActionTime
        public int MinimumActionTime
        {
            get { return (int)GetValue(MinimumActionTimeProperty); }
            set { SetValue(MinimumActionTimeProperty, value); }
        }

        public bool MinimumActionTimeAvailable
        {
            get { return (bool)GetValue(MinimumActionTimeAvailableProperty); }
            set { SetValue(MinimumActionTimeAvailableProperty, value); }
        }

        /// <summary>
        /// Looks up the EEPROM address of the minimum action time for the current board type and
        /// output function code, returning as soon as a pair matches. For example, a V300 board
        /// with FunctionCodeOutput5 yields 194. An unknown board, or an output not listed for its
        /// board, ends at the bottom with 0 and also clears MinimumActionTimeAvailable, so reading
        /// this property changes state.
        /// </summary>
        private ushort MinTimeAddress
        {
            get
            {
                switch (m_eBoardType)
                {
                    case BoardType.V100:
                        // The function code is cast to the current board's enum. V100 and V2000
                        // list the same four outputs at the same addresses, and V200 and V300
                        // share 34 and 66 for outputs 0 and 1.
                        switch ((FunctionCodes.V100FunctionCode)m_nOutputID)
                        {
                            case FunctionCodes.V100FunctionCode.FunctionCodeOutput0: return 42;
                            case FunctionCodes.V100FunctionCode.FunctionCodeOutput1: return 98;
                            case FunctionCodes.V100FunctionCode.FunctionCodeOutput16: return 74;
                            case FunctionCodes.V100FunctionCode.FunctionCodeOutput17: return 130;
                        }
                        break;
                    case BoardType.V200:
                        switch ((FunctionCodes.V200FunctionCode)m_nOutputID)
                        {
                            case FunctionCodes.V200FunctionCode.FunctionCodeOutput0: return 34;
                            case FunctionCodes.V200FunctionCode.FunctionCodeOutput1: return 66;
                        }
                        break;
                    case BoardType.V300:
                        switch ((FunctionCodes.V300FunctionCode)m_nOutputID)
                        {
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput0: return 34;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput1: return 66;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput2: return 98;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput3: return 130;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput4: return 162;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput5: return 194;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput6: return 226;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput7: return 258;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput8: return 290;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput9: return 322;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput10: return 354;
                            case FunctionCodes.V300FunctionCode.FunctionCodeOutput11: return 386;
                        }
                        break;
                    case BoardType.V2000:
                        switch ((FunctionCodes.V2000FunctionCode)m_nOutputID)
                        {
                            case FunctionCodes.V2000FunctionCode.FunctionCodeOutput0: return 42;
                            case FunctionCodes.V2000FunctionCode.FunctionCodeOutput1: return 98;
                            case FunctionCodes.V2000FunctionCode.FunctionCodeOutput16: return 74;
                            case FunctionCodes.V2000FunctionCode.FunctionCodeOutput17: return 130;
                        }
                        break;
                    case BoardType.MiFare:
                        switch ((StatusBits.EdgeFunctionCodeBits)m_nOutputID)
                        {
                            case StatusBits.EdgeFunctionCodeBits.OutputCommunicationProblem: return 42;
                            case StatusBits.EdgeFunctionCodeBits.OutputFault: return 98;
                        }
                        break;
                    default:
                        MinimumActionTimeAvailable = false;
                        break;
                }
                // Reached when an inner switch finds no match and after the default case, so a
                // zero return always comes with MinimumActionTimeAvailable set to false.
                MinimumActionTimeAvailable = false;
                return 0;
            }
        }
        #endregion MinimumActionTime
        #endregion

        #region Construction and Death
        #endregion

        #region Implementation of IDevicePresenter

        /// <summary>
        /// Sets DialogResult, which WPF allows only while the window is shown modally through
        /// ShowDialog, then closes it. False is the cancel or unchanged path; true marks a
        /// completed save.
        /// </summary>
        public void CloseDlg(bool result = false)
        {
            if (m_outputEditor != null)
            {
                m_outputEditor.DialogResult = result;
                m_outputEditor.Close();
            }
        }

        /// <summary>
        /// Loads the descriptors and current values before creating the dialog. Without an access
        /// control unit, no descriptor is loaded and MinimumActionTime keeps its default of 0, but
        /// the dialog is still created.
        /// </summary>
        public override void Initialize(IWorkspace workspace, IBODevice device, bool hasPrivilegeToEdit)
        {
            Guard.ArgumentNotNull(device, nameof(device));
            Guard.ArgumentNotNull(workspace, nameof(workspace));

            base.Initialize(workspace, device, hasPrivilegeToEdit);

            if (AccessControlUnit != null)
            {
                //Cache output
                var output = DeviceExtensionManager.Instance.GetOutput(AccessControlUnit.ExtensionType, Device.XmlData);
                if (output != null)
                {
                    m_outputDescriptor = output;
                }
                //Descriptors for display
                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(AccessControlUnit.ExtensionType, AccessControlUnit.SpecificExtensionXml);

                // Only an OutputDescriptor carries board, interface and function code; any other
                // descriptor type leaves them at their defaults and skips RefreshValues.
                var outputDescriptor = m_outputDescriptor as OutputDescriptor;
                if (outputDescriptor != null)
                {
                    m_eBoardType = outputDescriptor.Board;
                    m_nInterfaceID = outputDescriptor.InterfaceID;
                    m_nOutputID = outputDescriptor.FunctionCode;
                    Manufacturer = "HID";

                    // Must follow the three assignments above, because the address lookup inside
                    // depends on them.
                    RefreshValues();
                }                
            }

            m_outputEditor = new VertXOutputEditor(workspace, this) { Owner = Application.Current.MainWindow };
            InitializationCompleted = true;
        }

        /// <summary>
        /// Steps run in order, and each failing one returns with the dialog still open. An
        /// unchanged dialog closes without a result. Otherwise the logical id and device name are
        /// applied, the minimum time is written into the descriptor, and the descriptor is
        /// serialized into the unit. The dialog closes with true only when SaveState succeeds.
        /// </summary>
        public void SaveConfiguration()
        {
            if (IsDirty == false)
            {
                CloseDlg();
                return;
            }

            if (!SetLogicalId())
                return;

            if (!SetDeviceName())
                return;

            if(AccessControlUnit != null)
            {
                // Must come before the serialization below, otherwise the new setting would not
                // reach SpecificExtensionXml.
                SetMinimumTime(MinimumActionTime);

                Descriptor descriptor = DeviceExtensionDescriptor as Descriptor;
                if (descriptor != null)
                {
                    AccessControlUnit.SpecificExtensionXml = descriptor.XmlData;
                }
            }

            if (SaveState() == false)
                return;

            CloseDlg(true);
        }

        /// <summary>
        /// Blocks until the dialog closes and returns true only when it ended with DialogResult
        /// true, which CloseDlg(true) sets after a successful save. The editor is disposed on
        /// return and only Initialize creates a new one.
        /// </summary>
        public bool ShowDialog()
        {
            if (m_outputEditor == null)
                return false;

            using (m_outputEditor)
            {
                bool? result = m_outputEditor.ShowDialog();
                if (result != null && (bool)result)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region Helpers

        /// <summary>
        /// Reloads the unit by its guid so the descriptor reflects the unit's stored
        /// SpecificExtensionXml; if the unit is not found, the descriptor from Initialize is kept.
        /// MinimumActionTime falls back to 0 when no value can be read.
        /// </summary>
        private void RefreshValues()
        {
            IBOAccessControlUnit unit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(AccessControlUnit.EntityGuid);
            if(unit != null)
            {
                DeviceExtensionDescriptor = DeviceExtensionManager.Instance.GetDescriptor(unit.ExtensionType, unit.SpecificExtensionXml);
            }

            int nValue;
            MinimumActionTime = GetMinimumTime(out nValue) ? nValue : 0;
        }

        #region MinimumActionTime
        /// <summary>
        /// Converts the stored setting at 40 steps per unit with integer division and a cap. For
        /// example, 400 gives 400 * 25 / 1000 = 10, 439 also gives 10, and 65535 gives 1638, which
        /// is capped to 1620. Returns false with 0 when there is no address, no Descriptor or no
        /// stored setting.
        /// </summary>
        private bool GetMinimumTime(out int minimumTime)
        {
            minimumTime = 0;
            ushort nAddrValue = MinTimeAddress;
            if (nAddrValue == 0 && !MinimumActionTimeAvailable)
            {
                return false;
            }

            if (nAddrValue == 0)
            {
                throw new ArgumentException("Invalid address in GetMinimumTime");
            }

            var descriptor = DeviceExtensionDescriptor as Descriptor;
            ushort eepromSetting;
            string displayName;
            if (descriptor != null && descriptor.TryGetEEPROMSetting(m_eBoardType, m_nInterfaceID, nAddrValue, out eepromSetting, out displayName))
            {
                int nCalcDuration = eepromSetting * 25 / 1000;
                minimumTime = (nCalcDuration > MinimumTimeActionMaxValue) ? MinimumTimeActionMaxValue : nCalcDuration;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Inverse of the read: multiplies by 40, so 10 becomes 400 and 1620 becomes 64800. Because
        /// the read truncates, a stored 439 is written back as 400. Convert.ToUInt16 throws
        /// OverflowException for a negative time or any time above 1638. Nothing is written when
        /// the descriptor is not a Descriptor.
        /// </summary>
        private void SetMinimumTime(int minimumTime)
        {
            ushort nAddrValue = MinTimeAddress;
            if (nAddrValue == 0 && !MinimumActionTimeAvailable)
            {
                return;
            }

            if (nAddrValue == 0)
            {
                throw new ArgumentException("Invalid address in SetMinimumTime");
            }

            var descriptor = DeviceExtensionDescriptor as Descriptor;
            if (descriptor != null)
            {
                ushort setting = Convert.ToUInt16(minimumTime * 1000 / 25);
                descriptor.SetEEPROMSetting(m_eBoardType, m_nInterfaceID, nAddrValue, setting);
            }
        }
        #endregion MinimumActionTime
        #endregion
    }
}
