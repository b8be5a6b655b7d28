/*
 * Declares enumerations that name Samsung message actions and parameters, together with PTZ focus,
 * mode, move, submenu and zoom values.
 */
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using System;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
    /// <summary>
    /// NoAction is the zero value, so an unset SamsungMsgAction reads as no action.
    /// </summary>
    internal enum SamsungMsgAction
    {
        NoAction,
        GetPtzCaps,
        GetPtzPosition,
        DoPtzCommand,
        DoPtzTrace,
        DoMenuAction,
        DoAuxAction,
        DoPtzMoveCommand,
        IrisControl,
        SetFocusMode,
    }

    /// <summary>
    /// Unknown is the zero value and the default for an unset parameter key.
    /// </summary>
    internal enum SamsungMsgParam
    {
        Unknown,
        ReturnValue,
        ModelName,
        PanTiltSupported,
        PanTiltSpeedRange,
        PanTiltSpeedMax,
        ZoomSupported,
        ZoomSpeedRange,
        ZoomSpeedMax,
        FastPtz,
        VelocityPtz,
        Pan,
        Tilt,
        Zoom,
        Mode,
        MaxPreset,
        Move,
        Duration,
        Speed,
        AutoFocusSupported,
        Focus,
        IrisSupported,
        IrisManual,
        Iris,
        Action,
        GoToPreset,
        SetPreset,
        ClearPreset,
        Trace,
        Menu,
        Submenu,
        Query,
        PtzType,
        FocusMode,
    }
    #region PTZ enums
    /// <summary>
    /// Manual is the zero value and so the default focus mode.
    /// </summary>
    public enum FocusMode
    {
        Manual,
        Auto,
    }

    /// <summary>
    /// The default value is Ptz, not None, because None is declared last.
    /// </summary>
    public enum PtzMode
    {
        Ptz,
        Osd,
        None,
    }

    public enum PtzMove
    {
        AbsMove,
        Stop,
    }

    public enum PtzSubmenu
    {
        Autofocus,
        Aux,
        Capability,
    }

    public enum PtzZoom
    {
        In,
        Out,
        Stop,
    }
    #endregion PTZ enums
}
