namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Defines the states of the outputs attached to the intrusion detection hardware.
    /// </summary>
    public enum OutputState
    {
        /// <summary>
        /// Unspecified state.
        /// </summary>
        Unknown,

        /// <summary>
        /// The output is active.
        /// </summary>
        Active,

        /// <summary>
        /// The output is inactive.
        /// </summary>
        Inactive,
    }
}
