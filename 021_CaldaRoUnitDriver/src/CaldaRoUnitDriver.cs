/*
 * Plugs a unit driver for CaldaRo units into the shared driver framework and exposes it through
 * COM. The driver reads its unit configuration from an XML file in its assembly's folder when
 * constructed. It creates CaldaRoUnit objects on connect and answers capability queries from each
 * unit's own caps. Connect and GetCapabilities are CCR iterators that yield steps and then check
 * what those steps wrote into responseMsg. The COM adapter builds the driver and initialises it,
 * and the info class reports the driver's name, version, path and the adapter's COM GUID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml.Serialization;

using Microsoft.Ccr.Core;

using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace CaldaRoUnitDriver
{
    #region CCaldaRoUnitDriver

    public class CCaldaRoUnitDriver : AbstractUnitDriver
    {
        public const string UnitDriverName = @"CaldaRo";

        public CCaldaRoUnitDriver()
        {
            // This runs inside the adapter's base-constructor argument, so the configuration is
            // loaded before the adapter calls Init.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), @"CaldaRoUnitConfiguration.xml"));
            
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // Connect passes this value to the GUID helper together with the unit's address and
            // port.
            return 0x001e;
        }

        public override bool DriverCreatesCaps => false;

        #region "AbstractUnitDriver implementation"

        public override string DriverName => UnitDriverName;

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            return new CaldaRoUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // The unit's GUID comes from its IPv4 address and control port, not from the unitGuid
            // passed in. ProcessConnectResponse receives both.
            Guid newUnitGuid = CommonGuidHelpers.GenerateGuidFromIpAddrAndPort(GetDriverGuidDisambiguator(), connectParams.IPv4Obj, connectParams.ControlPort);

            yield return new SafeIterativeTask(() => ProcessConnectResponse(unitGuid, connectParams, responseMsg, newUnitGuid, connectParams.ModelName, null));

            // The unit is looked up only after the connect step reports success. A missing unit
            // ends the iterator without calling the unit's own Connect.
            if (responseMsg.IsOk())
            {
                var unit = (CaldaRoUnit)GetUnit(newUnitGuid);
                if (unit != null)
                {
                    yield return new SafeIterativeTask(() => unit.Connect(responseMsg));
                }
            }
        }

        public override IEnumerator<ITask> GetCapabilities(Guid unitGuid, ResponseMsg responseMsg)
        {
            var capsResponse = (OnGetCapabilitiesParams) responseMsg.ResponseParams;
            // Success needs a map entry that is non-null and is a CaldaRoUnit. Anything else,
            // including another unit type, is reported as entity not found, with caps set to null.
            if (m_unitMap.TryGetValue(unitGuid, out AbstractUnit node) && node != null && node is CaldaRoUnit)
            {
                var unit = node as CaldaRoUnit;

                // The base step runs first, so the unit's caps and the OK status written
                // afterwards are the values left in the response.
                yield return new SafeIterativeTask(() => base.GetCapabilities(unitGuid, responseMsg));

                capsResponse.UnitCaps = unit.Caps;

                capsResponse.StatusCode = StatusCode.OK;
            }
            else
            {
                capsResponse.UnitCaps = null;
                responseMsg.SetErrorEntityNotFound(unitGuid);

                yield break;
            }
        }

        #endregion
    }

    #endregion

    #region CaldaRoUnitDriverComAdapter

    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    [ClassInterface(ClassInterfaceType.None), Guid("d89ba137-9507-4a14-8a94-144bf7faa1fe")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    public class CaldaRoUnitDriverComAdapter : UnitDriverComAdapter
    {
        public CaldaRoUnitDriverComAdapter() : base(new CCaldaRoUnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
    #endregion

    #region CCaldaRoUnitDriverInfo

    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    [ClassInterface(ClassInterfaceType.None), Guid("a9063575-f6b4-4dda-a01c-71c0f0aa4cfd")]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    public class CCaldaRoUnitDriverInfo : AbstractUnitDriverInfo
    {
        public CCaldaRoUnitDriverInfo()
        {
            m_driverIdGuid = new Guid("{CF6D2545-81D4-4F17-80BB-04F54DF43321}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // The "B" format gives the GUID in braces, so callers get the COM class GUID of the
            // adapter.
            driverGuid = typeof(CaldaRoUnitDriverComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string discoveryGuid)
        {
            // Null is returned as the discovery GUID.
            discoveryGuid = null;
        }
    }
    #endregion

}
