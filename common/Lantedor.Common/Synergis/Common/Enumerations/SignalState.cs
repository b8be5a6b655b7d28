// Written from its callers in 054 (the system status page shows and filters cameras whose analog signal is lost).
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Whether a camera's video signal reaches its encoder.</summary>
    public enum SignalState
    {
        SignalPresent = 0,
        SignalLost,
    }
}
