// Written from its callers in 039 (the elevator access and door tabs tell a VertX unit's readers apart): the number
// a unit's extension type is read as. The VertX extension's is 3, the number 039's unit synchronization tab compares
// a unit's extension type with; no other number is in the checkout.
namespace Lantedor.Sentinel.Common.Enumerations
{
    public enum ExtensionType
    {
        VertX = 3,
        // Named by 039's unit drill-down (units whose interfaces are removed after a question); their numbers are not in
        // the checkout: the compiler's values.
        Mercury,
        OSDP,
    }
}
