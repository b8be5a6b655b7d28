using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Controls.Actions
{
    /// <summary>
    /// Duration modes
    /// </summary>
    public enum DurationMode
    {
        /// <summary>
        /// Default when used as an event trigger action
        /// </summary>
        [EnumerationAttribute(ResourceId = 5737)]
        Default,

        /// <summary>
        /// Infinite
        /// </summary>
        [EnumerationAttribute(ResourceId = 1409)]
        Infinite,

        /// <summary>
        /// Precise duration
        /// </summary>
        [EnumerationAttribute(ResourceId = 4850)]
        Specific,

        /// <summary>
        /// Now
        /// </summary>
        [EnumerationAttribute(ResourceId = 6904)]
        Now
    }
}
