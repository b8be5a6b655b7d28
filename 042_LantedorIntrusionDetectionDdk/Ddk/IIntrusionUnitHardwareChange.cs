namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A change of a panel's hardware condition (tamper, AC, battery): on or off.</summary>
    public interface IIntrusionUnitHardwareChange : IIntrusionUnitChange
    {
        bool IsActive { get; }
    }
}
