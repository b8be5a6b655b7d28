/*
 * Pairs a database configuration with a thumbnail-query flag, matching the arguments of
 * ISqlManager.SetDatabaseConfiguration. It implements IControlMessage directly rather than
 * deriving from SqlManagerMessage, so it is not a value for a Port of SqlManagerMessage.
 */
using Lantedor.Concurrency.Messages;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Archiver.Database.DataLayer.Messages
{
    public sealed class SetConfigurationMessage : IControlMessage
    {
        public IDatabaseConfiguration Configuration { get; private set; }
        public bool ThumbnailQueryEnabled { get; private set; }

        public SetConfigurationMessage(IDatabaseConfiguration configuration, bool queryEnabled)
        {
            Configuration = configuration;
            ThumbnailQueryEnabled = queryEnabled;
        }
    }
}
