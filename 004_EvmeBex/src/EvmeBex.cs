/*
 * Exposes an Ixvitra unit driver to COM and builds its units. The COM adapter wraps a new EvmeBex
 * driver, which loads its unit configuration from an XML file beside its assembly. CreateUnit
 * picks a UDP-receiving read-only unit for the two read-only model names and an HTTP-backed
 * IxvitraUnit for any other name. Connect derives the unit GUID from the IP address and control
 * port, or, for the standard model, from an HTTP MAC lookup, and then hands it to
 * ProcessConnectResponse. A separate info class reports the driver's identity to COM clients.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;
using EvmeBex.HttpPageRetriever;

namespace EvmeBex
{
    #region Com Adapter
    [ComVisible(true)]
    [Guid("2a82ddec-60ac-4751-abec-1dd7c9f04ece")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class EvmeBexComAdapter : UnitDriverComAdapter
    {
        #region constructors
        public EvmeBexComAdapter() : base(new EvmeBex())
        {
            // The base constructor has already stored the new driver, so it is initialised here
            // with this adapter and the dispatcher queue set up by the base class.
            m_driver.Init(this, m_dispatcherQueue);
        }

        #endregion
    }
    #endregion

    #region Unit
    internal class IxvitraUnit : AbstractUnit
    {
        #region Member Variables
        /// <summary>
        /// Placeholder in the configured RtpUdpUrlVideo value that is replaced with the unit's IPv4
        /// text, so one configuration entry serves every unit address.
        /// </summary>
        private const string STR_DYNAMIC_IP_TAG = "{IP}";

        private IxvitraHttpPageRetriever m_httpPageRetriever;
        #endregion
        #region Constructor
        public IxvitraUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
             : base(connectParams, driver, dispatcherQueue)
        {
            m_httpPageRetriever = new IxvitraHttpPageRetriever();
        }
        #endregion

        #region abstract implementations

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            GuidWrapper pingGuidHelper = new GuidWrapper();

            // Ping succeeds only if the HTTP MAC lookup succeeds; the result lands in responseMsg
            // and the GUID written to pingGuidHelper is not used. 80u matches
            // GetDriverGuidDisambiguator.
            yield return new SafeIterativeTask(() => m_httpPageRetriever.GetMacAddress(responseMsg, m_connectParams,
                80u, pingGuidHelper));
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // get the encoder (or channel) caps from the unit caps object using the guid
            EntityCaps subEntityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            // get the response parameters from the response message
            OnCommand responseParams = (OnCommand)responseMsg.ResponseParams;

            // If the subentity caps have a rtp_udp_url parameter within Internal params, filter it and give it to GetStreamUri response
            if (subEntityCaps != null)
            {
                // When the sub-entity has no RtpUdpUrlVideo internal parameter, this pair is still
                // added, with its Value left unset.
                ParamValuePairResponse pair = new ParamValuePairResponse();
                
                // The RTP/UDP URL is reported under the RtspUrlVideo key.
                pair.ParamEnum = ParameterType.RtspUrlVideo;

                if (subEntityCaps.InternalParams.Contains(ParameterType.RtpUdpUrlVideo))
                    pair.Value = subEntityCaps.InternalParams[ParameterType.RtpUdpUrlVideo].Value.Replace(STR_DYNAMIC_IP_TAG, m_connectParams.IPv4);

                // Add the new pair to the payload.
                responseParams.Params.Add(pair);
            }

            // OK is set whether or not the sub-entity caps were found.
            responseParams.StatusCode = StatusCode.OK;

            // Even if the task has failed, mark it as succesful since this command does not return anything
            yield break;
        }
        /// <summary>
        /// Streaming and configuration need no device traffic for this unit, so these complete at
        /// once without touching responseMsg.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }
        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield break;
        }
        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            yield break;
        }

        /// <summary>
        /// Find returns only the first match, so a second UrlVideo or Encodings entry would
        /// survive. The read-only subclass overrides this and sets both entries instead of removing
        /// them.
        /// </summary>
        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            // Simply remove addressing info that shouldn't be in this configuration.
            ParamValuePair badEntry = m_capsBuilder.Configuration.Capabilities.Find(p => p.ParamEnum == ParameterType.UrlVideo);
            if (badEntry != null)
                m_capsBuilder.Configuration.Capabilities.Remove(badEntry);

            badEntry = m_capsBuilder.Configuration.Capabilities.Find(p => p.ParamEnum == ParameterType.Encodings);
            if (badEntry != null)
                m_capsBuilder.Configuration.Capabilities.Remove(badEntry);

            // Caps are rebuilt after the edits so that m_Caps reflects the trimmed configuration.
            m_Caps = m_capsBuilder.BuildEntityCaps(m_unitGuid);
            yield break;
        }

        #endregion
    }
    #endregion

    #region Driver
    public class EvmeBex : AbstractUnitDriver
    {
        #region Member Variables

        /// <summary>
        /// These names are compared exactly (case and spacing included) in CreateUnit and Connect.
        /// </summary>
        private const string NETH264ENC_STANDARD_MODELNAME = "NETH264ENC";
        private const string NETH264ENC_READ_ONLY_MULTICAST_MODELNAME = "NETH264ENC (ReadOnly Multicast)";
        private const string NETH264ENC_READ_ONLY_UNICAST_MODELNAME = "NETH264ENC (ReadOnly Unicast)";

        //  there's no overall services driver wsdl, this name is unimportant anyway...
        public const string UnitDriverName = "Ixvitra Driver";

        private readonly IxvitraHttpPageRetriever m_httpPageRetriever;

        #endregion

        #region Non-abstract

        public EvmeBex()
        {
            // The configuration file is looked up in the same folder as the assembly returned by
            // GetSpecificDriverAssemblyPath.
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "IxvitraUnitConfiguration.xml"));
            m_httpPageRetriever = new IxvitraHttpPageRetriever();
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            // Mixed into every generated unit GUID so that GUIDs from this driver can be told
            // apart from other drivers' GUIDs for the same address.
            return 80u;
        }

        #endregion

        #region abstract

        #region AbsractUnitDriver

        /// <summary> Get the server driver name. </summary>
        public override string DriverName
        {
            get
            {
                return EvmeBex.UnitDriverName;
            }
        }
        public override bool DriverCreatesCaps
        {
            get
            {
                // False because caps come from the XML configuration through each unit's
                // m_capsBuilder rather than from the driver.
                return false;
            }
        }

        /// <summary> Create a unit and return it. </summary>
        /// <param name="connectParams"> Unit Information required to connect to the device. </param>
        /// <param name="optionnal"> Unit Information optional information. </param>
        protected override AbstractUnit CreateUnit(ConnectParams connectParams, Object optionnal)
        {
            // Exact string match on the model name; an unknown or misspelled name falls through to
            // the standard HTTP unit.
            switch (connectParams.ModelName)
            {
                case NETH264ENC_READ_ONLY_MULTICAST_MODELNAME:
                    // true makes the unit join the sender's multicast group; false binds for
                    // unicast, using remote port 1024.
                    return new IxvitraReadOnlyUnit(connectParams, m_comAdapter, m_dispatcherQueue, true);
                case NETH264ENC_READ_ONLY_UNICAST_MODELNAME:
                    return new IxvitraReadOnlyUnit(connectParams, m_comAdapter, m_dispatcherQueue, false);
                default:
                    return new IxvitraUnit(connectParams, m_comAdapter, m_dispatcherQueue);
            }
        }

        /// <summary> Handle the connection of the device </summary>
        /// <remarks>
        /// Entities and capabilities build routed through here; normalize all IDs here
        /// 
        /// </remarks>
        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams,
             ResponseMsg responseMsg)
        {
            GuidWrapper newGuidHelper = new GuidWrapper();

            // Every model except the standard one skips HTTP. Its GUID is computed from IPv4 and
            // control port, so reconnecting with the same address and port yields the same GUID.
            if (connectParams.ModelName != NETH264ENC_STANDARD_MODELNAME)
            {
                // we need to generate a GUID for the connect payload, this SHOULD BE DONE BY THE CLIENT
                Guid generatedGuid = CommonGuidHelpers.GenerateGuidFromIpAddrAndPort(GetDriverGuidDisambiguator(),
                    connectParams.IPv4Obj, connectParams.ControlPort);

                yield return
                    new SafeIterativeTask(
                        () => ProcessConnectResponse(unitGuid, connectParams, responseMsg, generatedGuid, connectParams.ModelName, null));
            }
            else
            {
                // GetMacAddress writes the GUID into newGuidHelper, a mutable wrapper, because
                // neither the lambda nor the iterator can take a ref parameter.
                yield return new SafeIterativeTask(() => m_httpPageRetriever.GetMacAddress(responseMsg, connectParams,
                    GetDriverGuidDisambiguator(), newGuidHelper));
                // If the lookup left an error in responseMsg, Connect ends here with that error
                // and no connect response is processed.
                if (responseMsg.IsOk())
                {
                    yield return
                        new SafeIterativeTask(
                            () => ProcessConnectResponse(unitGuid, connectParams, responseMsg, newGuidHelper.Guid, connectParams.ModelName,  null));
                }
            }

        }

        #endregion
        #endregion
    }
    #endregion

    #region InfoAdapter

    [ComVisible(true)]
    [Guid("b7b7505b-4781-4fa7-92f8-c895ec6dc866")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverInfo))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CEvmeBexInfo : AbstractUnitDriverInfo
    {

        #region Contructors/Destructors/etc

        public CEvmeBexInfo()
        {
            // Fixed identifier for this driver, separate from the COM class GUID returned by
            // GetDriverGuid.
            m_driverIdGuid = new Guid("{6B8C8C17-FCC5-4A9E-B133-D652B7A57AA4}");
        }

        #endregion

        public override void GetDriverInfo(out string driverName, out string version, out string path)
        {
            // Call the base class since it actually has the knowledge of what the driver info is
            InternalGetDriverInfo(out driverName, out version, out path);
        }

        public override void GetDriverGuid(out string driverGuid)
        {
            // Format "B" gives the braced, hyphenated form, taken from the Guid attribute on
            // EvmeBexComAdapter.
            driverGuid = typeof(EvmeBexComAdapter).GUID.ToString("B");
        }

        public override void GetDriverDiscoveryGuid(out string driverGuid)
        {
            // A null discovery GUID is returned, so no discovery component is reported for this
            // driver.
            driverGuid = null;
        }
    }

    #endregion
}
