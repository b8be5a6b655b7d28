// Written from its callers in 054 (the tile's encoder commands menu).
namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A command a camera's encoder supports beside the standard ones: its id and the resource name of its text.</summary>
    public interface IEncoderCommandInfo
    {
        uint CommandIdentifier { get; }
        string CommandNameResourceIdentifier { get; }
    }
}
