namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A schedule: the times a rule or a setting applies.</summary>
    public partial interface IBOSchedule : IBOEntity
    {
        /// <summary>The schedule's coverage, as its serializer writes it.</summary>
        string XmlData { get; }
    }
}
