// Written from 039's callers (the input editors of SMC and VertX units): how an input is supervised (the
// end-of-line resistor states it tells apart), and which supervisions an input can take. Only distinct values are
// needed; the numbers are not known.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public enum ESupervisedInput
    {
        None = 0,
        NotSupervised,
        Unsupervised,
        Supervised,
        ThreeState,
        FourState,
        ActiveState,
    }
}
