namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>Whether an input, or some input of an area, is bypassed, as the panel reports it.</summary>
    public enum BypassedState
    {
        Off,
        On
    }
}
