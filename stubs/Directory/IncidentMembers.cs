// Stand-in for the Directory's incidents (054's video module reads the tile recordings attached to them): the
// Directory stand-in's XML keeps no incidents, so none is found.
using System;
using Lantedor.Synergis.Common.Interfaces.Incident;

namespace Lantedor.Directory.StandIn
{
    public partial class DirectoryProxy : IIncidentManager
    {
        public IIncidentManager IncidentManager => this;

        public IIncident GetIncident(Guid incident) => null;
    }
}
