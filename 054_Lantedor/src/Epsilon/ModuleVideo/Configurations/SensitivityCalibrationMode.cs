namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    #region Enumerations

    /// <summary>
    /// Specifies the mode used during the motion sensitivity calibration process.
    /// </summary>
    public enum SensitivityCalibrationMode
    {
        /// <summary>
        /// No calibration is performed.
        /// </summary>
        None,
        /// <summary>
        /// During calibration, only the current zone will have its sensitivity adjusted.
        /// </summary>
        CurrentZone,
        /// <summary>
        /// During calibration, all zones will have their sensitivities adjusted.
        /// </summary>
        AllZones,
        /// <summary>
        /// During calibration, all of the motion zones and areas that are contained in the motion selection culling mask will have their sensitivities adjusted.
        /// </summary>
        AllMotion,
    }

    #endregion
}
