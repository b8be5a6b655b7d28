// Written from its callers (040's access report builds its entity query by kind).
namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public enum EntityQueryType
    {
        /// <summary>Entities asked by their ids.</summary>
        SynergisBusinessObjectId,
    }
}
