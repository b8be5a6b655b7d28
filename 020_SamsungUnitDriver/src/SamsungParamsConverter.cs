/*
 * Holds the single shared table linking each SamsungMsgParam to a generic ParameterType and to the
 * text used for it in Samsung CGI messages. The static constructor creates Instance and fills the
 * table once through Init. SamsungValuePair reads parameter text from this table when it
 * serializes. In debug builds, Init asserts that the table has as many entries as the enum has
 * values and that the base VerifyTable check passes.
 */
using System;
using System.Diagnostics;
using UnitDriverBase;
using UnitDriverCommon;
using Cameras.Common;

namespace SamsungUnitDriver
{
    internal sealed class SamsungParamsConverter : ParamsConverter<SamsungMsgParam, SamsungValuePair, SamsungValuePairList>
    {
	#region Public Methods
        /// <summary>
        /// This field is assigned only in the static constructor and, being readonly, is never
        /// reassigned.
        /// </summary>
        public static readonly SamsungParamsConverter Instance;

        static SamsungParamsConverter()
        {
            Instance = new SamsungParamsConverter();
            // Because Init runs in the static constructor, the table is filled before any member
            // of the class is first used.
            Instance.Init();
        }

        protected override void Init()
        {
            // Each row gives a generic parameter type, the Samsung enum value and its text; only
            // pan, tilt, zoom and focus get a specific ParameterType. The text is later used as a
            // format string by SamsungValuePair, so a brace in it would be read as a placeholder.
            Add(ParameterType.Unknown,          SamsungMsgParam.Unknown,    "",                 null);
            Add(ParameterType.Unknown,          SamsungMsgParam.ReturnValue,"ReturnValue",      null);
            Add(ParameterType.Unknown,          SamsungMsgParam.ModelName,  "ModelName",        null);
            // Names such as PanTiltSupported differ from the reply keys the unit sends
            // (Video.1.PanTilt). The page parser maps those keys to enum values itself, so this
            // text is not what the reply contains.
            Add(ParameterType.Unknown,          SamsungMsgParam.PanTiltSupported,"PanTiltSupported", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.PanTiltSpeedRange,"PanTiltSpeedRange", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.PanTiltSpeedMax,"PanTiltSpeedMax", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.ZoomSupported,"ZoomSupported", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.ZoomSpeedRange,"ZoomSpeedRange", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.ZoomSpeedMax,"ZoomSpeedMax", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.FastPtz,    "FastPtz", null);
            Add(ParameterType.Unknown,          SamsungMsgParam.VelocityPtz,"VelocityPtz", null);
            Add(ParameterType.PtzPanParam,      SamsungMsgParam.Pan,        "pan",               null);
            Add(ParameterType.PtzTiltParam,     SamsungMsgParam.Tilt,       "tilt",              null);
            Add(ParameterType.PtzZoomParam,     SamsungMsgParam.Zoom,       "zoom",              null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Mode,       "mode",              null);
            Add(ParameterType.Unknown,          SamsungMsgParam.MaxPreset,  "MaxPreset",         null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Move,       "move",              null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Duration,   "duration",          null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Speed,      "speed",             null);
            Add(ParameterType.FocusMode,        SamsungMsgParam.Focus,      "focus",             null);
            Add(ParameterType.Unknown,          SamsungMsgParam.IrisManual, "iris_manual",       null);
            Add(ParameterType.Unknown,          SamsungMsgParam.IrisSupported,"IrisSupported",   null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Iris,       "iris",              null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Action,     "action",            null);
            Add(ParameterType.Unknown,          SamsungMsgParam.AutoFocusSupported, "AutoFocusSupported", null);
            // The preset rows use the unit's argument names: GoToPreset with value 3 serializes as
            // "movepresetno=3".
            Add(ParameterType.Unknown,          SamsungMsgParam.GoToPreset, "movepresetno",      null);
            Add(ParameterType.Unknown,          SamsungMsgParam.SetPreset,  "savepresetno",      null);
            Add(ParameterType.Unknown,          SamsungMsgParam.ClearPreset,"deletepresetno",    null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Trace,      "trace",             null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Menu,       "menu",              null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Submenu,    "msubmenu",          null);
            Add(ParameterType.Unknown,          SamsungMsgParam.Query,      "query",             null);
            Add(ParameterType.Unknown,          SamsungMsgParam.PtzType,    "PtzType",           null);
            Add(ParameterType.Unknown,          SamsungMsgParam.FocusMode,  "focus_mode",        null);

            // Debug.Assert is compiled only in DEBUG builds. An enum value added without a row
            // here fails the assertion in debug, but ValidateMap is not even evaluated in release.
            Debug.Assert(ValidateMap());
        }
        #endregion

        #region Private Methods
        private Boolean ValidateMap()
        {
            // The 34 rows above must match the number of SamsungMsgParam values, and the base
            // VerifyTable result must also be true.
            return m_UnitParamDict.Count == Enum.GetValues(typeof(SamsungMsgParam)).Length && VerifyTable();
        }
        #endregion

    }

}
