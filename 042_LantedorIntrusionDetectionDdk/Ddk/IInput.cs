using Lantedor.IntrusionDetection.Common.Enumerations;
namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>An input (zone) of a panel.</summary>
    public interface IInput
    {
        string UniqueId { get; }
        BypassedState BypassedState { get; }
        InputState InputState { get; }
    }
}
