/*
 * Prepares an entity page query for the default search: the base class fills the common parameters
 * first, then the running-state flag is added.
 */
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.Search.Providers
{
    /// <summary>
    /// The Default SearchProvider.
    /// </summary>
    public sealed class DefaultSearchProvider : SearchProvider<EntityPageQuery>
    {
        /// <summary>
        /// Fills the required portion of the query.
        /// </summary>
        protected override void InitializeQueryParameters(EntityPageQuery query)
        {
            base.InitializeQueryParameters(query);

            // The flag is OR-ed in, so it stays set once any queried entity type supports running,
            // and existing flags are kept.
            foreach (EntityType entityType in query.EntityTypes)
            {
                if (GlobalTypes.DoesSupportRunning(entityType))
                {
                    query.ValidFlag |= ValidFlags.RunningState;
                }
            }
        }
    }
}
