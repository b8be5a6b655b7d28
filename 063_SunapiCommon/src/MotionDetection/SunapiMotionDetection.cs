/*
 * Reads the hardware motion-detection limits and current detection type of one SUNAPI camera
 * channel, publishes motion capabilities into the driver's caps builder, and later pushes changed
 * zone settings back to the unit. GetHardwareMotionDetectionCaps must run first: it fills
 * m_motionCaps from the attribute and CGI XML, reads the channel's videoanalysis settings, may
 * switch motion detection on through SetMotionMode, and builds one cached SunapiMotionConfig per
 * ROI. ApplyMotionConfig then depends on that state. It flips the MotionDetection bit of the
 * detection type, builds a config for each zone named in the incoming parameters, and compares it
 * with the cached one. For each changed zone it sends channel-wide sensitivity and thresholds, the
 * ROI coordinates, or an ROI removal. Most unit failures are logged and responseMsg is reset to
 * OK, so one failing request does not stop the rest.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon.MotionDetection
{
    /// <summary>
    /// Each instance is bound to one channel through the constructor.
    /// GetHardwareMotionDetectionCaps must be called before ApplyMotionConfig, because
    /// ApplyMotionConfig reads m_motionCaps and indexes m_motionDetectionZoneConfigs, and only the
    /// caps query fills them.
    /// </summary>
    public class SunapiMotionDetection
    {
        // Members
        private readonly SunapiUnitInfo m_unitInfo;
        /// <summary>
        /// Every HTTP request of this class goes through this retriever. A caller can pass one in;
        /// otherwise the constructor creates a default one.
        /// </summary>
        private readonly SunapiHttpPageRetriever m_pageRetriever;
        /// <summary>
        /// Cached per-zone state: index i holds zone number i + 1. The list is appended to by
        /// CreateMotionDetectionZonesConfig and updated in place by ApplyMotionConfig after each
        /// zone is sent.
        /// </summary>
        private readonly List<SunapiMotionConfig> m_motionDetectionZoneConfigs;
        /// <summary>
        /// Shared limits and flags. GetHardwareMotionLimits fills the ranges and counts, and
        /// SetMotionMode rewrites DetectionType and HardwareMotionConfigurationSupported after each
        /// mode request.
        /// </summary>
        private readonly SunapiMotionCaps m_motionCaps;
        /// <summary>
        /// Sent as the Channel parameter of every request, and matched against
        /// Internal_ChannelNumber to find this channel's encoder configurations.
        /// </summary>
        private readonly int m_channelNumber;
        /// <summary>
        /// Reused by every comma split in this class, for coordinate lists, size pairs, resolutions
        /// and format strings.
        /// </summary>
        private readonly char[] CommaSeparator = new char[] { ',' };

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="unitInfo"></param>
        /// <param name="channelNumber"></param>
        /// <param name="pageRetriever"></param>
        public SunapiMotionDetection(SunapiUnitInfo unitInfo, int channelNumber, SunapiHttpPageRetriever pageRetriever = null)
        {
            m_unitInfo = unitInfo;
            m_channelNumber = channelNumber;
            // A null retriever is replaced here, so m_pageRetriever is never null afterwards.
            m_pageRetriever = pageRetriever ?? new SunapiHttpPageRetriever();
            m_motionDetectionZoneConfigs = new List<SunapiMotionConfig>();
            m_motionCaps = new SunapiMotionCaps();
        }

        /// <summary>
        /// Retrieve the motion detection capabilities.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="attributesExplorer"></param>
        /// <param name="cgiExplorer"></param>
        /// <returns></returns>
        public IEnumerator<ITask> GetHardwareMotionDetectionCaps(ResponseMsg responseMsg, SunapiXmlExplorer attributesExplorer, SunapiXmlExplorer cgiExplorer)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionDetectionCaps: Enter.");

            // If either explorer is missing, the task ends before any limits are read, no zone
            // configs are created and no capabilities are written for the channel.
            if (attributesExplorer == null || cgiExplorer == null) yield break;

            // Check if hardware motion detection is set to not be supported in the xml. If it is, then we don't need to even try to query for caps limits from the unit.
            if (m_unitInfo.CapsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder)
                .Where(c =>
                {
                    bool motionCapability = false;
                    // A configuration blocks the query only when it has the
                    // MotionHardwareInformation internal capability and a MotionCapability value
                    // that parses as the boolean false. A missing or unparsable MotionCapability
                    // does not block, and a single blocking configuration is enough to stop the
                    // whole query.
                    return c.InternalCapabilities.Contains(ParameterType.MotionHardwareInformation) && c.Capabilities.TryGetValue(ParameterType.MotionCapability, out ParamValuePair p) && p.TryGetBoolValue(ref motionCapability) && !motionCapability;
                }).Any())
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionDetectionCaps: Hardware motion detection is set to not supported in the XML. Will not attempt to query hardware motion caps from the unit.");
                yield break;
            }

            // Get limits from the attributes.
            var eventSourceGroupExplorer = attributesExplorer.GetElement("./group[@name='Eventsource']");
            // The definition of the videoanalysis set action is what GetHardwareMotionLimits reads
            // for the object-size ranges and the ROI coordinate format.
            var eventSourceSetExplorer = cgiExplorer.GetElement("./cgi[@name='eventsources']/submenu[@name='videoanalysis']/action[@name='set']");
            // Both explorers are needed. If either is absent, MaxNumberRoi and NbPointsCoordinates
            // keep their SunapiMotionCaps defaults. The view request below then depends on
            // whatever NbPointsCoordinates default applies.
            if (eventSourceGroupExplorer != null && eventSourceSetExplorer != null)
            {
                GetHardwareMotionLimits(eventSourceGroupExplorer, eventSourceSetExplorer);
            }

            // Retrieve the current channel detection type.
            var internalResponseMsg = new SunapiHttpResponseMsg();
            // Only query hardware roi caps if the ROI coordinate format was found.
            if (m_motionCaps.NbPointsCoordinates > 0)
            {
                // internalResponseMsg stays empty when this block is skipped.
                // CreateMotionDetectionZonesConfig then finds no values and builds only disabled
                // zones with zero coordinates.
                var valuePairs = new SunapiValuePairList();
                valuePairs.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber));

                // The View action reads the channel's current videoanalysis settings. Its response
                // parameters feed both the detection type below and the per-zone cache built
                // afterwards.
                var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.EventSource, SunapiMsgSubmenu.VideoAnalysis, SunapiMsgAction.View, valuePairs);
                // responseMsg receives the transport status and internalResponseMsg the parsed
                // response parameters. Both are checked right after the yield.
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                // A failure is either a bad transport status or an ErrorCode parameter in the
                // body. Resetting to OK keeps the capability query from failing as a whole.
                // Parsing still continues below, so a later branch can set the flag again.
                if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionDetectionCaps: Failed to retrieve hardware motion configuration from the unit.");
                    responseMsg.ResetToOkStatus();
                    m_motionCaps.HardwareMotionConfigurationSupported = false;
                }

                // Attempt to parse the detection type from the response msg.
                if (Enum.TryParse(internalResponseMsg.Params.GetValue(SunapiMsgParam.Channel_X_DetectionType), true, out DetectionType detectionType))
                {
                    // Reached only when the DetectionType value in the response parses,
                    // case-insensitively, to a DetectionType name. When it does not, the supported
                    // flag keeps the value from the error branch or the SunapiMotionCaps default.
                    m_motionCaps.DetectionType = detectionType;
                    // We want to keep the exsiting mode if detection type is MotionDetection or MDAndIV.
                    if (m_motionCaps.DetectionType == DetectionType.Off)
                    {
                        // With detection off, motion detection is switched on. SetMotionMode sets
                        // HardwareMotionConfigurationSupported and DetectionType from the result
                        // of that request.
                        yield return new SafeIterativeTask(() => SetMotionMode(responseMsg, DetectionType.MotionDetection));
                    }
                    else if (m_motionCaps.DetectionType == DetectionType.IntelligentVideo)
                    {
                        // With only intelligent video active, MDAndIV is requested so that motion
                        // detection is added rather than replacing the current mode.
                        yield return new SafeIterativeTask(() => SetMotionMode(responseMsg, DetectionType.MDAndIV));
                    }
                    else if (m_motionCaps.DetectionType == DetectionType.MotionDetection || m_motionCaps.DetectionType == DetectionType.MDAndIV)
                    {
                        // Hardware motion detection is already enabled on the device.
                        m_motionCaps.HardwareMotionConfigurationSupported = true;
                    }
                    else
                    {
                        // Any other parsed detection type leaves hardware motion configuration
                        // disabled.
                        m_motionCaps.HardwareMotionConfigurationSupported = false;
                    }
                }
            }

            // Create our local data containers for each motion zone.
            CreateMotionDetectionZonesConfig(internalResponseMsg);

            // Negative capability list:
            // Find all video configurations of the channel in the caps builder to set the supportedParameters capability on.
            var videoStreamConfigurations = m_unitInfo.CapsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder)
                .Where(c => c.InternalCapabilities.TryGetValue(ParameterType.Internal_ChannelNumber, out var pair) && pair.Value == m_channelNumber.ToString()).ToList();

            // Both messages are diagnostic only. With no match the loop below does nothing, and
            // with several matches each one receives the same masks.
            if (videoStreamConfigurations.Count == 0)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "Could not find video encoder configuration to set motion config capabilities.");
            }
            else if (videoStreamConfigurations.Count != 1)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, $"Found {videoStreamConfigurations.Count} video encoder configuration that has Channel Number == {m_channelNumber}. Will be setting values to all {videoStreamConfigurations.Count} of them.");
            }
            foreach (var videoStreamConfiguration in videoStreamConfigurations)
            {
                // Parameters masks
                var motionCapability = false;
                // Mask defaults for the unsupported case: MotionCapability false, the three region
                // flags true, and zero ROIs. motionSensitivity stays false in both cases because
                // nothing below changes it.
                var motionSensitivity = false;
                var motionRegionRightBottomCoordInfo = true;
                var motionRegionLeftTopCoordInfo = true;
                var motionNumOfRegion = true;
                var maxNumberRoi = 0;

                // When hardware configuration is supported, every mask except motionSensitivity
                // flips, and the ROI count comes from the unit's MaxROI limit, or 1 as the
                // fallback.
                if (m_motionCaps.HardwareMotionConfigurationSupported)
                {
                    motionCapability = true;
                    motionRegionRightBottomCoordInfo = false;
                    motionRegionLeftTopCoordInfo = false;
                    motionNumOfRegion = false;
                    maxNumberRoi = m_motionCaps.MaxNumberRoi;
                }

                // Each call hands one mask to the shared helper for this encoder configuration.
                // The order of these calls carries no dependency between them.
                SunapiHelpers.UpdateNegativeSupportCheck(videoStreamConfiguration, ParameterType.MotionCapability, ref motionCapability);
                SunapiHelpers.UpdateNegativeSupportCheck(videoStreamConfiguration, ParameterType.MotionNumOfRegion, ref motionNumOfRegion); // Reverse
                SunapiHelpers.UpdateNegativeSupportCheck(videoStreamConfiguration, ParameterType.MotionSensitivityInfo, ref motionSensitivity);
                SunapiHelpers.UpdateNegativeSupportCheck(videoStreamConfiguration, ParameterType.MotionRegionLeftTopCoordInfo, ref motionRegionLeftTopCoordInfo);
                SunapiHelpers.UpdateNegativeSupportCheck(videoStreamConfiguration, ParameterType.MotionRegionRightBottomCoordInfo, ref motionRegionRightBottomCoordInfo);
                // The integer overload publishes the ROI count, which is 0 when hardware
                // configuration is unsupported.
                SunapiHelpers.UpdateNegativeSupportCheck(videoStreamConfiguration, ParameterType.MaxNumberRoi, maxNumberRoi);
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionDetectionCaps: Exit.");
        }

        /// <summary>
        /// Apply motion config from PlayerClient. 
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="setConfigParams"></param>
        /// <returns></returns>
        public IEnumerator<ITask> ApplyMotionConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:ApplyMotionConfig: Enter.");

            // Update the detection type before applying the rest of the config.
            // If the unit does not support hardware motion setting, the roi configuration request is not taken into account (because it will fail).
            if (m_motionCaps.HardwareMotionConfigurationSupported && setConfigParams.Params.TryGetValue(ParameterType.MotionHardwareEnabled, out ParamValuePair motionHardwareEnabledPair))
            {
                // Starts from the cached type so only the MotionDetection bit changes and any
                // other bits, such as intelligent video, are kept.
                var newDetectionType = m_motionCaps.DetectionType;

                bool motionHardwareEnabled = false;
                // A value that does not parse as a boolean is treated the same as false, which
                // clears the MotionDetection bit.
                if (motionHardwareEnabledPair.TryGetBoolValue(ref motionHardwareEnabled) && motionHardwareEnabled)
                {
                    // Change MDFeatures ON
                    newDetectionType |= DetectionType.MotionDetection;
                }
                else
                {
                    // Change MDFeatures OFF
                    newDetectionType &= ~DetectionType.MotionDetection;
                }

                // A mode request is sent only when the bit actually changed. SetMotionMode already
                // stores the new type on success and clears the supported flag on failure, so the
                // assignment after it only repeats the success case.
                if (m_motionCaps.DetectionType != newDetectionType)
                {
                    yield return new SafeIterativeTask(() => SetMotionMode(responseMsg, newDetectionType));
                    if (m_motionCaps.HardwareMotionConfigurationSupported) m_motionCaps.DetectionType = newDetectionType;
                }

                // Re-checked after SetMotionMode, which may have cleared the flag. Zone settings
                // are sent only when the resulting type is exactly MotionDetection or MDAndIV; any
                // other combination is logged as not enabled.
                if (m_motionCaps.HardwareMotionConfigurationSupported && (m_motionCaps.DetectionType == DetectionType.MotionDetection || m_motionCaps.DetectionType == DetectionType.MDAndIV))
                {
                    // Apply all motion config that was changed.
                    var filteredParams = setConfigParams.Params.Where(p => p.NumSpecified).GroupBy(p => p.Num);
                    // Only parameters with a zone number are grouped, one group per zone. For
                    // example, Num=1 enable, Num=1 coordinates and Num=2 sensitivity give two
                    // groups. Parameters without a Num, such as MotionHardwareEnabled, are not
                    // used here.
                    foreach (var paramGroup in filteredParams)
                    {
                        var motionZone = paramGroup.Key;
                        var params_list = paramGroup.ToList();
                        // The new config is built from this group alone. Fields that the group
                        // does not mention keep the values CreateMotionConfig leaves, not the
                        // cached ones.
                        var newMotionConfig = CreateMotionConfig(motionZone, params_list);
                        // Zone numbers are 1-based. A Num of 0, or one above the cached count,
                        // makes this indexer throw ArgumentOutOfRangeException.
                        var oldMotionConfig = m_motionDetectionZoneConfigs[motionZone - 1];
                        // Only a zone whose new config differs from the cached one causes any
                        // request to the unit.
                        if (newMotionConfig != oldMotionConfig)
                        {
                            // SetMotionConfig logs unit failures and resets them to OK, so the
                            // loop continues with the next zone.
                            yield return new SafeIterativeTask(() => SetMotionConfig(responseMsg, newMotionConfig, oldMotionConfig));

                            // The cache is replaced after the send whether or not the unit
                            // accepted it. Later comparisons are therefore made against the
                            // requested values.
                            m_motionDetectionZoneConfigs[motionZone - 1] = newMotionConfig;
                        }
                    }
                }
                else
                {
                    DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:SetConfig_VideoStream: Hardware motion detection is not enabled.");
                }
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:ApplyMotionConfig: Exit.");
        }

        /// <summary>
        /// This method creates our local data containers for each motion zone.
        /// </summary>
        /// <param name="internalResponseMsg">The response message from the camera.</param>
        private void CreateMotionDetectionZonesConfig(SunapiHttpResponseMsg internalResponseMsg)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:CreateMotionDetectionZonesConfig: Enter.");

            // Sensitivity and ROI mode are channel-wide and copied into every zone. If parsing
            // fails, Enum.TryParse leaves the enum's default value, and the result flags are not
            // checked.
            var enum_ok = Enum.TryParse(internalResponseMsg.Params.GetValue(SunapiMsgParam.Channel_X_Sensitivity), true, out SensitivityType sensitivity);
            // The raw "w,h" strings are parsed once per zone by ParseObjectSizeValue. A missing
            // value gives a 0×0 size.
            var maxObjectSizeValue = internalResponseMsg.Params.GetValue(SunapiMsgParam.Channel_X_MaxObjectSize);
            var minObjectSizeValue = internalResponseMsg.Params.GetValue(SunapiMsgParam.Channel_X_MinObjectSize);
            var enum_ok2 = Enum.TryParse(internalResponseMsg.Params.GetValue(SunapiMsgParam.Channel_X_RoiMode), true, out RoiMode roiMode);

            // All the indices of all the ROI zones are available but sometimes there are no coordinates provided for that zone that's why we group the all available zones and find the coordinates after grouping.
            var groupedResponsesList = internalResponseMsg.Params.Where(p => p.FormatItemValues != null && p.FormatItemValues.Length == 2).GroupBy(p => p.FormatItemValues[1]).ToList();

            // The grouping above takes every response parameter with exactly two format items and
            // groups it by the second one, which is matched below against the zone number as a
            // string. Exactly MaxNumberRoi zones are created, numbered 1 to MaxNumberRoi.
            for (var i = 0; i < m_motionCaps.MaxNumberRoi; i++)
            {
                var motionConfigZone = new SunapiMotionConfig();

                // Defaults describe a disabled zone at the origin. Only a parsable coordinate
                // entry below enables it.
                motionConfigZone.Enabled = false;
                motionConfigZone.Num = i + 1;
                motionConfigZone.MaxObjectSize = ParseObjectSizeValue(maxObjectSizeValue);
                motionConfigZone.MinObjectSize = ParseObjectSizeValue(minObjectSizeValue);
                motionConfigZone.RoiMode = roiMode;
                motionConfigZone.Sensitivity = sensitivity;
                motionConfigZone.TopLeft = new Point(0, 0);
                motionConfigZone.BottomRight = new Point(0, 0);

                // GroupBy keys are unique, so at most one group matches. The key is compared as a
                // string against the invariant-culture zone number, for example "3" for i = 2.
                var groupedList_w_index = groupedResponsesList.SingleOrDefault(g => ((string)g.Key) == (i + 1).ToString(CultureInfo.InvariantCulture));
                if (groupedList_w_index != null)
                {
                    // Only the first parameter of the group is read. Any further parameters with
                    // the same zone index are ignored.
                    var coordinates = groupedList_w_index.ElementAt(0);
                    if (coordinates != null)
                    {
                        // Empty entries are dropped, so "10,,20,300,400" counts as four values.
                        var coordinateValues = coordinates.Value.Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries);
                        // X,Y,h,w => Starting coordinates, Height, Width
                        if ((coordinateValues.Length == 4 && int.TryParse(coordinateValues[0], out int x1) && int.TryParse(coordinateValues[1], out int y1)
                            && int.TryParse(coordinateValues[2], out int h) && int.TryParse(coordinateValues[3], out int w)) ||
                            // X1,Y1,X2,Y2 => Starting coordinates, Ending coordinates
                            (coordinateValues.Length == 8 && int.TryParse(coordinateValues[0], out x1) && int.TryParse(coordinateValues[1], out y1)
                            && int.TryParse(coordinateValues[4], out h) && int.TryParse(coordinateValues[5], out w)))
                        {
                            // Two layouts are accepted. Four values "10,20,300,400" give TopLeft
                            // (10,20) and BottomRight (300,400). Eight values
                            // "10,20,300,20,300,400,10,400" read indices 0, 1, 4 and 5 and give
                            // the same result. Any other count, or a non-integer entry, leaves the
                            // zone disabled at zero.
                            motionConfigZone.TopLeft = new Point(x1, y1);
                            motionConfigZone.BottomRight = new Point(h, w);
                            motionConfigZone.Enabled = true;
                        }
                    }
                }

                // Zones are appended in number order, so zone n lands at index n - 1 as
                // ApplyMotionConfig expects.
                m_motionDetectionZoneConfigs.Add(motionConfigZone);
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:CreateMotionDetectionZonesConfig: Exit.");
        }

        /// <summary>
        /// Helper method that takes a list of driver paramValuePairs and creates a SunapiMotionDetectionConfig object
        /// </summary>
        /// <param name="zone"></param>
        /// <param name="pairs"></param>
        /// <returns></returns>
        private SunapiMotionConfig CreateMotionConfig(int zone, List<ParamValuePair> pairs)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:CreateMotionConfig: Enter.");

            // Enabled, coordinates, sizes and sensitivity keep the SunapiMotionConfig defaults
            // unless a matching parameter is present in pairs.
            var config = new SunapiMotionConfig();
            config.Num = zone;
            // RoiMode is always Inside here. If the cached zone holds another mode,
            // SendMotionSensitivityAndThresholds sees the difference and sends RoiMode.
            config.RoiMode = RoiMode.Inside;

            // Parameters of other types are ignored. If the same type appears twice, the later one
            // overwrites the earlier.
            foreach (var p in pairs)
            {
                var paramValuePair = (ParamValuePair)p;
                switch (paramValuePair.ParamEnum)
                {
                    case ParameterType.MotionDetectEnabled:
                        bool enable = false;
                        // An unparsable value leaves Enabled at its default.
                        if (paramValuePair.TryGetBoolValue(ref enable))
                        {
                            config.Enabled = enable;
                        }
                        break;
                    case ParameterType.MotionRoiCoordinates:
                        // Driver is going to send us a value conforming to a range of 0 - 1.
                        // ex. 0.3456, 0.3456, 0.3456, 0.3456 | x, y, w, h
                        // Once we have it, we will convert it into an integer based on the range of the motion_x_x_coordinates.
                        string[] values = (paramValuePair.Value ?? string.Empty).Split(CommaSeparator);
                        // Exactly four comma parts are needed, each parsed with the invariant
                        // culture. Empty entries are not removed here, so "0.1,,0.2,0.3" is
                        // rejected. A null value becomes an empty string, gives one part and is
                        // ignored.
                        if (values.Length == 4 && double.TryParse(values[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double dx1) && double.TryParse(values[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double dy1)
                            && double.TryParse(values[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double dh) && double.TryParse(values[3], NumberStyles.Any, CultureInfo.InvariantCulture, out double dw))
                        {
                            // The first two values are mapped from 0..1 onto the unit's ROI ranges
                            // by MsgHelpers. Convert.ToInt32 then rounds to the nearest integer,
                            // with ties to even.
                            int x1 = Convert.ToInt32(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, m_motionCaps.RoiWidth.Item1, m_motionCaps.RoiWidth.Item2, dx1));
                            int y1 = Convert.ToInt32(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, m_motionCaps.RoiHeight.Item1, m_motionCaps.RoiHeight.Item2, dy1));
                            config.TopLeft = new Point(x1, y1);

                            // BottomRight.X comes from the fourth value scaled on the width range,
                            // and BottomRight.Y from the third value scaled on the height range.
                            int h = Convert.ToInt32(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, m_motionCaps.RoiWidth.Item1, m_motionCaps.RoiWidth.Item2, dw));
                            int w = Convert.ToInt32(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 1, m_motionCaps.RoiHeight.Item1, m_motionCaps.RoiHeight.Item2, dh));
                            config.BottomRight = new Point(h, w);
                        }
                        break;
                    case ParameterType.MotionMaxObjectSize:
                        // Driver is going to send us a percentage.
                        // Once we have it, we will convert it into an integer in the min-max range of the unit.
                        int motionMaxObjSizeThreshold = ConvertThresholdToSize(paramValuePair, m_motionCaps.MaxObjectSizeRange.X, m_motionCaps.MaxObjectSizeRange.Right);
                        int motionMaxObjSizeThreshold2 = ConvertThresholdToSize(paramValuePair, m_motionCaps.MaxObjectSizeRange.Y, m_motionCaps.MaxObjectSizeRange.Bottom);
                        config.MaxObjectSize = new Size(motionMaxObjSizeThreshold, motionMaxObjSizeThreshold2);
                        break;
                    case ParameterType.MotionMinObjectSize:
                        // Driver is going to send us a percentage.
                        // Once we have it, we will convert it into an integer in the min-max range of the unit.
                        int motionMinObjSizeThreshold = ConvertThresholdToSize(paramValuePair, m_motionCaps.MinObjectSizeRange.X, m_motionCaps.MinObjectSizeRange.Right);
                        int motionMinObjSizeThreshold2 = ConvertThresholdToSize(paramValuePair, m_motionCaps.MinObjectSizeRange.Y, m_motionCaps.MinObjectSizeRange.Bottom);
                        config.MinObjectSize = new Size(motionMinObjSizeThreshold, motionMinObjSizeThreshold2);
                        break;
                    case ParameterType.MotionSensitivity:
                        // Driver is going to send us a percentage.
                        // Once we have it, we will convert it into an integer count of the enum.
                        int sense = 0;
                        // A non-integer value leaves Sensitivity at its default.
                        if (paramValuePair.TryGetIntValue(ref sense))
                        {
                            Array array = Enum.GetValues(typeof(SensitivityType));
                            // Enum.GetValues returns the values ordered by their underlying
                            // numbers. The percentage is mapped to an index from 0 to count - 1
                            // and rounded with Math.Round, which rounds ties to even.
                            int index = Convert.ToInt32(Math.Round(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0.0, 100, 0, array.Length - 1, sense)));
                            config.Sensitivity = (SensitivityType)array.GetValue(index);
                        }
                        break;

                }
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:CreateMotionConfig: Exit.");
            return config;
        }

        /// <summary>
        /// Helper method to get the limit attributes from the Eventsource group explorer and put them in the SunapiMotionCaps member.
        /// </summary>
        /// <param name="eventSourceGroupExplorer"></param>
        /// <param name="eventSourceSetExplorer"></param>
        private void GetHardwareMotionLimits(SunapiXmlExplorer eventSourceGroupExplorer, SunapiXmlExplorer eventSourceSetExplorer)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionLimits: Enter.");

            // MaxROI sets how many zone configs are created. The fallback of 1 keeps at least one
            // zone.
            if (eventSourceGroupExplorer.GetAttribute("category[@name='Limit']/attribute[@name='MaxROI']", "value", out int value))
            {
                m_motionCaps.MaxNumberRoi = value;
            }
            else
            {
                m_motionCaps.MaxNumberRoi = 1;
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionLimits: MaxRoi not found in the attributes, using 1 as fallback.");
            }

            // All four ROI bounds must be present. The ranges are stored as (min, max) pairs for
            // the 0..1 coordinate mapping in CreateMotionConfig.
            if (eventSourceGroupExplorer.GetAttribute("category[@name='Limit']/attribute[@name='ROICoordinate.MinX']", "value", out int x) &&
                eventSourceGroupExplorer.GetAttribute("category[@name='Limit']/attribute[@name='ROICoordinate.MaxX']", "value", out int xm) &&
                eventSourceGroupExplorer.GetAttribute("category[@name='Limit']/attribute[@name='ROICoordinate.MinY']", "value", out int y) &&
                eventSourceGroupExplorer.GetAttribute("category[@name='Limit']/attribute[@name='ROICoordinate.MaxY']", "value", out int ym))
            {
                m_motionCaps.RoiWidth = Tuple.Create(x, xm);
                m_motionCaps.RoiHeight = Tuple.Create(y, ym);
            }
            else
            {
                // Get the highest resolution of the channel in the driver's caps.
                var channelConfiguration = m_unitInfo.CapsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder)
                    .FirstOrDefault(c =>
                    {
                        int channelNumber = 0;
                        // The fallback uses the encoder configuration whose internal channel
                        // number parses as an integer equal to this channel.
                        return c.InternalCapabilities.TryGetValue(ParameterType.Internal_ChannelNumber, out var p) && p.TryGetIntValue(ref channelNumber) && channelNumber == m_channelNumber;
                    });

                if (channelConfiguration != null)
                {
                    // The first video stream with a positive instance count supplies the
                    // resolution list.
                    var resolutions = channelConfiguration.GetSubEntityCapsConfigurationList(EntityType.VideoStream)
                        .FirstOrDefault(s => s.NumberOfInstancesSpecified && s.NumberOfInstances > 0);

                    if (resolutions != null && resolutions.Capabilities.TryGetValue(ParameterType.StreamResolution, out var resolutionPair))
                    {
                        var maxWidth = 0;
                        var maxHeight = 0;

                        // Entries are lowercased so that "1920X1080" also splits on 'x'. The
                        // largest area wins: "640x480,1920x1080" gives 1920×1080, so RoiWidth
                        // becomes (0,1919) and RoiHeight (0,1079). Entries that are not two
                        // integers are skipped.
                        foreach (var item in resolutionPair.Value.ToLowerInvariant().Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries))
                        {
                            var resolution = item.Trim().Split('x');
                            if (resolution.Length == 2 && int.TryParse(resolution[0], out int width) && int.TryParse(resolution[1], out int height))
                            {
                                if (width * height > maxWidth * maxHeight)
                                {
                                    maxWidth = width;
                                    maxHeight = height;
                                }
                            }
                        }

                        // If no entry parsed, both ROI ranges keep their previous values.
                        if (maxWidth != 0 && maxHeight != 0)
                        {
                            m_motionCaps.RoiWidth = Tuple.Create(0, maxWidth - 1);
                            m_motionCaps.RoiHeight = Tuple.Create(0, maxHeight - 1);
                        }
                    }
                }
            }

            // Each range is replaced only when its format info was found. Otherwise the
            // SunapiMotionCaps default stays.
            if (GetObjectSizeRange(eventSourceSetExplorer, "parameter[@name='MaximumObjectSize']/dataType/string[@format='w,h']", "formatInfo", out Rectangle objectSizeRange))
            {
                m_motionCaps.MaxObjectSizeRange = objectSizeRange;
            }
            if (GetObjectSizeRange(eventSourceSetExplorer, "parameter[@name='MinimumObjectSize']/dataType/string[@format='w,h']", "formatInfo", out objectSizeRange))
            {
                m_motionCaps.MinObjectSizeRange = objectSizeRange;
            }
            // The point count is half the number of comma parts in the coordinate format, so a
            // format with 8 parts gives 4 points. Only a count accepted by
            // ValidateNbPointsCoordinate is stored, and when it stays 0 the caps query skips its
            // view request.
            if (eventSourceSetExplorer.GetAttribute("parameter[@name='ROI.#.Coordinate']/dataType/string", "format", out string format))
            {
                var numberOfPoints = format.Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries).Length / 2;
                if (SunapiHelpers.ValidateNbPointsCoordinate(numberOfPoints))
                {
                    m_motionCaps.NbPointsCoordinates = numberOfPoints;
                }
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiMotionDetection:GetHardwareMotionLimits: Exit.");
        }

        /// <summary>
        /// Helper method for setting the lines for a particular motion zone config.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="newMotionConfig"></param>
        /// <param name="oldMotionConfig"></param>
        /// <returns></returns>
        private IEnumerator<ITask> SetMotionConfig(ResponseMsg responseMsg, SunapiMotionConfig newMotionConfig, SunapiMotionConfig oldMotionConfig)
        {
            // Setting sensitivity before motion zone enabled.
            if (newMotionConfig.Num == 1 && newMotionConfig.Enabled)
            {
                // Sensitivity and object sizes are sent only with zone 1 and only when it is
                // enabled. The request carries just the channel and no ROI index, and these values
                // are channel-wide.
                yield return new SafeIterativeTask(() => SendMotionSensitivityAndThresholds(responseMsg, newMotionConfig, oldMotionConfig));
            }

            // Setting position before motion zone enabled.
            if (newMotionConfig.Enabled != oldMotionConfig.Enabled || newMotionConfig.Coordinates(4) != oldMotionConfig.Coordinates(4))
            {
                // Set new motion zone position first.
                if (newMotionConfig.Enabled)
                {
                    // The change test above always compares the 4-point coordinate form, while the
                    // request sends the form given by the unit's NbPointsCoordinates.
                    yield return new SafeIterativeTask(() => SendMotionRoiCoordinates(responseMsg, newMotionConfig, m_motionCaps.NbPointsCoordinates));
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiMotionDetection:SetMotionConfig: Failed to apply ROI for motion zone {newMotionConfig.Num} on the unit.");
                        // The error is logged and cleared so the caller can go on with other
                        // zones.
                        responseMsg.ResetToOkStatus();
                    }
                }
                // Deleting motion zone position
                else
                {
                    // The Remove action with RoiIndex set to the zone number clears that zone's
                    // ROI on the unit when the zone is disabled.
                    var parameters = new SunapiValuePairList();
                    parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber));
                    parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.RoiIndex, newMotionConfig.Num));

                    var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.EventSource, SunapiMsgSubmenu.VideoAnalysis, SunapiMsgAction.Remove, parameters);
                    var internalResponseMsg = new SunapiHttpResponseMsg();
                    yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                    // Only the transport status is checked for the removal. The error is logged
                    // and reset to OK.
                    if (!responseMsg.IsOk())
                    {
                        DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiMotionDetection:SetMotionConfig: Failed to remove motion zone ({newMotionConfig.Num}) position on the unit.");
                        responseMsg.ResetToOkStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Set all motion sensitivities and thresholds.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="newMotionConfig"></param>
        /// <param name="oldMotionConfig"></param>
        /// <returns></returns>
        private IEnumerator<ITask> SendMotionSensitivityAndThresholds(ResponseMsg responseMsg, SunapiMotionConfig newMotionConfig, SunapiMotionConfig oldMotionConfig)
        {    
            // Channel is always the first entry, so a count above 1 below means at least one
            // setting changed.
            var parameters = new SunapiValuePairList();
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber));
            
            // Only values that differ from the cached zone are added. Sizes are sent as "w,h", so
            // Size(50,60) becomes "50,60".
            if (newMotionConfig.MaxObjectSize != oldMotionConfig.MaxObjectSize)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair> .Build(SunapiMsgParam.MaxObjectSize, $"{newMotionConfig.MaxObjectSize.Width},{newMotionConfig.MaxObjectSize.Height}"));
            }
            if (newMotionConfig.MinObjectSize != oldMotionConfig.MinObjectSize)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.MinObjectSize, $"{newMotionConfig.MinObjectSize.Width},{newMotionConfig.MinObjectSize.Height}"));
            }

            if (newMotionConfig.Sensitivity != oldMotionConfig.Sensitivity)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Sensitivity, newMotionConfig.Sensitivity));
            }

            // This is an exception for DRV-2137. We should never have to send this roiMode value again.
            if (newMotionConfig.RoiMode != oldMotionConfig.RoiMode)
            {
                parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.RoiMode, newMotionConfig.RoiMode));
            }

            // When nothing changed, no request is sent at all.
            if (parameters.Count > 1)
            {
                var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.EventSource, SunapiMsgSubmenu.VideoAnalysis, SunapiMsgAction.Set, parameters);
                var internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

                // Transport errors and ErrorCode responses are logged and reset, so zone
                // coordinates are still sent afterwards.
                if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiMotionDetection:SendMotionSensitivityAndThresholds: Failed to apply motion zone ({newMotionConfig.Num}) settings on the unit.");
                    responseMsg.ResetToOkStatus();
                }
            }
        }

        /// <summary>
        /// Set a motion's coordinates.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="newMotionConfig"></param>
        /// <param name="nbPoints"></param>
        /// <returns></returns>
        private IEnumerator<ITask> SendMotionRoiCoordinates(ResponseMsg responseMsg, SunapiMotionConfig newMotionConfig, int nbPoints)
        {
            var parameters = new SunapiValuePairList();
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber));
            // The zone number is passed to the builder along with the coordinates, as the index
            // for the per-ROI coordinate parameter.
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.RoiCoordinate, newMotionConfig.Coordinates(nbPoints), newMotionConfig.Num));

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.EventSource, SunapiMsgSubmenu.VideoAnalysis, SunapiMsgAction.Set, parameters);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));


            // A transport failure is only logged and left in responseMsg. An ErrorCode in the body
            // sets UnknownError. In both cases SetMotionConfig sees the status and resets it if it
            // is not OK.
            if (!responseMsg.IsOk())
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiMotionDetection:SendMotionRoiCoordinates: Failed to send command to apply motion zone ({newMotionConfig.Num}) position on the unit.");
            }
            else if (internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiMotionDetection:SendMotionRoiCoordinates: Failed to apply motion zone ({newMotionConfig.Num}) position on the unit.");
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "SunapiMotionDetection:SendMotionRoiCoordinates: Failed to apply motion config.");
            }
        }

        /// <summary>
        /// Set the motion mode.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="detectionType"></param>
        /// <returns></returns>
        private IEnumerator<ITask> SetMotionMode(ResponseMsg responseMsg, DetectionType detectionType)
        {
            var parameters = new SunapiValuePairList();
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Channel, m_channelNumber));
            // The requested type is passed as a DetectionType value. On success it also becomes
            // the cached DetectionType.
            parameters.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.DetectionType, detectionType));

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.EventSource, SunapiMsgSubmenu.VideoAnalysis, SunapiMsgAction.Set, parameters);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalResponseMsg));

            // Failure clears the supported flag and resets the status, so callers check
            // HardwareMotionConfigurationSupported rather than responseMsg. Success stores the
            // requested type and marks hardware configuration as supported.
            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                responseMsg.ResetToOkStatus();
                m_motionCaps.HardwareMotionConfigurationSupported = false;
            }
            else
            {
                m_motionCaps.DetectionType = detectionType;
                m_motionCaps.HardwareMotionConfigurationSupported = true;
            }
        }

        /// <summary>
        /// Helper method to convert a threshold percentage to a specific object size.
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private int ConvertThresholdToSize(ParamValuePair pair, int minValue, int maxValue)
        {
            // An unparsable value returns 0, not minValue.
            int sizeOut = 0;
            double value = 0;
            if (pair.TryGetDoubleValue(ref value))
            {
                // The percentage 0..100 is mapped onto minValue..maxValue by MsgHelpers.
                // Convert.ToInt32 rounds to the nearest integer, with ties to even.
                sizeOut = Convert.ToInt32(MsgHelpers.ConvertExtensionRangeToDriverRangeValue(0, 100, minValue, maxValue, value));
            }
            return sizeOut;
        }

        /// <summary>
        /// Helper method to parse the format of an object size value into the Size struct.
        /// </summary>
        /// <param name="objectSize"></param>
        /// <returns></returns>
        private Size ParseObjectSizeValue(string objectSize)
        {
            // Null, empty or malformed input returns 0×0. For example, "320,240" gives
            // Size(320,240), while "320" or "a,b" gives 0×0.
            Size outputSize = new Size(0, 0);

            if (!string.IsNullOrEmpty(objectSize))
            {
                var sizeStrings = objectSize.Split(CommaSeparator, StringSplitOptions.RemoveEmptyEntries);
                if (sizeStrings.Length == 2 && int.TryParse(sizeStrings[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var parsedWidth) && int.TryParse(sizeStrings[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var parsedHeight))
                {
                    outputSize.Width = parsedWidth;
                    outputSize.Height = parsedHeight;
                }
            }

            return outputSize;
        }

        /// <summary>
        /// Helper method to convert a ObjectSize formated string in a rectangle and verify if the values have been found.
        /// </summary>
        /// <param name="setExplorer"></param>
        /// <param name="xpath"></param>
        /// <param name="attribute"></param>
        /// <param name="objectSizeRange"></param>
        /// <returns></returns>
        static bool GetObjectSizeRange(SunapiXmlExplorer setExplorer, string xpath, string attribute, out Rectangle objectSizeRange)
        {
            // Starts empty, so a caught exception or a missing attribute returns an all-zero
            // rectangle.
            objectSizeRange = new Rectangle();
            var found = false;

            // found becomes true as soon as the attribute exists and parsing does not throw, even
            // when no pattern matches and the rectangle stays zero.
            if (setExplorer.GetAttribute(xpath, attribute, out string objectSizeSring))
            {
                try
                {
                    var tempObjectSizeRange = new Rectangle();
                    // Regex to match all the possible w(Min=%d, Max=%d),h(Min=%d, Max=%d) combinations.
                    foreach (Match match in Regex.Matches(objectSizeSring, "w\\(Min=(?<w_min>\\d+),Max=(?<w_max>\\d+)\\),h\\(Min=(?<h_min>\\d+),Max=(?<h_max>\\d+)\\)"))
                    {
                        // The pattern allows no spaces. "w(Min=1,Max=100),h(Min=2,Max=50)" gives
                        // X=1, Y=2, Width=99 and Height=48, so Right=100 and Bottom=50. If several
                        // matches occur, the last one wins.
                        tempObjectSizeRange.X = Int32.Parse(match.Groups["w_min"].Value, NumberStyles.Any, CultureInfo.InvariantCulture);
                        tempObjectSizeRange.Y = Int32.Parse(match.Groups["h_min"].Value, NumberStyles.Any, CultureInfo.InvariantCulture);
                        tempObjectSizeRange.Width = Int32.Parse(match.Groups["w_max"].Value, NumberStyles.Any, CultureInfo.InvariantCulture) - tempObjectSizeRange.X;
                        tempObjectSizeRange.Height = Int32.Parse(match.Groups["h_max"].Value, NumberStyles.Any, CultureInfo.InvariantCulture) - tempObjectSizeRange.Y;
                    }
                    // Only reached without an exception. An Int32.Parse overflow jumps to the
                    // catch and returns false.
                    objectSizeRange = tempObjectSizeRange;
                    found = true;
                }
                catch(Exception)
                { }
            }

            return found;
        }
    }
}
