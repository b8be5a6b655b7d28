using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Media.Gateway.Controllers.Api
{
    /// <summary>
    /// Base interface for PTZ commands
    /// </summary>
    public interface IPtzCommand
    {
        /// <summary>
        /// Gets the type of the command
        /// </summary>
        PtzCommandType Type { get; }        
    }
}
