using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Ptz
{
    /// <summary>
    /// Defines an ONVIF Unit Device PTZ service interface.
    /// </summary>
    public interface IOnvifPtz : IDisposable
    {
        /// <summary>
        /// Initializes this PTZ instance.
        /// </summary>
        /// <param name="responseMsg"> </param>
        /// <returns>
        /// An IEnumerator containing the entire initialize sequence.
        /// </returns>
        IEnumerator<ITask> Initialize(ResponseMsg responseMsg);

        /// <summary>
        /// Initializes the internal list of presets.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns>
        /// An IEnumerator containing the entire presets initialize sequence.
        /// </returns>
        IEnumerator<ITask> InitializePresets(ResponseMsg responseMsg);

        /// <summary>
        /// Accessor to the number of total presets supported
        /// </summary>
        int MaximumNumberOfPresets { get; }

        /// <summary>
        /// Accessor to the number of auxiliary Commands supported
        /// </summary>
        int NumberOfAuxiliaryCommands { get; }

        /// <summary>
        /// Reinitializes the internal list of presets.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <returns></returns>
        IEnumerator<ITask> ReinitializePresets(ResponseMsg responseMsg);

        /// <summary>
        /// Accessor to the number of Preset tours that this device supports.
        /// </summary>
        int NumberOfPresetTours { get; }

        /// <summary>
        /// Accessor to the Home position support flag
        /// </summary>
        bool IsHomeSupported { get; }

        /// <summary>
        /// Accessor to the profile token that this ptz object is assoicated with
        /// </summary>
        string ProfileToken { get; }

        /// <summary>
        /// Accessor to the Continuous Pan / Tilt support flag
        /// </summary>
        bool IsContinuousPanTiltSupported { get; }

        /// <summary>
        /// Accessor to the Continuous Zoom support flag
        /// </summary>
        bool IsContinuousZoomSupported { get; }

        /// <summary>
        /// Accessor to the Absolute Position Supported flag
        /// </summary>
        bool IsAbsolutePositionSupported { get; }

        /// <summary>
        /// Accessor to the Relative position Supported flag.
        /// </summary>
        bool IsRelativePositionSupported { get; }

        /// <summary>
        /// Accessor to the position support flag.
        /// </summary>
        bool IsGetPositionSupported { get; }

        /// <summary>
        /// Indicates if Spherical Space is supported.
        /// </summary>
        bool IsSphericalSpaceSupported { get; }

        /// <summary>
        /// Indicates if Unknown Space for Pan / Tilt is supported.
        /// </summary>
        bool IsUnknownSpacePanTiltSupported { get; }

        /// <summary>
        /// Indicates if Unknown Space for Zoom is supported.
        /// </summary>
        bool IsUnknownSpaceZoomSupported { get; }

        /// <summary>
        /// Indicates if Zoom Factor Space is supported.
        /// </summary>
        bool IsZoomFactorSpaceSupported { get; }

        /// <summary>
        /// Accessor to the Preset Tour support flag.
        /// </summary>
        bool IsPresetTourSupported { get; }

        /// <summary>
        /// Accessor to the maximum Pan value.
        /// </summary>
        float MaxPan { get; }

        /// <summary>
        /// Accessor to the minimum Pan value.
        /// </summary>
        float MinPan { get; }

        /// <summary>
        /// Accessor to the maximum Tilt value.
        /// </summary>
        float MaxTilt { get; }

        /// <summary>
        /// Accessor to the minimum Tilt value.
        /// </summary>
        float MinTilt { get; }

        /// <summary>
        /// Accessor to the max Zoom factor value.
        /// </summary>
        float MaxZoomFactor { get; }

        /// <summary>
        /// Accessor to the Pan Max value for a Spherical Space Mode.
        /// </summary>
        float SphericalSpacePanMax { get; }

        /// <summary>
        /// Accessor to the Pan Min value for a Spherical Space Mode.
        /// </summary>
        float SphericalSpacePanMin { get; }

        /// <summary>
        /// Accessor to the Tilt Max value for a Spherical Space Mode.
        /// </summary>
        float SphericalSpaceTiltMax { get; }

        /// <summary>
        /// Accessor to the Tilt Min value for a Spherical Space Mode.
        /// </summary>
        float SphericalSpaceTiltMin { get; }

        /// <summary>
        /// Accessor to the Zoom Factor Max value for a Zoom Factor Space Mode.
        /// </summary>
        float ZoomFactorSpaceMax { get; }

        /// <summary>
        /// Accessor to the Zoom Factor Min value for a Zoom Factor Space Mode.
        /// </summary>
        float ZoomFactorSpaceMin { get; }

        /// <summary>
        /// Accessor to the Pan Max value for an Unknown Space Mode.
        /// </summary>
        float UnknownSpacePanMax { get; }

        /// <summary>
        /// Accessor to the Pan Min value for an Unknown Space Mode.
        /// </summary>
        float UnknownSpacePanMin { get; }

        /// <summary>
        ///Accessor to the Tilt Max value for a Unknown Space Mode.
        /// </summary>
        float UnknownSpaceTiltMax { get; }

        /// <summary>
        /// Accessor to the Tilt Min value for a Unknown Space Mode.
        /// </summary>
        float UnknownSpaceTiltMin { get; }

        /// <summary>
        /// Accessor to the Zoom Max value for an Unknown Space Mode.
        /// </summary>
        float UnknownSpaceZoomMax { get; }

        /// <summary>
        /// Accessor to the Zoom Min value for an Unknown Space Mode.
        /// </summary>
        float UnknownSpaceZoomMin { get; }

        /// <summary>
        /// Executes a PTZ command.
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="sendCommandParams"></param>
        /// <returns></returns>
        IEnumerator<ITask> ExecutePtzCommand(ResponseMsg responseMsg, Command sendCommandParams);
        /// <summary>
        /// Reads the current position into coordinatesXml; callers should check
        /// IsGetPositionSupported before using it.
        /// </summary>
        IEnumerator<ITask> ExecuteGetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml);
    }
}
