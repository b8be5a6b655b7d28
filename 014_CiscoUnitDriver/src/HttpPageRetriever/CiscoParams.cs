/*
 * Defines the Cisco parameter identifiers, the pair and list types over them, and a singleton
 * converter that maps each identifier to the name used on the wire. The page retriever turns
 * header names and XML leaf names back into identifiers through the converter, and a pair formats
 * its text from the converter's unformatted string. Every enum member is registered exactly once
 * in Init, each with ParameterType.Any. CiscoRequestType selects the XML page a request targets.
 */
namespace CiscoUnitDriver.HttpPageRetriever
{
    using System;

    using UnitDriverBase;

    using UnitDriverCommon;
    using UnitDriversInterfaces;

    #region enums

    /// <summary>
    /// Parameters.
    /// </summary>
    public enum CiscoMsgParam
    {
        SessionID,

        Action,

        UserName,

        Password,

        DeviceName,

        DeviceID,

        DeviceDescription,

        DeviceLocation,

        SystemContact,

        Model,

        Udi,

        MacAddress,

        FirmwareVersion,

        FirmwareReleasedDate,

        BootVersion,

        BootReleasedDate,

        HardwareVersion,

        SystemObjectID,

        //HTTP headers params
        ContentType,

        ContentLength,

        Connection,

        Version,

        RequestUrl,

        StatusCode,

        StatusString
    }

    #endregion

    public class CiscoMsgParamValuePair : MsgParamValuePair<CiscoMsgParam>
    {
        /// <summary>
        /// The converter's unformatted string acts as a composite format string filled from
        /// FormatItemValues; for a name with no placeholders, such as "userName", string.Format
        /// ignores the values and returns the name alone.
        /// </summary>
        protected override string GetParamString()
        {
            return string.Format(CiscoParamsConverter.Instance.GetUnformattedParameterString(m_Param),
                                 (object[])this.FormatItemValues);
        }
    }

    /// <summary>
    /// One list type serves both request and response messages.
    /// </summary>
    public class CiscoMsgParamValuePairList : MsgParamValuePairList<
        CiscoMsgParam,
        CiscoMsgParamValuePair>
    {
    }
    
    /// <summary>
    /// Parameters Converter
    /// </summary>
    public class CiscoParamsConverter : ParamsConverter<CiscoMsgParam, CiscoMsgParamValuePair, CiscoMsgParamValuePairList>
    {
        /// <summary>
        /// Static singletone instance
        /// </summary>
        public static readonly CiscoParamsConverter Instance;

        /// <summary>
        /// Static constructor
        /// </summary>
        static CiscoParamsConverter()
        {
            // The static constructor runs once before Instance is first read, and Init fills the
            // mappings before any lookup can reach them.
            Instance = new CiscoParamsConverter();
            Instance.Init();
        }

        /// <summary>
        /// Parameters settings initialization
        /// </summary>
        protected override void Init()
        {
            Add(ParameterType.Any, CiscoMsgParam.SessionID, "sessionID");
            Add(ParameterType.Any, CiscoMsgParam.Action, "action");
            Add(ParameterType.Any, CiscoMsgParam.UserName, "userName");
            Add(ParameterType.Any, CiscoMsgParam.Password, "password");
            Add(ParameterType.Any, CiscoMsgParam.DeviceName, "deviceName");
            Add(ParameterType.Any, CiscoMsgParam.DeviceID, "deviceID");
            Add(ParameterType.Any, CiscoMsgParam.DeviceDescription, "deviceDescription");
            Add(ParameterType.Any, CiscoMsgParam.DeviceLocation, "deviceLocation");
            Add(ParameterType.Any, CiscoMsgParam.SystemContact, "systemContact");
            Add(ParameterType.Any, CiscoMsgParam.Model, "model");
            Add(ParameterType.Any, CiscoMsgParam.Udi, "udi");
            Add(ParameterType.Any, CiscoMsgParam.MacAddress, "macAddress");
            Add(ParameterType.Any, CiscoMsgParam.FirmwareVersion, "firmwareVersion");
            Add(ParameterType.Any, CiscoMsgParam.FirmwareReleasedDate, "firmwareReleasedDate");
            Add(ParameterType.Any, CiscoMsgParam.BootVersion, "bootVersion");
            Add(ParameterType.Any, CiscoMsgParam.BootReleasedDate, "bootReleasedDate");
            Add(ParameterType.Any, CiscoMsgParam.HardwareVersion, "hardwareVersion");
            Add(ParameterType.Any, CiscoMsgParam.SystemObjectID, "systemObjectID");

            // These three use the exact HTTP header spellings so that response header keys map to
            // their enum values.
            Add(ParameterType.Any, CiscoMsgParam.ContentType, "Content-Type");
            Add(ParameterType.Any, CiscoMsgParam.ContentLength, "Content-Length");
            Add(ParameterType.Any, CiscoMsgParam.Connection, "Connection");

            // These four, though listed under the header parameters in the enum, are registered
            // with camel-case names rather than header spellings.
            Add(ParameterType.Any, CiscoMsgParam.Version, "version");
            Add(ParameterType.Any, CiscoMsgParam.RequestUrl, "requestURL");
            Add(ParameterType.Any, CiscoMsgParam.StatusCode, "statusCode");
            Add(ParameterType.Any, CiscoMsgParam.StatusString, "statusString");
        }
    }

    /// <summary>
    /// Chooses the XML page in CiscoHttpRequestMsg's URI: DeviceBasicInfo.xml or System.xml.
    /// </summary>
    public enum CiscoRequestType
    {
        DeviceBasicInfo,

        System
    }
}
