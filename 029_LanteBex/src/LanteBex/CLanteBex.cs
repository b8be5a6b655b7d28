#region Using directives

using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;

using Microsoft.Ccr.Core;

using UnitDriverBase;
using UnitDriverCommon;

using UnitDriversInterfaces;

using LanteBex.Communication;
using System.Configuration;

#endregion

namespace LanteBex
{
   /// <summary>
   /// User driver for Syravex Nextiva
   /// </summary>
   public class CLanteBex : AbstractUnitDriver
   {
        /// <summary>
        /// Loaded once in the constructor and passed to LoadBinding on every Connect, so changes to
        /// the configuration file take effect only when a new driver instance is created.
        /// </summary>
        readonly SyravexNextivaDriverConfiguration m_driverConfig;

        /// <summary>
        /// Debug name of this unit driver.
        /// Typically, this variable is set to
        /// the driver name.
        /// </summary>
        public const string DebugName = "SyravexNextiva";
        
        /// <summary>
        /// One client is shared by every unit of this driver. When the unit map empties, its
        /// binding and URI are reset, so the next Connect has to run InitClient, LoadBinding and
        /// logon again.
        /// </summary>
        NextivaClientAsync m_nextivaClient = new NextivaClientAsync();
        /// <summary>
        /// Serializes RefreshCameraInfo so that concurrent connects don't each fetch the full
        /// camera list.
        /// </summary>
        ILockPort m_lockingPortRefreshList = CcrLock.BuildLockPort();
        Interleave m_myRefreshListInterleave = new Interleave();
        /// <summary>
        /// The key is the guid built from the camera info with the driver disambiguator. Discovery
        /// reports the same guid, so the unitGuid passed to Connect can be looked up here.
        /// </summary>
        ThreadSafeDictionary<Guid, NextivaWS.CameraBasicInfo> m_CameraInfoDict = new ThreadSafeDictionary<Guid, NextivaWS.CameraBasicInfo>();
        /// <summary>
        /// MinValue ensures the 5-second throttle never holds back the first refresh.
        /// </summary>
        DateTime m_LastCameraInfoDictRefreshTime = DateTime.MinValue;

       /// <summary>
       /// Constructor
       /// </summary>
       public CLanteBex() : base()
      {
         // Load configuration file
         LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SyravexNextivaUnitConfiguration.xml"));
         LoadDriverConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SyravexNextivaDriverConfiguration.xml"), out m_driverConfig);

         //we're dealing with webservices; as a consequence, we change
         //the maximum number of concurrent connection to a single destination.
         if (12 > ServicePointManager.DefaultConnectionLimit)
         {
             // The limit is only ever raised, never lowered. ServicePointManager is process-wide,
             // so this applies to every HTTP destination in the process, not just this server.
             ServicePointManager.DefaultConnectionLimit = 12;
         }
      }

       /// <summary>
       /// This function is called when constructing the object. Based on whether we instantiating
       /// as a driver or a discovery, this function must return the correct directory where to find
       /// the configuration files used by this object.
       /// </summary>
       /// <value>A string, see description above.</value>
       protected override string GetSpecificDriverAssemblyPath()
       {
           return GetCallingAssemblyPath();
       }

       /// <summary>
       /// This function is called when constructing the object. It must return a uint.
       /// This uint is used to help disambiguate the guid, especially for USC which seems
       /// to go across most if not all of L20.
       /// </summary>
       /// <returns></returns>
       protected override uint GetDriverGuidDisambiguator()
       {
           // Must stay equal to the 18 passed in discovery. Otherwise the guids discovery reports
           // will not match the keys in m_CameraInfoDict.
           return 18;
       }

       /// <summary>
       /// Obtain driver's name.
       /// </summary>
       /// <value>Driver's name</value>
       public override string DriverName
      {
          get { return DebugName; }
      }

       /// <summary>
       /// Indicate whether the driver creates capability objects internally,
       /// or if they are created extenally.
       /// </summary>
      public override bool DriverCreatesCaps
      {
         get {return false;}
      }

       protected override AbstractUnit CreateUnit(ConnectParams connectParams, Object optionnal)
       {
           // The optional object is cast with as, so anything other than a CameraStatus reaches
           // the unit as null.
           return new SyravexNextivaUnit(connectParams, m_comAdapter, m_dispatcherQueue, m_nextivaClient, optionnal as NextivaWS.CameraStatus);
       }


