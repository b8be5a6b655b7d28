// Written from its callers in 054 (the sequential playback, the video content's export and the video content builder
// read the tile recording attached to an incident).
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.Incident
{
    /// <summary>An incident reported by a user, with the data attached to it.</summary>
    public interface IIncident
    {
        /// <summary>The data attached under this name (a tile recording is attached as "tileRecording"); null when none.</summary>
        List<IncidentDataEntry> GetAttachedData(string name);

        /// <summary>The incident's title (054 names the export of its video after it).</summary>
        string Title { get; }
    }
}
