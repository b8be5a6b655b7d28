// Written from its callers in 043 (the bypass and unbypass actions apply to the inputs this page lists): the
// system-status page of the inputs and outputs of the units, with their state.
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
    /// <summary>Lists the units' inputs and outputs: their area path, running state and input or output state.</summary>
    public sealed class InputOutputSystemStatusProvider : AreaRunningEntitySystemStatusProvider
    {
        public override ImageSource Image => ImageProvider.GetImageSource(Images.SmallImage.Input);

        public override string Name => TLanguage.GetString(GlobalTypes.GetEntityDefinition(EntityType.Device).NameResourceID);

        protected override void InitializeValues()
        {
            base.InitializeValues();
            EntityTypes.Add(EntityType.Device);
            Data.Columns.Add("LogicalPath", typeof(string));
            Data.Columns.Add("State", typeof(string));
            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("LogicalPath");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("State");
            VisibleFields.AddRange(DisplayableFields);
        }

        protected override DataRow BuildRow(Guid entity)
        {
            var device = Proxy.GetSecureEntity<IBODevice>(entity, UserToImpersonate);
            if (device == null)
            {
                return null;
            }

            DataRow row = Data.NewRow();
            row["SourceEntityGuid"] = entity;
            row["SourceEntityName"] = device.Name;
            row["LogicalPath"] = ExtractFullPath(entity);
            row["RunningState"] = device.Running ? RunningState.Running : RunningState.NotRunning;
            row["State"] = device.IsInput ? device.InputState.ToString() : device.IsOutput ? device.OutputState.ToString() : string.Empty;
            return row;
        }

        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            base.UpdateRow(row, newRow);
            row["LogicalPath"] = newRow["LogicalPath"];
            row["State"] = newRow["State"];
        }
    }
}
