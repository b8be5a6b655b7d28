using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.IntrusionDetection
{
    /// <summary>How the role reaches a panel, read from its settings.</summary>
    public interface IIntrusionPanelConnection
    {
        UnitEndPointType EndPointType { get; }
        string ToEndPointDescription();
    }
}
