/*
 * Static helpers that turn a Sunapi device's self-description into entries of
 * EntityCapsConfiguration capability containers, and that carry out small conversions used when
 * talking to the device. The device answers come from CGI and attribute XML read through
 * SunapiXmlExplorer, or from an IPtz object. The Update* methods read min/max ranges, enum entries
 * or flags and send the results through the UpdateNegativeSupportCheck overloads. Those overloads
 * merge with what the container already holds: a boolean is combined by AND, an integer is filled
 * only when absent, and a list is intersected. The connection-type helpers pair connection types
 * with controller types and keep only the types a channel advertises. The remaining members build
 * stream URI request parameters, map numeric error text to SunapiErrorCode, read PTZ positions and
 * fold angles into a range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cameras.Common.Parameters;
using SunapiCommon.Http;
using SunapiCommon.Ptz;
using UnitDriverBase;
using UnitDriverBase.Helpers;
using UnitDriverCommon;

namespace SunapiCommon
{
    /// <summary>
    /// Capability updates here change the EntityCapsConfiguration passed in rather than return a
    /// new one; UpdatePtzCapabilities is the exception, as it builds its own configuration and
    /// registers it with the builder.
    /// </summary>
    public static class SunapiHelpers
    {
        #region Constants
        /// <summary>
        /// Codec identifiers as plain strings. GetVideoStreamConfig compares its codec argument
        /// with a stream's VideoEncoding capability by exact, case-sensitive string equality, so
        /// the casing must match the stored value.
        /// </summary>
        public const string CodecType_H264                   = "H264";
        public const string CodecType_MPEG4                  = "MPEG4";
        public const string CodecType_MJPEG                  = "MJPEG";
        public const string CodecType_G711                   = "G711";
        public const string CodecType_G726                   = "G726";

        public const string ProfileType_General              = "General";
        public const string ProfileType_Record               = "Record";
        public const string ProfileType_Email                = "Email";

        /// <summary>
        /// Profile parameter keys. Resolution, FrameRate, Bitrate and CompressionLevel have the
        /// same text as the parameter names inside the XPath queries of the Update* methods below.
        /// Those queries embed the names literally, so editing a constant here does not change what
        /// is queried.
        /// </summary>
        public const string ProfileParams_Name               = "Name";
        public const string ProfileParams_EncodingType       = "EncodingType";
        public const string ProfileParams_RtpMulticastAddress= "RTPMulticastAddress";
        public const string ProfileParams_RtpMulticastEnable = "RTPMulticastEnable";
        public const string ProfileParams_RtpMulticastPort   = "RTPMulticastPort";
        public const string ProfileParams_Resolution         = "Resolution";
        public const string ProfileParams_FrameRate          = "FrameRate";
        public const string ProfileParams_Bitrate            = "Bitrate";
        public const string ProfileParams_AudioInputEnable   = "AudioInputEnable";
        public const string ProfileParams_BitrateControl     = "BitrateControlType";
        public const string ProfileParams_Compression        = "CompressionLevel";
        /// <summary>
        /// In the XPath queries of UpdateSupportedGovLengths and UpdateSupportedBitrate, GOVLength
        /// and BitrateControlType are prefixed with the codec name and a dot, whereas these
        /// constants hold the bare name.
        /// </summary>
        public const string ProfileParams_GovLength          = "GOVLength";
        public const string ProfileParams_MaxFPS             = "MaxFPS";
        public const string ProfileParams_MaxCBR             = "MaxCBRTargetBitrate";
        public const string ProfileParams_MinCBR             = "MinCBRTargetBitrate";
        public const string ProfileParams_MaxVBR             = "MaxVBRTargetBitrate";
        public const string ProfileParams_MinVBR             = "MinVBRTargetBitrate";

        /// <summary>
        /// Several groups reuse the same text: Media_Channel and Event_Channel are both "Channel",
        /// and Media_Mode and Ptz_Mode are both "Mode". The prefix only groups the constants and
        /// does not make their values distinct.
        /// </summary>
        public const string Media_Channel            = "Channel";
        public const string Media_Profile            = "Profile";
        public const string Media_NetworkProfile     = "NetworkProfile";
        public const string Media_RecordProfile      = "RecordProfile";
        public const string Media_EventProfile       = "EventProfile";
        public const string Media_Uri                = "URI";
        public const string Media_Mode               = "Mode";

        public const string System_DeviceType        = "DeviceType";
        public const string System_Firmware          = "FirmwareVersion";
        public const string System_MacAddress        = "ConnectedMACAddress";
        public const string System_Model             = "Model";

        public const string Event_Channel                = "Channel";
        public const string Event_DetectionType          = "DetectionType";
        public const string Event_EventType              = "EventType";
        public const string Event_Sensitivity            = "Sensitivity";
        public const string Event_MinObjectSize          = "MinimumObjectSize";
        public const string Event_MaxObjectSize          = "MaximumObjectSize";
        public const string Event_MinObjectSizeInPixels  = "MinimumObjectSizeInPixels";
        public const string Event_MaxObjectSizeInPixels  = "MaximumObjectSizeInPixels";
        public const string Event_Roi                    = "ROI";
        public const string Event_RoiMode                = "ROIMode";
        public const string Event_Coordinate             = "Coordinate";
        public const string Event_AlarmInput             = "AlarmInput";
        public const string Event_AlarmOutput            = "AlarmOutput";

        public const string Ptz_Pan                      = "Pan";
        public const string Ptz_Tilt                     = "Tilt";
        public const string Ptz_Zoom                     = "Zoom";
        public const string Ptz_IrisFno                  = "IrisFno";
        public const string Ptz_IrisMode                 = "IrisMode";
        public const string Ptz_PIrisMode                = "PIrisMode";
        public const string Ptz_PIrisPosition            = "PIrisPosition";
        public const string Ptz_Auto                     = "Auto";
        public const string Ptz_Manual                   = "Manual";
        public const string Ptz_Mode                     = "Mode";
        public const string Ptz_ActivationTime           = "ActivationTime";
        public const string Ptz_Group                    = "Group";
        public const string Ptz_Tour                     = "Tour";
        public const string Ptz_Trace                    = "Trace";
        public const string Ptz_Preset                   = "Preset";
        public const string Ptz_Swing                    = "Swing";
        public const string Ptz_SwingMode                = "SwingMode";
        public const string Ptz_Home                     = "Home";
        public const string Ptz_Schedule                 = "Schedule";
        public const string Ptz_AutoPan                  = "AutoPan";
        public const string Ptz_AutoPanSpeed             = "AutoPanSpeed";
        public const string Ptz_AutoPanTiltAngle         = "AutoPanTiltAngle";
        public const string Ptz_Off                      = "Off";

        public const string DIS_Enable                   = "DISEnable";
        public const string Image_SimpleFocus            = "SimpleFocus";

        public const string Recording_TotalCount         = "TotalCount";
        public const string Recording_StartTime          = "StartTime";
        public const string Recording_EndTime            = "EndTime";
        public const string Recording_Type               = "Type";

        public const string Io_IdleState                 = "IdleState";
        public const string Io_NormallyOpen              = "NormallyOpen";
        public const string Io_NormallyClose             = "NormallyClose";
        #endregion // Constants

        #region Static
        /// <summary>
        /// Returns the first sub-configuration of the given type whose internal capability
        /// ServerIsDefaultConfig parses as boolean true. Returns null when unitConfig is null, when
        /// there is no sub-configuration of that type, or when none is flagged true. A flag that is
        /// missing or not a valid boolean counts as not default.
        /// </summary>
        public static EntityCapsConfiguration GetDefaultConfig(this EntityCapsConfiguration unitConfig, EntityType type)
        {
            if (unitConfig == null) return null;

            var serverConfigs = unitConfig.GetSubEntityCapsConfigurationList(type).ToList();
            if (!serverConfigs.Any()) return null;
            // FirstOrDefault keeps list order, so if several sub-configurations are flagged the
            // earliest one wins.
            return serverConfigs.FirstOrDefault(c =>
            {
                ParamValuePair pair;
                bool fSupports = false;

                return c.InternalCapabilities.TryGetValue(ParameterType.ServerIsDefaultConfig, out pair) &&
                    pair.TryGetBoolValue(ref fSupports) && fSupports;
            });
        }

        /// <summary>
        /// Picks the first VideoStream sub-configuration of the encoder whose VideoEncoding
        /// capability equals codec exactly. A null or empty codec matches nothing, so the result is
        /// null. The result is also null when defaultEncoder is null or when no stream carries that
        /// codec.
        /// </summary>
        public static EntityCapsConfiguration GetVideoStreamConfig(
                this EntityCapsConfiguration defaultEncoder,
                string codec)
        {
            if (defaultEncoder == null) return null;
            return defaultEncoder.GetSubEntityCapsConfigurationList(EntityType.VideoStream).Where(
                c =>
                {
                    ParamValuePair pair;
                    bool fSupports = false;

                    // A stream without a VideoEncoding capability is skipped, because fSupports
                    // stays false.
                    if (c.Capabilities.TryGetValue(ParameterType.VideoEncoding, out pair))
                    {
                        if (!string.IsNullOrEmpty(codec))
                            fSupports = (pair.Value.Equals(codec));
                    }
                    return fSupports;
                }).FirstOrDefault();
        }

        /// <summary>
        /// Builds the request parameters for a stream URI query. Four fixed entries come first:
        /// channel, profile, a media type of "Live" or "Backup" chosen by fIsLive, and Mode "Full".
        /// Up to three transport entries chosen by connectionType follow. unitInfo is only read to
        /// log an unrecognised connection type.
        /// </summary>
        public static SunapiValuePairList GetStreamUriParamsList(
            SunapiUnitInfo unitInfo,
            int channelNumber, 
            int profileNumber, 
            string connectionType,
            bool fIsLive)
        {
            var paramsList = new SunapiValuePairList
            {
                ParamValuePairBuilder.Build(SunapiMsgParam.Channel, channelNumber),
                ParamValuePairBuilder.Build(SunapiMsgParam.Profile, profileNumber),
                ParamValuePairBuilder.Build(SunapiMsgParam.MediaType, fIsLive ? "Live" : "Backup"),
                ParamValuePairBuilder.Build(SunapiMsgParam.Mode, "Full"),
            };

            // connectionType uses the same identifiers as GetDefaultControllerType and the
            // connection lists built by UpdateSupportedConnectionAndControllerTypes, and matching
            // is exact and case-sensitive.
            switch (connectionType)
            {
                case "unicast_udp":
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.StreamType, "RTPUnicast"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.TransportProtocol, "UDP"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.RtspOverHttp, "False"));
                    break;
                case "multicast_udp":
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.StreamType, "RTPMulticast"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.TransportProtocol, "UDP"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.RtspOverHttp, "False"));
                    break;
                // RTSP over HTTP still sends TransportProtocol UDP; it differs from unicast_udp
                // only in the RtspOverHttp flag.
                case "rtsp_http":
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.StreamType, "RTPUnicast"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.TransportProtocol, "UDP"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.RtspOverHttp, "True"));
                    break;
                // rtsp_tcp differs from unicast_udp only in TransportProtocol TCP.
                case "rtsp_tcp":
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.StreamType, "RTPUnicast"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.TransportProtocol, "TCP"));
                    paramsList.Add(ParamValuePairBuilder.Build(SunapiMsgParam.RtspOverHttp, "False"));
                    break;
                // Any other value, including "tcp" and null, is logged. The list is then returned
                // with only the four common entries, so a request built from it carries no stream
                // type or transport.
                default:
                    DebugTrace.Error(unitInfo.DriverName, unitInfo.Guid, string.Format("SunapiHelpers::DoSendCommand_GetStreamUri: Connection type not implemented: {0}.",
                        connectionType));
                    break;
            }
            return paramsList;
        }

        /// <summary>
        /// Collects the text of every enum entry for the video profile Resolution parameter,
        /// lowercased with invariant culture and joined with commas. The result is stored as
        /// AvailableResolutions, intersected with any non-empty list already present. A null query
        /// result leaves the capability untouched, while an empty entry set stores an empty string.
        /// </summary>
        public static void UpdateSupportedResolutions(SunapiXmlExplorer cgiExplorer, EntityCapsConfiguration streamConfig)
        {
            var resolutionList = new List<string>();
            var resolutions = cgiExplorer.GetElements("./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='Resolution']/dataType/enum/entry");
            if (resolutions == null) return;
            foreach (var resolutionElt in resolutions)
            {
                string element;
                // Entries whose text cannot be read are skipped rather than added as blanks.
                if (resolutionElt.GetAttributeValue(".", out element))
                    resolutionList.Add(element.ToLowerInvariant());
            }
            var resolution = string.Join(",", resolutionList);
            UpdateNegativeSupportCheck(streamConfig, ParameterType.AvailableResolutions, ref resolution);
        }

        /// <summary>
        /// Offers true for VideoSoftwareMotion through the AND merge. An existing false stays
        /// false; when the entry is absent or not a boolean, true is written.
        /// </summary>
        public static void UpdateSoftwareMotionSupport(EntityCapsConfiguration streamConfig)
        {
            var fSupports = true;
            UpdateNegativeSupportCheck(streamConfig, ParameterType.VideoSoftwareMotion, ref fSupports);
        }

        public static void UpdateSupportedBitrate(
            SunapiXmlExplorer cgiExplorer,
            EntityCapsConfiguration streamConfig, 
            CodecType codec)
        {
            // Check for target bitrate - assume VBR and CBR use the same values when supported
            var bitrateElement = cgiExplorer.GetElement("./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='Bitrate']/dataType/int");
            // Min and max are written only if both attributes parse. Each lands only where that
            // capability is still absent, so a range already in the configuration wins over the
            // device's range.
            if ((bitrateElement != null) && bitrateElement.GetAttribute("min", out int min) && bitrateElement.GetAttribute("max", out int max))
            {
                UpdateNegativeSupportCheck(streamConfig, ParameterType.MaxBitrate, max);
                UpdateNegativeSupportCheck(streamConfig, ParameterType.MinBitrate, min);
            }

            // Check for variable bitrate support and enumeration
            var controlElements = cgiExplorer.GetElements(string.Format(
                "./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='{0}.BitrateControlType']/dataType/enum/entry", codec));
            if (controlElements != null)
            {
                // Only the presence of a "VBR" entry matters. Without it nothing is written, and
                // an existing EncodingBitrateVariable, true or false, stays as it was. With it,
                // true is merged by AND with any existing value.
                if (controlElements.Any(e => { return e.GetAttributeValue(".", out string element) && element.Equals("VBR"); }))
                {
                    var fSupports = true;
                    UpdateNegativeSupportCheck(streamConfig, ParameterType.EncodingBitrateVariable, ref fSupports);
                }
            }
        }

        /// <summary>
        /// Builds comma-separated connection and controller lists for one channel. Unicast is
        /// always tried. Multicast needs a non-default DeviceType and either fVideo or fInput, and
        /// both RTSP variants need fVideo. The lists go to the video keys only when fVideo and
        /// fInput are both true, and to the audio keys when fVideo is false. When fVideo is true
        /// and fInput is false, they are not stored.
        /// </summary>
        public static void UpdateSupportedConnectionAndControllerTypes(SunapiXmlExplorer channel, EntityCapsConfiguration streamConfig, bool fVideo, bool fInput, DeviceType type)
        {
            // The map is read before anything is written, so it reflects the VideoStreamConnTypes
            // and VideoStreamCtrlTypes the configuration held on entry, even when audio keys are
            // being filled.
            var connMapping = GetConnectionControllerMapping(streamConfig);
            var connList = new List<string>();
            var controlList = new List<string>();

            AddSupportedType(channel, "./attribute[@name='Stream.UDP']", "unicast_udp", connMapping, connList, controlList);
            if ((type != default(DeviceType)) && (fVideo || fInput))
            {
                AddSupportedType(channel, "./attribute[@name='Stream.Multicast']", "multicast_udp", connMapping, connList, controlList);
            }
            if (fVideo)
            {
                AddSupportedType(channel, "./attribute[@name='Stream.RTSPOverHTTP']", "rtsp_http", connMapping, connList, controlList);
            }
            if (fVideo)
            {
                AddSupportedType(channel, "./attribute[@name='Stream.RTPOverRTSPOverTCP']", "rtsp_tcp", connMapping, connList, controlList);
            }
            // AddSupportedType grows both lists in step, so position i of controls is the
            // controller for position i of connections. For example, with unicast and RTSP over
            // TCP supported, connections is "unicast_udp,rtsp_tcp" and controls is "rtsp,rtsp".
            var connections = string.Join(",", connList);
            var controls = string.Join(",", controlList);

            if (fVideo)
            {
                if (fInput)
                {
                    // These are written with UpdateOrAdd directly, not through the list overload
                    // of UpdateNegativeSupportCheck, so no intersection with earlier values takes
                    // place.
                    streamConfig.Capabilities.UpdateOrAdd(ParameterType.VideoStreamConnTypes, connections);
                    streamConfig.Capabilities.UpdateOrAdd(ParameterType.VideoStreamCtrlTypes, controls);
                }
            }
            else
            {
                streamConfig.Capabilities.UpdateOrAdd(ParameterType.AudioStreamConnTypes, connections);
                streamConfig.Capabilities.UpdateOrAdd(ParameterType.AudioStreamCtrlTypes, controls);
            }
        }

        /// <summary>
        /// Appends connectionType and its controller only when three checks pass. The attribute at
        /// xpath must parse as a boolean, it must be true, and the map's controller for the type
        /// must equal GetDefaultControllerType's answer. A map entry naming another controller,
        /// such as "tcp" for "unicast_udp", drops the type from both lists.
        /// </summary>
        private static void AddSupportedType(SunapiXmlExplorer channel, string xpath, string connectionType, Dictionary<string,string> connMapping, List<string> connectionTypeList, List<string> controllerTypeList)
        {
            if ((channel.GetAttributeValue(xpath, out bool fSupportsStream) && fSupportsStream) &&
                connMapping.TryGetValue(connectionType, out string controlType) && controlType.Equals(GetDefaultControllerType(connectionType)))
            {
                connectionTypeList.Add(connectionType);
                controllerTypeList.Add(controlType);
            }
        }

        /// <summary>
        /// Pairs connection types with controller types by position, taken from the comma-separated
        /// VideoStreamConnTypes and VideoStreamCtrlTypes capabilities; for example,
        /// "unicast_udp,rtsp_tcp" with "rtsp,rtsp". If either capability is missing, a default map
        /// of five known types to their default controllers is returned instead.
        /// </summary>
        private static Dictionary<string,string> GetConnectionControllerMapping(EntityCapsConfiguration streamConfig)
        {
            var connMapping = new Dictionary<string,string>();
            if (streamConfig.Capabilities.TryGetValue(ParameterType.VideoStreamConnTypes, out ParamValuePair connections) &&
                streamConfig.Capabilities.TryGetValue(ParameterType.VideoStreamCtrlTypes, out ParamValuePair controls))
            {
                // These are for VideoStream only because they currently are the only
                // streams that would ever support LIVE streaming. Audio streams are only
                // for backup and cross-camera recording.
                var connectionsList = connections.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                var controlsList = controls.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                // When the two lists differ in length the map stays empty, and AddSupportedType
                // then rejects every connection type for this configuration. A repeated connection
                // type keeps the controller from its last position.
                if (connectionsList.Count == controlsList.Count)
                {
                    for (int i = 0; i < connectionsList.Count; i++)
                        connMapping.UpdateOrAdd(connectionsList[i], controlsList[i]);
                }
            }
            else
            {
                // Dictionary.Add would throw on a repeated key; the five literal keys here are
                // distinct.
                connMapping.Add("unicast_udp",   GetDefaultControllerType("unicast_udp"));
                connMapping.Add("multicast_udp", GetDefaultControllerType("multicast_udp"));
                connMapping.Add("tcp",           GetDefaultControllerType("tcp"));
                connMapping.Add("rtsp_http",     GetDefaultControllerType("rtsp_http"));
                connMapping.Add("rtsp_tcp",      GetDefaultControllerType("rtsp_tcp"));
            }
            return connMapping;
        }

        /// <summary>
        /// Boolean overload that works on the public capabilities.
        /// </summary>
        public static void UpdateNegativeSupportCheck(
            EntityCapsConfiguration config,
            ParameterType parameter,
            ref bool fSupports)
        {
            UpdateNegativeSupportCheck(config, parameter, ref fSupports, false);
        }
        /// <summary>
        /// Merges fSupports by AND with an existing boolean under parameter. The result is written
        /// both to the container and back to the caller's variable, and the entry is added when
        /// absent. If the existing value is missing or not a boolean, fSupports is stored as given.
        /// Example: existing false with fSupports true stores false and leaves the caller's
        /// variable false. A caller that reuses one variable for several parameters therefore
        /// carries that false forward.
        /// </summary>
        public static void UpdateNegativeSupportCheck(
            EntityCapsConfiguration config,
            ParameterType parameter,
            ref bool fSupports,
            bool isInternalCaps)
        {
            bool fOtherSupport = false;
            // A null config leaves fSupports unchanged and writes nothing.
            if (config == null) return;

            // Parameter could have been hardcoded as supported in EntityCapsBuilder.
            var paramContainer = isInternalCaps ? config.InternalCapabilities : config.Capabilities;
            if (paramContainer.TryGetValue(parameter, out ParamValuePair pair) &&
                pair.TryGetBoolValue(ref fOtherSupport))
            {
                // In this specific case, the parameter is supported only if
                // fSupports is true, and fOtherSupport is true.
                fSupports = (fSupports && fOtherSupport);
            }
            // We do not check fSupports, because we need to set the
            // parameter value to false if the device does not support it
            // (call to tryget returned false).
            paramContainer.UpdateOrAdd(parameter, fSupports);
        }

        /// <summary>
        /// Integer overload that works on the public capabilities.
        /// </summary>
        public static void UpdateNegativeSupportCheck(
            EntityCapsConfiguration config,
            ParameterType parameter,
            int value)
        {
            UpdateNegativeSupportCheck(config, parameter, value, false);
        }
        /// <summary>
        /// Writes value only when parameter is absent from the chosen container. An existing entry
        /// of any value is left as it is; for example, a MaxBitrate already set to 8000 stays 8000
        /// whatever the device reports. A null config writes nothing.
        /// </summary>
        public static void UpdateNegativeSupportCheck(
            EntityCapsConfiguration config,
            ParameterType parameter,
            int value,
            bool isInternalCaps)
        {
            if (config == null) return;
            // Parameter could have been hardcoded as supported in EntityCapsBuilder.
            var paramContainer = isInternalCaps ? config.InternalCapabilities : config.Capabilities;
            if (!paramContainer.TryGetValue(parameter, out ParamValuePair pair))
            {
                // Update list anyway.
                paramContainer.UpdateOrAdd(parameter, value);
            }

            // If the value was already present, we consider it is wrongly hardcoded and
            // we should not change its value. The value passed in argument is valid only
            // when the parameter is not at all set.
        }

        /// <summary>
        /// List overload that works on the public capabilities.
        /// </summary>
        public static void UpdateNegativeSupportCheck(
            EntityCapsConfiguration config,
            ParameterType parameter,
            ref string list,
            char separator = ',')
        {
            UpdateNegativeSupportCheck(config, parameter, ref list, false, separator);
        }
        /// <summary>
        /// Stores list after narrowing it to the items also found in an existing non-empty value,
        /// and returns the narrowed text through the ref argument. Intersect keeps the order of
        /// list and drops duplicates: "a,b,c,b" against existing "c,b,d" becomes "b,c". If the
        /// existing entry is absent or empty, list is stored exactly as passed.
        /// </summary>
        public static void UpdateNegativeSupportCheck(
            EntityCapsConfiguration config,
            ParameterType parameter,
            ref string list,
            bool isInternalCaps,
            char separator = ',')
        {
            if (config == null) return;
            // Parameter could have been hardcoded as supported in EntityCapsBuilder.
            var paramContainer = isInternalCaps ? config.InternalCapabilities : config.Capabilities;
            // Compute intersection if Parameter already exists, to make sure we are always a subset.
            if (paramContainer.TryGetValue(parameter, out ParamValuePair pair) && !string.IsNullOrEmpty(pair.Value))
            {
                var builderList = pair.Value.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
                // Empty items are removed from both sides before intersecting, and the same
                // separator is used again for joining.
                list = string.Join(separator.ToString(), list.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries).Intersect(builderList));
            }
            paramContainer.UpdateOrAdd(parameter, list);
        }

        /// <summary>
        /// Only 2 and 4 return true; counts of 0, 1, 3 or above 4 return false.
        /// </summary>
        public static bool ValidateNbPointsCoordinate(int nbPoints)
        {
            // Sunapi only supports rectangular regions.
            return (nbPoints == 2 || nbPoints == 4);
        }

        #region Connection Types
        /// <summary>
        /// Maps a connection type to its default controller. The four RTP/RTSP transports give
        /// "rtsp", "tcp" gives "tcp", and null, empty or unrecognised text gives null.
        /// AddSupportedType compares with this result, so a type that maps to null is never added.
        /// </summary>
        private static string GetDefaultControllerType(string connectionType)
        {
            if (string.IsNullOrEmpty(connectionType))
                return null;

            switch(connectionType)
            {
                case "unicast_udp":
                case "multicast_udp":
                case "rtsp_http":
                case "rtsp_tcp":
                    return "rtsp";
                case "tcp":
                    return "tcp";
            }

            return null;
        }
        #endregion //Connection Types

        #region PTZ helpers.

        /// <summary>
        /// Sets pan to 0 first, so a null container or a missing or unparsable PanPosition returns
        /// false with pan at 0.
        /// </summary>
        public static bool GetPan(ParamValuePairContainer container, out double pan)
        {
            pan = 0;
            return container != null && container.TryGetValue(ParameterType.PanPosition, out ParamValuePair panPair) && panPair.TryGetDoubleValue(ref pan);
        }

        /// <summary>
        /// Speeds are read as integers, positions as doubles.
        /// </summary>
        public static bool GetPanSpeed(ParamValuePairContainer container, out int panSpeed)
        {
            panSpeed = 0;
            return container != null && container.TryGetValue(ParameterType.PTZMotor_PanSpeed, out ParamValuePair panPair) && panPair.TryGetIntValue(ref panSpeed);
        }

        public static bool GetTilt(ParamValuePairContainer container, out double tilt)
        {
            tilt = 0;
            return container != null && container.TryGetValue(ParameterType.TiltPosition, out ParamValuePair tiltPair) && tiltPair.TryGetDoubleValue(ref tilt);
        }

        public static bool GetTiltSpeed(ParamValuePairContainer container, out int tiltSpeed)
        {
            tiltSpeed = 0;
            return container != null && container.TryGetValue(ParameterType.PTZMotor_TiltSpeed, out ParamValuePair tiltPair) && tiltPair.TryGetIntValue(ref tiltSpeed);
        }

        public static bool GetZoom(ParamValuePairContainer container, out double zoom)
        {
            zoom = 0;
            return container != null && container.TryGetValue(ParameterType.ZoomPosition, out ParamValuePair zoomPair) && zoomPair.TryGetDoubleValue(ref zoom);
        }

        /// <summary>
        /// Reads all three positions, then divides pan and tilt by 100 and divides zoom by 100
        /// before rounding it to a whole number. Example: pan 12345, tilt -450 and zoom 350 give
        /// 123.45, -4.5 and 4. Math.Round on a double rounds halves to even, so a zoom of 250 gives
        /// 2.
        /// </summary>
        public static bool GetPanTiltZoom(ParamValuePairContainer container, out double pan, out double tilt, out double zoom)
        {
            pan = 0; tilt = 0; zoom = 0;

            if (container == null) return false;
            // The && chain stops at the first failure. When pan cannot be read, tilt and zoom are
            // never read and stay 0, yet the scaling below still runs and the method returns
            // false.
            var fRes = GetPan(container, out pan) && GetTilt(container, out tilt) && GetZoom(container, out zoom);
            pan /= 100.0;
            tilt /= 100.0;
            // Sunapi has zooming value in percent. We need a factor.
            zoom = Math.Round(zoom / 100.0);
            return fRes;
        }

        /// <summary>
        /// Shifts an angle by whole turns of 360 toward [min, max], then clamps it into that range.
        /// If the shifted value overshoots the other end, whichever of the shifted or original
        /// value lies nearer to the range is kept before clamping. Examples: 370 with range
        /// -180..180 gives 10, and -200 gives 160. 200 with range 0..90 shifts to -160, which is
        /// 160 below 0 against 110 above 90, so 200 is kept and clamped to 90.
        /// </summary>
        public static float AdaptSphericalValueToRange(float value, float min, float max)
        {
            float adaptedValue = value;
            if (value > max)
            {
                var ecart = value - max;
                // The number of turns is ecart / 360 truncated by the int cast, plus one; ecart
                // 190 gives one turn and 370 gives two. The shifted value therefore always lands
                // strictly below max.
                var equiv = value - (360 * (int)(ecart / 360 + 1));
                if (equiv< min)
                    adaptedValue = (min - equiv) < ecart ? equiv : value;
                else
                    adaptedValue = equiv;
            }
            else if (value < min)
            {
                var ecart = min - value;
                // Mirror case for values below min: the shift lands strictly above min.
                var equiv = value + (360 * (int)(ecart / 360 + 1));
                if (equiv > max)
                    adaptedValue = (equiv - max) < ecart ? equiv : value;
                else
                    adaptedValue = equiv;
            }

            // The final clamp puts the result inside [min, max] whichever branch ran, provided min
            // is not above max.
            adaptedValue = Math.Min(adaptedValue, max);
            adaptedValue = Math.Max(adaptedValue, min);
            return adaptedValue;
        }

        #endregion // PTZ

        #region Error code conversion

        /// <summary>
        /// Parses the device's numeric error text and maps the known codes 600 to 610, 613, 700 and
        /// 701 to SunapiErrorCode values. Non-numeric text, null, and any other number, such as
        /// 611, give SunapiErrorCode.Unknown. That is a different value from UnknownError, which is
        /// returned for 607.
        /// </summary>
        public static SunapiErrorCode StringToErrorCode(string getValue)
        {
            var errorCode = SunapiErrorCode.Unknown;
            if (int.TryParse(getValue, out int nErrorCode))
            {
                switch (nErrorCode)
                {
                    case 600:
                        errorCode = SunapiErrorCode.InvalidSubmenu;
                        break;
                    case 601:
                        errorCode = SunapiErrorCode.InvalidAction;
                        break;
                    case 602:
                        errorCode = SunapiErrorCode.InvalidParameter;
                        break;
                    case 603:
                        errorCode = SunapiErrorCode.MissingParameter;
                        break;
                    case 604:
                        errorCode = SunapiErrorCode.InvalidValue;
                        break;
                    case 605:
                        errorCode = SunapiErrorCode.ListIsFull;
                        break;
                    case 606:
                        errorCode = SunapiErrorCode.DuplicateValue;
                        break;
                    case 607:
                        errorCode = SunapiErrorCode.UnknownError;
                        break;
                    case 608:
                        errorCode = SunapiErrorCode.NotImplemented;
                        break;
                    case 609:
                        errorCode = SunapiErrorCode.NotAuthorized;
                        break;
                    case 610:
                        errorCode = SunapiErrorCode.CannotAccessResource;
                        break;
                    case 613:
                        errorCode = SunapiErrorCode.NotAllowed;
                        break;
                    case 700:
                        errorCode = SunapiErrorCode.NotFound;
                        break;
                    case 701:
                        errorCode = SunapiErrorCode.XmlError;
                        break;
                }
            }
            return errorCode;
        }

        #endregion // Error code conversion

        #region Framerates
        /// <summary>
        /// Expands the FrameRate min/max range into every integer between them; min 1 and max 5
        /// give "1,2,3,4,5". The result is then intersected with any existing AvailableFramerates
        /// list. Nothing is written if the element is missing or either bound does not parse.
        /// </summary>
        public static void UpdateSupportedFramerates(
            SunapiXmlExplorer cgiExplorer,
            EntityCapsConfiguration streamConfig)
        {
            // Assume that framerates are sequential.
            var frameRateElement = cgiExplorer.GetElement("./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='FrameRate']/dataType/int");
            if ((frameRateElement != null) && frameRateElement.GetAttribute("min", out int frameRateMin) && frameRateElement.GetAttribute("max", out int frameRateMax))
            {
                var frameRates = string.Join(",", Enumerable.Range(frameRateMin, (frameRateMax - frameRateMin) + 1));
                UpdateNegativeSupportCheck(streamConfig, ParameterType.AvailableFramerates, ref frameRates);
            }
        }
        #endregion // Framerates
        #region Gov length
        /// <summary>
        /// Uses the codec's own GOVLength range. When the range is found, VariableGov is merged
        /// with true by AND, and MaxGov and MinGov are filled only where still absent. Without a
        /// readable range nothing is written, so an existing VariableGov stays as it was.
        /// </summary>
        public static void UpdateSupportedGovLengths(
            SunapiXmlExplorer cgiExplorer,
            EntityCapsConfiguration streamConfig,
            CodecType codec)
        {
            var govLengthElement = cgiExplorer.GetElement(string.Format(
                "./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='{0}.GOVLength']/dataType/int", codec));

            if ((govLengthElement != null) && govLengthElement.GetAttribute("min", out int govMin) && govLengthElement.GetAttribute("max", out int govMax))
            {
                bool fSupports = true;
                UpdateNegativeSupportCheck(streamConfig, ParameterType.VariableGov, ref fSupports);
                UpdateNegativeSupportCheck(streamConfig, ParameterType.MaxGov, govMax);
                UpdateNegativeSupportCheck(streamConfig, ParameterType.MinGov, govMin);
            }
        }
        #endregion // GOV length
        #region Quality

        /// <summary>
        /// Reads the CompressionLevel range. VideoStreamBestQualitySupported is offered true only
        /// when the range holds more than one value, and is merged with any existing flag. The max
        /// and min go into the internal capabilities, each only if absent. Example: range 1..10
        /// gives supported true, best 10 and normalest 1, while range 5..5 gives supported false.
        /// </summary>
        public static void UpdateSupportedQuality(
            SunapiXmlExplorer cgiExplorer,
            EntityCapsConfiguration streamConfig)
        {
            var qualityElement = cgiExplorer.GetElement("./cgi[@name='media']/submenu[@name='videoprofile']/action[@name='add/update']/parameter[@name='CompressionLevel']/dataType/int");
            if ((qualityElement != null) && qualityElement.GetAttribute("min", out int qualityMin) && qualityElement.GetAttribute("max", out int qualityMax))
            {
                var fSupports = !(qualityMin == qualityMax);
                UpdateNegativeSupportCheck(streamConfig, ParameterType.VideoStreamBestQualitySupported, ref fSupports);
                UpdateNegativeSupportCheck(streamConfig, ParameterType.VideoStreamBestQuality, qualityMax, true);
                UpdateNegativeSupportCheck(streamConfig, ParameterType.VideoStreamNormalestQuality, qualityMin, true);
            }
        }
        #endregion // Quality

        #region Fisheye
        /// <summary>
        /// Reads the boolean FisheyeLens attribute for channelNumber and merges it into
        /// FisheyeLensPresent. Because fisheye is passed by ref, an existing false capability turns
        /// a device true into false. Whenever the merged result is false, the FisheyeLensModel and
        /// FisheyeLensName capabilities are removed. If the attribute is missing or not a boolean,
        /// nothing changes.
        /// </summary>
        public static void UpdateSupportedFisheye(
            SunapiXmlExplorer attributesExplorer,
            EntityCapsConfiguration videoEncoderConfig,
            int channelNumber = 0)
        {
            // Video Channel Capabilities for fisheye
            if (attributesExplorer.GetAttributeValue(string.Format("./group[@name='Image']/category[@name='Support']/channel[@number='{0}']/attribute[@name='FisheyeLens']", channelNumber), out bool fisheye))
            {
                // The device value is printed before the merge, so it can differ from what ends up
                // stored.
                Console.WriteLine(string.Format("Channel {0}: Fisheye present {1}", channelNumber, fisheye));
                UpdateNegativeSupportCheck(videoEncoderConfig, ParameterType.FisheyeLensPresent, ref fisheye);
                if (!fisheye)
                {
                    videoEncoderConfig.Capabilities.RemoveAll(ParameterType.FisheyeLensModel, ParameterType.FisheyeLensName);
                }
            }
        }

        /// <summary>
        /// Reads integer min and max attributes of the element at xpath. Returns false if the
        /// element is missing or either attribute does not parse; callers should then not rely on
        /// the out values.
        /// </summary>
        public static bool GetRangeParameter(SunapiXmlExplorer cgiExplorer, string xpath, out int min, out int max)
        {
            var element = cgiExplorer.GetElement(xpath);
            min = max = 0;
            return (element != null) && element.GetAttribute("min", out min) && element.GetAttribute("max", out max);
        }

        /// <summary>
        /// Returns the value attribute of every element matching xpath, skipping elements that lack
        /// one. The list is empty, not null, when nothing matches.
        /// </summary>
        public static List<string> GetValueListParameter(SunapiXmlExplorer cgiExplorer, string xpath)
        {
            var elements = cgiExplorer.GetElements(xpath);
            var valueList = new List<string>();
            if (elements != null)
            {
                foreach (var elt in elements)
                {
                    if (elt.GetAttribute("value", out string element))
                        valueList.Add(element);
                }
            }
            return valueList;
        }
        #endregion // Fisheye

        #region Channel general PTZ
        // This is supported only in Video encoder of full output-channel
        // Driver will not have channel general PTZ as this is not
        // supported in an individual video encoder (stream only)
        public static void UpdatePtzCapabilities(
            IPtz ptz,
            EntityCapsBuilder capsBuilder,
            EntityCapsConfiguration defaultCapConfiguration,
            int channelNumber = 0,
            int videoEncoderNumber = 1)
        {
            // Builds a new capability configuration from defaultCapConfiguration and always
            // appends it to capsBuilder's sub-entities. When ptz is null or reports no PTZ
            // support, it carries NumberOfInstances 0. Otherwise each feature flag and range is
            // merged through UpdateNegativeSupportCheck, NumberOfInstances is 1, and the encoder
            // and channel numbers are recorded.
            var cameraConfig = new EntityCapsConfiguration(defaultCapConfiguration);
            if ((ptz != null) && ptz.IsPtzSupported)
            {
                // One variable is reused within each feature group. Since the boolean overload
                // writes the merged value back, a false already stored for PtzPan makes PtzTilt
                // false too. The same carry-over applies to the zoom, preset, focus, iris,
                // pattern, tour and aux groups.
                var fSupports = ptz.IsPanTiltSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPan, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzTilt, ref fSupports);

                fSupports = ptz.IsZoomSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzZoomLens, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzDigitalZoom, ref fSupports);

                fSupports = ptz.IsPresetSupported;
                // The preset count and base are written only when presets are supported. The three
                // preset flags below are written either way, as false when unsupported.
                if (ptz.IsPresetSupported)
                {
                    var nb = ptz.MaxNbPresets;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMaxNbPresets, nb);
                    nb = ptz.PresetBase;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPresetBase, nb);
                }
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPreset, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzGetPreset, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzSetPreset, ref fSupports);
                
                // Positions are cast to int, which truncates toward zero, so a PanMin of -179.9 is
                // stored as -179. Each is set only if absent.
                var iVal = (int)ptz.PanMin;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPanMinPosition, iVal);
                iVal = (int)ptz.PanMax;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPanMaxPosition, iVal);
                iVal = (int)ptz.TiltMin;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzTiltMinPosition, iVal);
                iVal = (int)ptz.TiltMax;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzTiltMaxPosition, iVal);
                iVal = (int)ptz.ZoomMax;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzZoomMaxPosition, iVal);
                
                // PtzMaxDiagSpeedAsAttr is offered as true for every PTZ-capable device, so only
                // an existing false turns it off.
                fSupports = true;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMaxDiagSpeedAsAttr, ref fSupports);
                
                fSupports = ptz.IsFocusSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzFocus, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzFocusMode, ref fSupports);
                
                fSupports = ptz.IsIrisSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzIris, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzIrisMode, ref fSupports);
                
                fSupports = ptz.IsHomePositionSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzHome, ref fSupports);
                
                fSupports = ptz.IsSpecificCommandsSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzEtc, ref fSupports);

                fSupports = ptz.IsAutoFocusSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzAutoFocus, ref fSupports);

                fSupports = ptz.IsManualFocusSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzManualFocus, ref fSupports);

                fSupports = ptz.IsAutoIrisSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzAutoIris, ref fSupports);

                fSupports = ptz.IsManualIrisSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzManualIris, ref fSupports);

                fSupports = ptz.IsOneShotAutoFocusSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzOneShotAutoFocus, ref fSupports);

                fSupports = ptz.IsAutoRunSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzAutoRun, ref fSupports);

                fSupports = ptz.IsAbsolutePositionSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPanTiltZoomAbsolutePos, ref fSupports);

                fSupports = ptz.IsRelativePositionSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPanTiltZoomRelativePos, ref fSupports);

                fSupports = ptz.IsGetPositionSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzGetPosition, ref fSupports);

                // The Unknown* ranges reuse the pan, tilt and zoom limits of the position ranges
                // above, plus ZoomMin. They are written only when that space is supported.
                if (ptz.IsUnknownSpaceSupported)
                {
                    var nb = (int)ptz.PanMin;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.UnknownPanMin, nb);
                    nb = (int)ptz.PanMax;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.UnknownPanMax, nb);
                    nb = (int)ptz.TiltMin;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.UnknownTiltMin, nb);
                    nb = (int)ptz.TiltMax;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.UnknownTiltMax, nb);
                    nb = (int)ptz.ZoomMax;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.UnknownZoomMax, nb);
                    nb = (int)ptz.ZoomMin;
                    UpdateNegativeSupportCheck(cameraConfig, ParameterType.UnknownZoomMin, nb);
                }

                // Pattern support is inferred from a positive pattern count; a MaxNbPattern of 0
                // writes false for all four pattern capabilities.
                fSupports = ptz.MaxNbPattern > 0;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPattern, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzRepeatPattern, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPatternSetting, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPatternClear, ref fSupports);
                
                // Counts and bases for patterns, tours and aux are written even when the feature
                // is unsupported, as long as no value is stored yet.
                iVal = ptz.MaxNbPattern;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMaxNbPatterns, iVal);
                iVal = ptz.PatternBase;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPatternBase, iVal);

                fSupports = ptz.IsPresetTourSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzStartPresetTour, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzStopPresetTour, ref fSupports);
                iVal = ptz.MaxNbPresetTour;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMaxNbPresetTours, iVal);
                iVal = ptz.PresetTourBase;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzPresetTourBase, iVal);

                fSupports = ptz.IsAuxSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzAuxOn, ref fSupports);
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzAuxOff, ref fSupports);
                iVal = ptz.MaxNbAux;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMaxNbAux, iVal);
                iVal = ptz.AuxBase;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzAuxBase, iVal);

                // Each OSD menu direction has its own flag and the variable is reset before every
                // call, so no false carries over between them.
                fSupports = ptz.IsOsdMenuDownSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuDown, ref fSupports);
                fSupports = ptz.IsOsdMenuLeftSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuLeft, ref fSupports);
                fSupports = ptz.IsOsdMenuOffSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuOff, ref fSupports);
                fSupports = ptz.IsOsdMenuOnSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuOn, ref fSupports);
                fSupports = ptz.IsOsdMenuRightSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuRight, ref fSupports);
                fSupports = ptz.IsOsdMenuUpSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuUp, ref fSupports);
                fSupports = ptz.IsOsdMenuEnterSupported;
                UpdateNegativeSupportCheck(cameraConfig, ParameterType.PtzMenuEnter, ref fSupports);

                // NumberOfInstancesSpecified is set together with the count in both branches.
                cameraConfig.NumberOfInstancesSpecified = true;
                cameraConfig.NumberOfInstances = 1;
                // The encoder number goes into the public capabilities and the channel number into
                // the internal ones. Both are written with UpdateOrAdd rather than the merge
                // helpers.
                cameraConfig.Capabilities.UpdateOrAdd(ParameterType.PtzVideoEncoderNumber, videoEncoderNumber);
                cameraConfig.InternalCapabilities.UpdateOrAdd(ParameterType.Internal_ChannelNumber, channelNumber);
            }
            else
            {
                cameraConfig.NumberOfInstancesSpecified = true;
                cameraConfig.NumberOfInstances = 0;
            }
            // Runs in both branches, so each call adds one PTZ sub-entity to the builder, even
            // when PTZ is absent.
            capsBuilder.Configuration.SubEntitiesCapsConfiguration.Add(cameraConfig);
        }
        #endregion // Channel general PTZ
        #endregion // Static
    }
}
