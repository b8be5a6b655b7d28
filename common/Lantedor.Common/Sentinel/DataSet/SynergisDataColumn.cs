// Written from its callers (040's visitor activity report): the names of the columns every event report returns.
namespace Lantedor.Sentinel.Common.DataSet
{
    public static class SynergisDataColumn
    {
        public const string EventTimestamp = "EventTimestamp";
    }
}
