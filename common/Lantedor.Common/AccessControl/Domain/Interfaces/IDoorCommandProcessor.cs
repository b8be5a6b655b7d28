
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>Sends commands to doors through the units that hold them.</summary>
    public interface IDoorCommandProcessor
    {
    }
}
