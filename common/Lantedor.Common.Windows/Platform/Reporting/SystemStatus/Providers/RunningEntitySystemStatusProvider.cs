// Written from its subclasses in 054 (and 039, 043): a system status page's provider of the rows of one kind of
// running entity. The page that lists the rows is not in the checkout; each member does nothing until overridden.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;

namespace Lantedor.Platform.Reporting.SystemStatus.Providers
{
    public abstract class RunningEntitySystemStatusProvider : IDisposable
    {
        /// <summary>The image of the provider's entity kind.</summary>
        public virtual ImageSource Image => null;

        /// <summary>The name of the provider's entity kind.</summary>
        public virtual string Name => null;

        /// <summary>The entity fields whose change updates a row.</summary>
        protected virtual ValidFlags MonitoredValidFlags => default(ValidFlags);

        public virtual void Dispose()
        {
        }

        protected virtual void OnIsActiveChanged()
        {
        }

        protected virtual void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
        }

        /// <summary>The row of one entity; null when it has none.</summary>
        protected virtual DataRow BuildRow(Guid entity) => null;

        protected virtual void InitializeValues()
        {
        }

        /// <summary>The entities whose data still has to be fetched.</summary>
        protected virtual IList<Guid> PrefetchEntityData(IList<Guid> entities) => entities;

        protected virtual void UpdateRow(DataRow row, DataRow newRow)
        {
        }

        /// <summary>Queries the rows of the provider's entities.</summary>
        public virtual void LaunchQuery()
        {
        }

        /// <summary>Evaluates the page's commands again.</summary>
        protected virtual void InvalidateCommands()
        {
        }
    }
}
