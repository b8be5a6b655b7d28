/*
 * Maps the driver's generic parameter types onto this unit's message parameters and their key
 * strings, and converts values between the generic and unit forms. One shared Instance is created
 * and filled by Init from the static constructor, so the mapping table is ready before any caller
 * uses it. Motion level values pass through ConvertMotionLevel and Normalize. ROI positions are
 * parsed and pushed into a configuration comparer. Two static helpers translate between zoom
 * factors and zoom steps by linear interpolation over a fixed table, and GetActionString supplies
 * the action prefix for parameter request strings.
 */
using Cameras.Common.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SeldeTix
{
    // Class parses the genericParams and fills up the params map accordingly.
    internal sealed class EvderelParamsConverter : UnitDriverBase.ParamsConverter<EvderelMsgParam, EvderelMsgParamValuePair, EvderelMsgValuePairList>
    {
        #region Constructor
        /// <summary>
        /// The field initializer runs before the static constructor body, so Instance already
        /// exists when Init is called on it.
        /// </summary>
        public static readonly EvderelParamsConverter Instance = new EvderelParamsConverter();

        static EvderelParamsConverter()
        {
            // The static constructor runs once per type load, so the mapping table is filled a
            // single time for the shared instance.
            Instance.Init();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Each Add binds a generic ParameterType, a unit EvderelMsgParam and the unit's key
        /// string, with an optional value converter; most entries use ParameterType.Unknown, and
        /// only the two motion level entries carry a converter.
        /// </summary>
        protected override void Init()
        {
            // Default Init based on Generic Params
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.Unknown, string.Empty);

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MacAddress, "Network.eth0.MACAddress");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.ProductModelName, "Brand.ProdFullName");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.VideoStreamResolutions, "Image.I0.Appearance.Resolution");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.EventHttpServerUrl, "EventServers.HTTP.H0.Address");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionEventHttpServerEnabled, "Event.E1.Actions.A8.Enabled");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionEventHttpServerSelected, "Event.E1.Actions.A8.Server");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionEventHttpServerParameters, "Event.E1.Actions.A8.CustomParams");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionDetectionEnabled, "Event.E1.Enabled");
            // This key holds a {0} placeholder where the other motion keys fix the index at 0.
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneEnabled, "Motion.M{0}.Enabled");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneEventInterval, "Motion.M0.TimeInterval");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneSamplingInterval, "Motion.M0.SamplingInterval");

            // Both motion level entries share ConvertMotionLevel, which inverts and clamps the
            // incoming value before it reaches the unit.
            Add(UnitDriverCommon.ParameterType.MotionDetectionLevel, EvderelMsgParam.MotionZoneSensitivity, "Motion.M0.DetectionLevel", ConvertMotionLevel);
            Add(UnitDriverCommon.ParameterType.MotionSensitivity, EvderelMsgParam.MotionZoneThreshold, "Motion.M0.Sensitivity", ConvertMotionLevel);

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneLeft, "Motion.M0.Left");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneRight, "Motion.M0.Right");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneTop, "Motion.M0.Top");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.MotionZoneBottom, "Motion.M0.Bottom");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzSupported, "Properties.PTZ.PTZ");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzContinuousPanTilt, "continuouspantiltmove");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzContinuousZoom, "continuouszoommove");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzContinuousFocus, "continuousfocusmove");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzAbsolutePan, "pan");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzAbsoluteTilt, "tilt");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzAbsoluteZoom, "zoom");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzRelativePan, "rpan");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzRelativeTilt, "rtilt");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzRelativeZoom, "rzoom");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzQuery, "query");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzAutoFocus, "autofocus");

            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzSetPreset, "setserverpresetno");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzGotoPreset, "gotoserverpresetno");
            Add(UnitDriverCommon.ParameterType.Unknown, EvderelMsgParam.PtzClearPreset, "removeserverpresetno");
        }

        /// <summary>
        /// For requests with parameters, the control and the paramaters are combined into a single parameter string.
        /// e.g. param.cgi?action=add&group=X  or param.cgi?action=update&group=X, the action section needs to be prepended.
        /// For get requests, the action section is only appended when manipulating the whole group, not when requesting a single param
        /// </summary>
        /// <param name="action">Action being performed</param>
        /// <returns>String representing the prepended portion of the REST message.</returns>
        public static string GetActionString(EvderelMsgAction action)
        {
            // prepend action to rest msgs (parameter manipulation commands) for use with Event and ParamMgr!
            switch (action)
            {
                // PTZ requests take no action prefix, so both PTZ actions return an empty string.
                case EvderelMsgAction.Ptz:
                case EvderelMsgAction.PtzConfig:
                    return string.Empty;

                case EvderelMsgAction.Remove:
                    return "action=remove";

                case EvderelMsgAction.Add:
                    return "action=add";

                case EvderelMsgAction.Update:
                    return "action=update";

                // NoAction and any action not listed above fall back to a list request.
                case EvderelMsgAction.NoAction:
                default:
                    return "action=list";
            }
        }

        /// <summary>
        /// Parses the server value as a number, inverts it onto the unit's scale, clamps it to
        /// 1..100 and builds a pair for the converted parameter; for example "30" becomes 70, "100"
        /// becomes 0 and is raised to 1, and "-20" becomes 120 and is cut to 100.
        /// </summary>
        private EvderelMsgParamValuePair ConvertMotionLevel(UnitDriverCommon.ParamValuePair extPair, UnitDriverCommon.EntityCaps caps, EvderelMsgValuePairList list)
        {
            double dValue;

            //Value is passed from Server as 100-0, but the unit uses 0-100!
            if (double.TryParse(extPair.Value,
                                NumberStyles.Any,
                                CultureInfo.InvariantCulture, out dValue))
            {
                dValue = 100 - dValue;
            }
            else
            {
                // A value that does not parse falls back to 50 and skips the inversion.
                dValue = 50; //Default value if something screwed up.
            }

            // normalize
            int iValue = Normalize(dValue, 100, 1);

            // The clamped integer is sent as its decimal text, keyed by the unit parameter that
            // ConvertParam yields for the incoming ParamEnum.
            return UnitDriverBase.ParamValuePairBuilder<EvderelMsgParam, EvderelMsgParamValuePair>.Build(ConvertParam(extPair.ParamEnum), iValue.ToString());
        }

        /// <summary>
        /// Reads the ROI position list and writes its first four values into the configuration
        /// comparer as zone top, left, bottom and right, in that order.
        /// </summary>
        public void ConvertHardwareMotionDetectionRoiPositionAndAddToConfig(UnitDriverCommon.ParamValuePairContainer paramContainer, EvderelConfigurationComparer sentryConfiguration)
        {
            List<string> values;
            // The bool result is not checked; a missing list is detected by values being null.
            paramContainer.TryGetValueList(UnitDriverCommon.ParameterType.MotionDetectionRoiPosition,out values);
            // Fewer than four values adds nothing, and any values past the fourth are ignored.
            if (values == null || values.Count < 4)
            {
                return;
            }

            for(int i=0; i<4;i++)
            {
                double dRoiPositionValue;

                // Each entry is parsed on its own with the invariant culture, so an unparseable
                // entry is skipped while the others are still added.
                if (double.TryParse(values[i],
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture, out dRoiPositionValue))
                {
                    switch (i)
                    {
                        case 0:
                            // The cast truncates toward zero, so 12.9 becomes 12.
                            sentryConfiguration.AddValueParam(EvderelMsgParam.MotionZoneTop, (int)dRoiPositionValue);
                            break;
                        case 1:
                            sentryConfiguration.AddValueParam(EvderelMsgParam.MotionZoneLeft, (int)dRoiPositionValue);
                            break;
                        case 2:
                            sentryConfiguration.AddValueParam(EvderelMsgParam.MotionZoneBottom, (int)dRoiPositionValue);
                            break;
                        case 3:
                            sentryConfiguration.AddValueParam(EvderelMsgParam.MotionZoneRight, (int)dRoiPositionValue);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        // normalize int value
        private static int Normalize(double value, int max, int min)
        {
            // Truncates toward zero, then clamps by comparing the unconverted double; with max 100
            // and min 1, 1.9 gives 1, 0.5 gives 1 and 100.7 gives 100.
            int result = (int)value;
            if (value > max)
            {
                result = max;
            }
            else if (value < min)
            {
                result = min;
            }
            return result;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The zoom helpers index this table by zoom factor minus one, and its values rise
        /// strictly, which the interval search and interpolation rely on.
        /// </summary>
        private static readonly int[] m_zoomFactorConversion = new int[] { 0, 488, 697, 821, 907, 973, 1025, 1068, 1105, 1136, 1164, 1188, 1208, 1225, 1240, 1252, 1262, 1270, 1277, 1281 };

        /// <summary>
        /// Inverse of GetZoomStepsFromZoomFactor: finds the table interval that holds steps and
        /// interpolates within it, adding back the error the forward call dropped; for example 592
        /// steps with error 0.5 fall between 488 and 697 at index 1, giving 2 + 104.5 / 209 = 2.5.
        /// </summary>
        public static double GetZoomFactorFromZoomSteps(double steps, double zoomFactorCalcultaionError)
        {
            // Steps at or above the last entry return the top factor of 20, and negative steps
            // return 0.
            if (steps >= m_zoomFactorConversion[19])
            {
                return 20.0;
            }
            else if (steps < 0.0)
            {
                return 0.0;
            }

            for (int i = 0; i < m_zoomFactorConversion.Length; i++)
            {
                // Here steps lies in [0, last entry), so a match is found before i reaches the
                // final index and i + 1 stays within the table.
                if ((m_zoomFactorConversion[i] <= steps) && (m_zoomFactorConversion[i + 1] > steps))
                {
                    return (double)(i + 1) + (steps-m_zoomFactorConversion[i] + zoomFactorCalcultaionError) / (m_zoomFactorConversion[i + 1] - m_zoomFactorConversion[i]);
                }
            }
            return 1.0;
        }

        /// <summary>
        /// Maps a factor in 1..20 onto the step scale by interpolating between table[factor - 1]
        /// and table[factor]; it returns the truncated steps and passes the dropped fraction out as
        /// the error, so 2.5 gives 488 + 209 × 0.5 = 592.5, returned as 592 with error 0.5.
        /// </summary>
        public static int GetZoomStepsFromZoomFactor(double zoomFactor, out double zoomFactorCalculationError)
        {
            zoomFactorCalculationError = 0.0;
            // Factors below 1 give 0 steps and factors above 20 give the last entry, both with
            // zero error.
            if (zoomFactor < 1.0)
            {
                return 0;
            }
            else if (zoomFactor > 20.0)
            {
                return m_zoomFactorConversion[19];
            }

            double wholeZoomFactor = Math.Truncate(zoomFactor);
            int conversionIndex = (int)wholeZoomFactor - 1;
            // A factor of exactly 20 has no upper table entry to interpolate toward, so the last
            // entry is returned directly.
            if (wholeZoomFactor >= m_zoomFactorConversion.Length)
            {
                return m_zoomFactorConversion[m_zoomFactorConversion.Length - 1];
            }

            double zoomSteps = m_zoomFactorConversion[conversionIndex] +
                (m_zoomFactorConversion[conversionIndex + 1] - m_zoomFactorConversion[conversionIndex]) * (zoomFactor - wholeZoomFactor);

            zoomFactorCalculationError = zoomSteps - Math.Truncate(zoomSteps);
            return (int)Math.Truncate(zoomSteps);
        }
        #endregion
    }
}
