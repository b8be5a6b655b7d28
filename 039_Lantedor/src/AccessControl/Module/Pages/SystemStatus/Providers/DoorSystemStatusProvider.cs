using System;
using System.Data;
using System.Windows;
using System.Windows.Media;
using Lantedor.Epsilon.SecurityDesk;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Converters;
using Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data;
using Lantedor.Platform.Reporting.SystemStatus.Data;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Fields;


namespace Lantedor.AccessControl.Module.Pages.SystemStatus.Providers
{
    /// <summary>
    /// System status page that monitors the door state.
    /// </summary>
    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class DoorSystemStatusProvider : AreaRunningEntitySystemStatusProvider
    {
        #region Non-Public members

        /// <summary>
        /// Resource dictionary containing all field templates for AddField
        /// </summary>
        private static readonly ResourceDictionary s_resourceDictionary;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the image icon for the current tab.
        /// </summary>
        /// <value>The image icon for the current tab.</value>
        public override ImageSource Image
        {
            get
            {
                return ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.DoorGroup);
            }
        }

        /// <summary>
        /// Gets the name of the current tab.
        /// </summary>
        /// <value>The name of the current tab.</value>
        public override string Name
        {
            get
            {
                return TLanguage.GetString(143);
            }
        }

        #endregion

        #region Static Constructor

