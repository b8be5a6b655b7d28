// Written from its caller in 039 (the unit swap lists every event-to-action to point them at the new unit's devices).
namespace Lantedor.Sentinel.Common.DataSet.Event2ActionQuery
{
    /// <summary>Asks the Directory for the event-to-actions of the system; made with no filter, it asks for all of them.</summary>
    public class Event2ActionPageQuery
    {
    }
}
