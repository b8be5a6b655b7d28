/*
 * Defines the ATEME unit driver and its COM entry points. WeltaTec loads the unit configuration
 * XML from its own assembly folder when constructed. Connect opens an AtemeCommunicationClient and
 * reads the unit's MAC address, then derives the unit Guid from that MAC. It then passes the
 * still-open client to ProcessConnectResponse, and CreateUnit later expects that same client as
 * its optional argument. WeltaTecComAdapter wraps a new driver and initialises it with itself as
 * callback target. CWeltaTecInfo reports the driver identity and the adapter's COM Guid.
 */
using System;
using System.Collections.Generic;
using WeltaTec;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using Microsoft.Ccr.Core;
using System.Runtime.InteropServices;
using System.Reflection;

namespace WeltaTec
{
    public class WeltaTec : AbstractUnitDriver
    {
        public override string DriverName
        {
            get { return UnitDriverName; }
        }
        
        public WeltaTec()
        {
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), XmlFileName));
        }

        public const string UnitDriverName = "ATEME";

        const string XmlFileName = "AtemeUnitConfiguration.xml";

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // Combined with the MAC address in GenerateGuidFromMacAddr, so this driver derives
            // unit Guids with its own value.
            return 40;
        }

        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            ResponseParams response = responseMsg.ResponseParams;

            // A new client per Connect; on success it is handed to the unit, which stops and
            // disposes it.
            AtemeCommunicationClient communicationHandler = new AtemeCommunicationClient(m_dispatcherQueue, connectParams.IPv4Obj);

            yield return new SafeIterativeTask(() =>
            {
                return communicationHandler.StartConnection(responseMsg);
            });

            // The MAC is queried even if StartConnection set an error; an empty reply ends Connect
            // with UnitError.
            string macAddress = string.Empty;
            yield return new SafeIterativeTask(() =>
            {
                return communicationHandler.GetMac((string received) =>
                {
                    macAddress = received;
                });
            });

            if (!string.IsNullOrEmpty(macAddress))
            {
                Guid generatedGuid = Guid.Empty;
                // The exception is captured and handled after the try, because C# forbids yield
                // return inside a try block that has a catch clause.
                Exception exception = null;
                try
                {
                    generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(GetDriverGuidDisambiguator(), macAddress);
                }
                catch (Exception e)
                {
                    exception = e;
                }
                if (exception != null)
                {
                    yield return new SafeIterativeTask(() =>
                    {
                        return HandleConnectException(exception, responseMsg);
                    });
                }
                else if (responseMsg.IsOk())
                {
                    yield return new SafeIterativeTask(() =>
                    {
                        // create unit 
                        return ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, communicationHandler);
                    });
                }
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Could not get the MAC address from the ATEME unit");
            }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optional)
        {
            // The optional argument must be the AtemeCommunicationClient from Connect; any other
            // type makes the cast throw InvalidCastException.
            return new AtemeUnit(connectParams, m_comAdapter, m_dispatcherQueue, (AtemeCommunicationClient)optional);
        }
    }
    
    [Guid("b90d3c22-97ef-400d-9718-6bb25932b12c")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class WeltaTecComAdapter : UnitDriverComAdapter
    {
        public WeltaTecComAdapter() 
            : base(new WeltaTec())
        {
            // Initialises the wrapped driver with this adapter and the adapter's dispatcher queue.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }

    [Guid("fa958c2c-0ec2-446f-a136-8db0f245f342")]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CWeltaTecInfo : AbstractUnitDriverInfo
    {
        public CWeltaTecInfo()
        {
            m_driverIdGuid = new Guid("{F47A715C-EDFC-4326-A0B2-D96B351D7AEB}");
        }

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Format "B" yields the Guid wrapped in braces.
            driverGuid = typeof(WeltaTecComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            driverGuid = null;
        }
    }
}
