// Written from its callers in 039 (the cardholder copy configuration provider).
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Synergis.Windows.Data.CopyConfig.Providers
{
    /// <summary>A copy configuration provider whose destinations may be of several entity types.</summary>
    public abstract class CopyConfigMultipleDestinationProvider : CopyConfigProvider
    {
        protected CopyConfigMultipleDestinationProvider(EntityTypeCollection destinationTypes)
        {
            DestinationTypes = destinationTypes;
        }
    }
}
