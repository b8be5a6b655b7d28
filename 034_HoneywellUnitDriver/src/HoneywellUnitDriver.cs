/*
 * Implements the Honeywell unit driver on top of AbstractUnitDriver. The constructor creates a
 * buffer pool and loads the unit configuration from an XML file beside the assembly. Connect opens
 * a message channel, requests the device settings, derives the unit GUID from the MAC address and
 * passes it to the base ProcessConnectResponse. CreateUnit builds HoneywellUnit objects that use
 * the same pool. HoneywellUnitDriverInfo is a COM-visible class that reports the driver's name,
 * version, path and GUID.
 */
using System;
using System.Collections.Generic;
using UnitDriverBase;
using Microsoft.Ccr.Core;
using UnitDriverCommon;
using HoneywellUnitDriver.HoneywellProtocol;
using HoneywellUnitDriver.HoneywellProtocol.Messages;
using System.Reflection;
using System.Linq;
using System.Runtime.InteropServices;
using UnitDriversInterfaces;
using Lantedor.Memory;
using Cameras.Common;


namespace HoneywellUnitDriver
{
    #region HoneywellUnitDriver

    public class HoneywellUnitDriver : AbstractUnitDriver
    {
        /// <summary>
        /// A single pool is made in the constructor and shared by every channel opened in Connect
        /// and every unit built in CreateUnit.
        /// </summary>
        private IBufferPool m_bufferPool;

        public HoneywellUnitDriver() : base()
        {
            m_bufferPool = new MemoryBufferPool("HoneywellUnitDriver");

            string assemblyPath = GetSpecificDriverAssemblyPath();
            // The configuration file is looked for in the directory returned by
            // GetSpecificDriverAssemblyPath, which is the calling assembly's path.
            LoadUnitsConfiguration(System.IO.Path.Combine(assemblyPath, "HoneywellUnitConfiguration.xml"));
        }

        protected override String GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // WARNING: Each driver must return a different disambiguator for generating different GUIDs
            return 150;
        }


        public override string DriverName
        {
            get
            {
                return UnitDriverName;
            }
        }

        public override bool DriverCreatesCaps
        {
            get
            {
                return false;
            }
        }

        public const string UnitDriverName = "Honeywell";

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // The optionnal argument is ignored; the unit receives the base class's COM adapter
            // and dispatcher queue along with the shared pool.
            return new HoneywellUnit(connectParams, m_comAdapter, m_dispatcherQueue, m_bufferPool);
        }


        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // This stays Guid.Empty unless valid device settings arrive.
            Guid generatedGuid = Guid.Empty;

            HoneywellMessageChannel channel = new HoneywellMessageChannel(connectParams, m_bufferPool);
            DeviceSettings deviceSettings = null;

            // Get device settings and compute the GUID from the MAC address
            yield return new SafeIterativeTask(delegate
            {
                // The callback only stores the settings in the local; they are read after this
                // yield completes.
                return channel.SendMessage<DeviceSettings>(responseMsg, delegate(DeviceSettings returnedDeviceSettings) { deviceSettings = returnedDeviceSettings; });
            });
            // If the request fails or returns no settings, the iterator simply ends and
            // ProcessConnectResponse is never called.
            if (responseMsg.IsOk() && deviceSettings != null)
            {
                // The same MAC address always gives the same GUID, and the driver's disambiguator
                // of 150 keeps it apart from other drivers' GUIDs for that MAC.
                generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(), deviceSettings.MACAddress);
                DebugTrace.Info(DriverName, generatedGuid, "New unit - MAC address: ", deviceSettings.MACAddress);
                DebugTrace.Info(DriverName, generatedGuid, "New unit - Guid: ", generatedGuid.ToString());

                yield return new SafeIterativeTask(delegate
                {
                    return ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, null);
                });
            }
        }
    }

    #endregion

    #region HoneywellUnitDriverInfo

    [ComVisible(true), Guid("fb2ef7ee-e99a-4fe5-bbc5-e1c16eaafe8e"), ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof(IUnitDriverInfo)), Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
    public class HoneywellUnitDriverInfo : AbstractUnitDriverInfo
    {
        public HoneywellUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{3CFE15F5-1D79-4B24-8457-EFE019BF3F5C}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            base.InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The GUID is read from the HoneywellUnitDriverComAdapter type in braced "B" format,
            // not from m_driverIdGuid.
            driverGuid = typeof(HoneywellUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            // A null GUID means this driver offers no discovery.
            driverGuid = null;
        }

    }

    #endregion HoneywellUnitDriverInfo
}
