/*
 * Connects a camera driver to the ONVIF driver base. SamsungUnitDriver loads unit capabilities
 * from an XML file, creates SamsungUnit instances and adjusts configuration keys.
 * SamsungUnitDriverInfo exposes the driver and discovery COM adapter GUIDs through COM.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using ONVIFUnitDriver;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SamsungUnitDriver
{
    public class SamsungUnitDriver : OnvifUnitDriver
    {
        public SamsungUnitDriver(String xmlPath = null)
        {
            // The path defaults to SamsungUnitConfiguration.xml beside the driver assembly.
            // Clearing first leaves only entries loaded from this file.
            xmlPath = xmlPath ?? System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SamsungUnitConfiguration.xml");
            this.m_UnitCapabilitiesConfiguration.Clear();
            LoadUnitsConfiguration(xmlPath);
        }

        public const string UnitDriverName = "Hanwha/Samsung";
       
        public override string DriverName
        {
            get { return UnitDriverName; } 
        }

        protected override AbstractUnit CreateUnit(UnitDriverCommon.ConnectParams connectParams, object optionnal)
        {
            // The event manager is initialized with the archiver's IPv4 address before each unit
            // is built, and the last two SamsungUnit arguments are passed as null.
            InitializeEventManager(connectParams.ArchiverIPv4); 

            return new SamsungUnit(connectParams, m_comAdapter, m_dispatcherQueue, null, null);
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 70;
        }

        protected override string GenerateConfigurationKey(string manufacturerName, string modelName)
        {
            // Replaces this driver's display name with the plain manufacturer string, so a unit
            // reporting UnitDriverName builds the same key as one reporting the shorter name.
            if (manufacturerName == UnitDriverName)
                manufacturerName = "Samsung";
            return base.GenerateConfigurationKey(manufacturerName, modelName);
        }
    }



    [ComVisible(true),
    Guid("3f98ef48-dad0-4861-b6ea-4d09e878f3fa"),
    ClassInterface(ClassInterfaceType.None),
    ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverInfo))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class SamsungUnitDriverInfo : AbstractUnitDriverInfo
    {
        public SamsungUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{AD4D9778-E63A-48C8-970F-A46E04764B2F}");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // Format "B" gives the GUID as 32 hex digits with hyphens, enclosed in braces.
            discoveryGuid = typeof(SamsungDiscoveryComAdapter).GUID.ToString("B");
        }


        public override void GetDriverGuid(out string driverGuid)
        {
            driverGuid = typeof(SamsungUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }
    }
}
