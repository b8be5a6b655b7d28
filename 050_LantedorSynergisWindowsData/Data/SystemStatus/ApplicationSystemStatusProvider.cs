// Written from its callers in 054 (the "more information" action applies to the applications this page lists): the
// system-status page of the applications connected to the Directory, with their running state.
using System;
using System.Data;
using System.Windows.Media;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Reporting.SystemStatus.Providers
{
    /// <summary>Lists the applications: their name and running state.</summary>
    public sealed class ApplicationSystemStatusProvider : RunningEntitySystemStatusProvider
    {
        public override ImageSource Image => ImageProvider.GetImageSource(Images.SmallImage.Client);

        public override string Name => TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityType.Application).NameResourceID);

        protected override void InitializeValues()
        {
            base.InitializeValues();
            EntityTypes.Add(EntityType.Application);
            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("RunningState");
            VisibleFields.AddRange(DisplayableFields);
        }

        protected override DataRow BuildRow(Guid entity)
        {
            var row = base.BuildRow(entity);
            if (row != null)
            {
                row["RunningState"] = Proxy.EntityManager.GetEntity<IBOEntity>(entity).RunningState;
            }
            return row;
        }
    }
}
