namespace DalraVan.Ptz
{
    using Microsoft.Ccr.Core;
    using System.Collections.Generic;
    using UnitDriverBase;
    using UnitDriverCommon;

    /// <summary>
    ///     Provides a programming model for a Quaretia PTZ Pelco Camera.
    /// </summary>
    internal class QuaretiaPtzPelco : QuaretiaPtzTbt
    {
        #region Constructors
        /// <summary>
        /// Adds nothing of its own; connection and dispatching come from the base class.
        /// </summary>
        public QuaretiaPtzPelco(System.Guid unitGuid, ConnectParams connectParams, DispatcherQueue dispatcherQueue)
        : base(unitGuid, connectParams, dispatcherQueue)
        {
        }
        #endregion


        #region Capabilities
        /// <summary>
        ///     Retrieves PTZ capabilities from the firmware.
        /// </summary>
        /// <param name="responseMsg">The response message.</param>
        /// <param name="ptzCaps">
        ///     A pointer to a data structure to receive the capabilities upon successful retrieval of the PTZ capabilities.
        /// </param>
        protected override IEnumerator<ITask> GetPtzCaps_Specific(ResponseMsg responseMsg, EntityCapsConfiguration ptzCaps)
        {
            // The base capabilities must be filled in first so that the overrides below replace
            // them rather than being overwritten.
            yield return new SafeIterativeTask(() => base.GetPtzCaps_Specific(responseMsg, ptzCaps));

            // The flag and the reported capability are both cleared so that the driver's own
            // behaviour matches what clients see.
            IsGetPositionSupported = false;
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.CanGetPosition, false); // ColorVu and Drive TBT only supports rotation angle.

            IsPatternSupported = false; // Preset Tour is not supported in ColorVu and Drive TBT.
            // The pan and tilt range entries are set to false rather than removed, so clients read
            // them as unsupported instead of absent.
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PanMinRange, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.PanMaxRange, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.TiltMinRange, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.TiltMaxRange, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.CanPowerUpActionSelect, false);

            IsAutoFocusSupported = false; // Focus is not supported in ColorVu and Drive TBT.
            // The focus limits are turned off along with autofocus so that no focus range is
            // offered for a model without focus.
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.FarLimit, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.NearLimit, false);

            IsIrisSupported = false; // Iris is not supported in ColorVu and Drive TBT.
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.CanIris, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.IrisMax, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.IrisMin, false);

            // Manual focus is disabled separately from autofocus; both flags must be false for
            // focus to be fully off.
            IsFocusSupported = false;
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.CanFocus, false);
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.FocusMax, false);
        }
        #endregion
    }
}
