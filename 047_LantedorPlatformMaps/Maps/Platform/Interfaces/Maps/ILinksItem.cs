// Written from its caller (MapHost): a map view whose box of links can be open.
namespace Lantedor.Platform.Interfaces.Maps
{
    public interface ILinksItem
    {
        bool IsLinksBoxOpen { get; }
    }
}