        /// <summary>
        /// Load all images and templates from the resource dictionary
        /// </summary>
        static DoorSystemStatusProvider()
        {
            // The dictionary is shared by all instances and loaded once per AppDomain, on first
            // use of the type.
            s_resourceDictionary = new ResourceDictionary();
            try
            {
                // Load the dictionary
                if (Application.LoadComponent(new Uri("/Lantedor.AccessControl.Module;Component/Pages/SystemStatus/SystemStatusResources.xaml", UriKind.Relative)) is ResourceDictionary dic)
                {
                    s_resourceDictionary.MergedDictionaries.Add(dic);
                }
            }
            catch
            {
                // The inner error is dropped, and because this runs in a static constructor, any
                // later use of the type throws TypeInitializationException.
                throw new Exception("Failed to load System Status resource dictionary");
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Gets the events ids monitored by the current system status tab.
        /// </summary>
        /// <value>The events ids monitored by the current tab.</value>
        protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags
        {
            get
            {
                return base.MonitoredValidFlags | Lantedor.Synergis.Common.Enumerations.ValidFlags.DoorsAndSubjectsFlag | ValidFlags.AccessControlUnitIsInTroubleFlag | Lantedor.Synergis.Common.Enumerations.ValidFlags.DoorLockedStateChanged | ValidFlags.AntipassbackCountChanged;
            }
        }


        /// <summary>
        /// Builds the data row related to the specified door guid.
        /// </summary>
        /// <param name="entity">The guid of the door.</param>
        /// <returns>The built row.</returns>
        protected override DataRow BuildRow(Guid entity)
        {
            DataRow newRow = null;
            IBODoor door = Proxy.GetSecureEntity<IBODoor>(entity, UserToImpersonate);
            if (door != null)
            {
                newRow = Data.NewRow();

                newRow["SourceEntityGuid"] = entity;
                newRow["SourceEntityName"] = door.Name;
                newRow["LogicalPath"] = ExtractFullPath(entity);
                newRow["RunningState"] = door.RunningState;

                // Rows for a down door leave DoorOpened and DoorLocked as DBNull, and converters
                // must handle that.
                if (door.RunningState == RunningState.Down)
                {
                    return newRow;
                }

                // Set door opened, and door locked and unlocked statues.
                newRow["DoorOpened"] = door.DoorOpened;

                if (door.IsLocked)
                {
                    // A locked door shows Locked even when an unlock behavior is active.
                    newRow["DoorLocked"] = DoorLockState.Locked;
                }
                else
                {
                    // Check door locked subject behaviour.
                    IBehavior behavior = door.GetBehavior(BehaviorType.UnlockDoorSubject);
                    // Not locked with no active unlock-door-subject behavior gives None instead of
                    // Unlocked.
                    if (behavior != null && behavior.Active)
                    {
                        newRow["DoorLocked"] = DoorLockState.Unlocked;
                    }
                    else
                    {
                        newRow["DoorLocked"] = DoorLockState.None;
                    }
                }
            }

            return newRow;
        }

        /// <summary>
        /// Initializes column values.
        /// </summary>
        protected override void InitializeValues()
        {
            base.InitializeValues();

            EntityTypes.Add(EntityType.Door);

            DisplayableFields.Add("SourceEntityName");
            DisplayableFields.Add("LogicalPath");
            DisplayableFields.Add("RunningState");
            DisplayableFields.Add("DoorOpened");
            DisplayableFields.Add("DoorLocked");

            VisibleFields = new System.Collections.Generic.List<string>(DisplayableFields);

            RunningStates.Add(StatusFilter.ShowUpEntities);
            RunningStates.Add(StatusFilter.ShowDownEntities);

            Data.Columns.Add("LogicalPath", typeof(string));
            Data.Columns.Add("DoorOpened", typeof(bool));
            Data.Columns.Add("DoorLocked", typeof(DoorLockState));
            // SecurityClearance is added to the schema but is never filled by BuildRow or copied
            // by UpdateRow.
            Data.Columns.Add("SecurityClearance", typeof(int));

            Filter.FilterEntity = Guid.Empty;
            Filter.IncludeHierarchicalChildrenRecursive = false;
            // As with units, the page opens showing only down doors.
            Filter.RunningStates = StatusFilter.ShowDownEntities;

            // Add types that can be updated.
            foreach (EntityType type in EntityTypes)
            {
                var filter = new AppFilter();
                filter.InternalEntityTypeFilter.Add(type, ValidFlags.DoorsAndSubjectsFlag);
                AppFilters.Add(filter);
            }

            // Runs after the columns exist; each field is registered only if its template is found
            // in the dictionary, and a missing key leaves that column without one.
            InitializeFieldResources();
        }

        /// <summary>
        /// Updates the specified row content. The content of the row is returned by
        /// the BuildRow method which is used to initialize system status from
        /// security desk model. This method is used when the user clicks the refresh
        /// button on the system status page in Security Desk. In this case, we query
        /// the content again from the security desk model and produce a new row. This
        /// new row is passed to the UpdateRow method which will then update the content
        /// of the current system status with the content of the new row. It's important to
        /// make sure that all columns from the current row are updated. Call the base implementation
        /// first, for properties that are updated on the SSF automatically and, then update the custom 
        /// defined fields if there are any.
        /// </summary>
        /// <param name="row">The row to update.</param>
        /// <param name="newRow">The new row content.</param>
        protected override void UpdateRow(DataRow row, DataRow newRow)
        {
            // Always update the base columns
            base.UpdateRow(row, newRow);

            // Update the custom defined fields.
            row["LogicalPath"] = newRow["LogicalPath"];
            // LogicalPath, DoorOpened and DoorLocked are the only custom columns copied, which
            // covers all that BuildRow sets.
            row["DoorOpened"] = newRow["DoorOpened"];
            row["DoorLocked"] = newRow["DoorLocked"];
        }

        #endregion

        #region Private methods

        private void InitializeFieldResources()
        {
            // Door Opened
            if (s_resourceDictionary["DoorOpenedDataTemplate"] is DataTemplate openedTemplate)
            {
                // Display and print each get their own converter instance.
                SystemStatusFieldStore.AddField(new Field("DoorOpened", typeof(bool), true, 4949, openedTemplate)
                {
                    DisplayValueConverter = new DoorOpenedToImageConverter(),
                    PrintValueConverter = new DoorOpenedToImageConverter()
                });
            }

            // Door Locked
            if (s_resourceDictionary["DoorLockedDataTemplate"] is DataTemplate lockedTemplate)
            {
                SystemStatusFieldStore.AddField(new Field("DoorLocked", typeof(DoorLockState), true, 4948, lockedTemplate)
                {
                    DisplayValueConverter = new DoorLockedToImageConverter(),
                    PrintValueConverter = new DoorLockedToImageConverter()
                });
            }
        }

        #endregion
    }
}
