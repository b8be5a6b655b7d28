/*
 * Contract for a PTZ controller: CCR iterator methods that run commands and queries, each given a
 * ResponseMsg, plus read-only properties that report which features are supported and the numeric
 * limits for pan, tilt, zoom, presets, patterns, tours and aux. Callers can read the
 * Is...Supported flags and ranges before issuing a command. The interface extends IDisposable, so
 * the owner disposes the implementation.
 */
using Cameras.Common.Driver.Sunapi;
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon.Ptz
{
    public interface IPtz : IDisposable
    {
        /// <summary>
        /// Returning IEnumerator&lt;ITask&gt; lets an implementation yield CCR tasks and wait on
        /// their results; an iterator body does not run when the method is merely called, only when
        /// the enumerator is stepped, as happens when it is scheduled as an iterator task.
        /// </summary>
        IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams);
        IEnumerator<ITask> ExecuteEncoderCommand(ResponseMsg responseMsg, EncoderCommand encoderCommand);
        IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml);
        IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg);
        IEnumerator<ITask> SetSpecificConfig(ResponseMsg responseMsg, AutoRunConfig specificPtzXmlConfig);

        bool IsAbsolutePositionSupported { get; }
        bool IsAutoFocusSupported { get; }
        bool IsSpecificCommandsSupported { get; }
        bool IsManualFocusSupported { get; }
        bool IsSimpleFocusSupported { get; }
        bool IsOneShotAutoFocusSupported { get; }
        bool IsAutoRunSupported { get; }

        AutoRunCaps AutoRunXmlCaps { get; }
        AutoRunConfig AutoRunXmlConfig { get; }
        bool IsFocusSupported { get; }
        bool IsIrisSupported { get; }
        bool IsAutoIrisSupported { get; }
        bool IsManualIrisSupported { get; }
        bool IsGetPositionSupported { get; }
        bool IsPanTiltSupported { get; }
        bool IsPresetSupported { get; }
        bool IsPtzSupported { get; }
        bool IsRelativePositionSupported { get; }
        bool IsUnknownSpaceSupported { get; }
        bool IsZoomSupported { get; }
        bool IsPatternSupported { get; }
        bool IsPresetTourSupported { get; }

        bool IsOsdMenuOnSupported { get; }
        bool IsOsdMenuOffSupported { get; }
        bool IsOsdMenuUpSupported { get; }
        bool IsOsdMenuDownSupported { get; }
        bool IsOsdMenuRightSupported { get; }
        bool IsOsdMenuLeftSupported { get; }
        bool IsOsdMenuEnterSupported { get; }
        bool IsOsdMenuPreviousSupported { get; }
        bool IsHomePositionSupported { get; }
        bool IsAuxSupported { get; }

        /// <summary>
        /// The count and base values come in pairs per feature: MaxNbPresets with PresetBase,
        /// MaxNbPattern with PatternBase, MaxNbPresetTour with PresetTourBase, and MaxNbAux with
        /// AuxBase. The interface itself states no relation between the two values of a pair.
        /// </summary>
        int MaxNbPresets { get; }
        int PresetBase { get; }
        float PanMax { get; }
        float PanMin { get; }
        int PanSpeedMax { get; }
        int PanSpeedMin { get; }
        float TiltMax { get; }
        float TiltMin { get; }
        int TiltSpeedMax { get; }
        int TiltSpeedMin { get; }
        float ZoomMax { get; }
        float ZoomMin { get; }
        int ZoomSpeedMax { get; }
        int ZoomSpeedMin { get; }
        int MaxNbPattern { get; }
        int MaxNbPresetTour { get; }
        int PatternBase { get; }
        int PresetTourBase { get; }
        int MaxNbAux { get; }
        int AuxBase { get; }
    }
}
