/*
 * Base for the route resolving layers: holds the data access and logger that subclasses use for
 * lookups and pass into NetworkRouteLayer's static evaluation, plus a StreamSourceInfoGetter.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    class RouteResolvingLayer
    {
        public IDataAccess DataAccess
        {
            get;
            set;
        }

        public StreamSourceInfoGetter StreamSourceInfoGetter
        {
            get;
            set;
        }

        protected ILogger Logger
        {
            get;
            set;
        }

        public RouteResolvingLayer( IDataAccess dataAccess, ILogger logger )
        {
            DataAccess = dataAccess;

            // Built once per layer from the constructor's data access and logger.
            StreamSourceInfoGetter = new StreamSourceInfoGetter( dataAccess, logger );

            Logger = logger;
        }
    }
}
