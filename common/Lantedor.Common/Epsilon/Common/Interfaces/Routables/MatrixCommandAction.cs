// Written from its callers in 054.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Routables
{
    /// <summary>A matrix (CCTV keyboard) command sent to the application that owns a monitor; ActionBuilder makes it for ActionType.MatrixCommand.</summary>
    public class MatrixCommandAction : Lantedor.Synergis.Routables.Actions.Action
    {
        public MatrixCommand MatrixCommandCode { get; set; }

        /// <summary>Gets or sets the command's first argument (a monitor, entity, sequence or pattern number).</summary>
        public int Argument1 { get; set; }

        /// <summary>Gets or sets the command's second argument (a tile number or a playback speed).</summary>
        public int Argument2 { get; set; }
    }
}
