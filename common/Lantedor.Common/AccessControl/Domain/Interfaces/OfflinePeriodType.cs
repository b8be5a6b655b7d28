// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>
    /// How an event a unit kept while it was offline is treated, by its age against the offline
    /// grace and alarm periods (the role's offline sync configuration says which age gives which).
    /// </summary>
    public enum OfflinePeriodType
    {
        Normal,
        Debounce,
        Alarm,
        History,
    }
}