       /// <summary>
       /// Method called to connect to a Nextiva system or device
       /// </summary>
       /// <param name="unitGuid">Unique guid associated with the physical device to connect to. Pass in Guid.Empty if unknown.</param>
       /// <param name="connectParams">Contains information needed to connect to the device (i.e. a Url, login and password, etc.)</param>
       /// <param name="responseMsg">Contains the response to this command, including status, error info, and possibly an
       /// object reference.</param>
       /// <returns></returns>
       public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
       {
           ResponseParams responseParams = responseMsg.ResponseParams;

           // Each later step runs only while the status is still OK. The first failure skips the
           // remaining steps and falls through to the exception check at the end.
           yield return new SafeIterativeTask(delegate() { return m_nextivaClient.InitClient(responseMsg, connectParams); });

           if (responseParams.StatusCode == StatusCode.OK)
           {
               yield return new SafeIterativeTask(delegate() { return m_nextivaClient.LoadBinding(responseMsg, System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "SyravexNextivaBindings"), m_driverConfig); });

           }

           if (responseParams.StatusCode == StatusCode.OK)
           {
               yield return new SafeIterativeTask(delegate() { return m_nextivaClient.ConnectAndLogonService(responseMsg, connectParams); });

           }

           // With Guid.Empty the driver only logs on to the server and connects no camera.
           if (responseParams.StatusCode == StatusCode.OK && Guid.Empty != unitGuid)
           {
               UpgradeAuthSchemeIfNeeded(AuthenticationScheme.Negotiate | AuthenticationScheme.Negotiate, connectParams, responseMsg);
               // The list may not be fetched if the last fetch was under 5 s ago. A guid not yet
               // cached then fails the lookup below and is reported as not found.
               yield return new SafeIterativeTask(delegate() { return RefreshCameraInfo(responseMsg, unitGuid); });

               NextivaWS.CameraBasicInfo cam;

               if (responseParams.StatusCode == StatusCode.OK && m_CameraInfoDict.TryGetValue(unitGuid, out cam))
               {
                   NextivaWS.CameraStatus status = null;
                   // If the callback never runs, status stays null and the camera is treated as
                   // offline.
                   yield return m_nextivaClient.GetCameraStatusCcr(responseMsg, cam,
                        delegate(NextivaWS.CameraStatus returnedStatus)
                        {
                            status = returnedStatus;
                        });
                   if ((null != status) && status.IsOnline)
                   {
                       DebugTrace.Info(DebugName, unitGuid,
                           "Connecting camera. Name: ",
                           cam.Name,
                           " Guid: ",
                           unitGuid.ToString(),
                           " Camera resource ID: ",
                           status.ResourceID);
                       yield return new SafeIterativeTask(delegate() { return ProcessConnectResponse(unitGuid, connectParams, responseMsg, unitGuid, "Nextiva", status); });
                   }
                   else
                   {
                       DebugTrace.Error(DebugName, Guid.Empty,
                                          "Nextiva determined that the unit is offline. Guid: ",
                                          unitGuid.ToString(),
                                          " Resource ID: ",
                                          cam.ResourceID);
                       responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Nextiva determined that the unit is offline.");
                   }

               }
               else
               {
                   DebugTrace.Error(DebugName, Guid.Empty,
                                    "The camera was not returned by Nextiva. Guid: ",
                                    unitGuid.ToString()
                     );
                   responseMsg.SetErrorEntityNotFound(unitGuid);
               }

           }
           // Check for fatal exception while connecting
           if (responseMsg.IsOk() == false && responseMsg.Exception != null)
           {
               // Runs only when the failure carries an exception. Plain error codes such as
               // offline or not found never reach the logout path in HandleConnectException.
               yield return new SafeIterativeTask(delegate() { return HandleConnectException(responseMsg.Exception, responseMsg); });
           }
       }

