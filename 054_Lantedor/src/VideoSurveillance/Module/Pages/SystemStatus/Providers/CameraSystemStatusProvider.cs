/*
 * Supplies the camera list of the system status page: it declares the camera-specific columns and
 * fields, builds one data row per camera entity and refreshes existing rows in place.
 * InitializeValues sets up columns, displayable fields, filter defaults and app filters, then
 * registers field templates taken from a static resource dictionary that the constructor loads.
 * LaunchQuery defers to the base query except under the SignalLost filter, where it starts its own
 * camera query for lost signals. BuildRow and UpdateRow both depend on the column names added in
 * InitializeValues, so the three must change together.
 */
namespace Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Providers
{
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability(new string[]{"5fda8299-48d2-413b-98da-f93c07964ddb"})]
    [Lantedor.Synergis.Windows.Data.Entity.EntityTypeAvailability(Lantedor.Synergis.Common.Enumerations.EntityType.Camera)]
    public sealed class CameraSystemStatusProvider : Lantedor.Platform.Reporting.SystemStatus.Providers.AreaRunningEntitySystemStatusProvider
    {
        // Column names for blocking levels; these columns are filled and copied but not added to
        // DisplayableFields, so they hold data without being offered as visible fields.
        private const string CameraBlockingLevel = "CameraBlockingLevel";

        private const string CameraBlockingUserLevel = "CameraBlockingUserLevel";

        // Static, so one dictionary is shared by every provider instance; each constructor call
        // merges the loaded dictionary into it and InitializeFieldResources reads templates from
        // it.
        private static readonly System.Windows.ResourceDictionary s_resourceDictionary = new System.Windows.ResourceDictionary();

        public override System.Windows.Media.ImageSource Image {
            get { return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.Camera); }
        }

        public override string Name {
            get { return Lantedor.Sentinel.Resources.TLanguage.GetString(1452); }
        }

        // ORs four more camera flags into whatever the base monitors, covering the values BuildRow
        // reads from the camera.
        protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags {
            get
            {
                return base.MonitoredValidFlags
                    | Lantedor.Synergis.Common.Enumerations.ValidFlags.RunningState
                    | Lantedor.Synergis.Common.Enumerations.ValidFlags.RecordingState
                    | Lantedor.Synergis.Common.Enumerations.ValidFlags.Name
                    | Lantedor.Synergis.Common.Enumerations.ValidFlags.BlockingInfo;
            }
        }

        public CameraSystemStatusProvider()
        {
            // A failure loading the resources XAML is rethrown as a plain Exception with a fixed
            // message, so the provider cannot be constructed; a load result that is not a
            // ResourceDictionary is ignored and leaves the shared dictionary unchanged.
            try
            {
                System.Windows.ResourceDictionary dictionary = System.Windows.Application.LoadComponent(new System.Uri("/Lantedor.VideoSurveillance.Module;Component/Pages/SystemStatus/SystemStatusResources.xaml", System.UriKind.Relative)) as System.Windows.ResourceDictionary;
                if (dictionary != null)
                {
                    s_resourceDictionary.MergedDictionaries.Add(dictionary);
                }
            }
            catch
            {
                throw new System.Exception("Failed to load System Status resource dictionary");
            }
        }

        public override void LaunchQuery()
        {
            // Only the SignalLost filter gets a custom query; every other filter value, including
            // Offline and All, uses the base query unchanged.
            if (Filter.RunningStates != Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data.StatusFilter.SignalLost)
            {
                base.LaunchQuery();
                return;
            }

            // Marks the provider as waiting, asks the entity manager for cameras whose signal
            // state is SignalLost, capped at MaximumResultCount, and keeps the returned id in
            // m_queryId; the previous results, row count and max-result flag are then reset.
            IsWaitingResult = true;
            Lantedor.Sentinel.Common.DataSet.EntityQuery.CameraPageQuery query = new Lantedor.Sentinel.Common.DataSet.EntityQuery.CameraPageQuery();
            query.SignalStates.Add(Lantedor.Synergis.Common.Enumerations.SignalState.SignalLost);
            query.MaxResultsCount = MaximumResultCount;
            m_queryId = Proxy.EntityManager.BeginEntityQuery(query);
            IsMaxResultReached = false;
            Data.Clear();
            RowCount = 0;
        }

        // Returns null when the camera cannot be fetched for UserToImpersonate, when the
        // SignalLost filter is on but this camera's signal is anything other than SignalLost, or
        // when it is a ghost or wearable camera.
        protected override System.Data.DataRow BuildRow(System.Guid entity)
        {
            System.Data.DataRow row = null;
            Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera camera = Proxy.GetSecureEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(entity, UserToImpersonate);
            if (camera == null)
            {
                return row;
            }

            if (Filter.RunningStates == Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data.StatusFilter.SignalLost && camera.SignalState != Lantedor.Synergis.Common.Enumerations.SignalState.SignalLost)
            {
                return row;
            }

            if (camera.IsGhostCamera || camera.IsWearableCamera)
            {
                return row;
            }

            row = Data.NewRow();
            row["SourceEntityGuid"] = entity;
            row["SourceEntityName"] = camera.Name;
            row["LogicalPath"] = ExtractFullPath(entity);
            row["RunningState"] = camera.RunningState;
            // A NotRunning camera stops here: its row carries only GUID, name, path and running
            // state, and the recording, signal, blocking and maintenance columns keep their unset
            // values.
            if (camera.RunningState == Lantedor.Synergis.Common.Enumerations.RunningState.NotRunning)
            {
                return row;
            }

            row["CameraRecordingState"] = camera.RecordingState;
            row["CameraAnalogSignal"] = camera.SignalState;
            Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBlockCameraInfo blockInfo = camera.BlockCameraInfo;
            // Without blocking info the row reads not blocked with both levels at -1, keeping the
            // int columns filled for every running camera.
            if (blockInfo == null)
            {
                row["CameraBlocking"] = false;
                row[CameraBlockingLevel] = -1;
                row[CameraBlockingUserLevel] = -1;
            }
            else
            {
                row["CameraBlocking"] = blockInfo.IsBlocked;
                row[CameraBlockingLevel] = blockInfo.BlockLevel;
                row[CameraBlockingUserLevel] = blockInfo.UserLevel;
            }

            // Maintenance end time and reason are looked up through the workspace for the entity
            // rather than read from the camera object.
            row["MaintenanceEndTime"] = Lantedor.Synergis.Tiles.Contents.EntityHelper.GetEntityMaintenanceEndTime(Workspace, entity);
            row["MaintenanceReason"] = Lantedor.Synergis.Tiles.Contents.EntityHelper.GetEntityMaintenanceReason(Workspace, entity);
            return row;
        }

        protected override void InitializeValues()
        {
            base.InitializeValues();
            EntityTypes.Add(Lantedor.Synergis.Common.Enumerations.EntityType.Camera);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("LogicalPath");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("CameraRecordingState");
            DisplayableFields.Add("CameraAnalogSignal");
            DisplayableFields.Add("CameraBlocking");
            DisplayableFields.Add("MaintenanceEndTime");
            // VisibleFields starts as a copy of all seven displayable fields, so later changes to
            // one list do not affect the other.
            VisibleFields = new System.Collections.Generic.List<string>(DisplayableFields);

            RunningStates.Add(Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data.StatusFilter.All);
            RunningStates.Add(Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data.StatusFilter.Offline);
            RunningStates.Add(Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data.StatusFilter.SignalLost);

            // Only camera-specific columns are added here; SourceEntityGuid, SourceEntityName and
            // RunningState, which BuildRow writes, must already exist in Data.
            Data.Columns.Add("LogicalPath", typeof(string));
            Data.Columns.Add("CameraRecordingState", typeof(Lantedor.Synergis.Common.Enumerations.RecordingState));
            Data.Columns.Add("CameraAnalogSignal", typeof(Lantedor.Synergis.Common.Enumerations.SignalState));
            Data.Columns.Add("CameraBlocking", typeof(bool));
            Data.Columns.Add(CameraBlockingLevel, typeof(int));
            Data.Columns.Add(CameraBlockingUserLevel, typeof(int));
            Data.Columns.Add("MaintenanceEndTime", typeof(string));
            Data.Columns.Add("MaintenanceReason", typeof(string));

            // Defaults to no filter entity, no recursive children and the Offline running state,
            // so LaunchQuery takes the base path until the filter is switched to SignalLost.
            Filter.FilterEntity = System.Guid.Empty;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            Filter.RunningStates = Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data.StatusFilter.Offline;
            Filter.IsSupportCamerasEnabled = true;

            // One AppFilter per entity type in EntityTypes, each mapping that type to the
            // RunningState flag.
            foreach (Lantedor.Synergis.Common.Enumerations.EntityType entityType in EntityTypes)
            {
                Lantedor.Sentinel.Common.Config.AppFilter appFilter = new Lantedor.Sentinel.Common.Config.AppFilter();
                appFilter.InternalEntityTypeFilter.Add(entityType, Lantedor.Synergis.Common.Enumerations.ValidFlags.RunningState);
                AppFilters.Add(appFilter);
            }

            InitializeFieldResources();
        }

        protected override void InvalidateCommands()
        {
            base.InvalidateCommands();
            // Also asks WPF's CommandManager to re-evaluate CanExecute for bound commands, so
            // command state refreshes without waiting for the next input event.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        protected override void UpdateRow(System.Data.DataRow row, System.Data.DataRow newRow)
        {
            // After the base copy, every camera-specific column is taken from newRow, including
            // unset values from a NotRunning camera, which clears the old recording, signal,
            // blocking and maintenance data.
            base.UpdateRow(row, newRow);
            row["LogicalPath"] = newRow["LogicalPath"];
            row["CameraRecordingState"] = newRow["CameraRecordingState"];
            row["CameraAnalogSignal"] = newRow["CameraAnalogSignal"];
            row["CameraBlocking"] = newRow["CameraBlocking"];
            row[CameraBlockingLevel] = newRow[CameraBlockingLevel];
            row[CameraBlockingUserLevel] = newRow[CameraBlockingUserLevel];
            row["MaintenanceEndTime"] = newRow["MaintenanceEndTime"];
            row["MaintenanceReason"] = newRow["MaintenanceReason"];
        }

        // Registers display fields for recording state, analog signal and blocking in the shared
        // SystemStatusFieldStore; each is added only when its template key resolves to a
        // DataTemplate in s_resourceDictionary, otherwise that field is skipped without error.
        // Display and print use separate converter instances of the same type.
        private void InitializeFieldResources()
        {
            System.Windows.DataTemplate template = s_resourceDictionary["CameraRecordingDataTemplate"] as System.Windows.DataTemplate;
            if (template != null)
            {
                Lantedor.Platform.Reporting.SystemStatus.Data.SystemStatusFieldStore.AddField(
                    new Lantedor.Synergis.Windows.Data.Fields.Field("CameraRecordingState", typeof(Lantedor.Synergis.Common.Enumerations.RecordingState), true, 4950, template)
                    {
                        DisplayValueConverter = new Lantedor.Platform.Reporting.SystemStatus.Converters.EnumToTextConverter<Lantedor.Synergis.Common.Enumerations.RecordingState>(),
                        PrintValueConverter = new Lantedor.Platform.Reporting.SystemStatus.Converters.EnumToTextConverter<Lantedor.Synergis.Common.Enumerations.RecordingState>()
                    });
            }

            template = s_resourceDictionary["CameraAnalogSignalDataTemplate"] as System.Windows.DataTemplate;
            if (template != null)
            {
                Lantedor.Platform.Reporting.SystemStatus.Data.SystemStatusFieldStore.AddField(
                    new Lantedor.Synergis.Windows.Data.Fields.Field("CameraAnalogSignal", typeof(Lantedor.Synergis.Common.Enumerations.SignalState), true, 4951, template)
                    {
                        DisplayValueConverter = new Lantedor.Platform.Reporting.SystemStatus.Converters.EnumToTextConverter<Lantedor.Synergis.Common.Enumerations.SignalState>(),
                        PrintValueConverter = new Lantedor.Platform.Reporting.SystemStatus.Converters.EnumToTextConverter<Lantedor.Synergis.Common.Enumerations.SignalState>()
                    });
            }

            template = s_resourceDictionary["CameraBlockingTemplate"] as System.Windows.DataTemplate;
            if (template != null)
            {
                Lantedor.Platform.Reporting.SystemStatus.Data.SystemStatusFieldStore.AddField(
                    new Lantedor.Synergis.Windows.Data.Fields.Field("CameraBlocking", typeof(bool), true, 7170, template)
                    {
                        DisplayValueConverter = new Lantedor.Platform.Reporting.SystemStatus.Converters.BooleanToCheckmarkImageConverter(),
                        PrintValueConverter = new Lantedor.Platform.Reporting.SystemStatus.Converters.BooleanToCheckmarkImageConverter()
                    });
            }
        }
    }
}
