// Written from its callers in 039: a visitor shown in a tile.
namespace Lantedor.AccessControl.Interfaces.Contents
{
    public interface IVisitorContent : ICardholderContent
    {
    }
}