       /// <summary>
       /// Converts an authentication fault from the web service into NotAuthorized before the base
       /// handler sees it. If no unit remains afterwards, it logs out of the server.
       /// </summary>
       protected IEnumerator<ITask> HandleConnectException(Exception ex, ResponseMsg responseMsg)
       {
           System.ServiceModel.FaultException<global::NextivaWS.NextivaWSFault> nextivaWSFaultException = ex as System.ServiceModel.FaultException<global::NextivaWS.NextivaWSFault>;
           // Detail is read only after the type check succeeds; any other exception reaches the
           // base handler unchanged.
           if ((null != nextivaWSFaultException) && nextivaWSFaultException.Detail.FaultType == NextivaWS.NextivaWSFaultType.AuthenticationFailed)
           {
               ex = new UnitDriverBase.ResponseMsgException(UnitDriverCommon.StatusCode.Unauthorized, nextivaWSFaultException.Reason.ToString());
           }
           yield return new SafeIterativeTask(delegate() { return base.HandleConnectException(ex, responseMsg); });
           // If all the units from the server were disconnected, we can log off from the server

           if (0 >= m_unitMap.Count)
           {
               DebugTrace.Info(
                        DebugName, Guid.Empty,
                        "All units from the server are removed. We will logout from the server. Server: ",
                        m_nextivaClient.NextivaServiceUri);
               // After logout, the binding, URI and camera cache are reset so the next Connect
               // rebuilds the client and fetches a fresh list.
               yield return new SafeIterativeTask(delegate() { return m_nextivaClient.Logout(responseMsg); });

               m_nextivaClient.NextivaServiceBinding = null;
               m_nextivaClient.NextivaServiceUri = "";
               m_CameraInfoDict.Clear();
           }

       }
       /// <summary>
       /// Need to use a critical section or mutex: This will be called from every connect.
       /// </summary>
       /// <param name="responseMsg"></param>
       /// <param name="unitGuid"></param>
       /// <returns></returns>
       private IEnumerator<ITask> RefreshCameraInfo(ResponseMsg responseMsg, Guid unitGuid)
       {
           // The lock is held across the awaited GetCameraList call. A second caller waits, then
           // usually finds its guid already cached and makes no call.
           using (CcrLock ccrLock = new CcrLock(m_lockingPortRefreshList))
           {
               yield return ccrLock.Lock();

               
               // Fetches only on a cache miss more than 5 s after the last fetch. Example: after a
               // fetch at t=0 s, a miss at t=3 s returns without a call, while a miss at t=6 s
               // fetches again.
               if ((!m_CameraInfoDict.ContainsKey(unitGuid)) && (m_LastCameraInfoDictRefreshTime + TimeSpan.FromSeconds(5) < DateTime.UtcNow))
               {
                   // The time is stamped before the call, so a failed fetch also starts a new
                   // 5-second window.
                   m_LastCameraInfoDictRefreshTime = DateTime.UtcNow;
                   UnitDriverBase.DebugTrace.Info(
                       LanteBex.CLanteBex.DebugName, Guid.Empty,
                       "Getting cameraList. Server: ",
                       m_nextivaClient.NextivaServiceUri);
                   yield return m_nextivaClient.GetCameraList(responseMsg,
                       delegate(NextivaWS.CameraBasicInfo[] camerasReturned)
                       {
                           foreach (NextivaWS.CameraBasicInfo cam in camerasReturned)
                           {
                                // Entries are only added or overwritten here. A camera the server
                                // no longer returns stays cached until Disconnect or logout
                                // removes it.
                                m_CameraInfoDict[SyravexNextivaHelpers.GenerateGuidFromUnitInfo(cam, GetDriverGuidDisambiguator())] = cam;
                           }
                           UnitDriverBase.DebugTrace.Info(
                               LanteBex.CLanteBex.DebugName,
                               Guid.Empty,
                               "Getting cameraList Succeeded. Number of cameras returned: ",
                               camerasReturned.Length.ToString(), " Server: ", m_nextivaClient.NextivaServiceUri
                             );
                       });
                       // A failure is only traced; responseMsg keeps the error status for Connect
                       // to act on.
                       if (!responseMsg.IsOk())
                       {
                           UnitDriverBase.DebugTrace.Error(
                               LanteBex.CLanteBex.DebugName,
                               Guid.Empty,
                               "Getting cameraList Failed. Server: ",
                               m_nextivaClient.NextivaServiceUri,
                               " Error: ",
                               responseMsg.ResponseParams.StatusDetails
                            );
                       }
                   }
           }
       }

       /// <summary>
       /// Disconnect from a Nextiva unit.
       /// </summary>
       /// <param name="unitGuid">Unique guid associated with the device to disconnect from.</param>
       /// <param name="responseMsg">ResponseMsg used to tell the driver how to return back to the caller</param>
       /// <returns></returns>
       public override IEnumerator<ITask> Disconnect(Guid unitGuid, ResponseMsg responseMsg)
       {
           // The cache entry is removed and the base disconnect runs before the unit count is
           // checked.
           yield return new SafeIterativeTask(delegate() { return DisconnectBaseHelper(unitGuid, responseMsg); });

           if (0 >= m_unitMap.Count)
           {
               DebugTrace.Info(
                 DebugName, Guid.Empty,
                 "All units from the server are removed. We will logout from the server. Server: ",
                 m_nextivaClient.NextivaServiceUri);
               // This is the same logout-and-reset as in HandleConnectException, run once the last
               // unit is gone.
               yield return new SafeIterativeTask(delegate() { return m_nextivaClient.Logout(responseMsg); });

               m_nextivaClient.NextivaServiceBinding = null;
               m_nextivaClient.NextivaServiceUri = "";
               m_CameraInfoDict.Clear();
           }
       }

