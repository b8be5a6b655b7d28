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
        Trouble
    }
}
