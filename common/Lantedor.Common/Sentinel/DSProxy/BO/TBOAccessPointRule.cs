// Written from its callers in 039 (the drill-downs tell an access rule by this type).
namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of an access rule.</summary>
    public abstract class TBOAccessPointRule : TBOEntity
    {
    }
}
