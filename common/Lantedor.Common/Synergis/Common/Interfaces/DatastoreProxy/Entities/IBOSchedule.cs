namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A schedule: the times a rule or a setting applies.</summary>
    public partial interface IBOSchedule : IBOEntity
    {
        /// <summary>The schedule's coverage, as its serializer writes it (054's initial configuration writes a new one's).</summary>
        string XmlData { get; set; }

        /// <summary>How the schedule's coverage is laid out.</summary>
        Lantedor.Synergis.Common.Enumerations.CoverageType CoverageType { get; set; }

        /// <summary>What the schedule is for (schedule pickers filter on it).</summary>
        Lantedor.Synergis.Common.Enumerations.ScheduleType ScheduleType { get; set; }
    }
}
