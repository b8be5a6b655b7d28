namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    ///  Describes the state of an input.
    /// </summary>
    public enum InputState
    {
        /// <summary>
        /// The state is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// All circuits are on.
        /// </summary>
        Normal,

        /// <summary>
        /// Active alarm.
        /// </summary>
        Active,

        /// <summary>
        /// Electrically opened channel or grounded channel.
        /// </summary>
        Trouble,

        /// <summary>
        /// The state cannot be read (039's peripherals page shows such an input as not available): the unknown state.
        /// </summary>
        NotAvailable = Unknown
    }
}
