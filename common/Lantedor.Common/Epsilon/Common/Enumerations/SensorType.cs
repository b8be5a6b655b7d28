// Written from its caller in 039 (the unlock door action asks the generic output pin's extension whether a V1000's
// set point output can be unlocked by hand, by this kind's number). The product's numbers are not in the checkout:
// EtcGenericOutputPin is a number no extension of this checkout registers, so the action allows the unlock, as it does
// when it cannot tell.
namespace Lantedor.Epsilon.Common.Enumerations
{
    public enum SensorType : byte
    {
        EtcGenericOutputPin = 200,
    }
}
