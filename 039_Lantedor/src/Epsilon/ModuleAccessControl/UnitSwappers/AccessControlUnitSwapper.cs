using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Dialogs;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.XmlBusinessObjects.Unit;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using Lantedor.Sentinel.DeviceExtension;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.XmlBusinessObjects;


namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
    /// <summary>
    /// Swaps access control units.
    /// </summary>
    public sealed class AccessControlUnitSwapper : IUnitSwapper
    {
        #region Fields

        /// <summary>
        /// Object that contains the information to link the vertx module with the SMC module
        /// </summary>
        private VertXToSMCSwap m_vertXtoSMCSwap;

        /// <summary>
        /// Interface for choosing the channels in the SMC module
        /// </summary>
        private CustomMappingSelectionDlg m_customMappingSelectionDlg;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly ILogger m_logger;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the type of the supported entity.
        /// </summary>
        /// <returns>The supported entity type.</returns>
        public EntityType SupportedEntityType
        {
            get
            {
                return EntityType.Unit;
            }
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        internal ILogger Logger
        {
            get { return m_logger; }
        }

        #endregion

        #region IUnitSwapper Members

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlUnitSwapper"/> class.
        /// </summary>
        public AccessControlUnitSwapper()
        {
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
        }

        /// <summary>
        /// Completes the swap between the VertX module and the SMC module
        /// </summary>
        /// <returns>An error message, or null when the swap was completed</returns>
        public string CompleteSwap()
        {
            // Only a VertX to SMC swap sets this field, so for any other swap there is nothing
            // left to do and the call reports success.
            if (m_vertXtoSMCSwap == null)
            {
                return null;
            }

            // Both SMC channels must differ, because reader A and reader B cannot share one
            // channel; the localized message is returned as the error.
            if (m_customMappingSelectionDlg.GetSMCChannelForA() == m_customMappingSelectionDlg.GetSMCChannelForB())
            {
                m_logger.TraceDebug("Selected channel A and B are the same, not supported");
                return TLanguage.GetString(9886);
            }

            string smcChannelA = m_customMappingSelectionDlg.GetSMCChannelForA();
            string smcChannelB = m_customMappingSelectionDlg.GetSMCChannelForB();
            m_vertXtoSMCSwap.CompleteSwap(smcChannelA, smcChannelB);

            return null;
        }

        /// <summary>
        /// Method to creates a user control with the advanced swap properties
        /// </summary>
        /// <returns>A user control object</returns>
        public UserControl GetAdvancedPropertiesUserControl()
        {
            // A new dialog is built on every call, and CompleteSwap reads its selections later, so
            // this must run before CompleteSwap. It also reads m_vertXtoSMCSwap, which only
            // SwapUnitVertXToSMC sets.
            m_customMappingSelectionDlg = new CustomMappingSelectionDlg();

            // This is computed first, so the combo boxes can be locked once they are filled.
            bool orginalChannelsAreTheSame = IsChannelMatch();

            // With no candidate channel for A, the selector is hidden. The group holding it stays
            // visible, unlike the B case below.
            if (m_vertXtoSMCSwap.ChannelForA.Count == 0)
            {
                m_customMappingSelectionDlg.SmcChannelForA.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                foreach (var item in m_vertXtoSMCSwap.ChannelForA)
                {
                    m_customMappingSelectionDlg.SmcChannelForA.Items.Add(item);
                }
                m_customMappingSelectionDlg.SmcChannelForA.SelectedIndex = 0;
            }

            if (m_vertXtoSMCSwap.ChannelForB.Count == 0)
            {
                m_customMappingSelectionDlg.SmcChannelForBGroup.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                foreach (var item in m_vertXtoSMCSwap.ChannelForB)
                {
                    m_customMappingSelectionDlg.SmcChannelForB.Items.Add(item);
                }
                // By default B gets the second candidate, so A (index 0) and B do not start on the
                // same channel. With only one candidate, both default to it, and CompleteSwap
                // rejects that unless the user changes it.
                if (m_customMappingSelectionDlg.SmcChannelForB.Items.Count > 1)
                {
                    m_customMappingSelectionDlg.SmcChannelForB.SelectedIndex = 1;
                }
                else if (m_customMappingSelectionDlg.SmcChannelForB.Items.Count == 1)
                {
                    m_customMappingSelectionDlg.SmcChannelForB.SelectedIndex = 0;
                }
            }

            // When the original channels already match, the default mapping is kept and the user
            // cannot change it.
            if (orginalChannelsAreTheSame)
            {
                m_customMappingSelectionDlg.SmcChannelForA.IsEnabled = false;
                m_customMappingSelectionDlg.SmcChannelForB.IsEnabled = false;
            }

            return m_customMappingSelectionDlg;
        }

        /// <summary>
        /// Swaps the units,
        /// Swaps the name, the serial, the XML, the IP, the MAC and remembers the old GUID
        /// </summary>
        /// <param name="proxy">Proxy to DS</param>
        /// <param name="sourceUnitGuid">Source unit</param>
        /// <param name="destinationUnitGuid">Destination unit</param>
        /// <returns>Swap's result</returns>
        public SwapUnitResult SwapUnit(IDatastoreProxy proxy, Guid sourceUnitGuid, Guid destinationUnitGuid)
        {

            IBOAccessControlUnit oldUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(sourceUnitGuid);
            IBOAccessControlUnit newUnit = proxy.EntityManager.GetEntity<IBOAccessControlUnit>(destinationUnitGuid);

            #region New proprietary entry point SwapUnit

            //can't swap unit, return an error
            if (newUnit == null || oldUnit == null)
            {
                m_logger.TraceInformation("Unable to get the Access control unit");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(1745)),
                    false);
            }

            // The VertX to SMC path runs before the generic checks below. It leaves the commit to
            // CompleteSwap, which the advanced properties flag leads to.
            if (IsVertXToSMCSwap(oldUnit, newUnit))
            {
                m_logger.TraceDebug(@"The swap is from a VertX unit to a SMC unit.");
                SwapUnitResult result = SwapUnitVertXToSMC(proxy, oldUnit, newUnit);
                if (result.IsSuccessful)
                {
                    result.ShowAdvancedProperties = true;
                }
                return result;
            }

            SwapUnitResult preconditionResult = CheckPreconditionsForSwap(proxy, oldUnit, newUnit);
            if (!preconditionResult.IsSuccessful)
            {
                return preconditionResult;
            }

            //if destination unit is already configured, avoid to swap unit device and give an error message
            if (newUnit.Doors.Count > 0 || newUnit.Areas.Count > 0 || newUnit.Zones.Count > 0 || newUnit.Elevators.Count > 0 )
            {
                m_logger.TraceInformation("Destination unit is already configured");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(9863)),
                    false);
            }

            IDeviceExtensionDescriptor newDescriptor = DeviceExtensionManager.Instance.GetDescriptor(
                newUnit.ExtensionType,
                newUnit.SpecificExtensionXml);
            IDeviceExtensionDescriptor oldDescriptor = DeviceExtensionManager.Instance.GetDescriptor(
                oldUnit.ExtensionType,
                oldUnit.SpecificExtensionXml);

            if (newDescriptor == null || oldDescriptor == null)
            {
                m_logger.TraceDebug("Unable to get descriptors");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(1745)),
                    false);
            }
            var isCrossswapmodule = false;
            //Allow a V1000 to be swapped to an EH400. In this case there is one extra device.
            if (oldDescriptor.ExtensionSubType != newDescriptor.ExtensionSubType)
            {
                if (oldDescriptor.ExtensionType == (byte)MiscAttributes.ExtensionTypes.WiegandExtension &&
                    newDescriptor.ExtensionType == (byte)MiscAttributes.ExtensionTypes.WiegandExtension &&
                    oldDescriptor.ExtensionSubType == (byte)MiscAttributes.WiegandExtensionSubType.V1000 &&
                    newDescriptor.ExtensionSubType == (byte)MiscAttributes.WiegandExtensionSubType.EH400 &&
                    ( newUnit.Devices.Count - oldUnit.Devices.Count == 1))
                {
                    isCrossswapmodule = true;
                }

                if (!isCrossswapmodule){

                    if (oldDescriptor.ExtensionType != (byte)MiscAttributes.ExtensionTypes.SMCExtension ||
                        newDescriptor.ExtensionType != (byte)MiscAttributes.ExtensionTypes.SMCExtension)
                    {
                        m_logger.TraceInformation("Unit type mismatch");
                        return new SwapUnitResult(
                            false,
                            string.Format(TLanguage.GetString(888), TLanguage.GetString(2629)),
                            false);
                    }
                }
            }

            try
            {
                // There are two sets of devices because on the new unit, there are devices of
                // which we can't change settings so those should be ignored when looking for
                // a device on the old unit.
                List<Guid> newDevices = newUnit.Devices;
                List<Guid> oldDevices = oldUnit.Devices;

                // Create a sorted list of the devices, so we can compare them based on their
                // settings.
                SortedList<string, Guid> sortedNewDevices = GetSortedNontransferableDevices(
                    proxy,
                    newDescriptor,
                    newDevices);

                SortedList<string, Guid> sortedOldDevices = GetSortedNontransferableDevices(
                    proxy,
                    oldDescriptor,
                    oldDevices);

                // A cross swap skips the count check, because the EH400 has one extra device.
                if (!isCrossswapmodule && sortedNewDevices.Count != sortedOldDevices.Count)
                {
                    // We can't match the amount of devices, unit swap not possible.
                    m_logger.TraceInformation("Number of devices don't match for each unit: {0} and {1}", newUnit.Devices.Count, oldUnit.Devices.Count);

                    return new SwapUnitResult(
                        false,
                        string.Format(TLanguage.GetString(888), TLanguage.GetString(2100)),
                        false);
                }

                // Devices must line up one to one by UniqueID once both lists are sorted. The
                // cross swap bypasses this check.
                if (isCrossswapmodule || VerifyDeviceMatching(sortedNewDevices, sortedOldDevices))
                {
                    // Preloads all the entities to reduce calls to the DS
                    PreFetchEntities(proxy, sourceUnitGuid, destinationUnitGuid, newDevices, oldDevices);

                    // The lookup uses the new unit's extension type, which earlier checks have
                    // already tied to the old unit's type.
                    IAccessControlUnitSwapper swapper = UnitSwappers.GetUnitSwapper(
                        newUnit.ExtensionType,
                        oldDescriptor.ExtensionSubType,
                        newDescriptor.ExtensionSubType);

                    if (swapper == null)
                    {
                        m_logger.TraceInformation("Extension is not supported");
                        return new SwapUnitResult(
                            false,
                            string.Format(TLanguage.GetString(888), TLanguage.GetString(2101)),
                            false);
                    }
                    // The swapper only changes cached entities. Nothing is written until UpdateDS
                    // below.
                    swapper.SwapUnit(proxy, oldUnit, newUnit);
                    
                }
                else
                {
                    // We can't match the amount of devices, unit swap not possible.
                    m_logger.TraceInformation("Number of devices don't match for each unit");

                    return new SwapUnitResult(
                        false,
                        string.Format(TLanguage.GetString(888), TLanguage.GetString(2100)),
                        false);
                }

            }
            catch (Exception e)
            {
                // Pending in-memory changes are discarded, so a half-done swap is never committed.
                proxy.EntityManager.Rollback();
                m_logger.TraceError(e);
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(1745)),
                    false);
            }

            SystemError systemError;
            // All changes are committed in one call. If it fails, they are rolled back so neither
            // unit is left partly swapped.
            if (!proxy.EntityManager.UpdateDS(out systemError))
            {
                proxy.EntityManager.Rollback();

                m_logger.TraceError("UpdateDS failed with: {0}", systemError == null ? string.Empty : systemError.ToString());

                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(1745)),
                    false);
            }

            m_logger.TraceDebug("Swap operation completed successfully");
            return new SwapUnitResult(true, TLanguage.GetString(522), false);
            #endregion

        }


        /// <summary>
        /// Swaps the unit vert x to SMC.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="sourceUnit">The source unit.</param>
        /// <param name="destinationUnit">The destination unit.</param>
        /// <returns></returns>
        private SwapUnitResult SwapUnitVertXToSMC(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            if (sourceUnit == null || destinationUnit == null)
            {
                m_logger.TraceDebug("Unable to get access control unit");
                return new SwapUnitResult(
                    false,
                    TLanguage.GetString(888),
                    false);
            }

            var result = CheckPreconditionsForSwap(proxy, sourceUnit, destinationUnit);
            if (!result.IsSuccessful)
            {
                return result;
            }

            IDeviceExtensionDescriptor newDescriptor = DeviceExtensionManager.Instance.GetDescriptor(
                destinationUnit.ExtensionType,
                destinationUnit.SpecificExtensionXml);

            IDeviceExtensionDescriptor oldDescriptor = DeviceExtensionManager.Instance.GetDescriptor(
                sourceUnit.ExtensionType,
                sourceUnit.SpecificExtensionXml);

            if (newDescriptor == null || oldDescriptor == null)
            {
                m_logger.TraceDebug("Unable to get descriptors");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(1745)),
                    false);
            }

            // Only a V1000 may be the source of a VertX to SMC swap.
            if (oldDescriptor.ExtensionSubType != (byte)MiscAttributes.ACExtensionSubType.V1000)
            {
                m_logger.TraceInformation("Invalid unit type, the source unit must be a V1000 when doing a VertX to SMC swap");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(2101)),
                    false);
            }

            // The swap state is kept on the instance so that GetAdvancedPropertiesUserControl and
            // CompleteSwap can use it later.
            m_vertXtoSMCSwap = new VertXToSMCSwap();

            if (!m_vertXtoSMCSwap.SetUnitsInformation(sourceUnit, destinationUnit, proxy))
            {
                m_logger.TraceDebug("Incompatible configuration");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(9864)),
                    false);
            }

            return new SwapUnitResult(
                true,
                TLanguage.GetString(522),
                false);
        }

        /// <summary>
        /// Checks the preconditions.
        /// </summary>
        /// <param name="proxy">The proxy.</param>
        /// <param name="sourceUnit">The source unit.</param>
        /// <param name="destinationUnit">The destination unit.</param>
        /// <returns></returns>
        private SwapUnitResult CheckPreconditionsForSwap(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            if (destinationUnit == null || sourceUnit == null)
            {
                m_logger.TraceInformation("Unable to get the Access control unit");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(1745)),
                    false);
            }

            // Both units must belong to the same master role, or the swapped identities would
            // cross roles.
            if (destinationUnit.Owners.MasterRole != sourceUnit.Owners.MasterRole)//check that both owners are the same
            {
                m_logger.TraceInformation("MasterRole of each unit is not the same");
                return new SwapUnitResult(
                    false,
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(2619)),
                    false);
            }

            IBORole accessManagerProxy = proxy.EntityManager.GetEntity<IBORole>(destinationUnit.Owners.MasterRole);
            // The owning role must be disabled during the swap. If the role cannot be found, the
            // swap goes ahead.
            if (accessManagerProxy != null && accessManagerProxy.Disabled == false)
            {
                m_logger.TraceInformation("Access manager should not be active while doing a unit swap");
                return new SwapUnitResult(
                    false,
                    
                    string.Format(TLanguage.GetString(888), TLanguage.GetString(2618)),
                    false);
            }

            return (new SwapUnitResult(
                    true,
                    TLanguage.GetString(522),
                    false));
        }

        /// <summary>
        /// Determines whether this instance is vert X to SMC swap.
        /// </summary>
        /// <returns></returns>
        private bool IsVertXToSMCSwap(IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit)
        {
            if (sourceUnit == null || destinationUnit == null)
            {
                m_logger.TraceDebug("Unable to get access control unit");
                return false;
            }

            //This is when we are trying to do the special swap from VertX to SMC
            if (destinationUnit.ExtensionType != sourceUnit.ExtensionType &&
                destinationUnit.ExtensionType == (byte)MiscAttributes.ExtensionTypes.SMCExtension &&
                //Means we are going from an VertX unit to an SMC unit
                sourceUnit.ExtensionType == (byte)MiscAttributes.ExtensionTypes.WiegandExtension)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is channel match].
        /// </summary>
        /// <returns></returns>
        private bool IsChannelMatch()
        {
            if (m_vertXtoSMCSwap == null)
            {
                return false;
            }

            return m_vertXtoSMCSwap.CheckMatchingChannel();
        }

        /// <summary>
        /// Checks if the lists have devices with the same order
        /// </summary>
        /// <param name="lstSortedNewDevices">Sorted new devices</param>
        /// <param name="lstSortedOldDevices">Oldsorted devices</param>
        /// <returns>True if match</returns>
        private static bool VerifyDeviceMatching(
            SortedList<string, Guid> lstSortedNewDevices,
            SortedList<string, Guid> lstSortedOldDevices)
        {
            bool deviceMatch = true;
            // When the counts differ, this returns true. Callers check the counts themselves
            // beforehand.
            if (lstSortedNewDevices.Count == lstSortedOldDevices.Count)
            {
                for (int i = 0; i < lstSortedNewDevices.Count; i++)
                {
                    // Keys are compared by position. Since both lists are sorted by UniqueID, all
                    // keys must be equal for the devices to match.
                    if (lstSortedNewDevices.Keys[i] != lstSortedOldDevices.Keys[i])
                    {
                        deviceMatch = false;
                        break;
                    }
                }
            }

            return deviceMatch;
        }

        /// <summary>
        /// Returns a sorted list of devices, in this case sorted by UniqueId
        /// This avoids the device of being well swapped in the swap unit process 
        /// because the unique ID of each of the device don't match
        /// </summary>
        /// <param name="proxy"></param>
        /// <param name="newDesc"></param>
        /// <param name="lstDevices"></param>
        /// <returns></returns>
        private static SortedList<string, Guid> GetSortedNontransferableDevices(IDatastoreProxy proxy, IDeviceExtensionDescriptor newDesc, ICollection<Guid> lstDevices)
        {
            var devices = new SortedList<string, Guid>(lstDevices.Count);

            foreach (Guid deviceId in lstDevices)
            {
                var boDevice = proxy.EntityManager.GetEntity<IBODevice>(deviceId);
                if (boDevice != null)
                {
                    Guid interfaceModuleGuid = boDevice.InterfaceModule;

                    IBOInterfaceModule interfaceModule = proxy.EntityManager.GetEntity<IBOInterfaceModule>(interfaceModuleGuid);

                    // Controller managed by Security Center
                    if (interfaceModule != null)
                    {
                        InterfaceModuleXml xml = InterfaceModuleXml.Deserialize(interfaceModule.XmlInfo);
                        // Devices whose interface module is owned by Security Center are left out
                        // of the matching.
                        if (xml != null && xml.SecurityCenterHasOwnership)
                        {
                            continue;
                        }
                    }

                    // Only readers, inputs and outputs are matched. Devices of other types are
                    // left out.
                    Type type = GetTypeOfDevice(boDevice);
                    if (type != null)
                    {
                        IDevice device = newDesc.BuildDeviceFromXml(
                            boDevice.XmlData,
                            type);
                        // SortedList.Add throws on a duplicate UniqueID. SwapUnit catches that and
                        // turns it into a failed swap with rollback.
                        devices.Add(device.UniqueID, deviceId);
                    }
                }
            }

            return devices;
        }

        /// <summary>
        /// Returns the type of the device.
        /// </summary>
        /// <param name="boDevice">Device's business object</param>
        /// <returns>Device's type</returns>
        private static Type GetTypeOfDevice(IBODevice boDevice)
        {
            Type type = null;
            switch (boDevice.DeviceType)
            {
                case DeviceType.Reader:
                {
                    type = typeof (IReader);
                    break;
                }
                case DeviceType.Input:
                {
                    type = typeof (IInput);
                    break;

                }
                case DeviceType.Output:
                {
                    type = typeof (IOutput);
                    break;
                }
            }
            return type;
        }

        /// <summary>
        /// Preload the entities in the proper cache for the swap-unit operation to succeed.
        /// </summary>
        /// <param name="proxy">Datastore proxy</param>
        /// <param name="newUnit">New unit guid</param>
        /// <param name="oldUnit">Guid of the unit used to get the setting of the new one</param>
        /// <param name="lstNewDevices">List of guid of the new unit's devices</param>
        /// <param name="lstOldDevices">List of guid of the old unit's devices</param>
        private static void PreFetchEntities(
            IDatastoreProxy proxy,
            Guid newUnit,
            Guid oldUnit,
            IEnumerable<Guid> lstNewDevices,
            IEnumerable<Guid> lstOldDevices)
        {
            // The capacity covers both unit GUIDs plus every device from each unit.
            List<Guid> lstEntityGuids = new List<Guid>(2 + lstNewDevices.Count() + lstOldDevices.Count()) { newUnit, oldUnit };

            lstEntityGuids.AddRange(lstOldDevices);
            lstEntityGuids.AddRange(lstNewDevices);

            PrefetchHelper.PrefetchEntitiesStandard(
                proxy,
                lstEntityGuids,
            ValidFlags.PrimaryProperties | ValidFlags.ModificationInfo);
        }
        
        #endregion
    }
}
