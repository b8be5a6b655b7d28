using System.ComponentModel;

using Lantedor.Platform.Common.Extensions;

namespace Lantedor.StreamManagement
{
    /// <summary>
    ///     Deserializer for the PTZ preset information in the interleaved stream.
    /// </summary>
    public partial class PtzCoordinates
    {
        /// <summary>
        ///     Force a type consistency on PTZ position types
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        [Resource(BaseName = "Lantedor.VideoSurveillance.StreamManagement.Strings", 
            EnumType = typeof(PtzCoordinatesType))]
        public enum PtzCoordinatesType
        {
            /// <summary>
            ///     Tells how to interpret Pan, Tilt and Zoom properties.
            /// </summary>
            [Description("Absolute"), 
             ExvPtzDescription(Lantedor.DataModel.Enumerations.PtzCoordinatesType.Absolute)]
            Absolute = 1,

            /// <summary>
            ///     Tells how to interpret Pan, Tilt and Zoom properties.
            /// </summary>
            [Description("Relative"),
            ExvPtzDescription(Lantedor.DataModel.Enumerations.PtzCoordinatesType.Relative)]
            Relative
        }
    }
}
