// Written from its callers in 039: a cardholder shown in a tile.
namespace Lantedor.AccessControl.Interfaces.Contents
{
    public interface ICardholderContent : Lantedor.Synergis.Common.Interfaces.Contents.IEntityContent
    {
    }
}
