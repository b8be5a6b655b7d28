/*
 * Specializes the configuration manager for a file-system expansion. The constructor gives the
 * inherited file-cache and database fields a FileCache and a Database that both point back to this
 * manager, and subscribes to the cache's trace event. Trace messages go to the extension's logger
 * as debug output, and the extension's communication client is exposed to the cache.
 */
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations.Interfaces;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api.Configurations
{
    public sealed class ConfigurationManager : ConfigurationManagerBase
    {

        internal ICommunicationClient CommunicationClient
        {
            get
            {
                // The as-cast gives null when the stored extension is not an Extension, so the
                // property returns null instead of throwing.
                var extension = m_oExtension as Extension;
                return extension?.CommunicationClient;
            }
        }

        public ConfigurationManager(IVertXCardBuilder cardBuilder, VertXApiWrapper oVertXManager, Extension extension, IDatastoreProxy proxy, IAccessControlDataModel dataModel) : base(cardBuilder, oVertXManager, extension, proxy, dataModel)
        {
            // The cache receives this manager and later casts it back to reach
            // CommunicationClient.
            m_fileCache = new FileCache(this);
            m_fileCache.Trace += FileCache_Trace;
            m_oDataBase = new Database(cardBuilder, this);
        }

        public override ExpansionType GetExpansionType()
        {
            return ExpansionType.FileSystem;
        }

        public override void OnTrace(string sMessage)
        {
            m_oExtension.Logger.TraceDebug(sMessage);
        }
    }
}