       private IEnumerator<ITask> DisconnectBaseHelper(Guid unitGuid, ResponseMsg responseMsg)
       {
           m_CameraInfoDict.Remove(unitGuid);
           return base.Disconnect(unitGuid, responseMsg);
       }


        public override IEnumerator<ITask> GetCapabilities(Guid unitGuid, ResponseMsg responseMsg)
        {
            OnGetCapabilitiesParams capsResponse = (OnGetCapabilitiesParams)responseMsg.ResponseParams;

            AbstractUnit abstractUnit;
            
            // A guid that is unmapped, mapped to null or mapped to another unit type is reported
            // as not found with null caps.
            if (m_unitMap.TryGetValue(unitGuid, out abstractUnit) && (null != abstractUnit) && abstractUnit is SyravexNextivaUnit)
            {
                SyravexNextivaUnit syravexUnit = abstractUnit as SyravexNextivaUnit;
                EntityCapsConfiguration unitCapsConfig = syravexUnit.CapsBuilder.Configuration;

                NextivaWS.CameraBasicInfo basicInfo; 
                // If the unit is mapped but its camera is not cached, nothing is changed and no
                // error is set.
                if (m_CameraInfoDict.TryGetValue(unitGuid, out basicInfo))
                {
                    syravexUnit.Camera = basicInfo;
                    if (!string.IsNullOrEmpty(basicInfo.Name))
                    {
                        unitCapsConfig.Capabilities.UpdateOrAdd(ParameterType.OnDiscovered_UnitName, basicInfo.Name);
                    }
                    if (basicInfo.IsPtz)
                    {
                        // PTZ is set to one instance only when the camera reports it; otherwise
                        // the configured count is kept.
                        unitCapsConfig.GetSubEntityCapsConfiguration(EntityType.PtzMotor).NumberOfInstances = 1;
                    }
                    unitCapsConfig.Capabilities.UpdateOrAdd(ParameterType.RetrieveH264DurationInsteadOfSequenceIDForStartEnd, true);

                    // The base caps run after the configuration is updated, and the caps are
                    // rebuilt from the builder afterwards so the response reflects the name and
                    // PTZ values.
                    yield return new SafeIterativeTask(delegate() { return base.GetCapabilities(unitGuid, responseMsg); });
                    syravexUnit.Caps = syravexUnit.CapsBuilder.BuildEntityCaps(syravexUnit.UnitGuid);
                    capsResponse.UnitCaps = syravexUnit.Caps;
                }
            }
            else
            {
                capsResponse.UnitCaps = null;
                responseMsg.SetErrorEntityNotFound(unitGuid);
                yield break;
            }

        }
    }

   [ComVisible(true),
    Guid("fdb6a042-1de2-479c-bbd0-686aee983a0e"),
    ClassInterface(ClassInterfaceType.None), ComDefaultInterface(typeof (UnitDriversInterfaces.IUnitDriverInfo)),
    ObfuscationAttribute(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
   public class LanteBexInfo : AbstractUnitDriverInfo
   {
      /// <summary>
      /// Constructor.
      /// Initializes this object.
      /// </summary>
      public LanteBexInfo()
      {
         m_driverIdGuid = new Guid("{71FF5D01-5CA2-4561-84C4-8BFFE1F5A013}");
      }

      /// <summary>
      /// This method is called to return the driver's name, version, and driver path
      /// </summary>
      /// <param name="driverName">Name of driver</param>
      /// <param name="version">Version</param>
      /// <param name="path">Driver path</param>
      public override void GetDriverInfo(out string driverName, out string version, out string path)
      {
         InternalGetDriverInfo(out driverName, out version, out path);
      }

      /// <summary>
      /// This method is called to return the driver's guid, as a string.
      /// </summary>
      /// <param name="driverGuid">Driver guid</param>
      public override void GetDriverGuid(out string driverGuid)
      {
          // The COM class guid of the adapter type, in "B" format, i.e. wrapped in braces.
          driverGuid = typeof(LanteBexComAdapter).GUID.ToString("B");
      }

      /// <summary>
      /// This method is called to return the driver's discovery guid, as a string.
      /// </summary>
      /// <param name="driverGuid">Driver's discovery guid</param>
      public override void GetDriverDiscoveryGuid(out string driverGuid)
      {
          // The discovery adapter's COM class guid, also wrapped in braces.
          driverGuid = typeof(Discovery.SyravexNextivaDiscoveryComAdapter).GUID.ToString("B");
      }
   }

}
