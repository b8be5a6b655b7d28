
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Sends commands (arm, disarm) to zones.</summary>
    public interface IZoneCommandProcessor
    {
    }
}
