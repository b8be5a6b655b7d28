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
        // The service names the strategy's "no step" Keep (the quality is kept as it is).
        Keep = None,
    }
}
