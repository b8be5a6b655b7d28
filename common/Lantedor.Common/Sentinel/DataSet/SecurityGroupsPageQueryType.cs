// Written from its caller (039's cardholder group browser item): the kinds of a group's members a page lists. Only
// the member its caller names; its number is the compiler's (the product's is not in the checkout).
namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public enum SecurityGroupsPageQueryType
    {
        Cardholder,
    }
}
