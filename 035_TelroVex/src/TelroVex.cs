/*
 * Creates DrasaNo units and connects to them by first fetching a unit's network settings as an XML
 * object, then deriving the unit GUID from the MAC address in those settings and handing it to the
 * base driver. Connect runs as a CCR iterator: the request step fills an internal response, and
 * ProcessConnectResponse reads it in the next step. Incoming HTTP events are routed to the
 * matching unit by GUID. A companion class exposes the driver identity over COM.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using System.Runtime.InteropServices;
using System.Reflection;

namespace TelroVex
{
   /// <summary>
   /// Driver for DrasaNo units; it identifies each unit by the MAC address read from its network
   /// settings and receives its events through this object.
   /// </summary>
   public class CTelroVex : AbstractUnitDriver, IEventCallBack
   {
      private readonly DrasaNoDriverConfiguration m_driverConfig;
      public const string UnitDriverName = "DrasaNo";
      private readonly DrasaNoHttpPageRetriever m_retriever = new DrasaNoHttpPageRetriever();
      private readonly DrasaNoXmlPageRetriever m_XmlRetriever = new DrasaNoXmlPageRetriever();

      public CTelroVex()
      {
         // Both configuration files are read from the driver assembly's folder; the driver
         // configuration lands in a readonly field and is later passed to every unit built in
         // CreateUnit.
         LoadDriverConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "Generic01DriverConfiguration.xml"), out m_driverConfig);
         LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "Generic01UnitConfiguration.xml"));
      }

      protected override string GetSpecificDriverAssemblyPath()
      {
         return GetCallingAssemblyPath();
      }

      protected override uint GetDriverGuidDisambiguator()
      {
         return 0x00000004;
      }

      public override string DriverName
      {
         get
         {
            return UnitDriverName;
         }
      }

      protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
      {
         // Each unit creation registers this driver with the shared event server under
         // "mangoevents", so events reach OnInternalEvent.
         EventHttpServer.Instance.AddEventHandler("mangoevents", this);
         return new DrasaNoUnit(connectParams, m_comAdapter, m_dispatcherQueue, m_driverConfig);
      }

      public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
      {               
         // Holds the deserialized settings object, kept apart from responseMsg, which carries the
         // outcome back to the caller.
         var internalResponseMsg = new DrasaNoXmlResponseMsg();

         // The delegate builds a request for the NetworkSettings object using the caller's
         // connection parameters.
         yield return new SafeIterativeTask(
            ()=>m_XmlRetriever.SendRequestMsg(responseMsg, internalResponseMsg, delegate(out RequestMsg msg)
                                                      {
                                                         msg = new DrasaNoXmlRequestMsg(connectParams,MangoXmlObjectType.NetworkSettings);                                                         
                                                      } )
                                                      
            );
         
         // Runs only after the first task finishes, so internalResponseMsg has been filled by
         // then.
         yield return new SafeIterativeTask(
            ()=>ProcessConnectResponse(unitGuid, connectParams, responseMsg, internalResponseMsg));

      }

      private IEnumerator<ITask> ProcessConnectResponse(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg, HttpResponseMsg internalResponseMsg)
      {
         Guid generatedGuid = Guid.Empty;
         Exception exception = null;
         try
         {
            // Both casts use "as", so a wrong response type gives null and the MAC lookup throws;
            // the catch below turns that into a connect error.
            var settings = (internalResponseMsg as DrasaNoXmlResponseMsg).DeserializedObj as NetworkSettings;
            generatedGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(settings.MAC_Address.value);
         }
         catch (Exception ex)
         {
            exception = ex;
         }

         // The exception is captured and handled here because C# does not allow yield return
         // inside a try block that has a catch clause.
         if (null != exception)
         {
            yield return new SafeIterativeTask(
               () => HandleConnectException(exception, responseMsg));
         }
         else if(responseMsg.IsOk())
         {
            // Without an exception but with a failed responseMsg, nothing further is yielded and
            // responseMsg is left as it is.
            yield return new SafeIterativeTask(
               () => base.ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, null));

         }
      }

      public void OnInternalEvent(Guid unitGuid, string eventString, HttpListenerRequest eventRequest)
      {            
         // The direct cast throws if the unit is of another type; a null result is simply skipped.
         var unit = (DrasaNoUnit) GetUnit(unitGuid);
         if (null != unit)
         {
            unit.ProcessEvent(eventString);
         }
      }

      public void OnInternalError(Guid unitGuid, ResponseParams responseParams)
      {
         m_comAdapter.SendBackError(unitGuid, responseParams);
      }
   }


   [Guid("677b47e5-ec6f-40b2-92db-028cd5003b9f")]
   [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof (IUnitDriverInfo))]
   [ComVisible(true)]
   public class CTelroVexInfo : AbstractUnitDriverInfo
   {
      public CTelroVexInfo()
      {
         m_driverIdGuid = new Guid("{B2985D72-7561-4017-8CE9-6523DC6FEEE4}");
      }
      public override void GetDriverInfo(out string driverName, out string version, out string path)
      {
         InternalGetDriverInfo(out driverName, out version, out path);
      }

      public override void GetDriverGuid(out string driverGuid)
      {
         // Reports the GUID of the COM adapter type in braces format, not the m_driverIdGuid set
         // in the constructor.
         driverGuid = typeof(TelroVexComAdapter).GUID.ToString("B");
      }

      public override void GetDriverDiscoveryGuid(out string discoveryGuid)
      {
         // No discovery GUID is reported for this driver.
         discoveryGuid = null;
      }
   }
}
