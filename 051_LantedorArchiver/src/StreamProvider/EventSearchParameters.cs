// The parameters of an event search of the archive persistence (missing from the first commit;
// written from ArchiveIndexerBase's call).
using Lantedor.StreamManagement.Playback.Data;

namespace Lantedor.StreamManagement.Provider.Playback.Searching
{
    public class EventSearchParameters
    {
        public EventSearchParameters(int userLevel, EventSearchCriteria criteria, uint maximumResults)
        {
            UserLevel = userLevel;
            Criteria = criteria;
            MaximumResults = maximumResults;
        }

        public int UserLevel { get; private set; }
        public EventSearchCriteria Criteria { get; private set; }

        /// <summary>0: no limit.</summary>
        public uint MaximumResults { get; private set; }
    }
}
