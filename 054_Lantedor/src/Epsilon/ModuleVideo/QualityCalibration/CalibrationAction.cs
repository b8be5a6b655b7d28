namespace Lantedor.Epsilon.ModuleVideo.QualityCalibration
{
    /// <summary>
    /// Step chosen by the quality calibration: none, lower quality, or recover quality.
    /// </summary>
    internal enum CalibrationAction
    {
        None,
        DiminishQuality,
        RecoverQuality,
    }
}
