/*
 * An abstract factory that picks which ISubnetLayer implementation callers receive from the same
 * three inputs. The graph variant builds a SubnetLayer that uses the route caching policy. The
 * tree variant builds a TreeSubnetLayer from data access and logger alone.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    #region Subnet layer Factory

    /// <summary>
    /// Class to build a subnet layer.
    /// </summary>
    internal abstract class SubnetLayerFactory
    {
        public abstract ISubnetLayer Create(IDataAccess dataAccess, ILogger logger, IRouteGraphCachingPolicy routeCachingPolicy);
    }

    internal class GraphSubnetLayerFactory : SubnetLayerFactory
    {
        public override ISubnetLayer Create(IDataAccess dataAccess, ILogger logger, IRouteGraphCachingPolicy routeCachingPolicy)
        {
            return new SubnetLayer(dataAccess, logger, routeCachingPolicy);
        }
    }

    internal class TreeSubnetLayerFactory : SubnetLayerFactory
    {
        public override ISubnetLayer Create(IDataAccess dataAccess, ILogger logger, IRouteGraphCachingPolicy routeCachingPolicy)
        {
            // routeCachingPolicy is accepted only to match the shared signature and is not passed
            // on to the tree layer.
            return new TreeSubnetLayer(dataAccess, logger);
        }
    }

    #endregion
}
