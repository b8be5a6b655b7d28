// Written from its callers in 039 (the elevator access and door tabs tell a VertX unit's readers apart): the number
// a unit's extension type is read as. The VertX extension's is 3, the number 039's unit synchronization tab compares
// a unit's extension type with; no other number is in the checkout.
namespace Lantedor.Sentinel.Common.Enumerations
{
    public enum ExtensionType
    {
        VertX = 3,
    }
}
