/*
 * Runs the view side of a zone's arming configuration page, linking four entity pickers to a
 * presenter: arming input, countdown sounder, output behavior and schedules. Initialize casts the
 * base Presenter to the arming presenter, prepares the resource converters, then sets each
 * picker's entity filters and refreshes it. After that, UpdateExcludedEntities and SetSchedules
 * push presenter state into the pickers, and schedule selection changes go back to the presenter
 * unless it is updating. Dispose unhooks the sounder query handler and releases each picker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.AccessControl.BusinessObjects;
using Lantedor.AccessControl.Common.Utilities;
using Lantedor.AccessControl.Resources;
using Lantedor.Epsilon.ModuleAccessControl.Configurations;
using Lantedor.Platform.Common.Core.ComponentModel;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Workspace.Windows.Commands;

namespace Lantedor.AccessControl.Module.Configurations.Zone
{
    public partial class HardwareZoneArmingPage : ConfigurationSubPageView
    {
        /// <summary>
        /// Assigned only in Initialize, so the handlers and public methods that read it need
        /// Initialize to have run first.
        /// </summary>
        private HardwareZoneArmingPagePresenter m_presenter;

        public HardwareZoneArmingPage()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Each picker is set to null after disposal, so a second Dispose call skips it.
            if (m_selectCountDownSounder != null)
            {
                // The handler is detached before disposal, so the sounder picker holds no delegate
                // back to this page.
                m_selectCountDownSounder.BeforeQueryLaunched -= OnBeforeCountDownSounderLaunched;
                m_selectCountDownSounder.Dispose();
                m_selectCountDownSounder = null;
            }
            if (m_inputsCombobox != null)
            {
                m_inputsCombobox.Dispose();
                m_inputsCombobox = null;
            }
            if (m_selectOutputBehavior != null)
            {
                m_selectOutputBehavior.Dispose();
                m_selectOutputBehavior = null;
            }
            if (m_scheduleSelector != null)
            {
                m_scheduleSelector.Dispose();
                m_scheduleSelector = null;
            }
        }

        /// <summary>
        /// Limits the sounder picker's device query to unassigned local outputs for the presenter's
        /// external system. DeviceType is cleared first so LocalOutput is the only type left.
        /// </summary>
        private void OnBeforeCountDownSounderLaunched(object source, BeforeQueryLaunchedEventArgs e)
        {
            if (e.Query is DevicePageQuery query)
            {
                query.DeviceType.Clear();
                query.DeviceType.Add(DeviceType.LocalOutput);
                // When the entity is not an IBOZone, no unit is added and the query is not limited
                // to one unit.
                if (m_presenter.Entity is IBOZone zone)
                {
                    query.Units.Add(zone.AccessControlUnit);
                }
                query.Assignment = DevicePageQuery.AssignmentStatus.Unassigned;
                query.ExternalSystem = m_presenter.ExternalSystem;
            }
        }

        private void OnScheduleSelectionChanged(object sender, EventArgs e)
        {
            // While the presenter is Updating, selection changes are not written back, so a
            // selector filled from presenter state does not send the same list straight back to
            // it.
            if (m_presenter.State != ConfigurationSubPagePresenter.ModelState.Updating)
            {
                m_presenter.SetSchedules(m_scheduleSelector.SelectedEntities);
            }
        }

        /// <summary>
        /// Sets the inputs for the armingInput box
        /// </summary>
        public void UpdateExcludedEntities()
        {
            // Exclusions are set before Refresh so the refreshed list uses them, and the current
            // input is selected only after the refresh.
            m_inputsCombobox.ExcludedEntities = m_presenter.ArmingSourceExclusions;
            m_inputsCombobox.Refresh();
            m_inputsCombobox.SelectedEntity = m_presenter.ArmingInput;

            // The sounder picker is refreshed and reselected the same way; its query filter comes
            // from OnBeforeCountDownSounderLaunched.
            m_selectCountDownSounder.Refresh();
            m_selectCountDownSounder.SelectedEntity = m_presenter.CountDownSounder;
        }

        /// <summary>
        /// Populate schedules into schedule selector
        /// </summary>
        public void SetSchedules(IEnumerable<Guid> schedules)
        {
            // The selection is replaced, not merged: an empty sequence leaves no schedule
            // selected.
            m_scheduleSelector.SelectedEntities.Clear();
            foreach (Guid schedule in schedules)
            {
                m_scheduleSelector.SelectedEntities.Add(schedule);
            }
        }

        /// <summary>
        /// Initialize the view.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // A presenter of any other type makes this cast throw InvalidCastException.
            m_presenter = (HardwareZoneArmingPagePresenter)Presenter;

            InitializeConverters();

            //OutputBehavior stuff
            m_selectOutputBehavior.Initialize(Workspace);
            m_selectOutputBehavior.EntityTypes.Clear();
            m_selectOutputBehavior.EntityTypes.Add(EntityType.OutputBehavior);
            m_selectOutputBehavior.SelectableEntityTypes.Clear();
            m_selectOutputBehavior.SelectableEntityTypes.Add(EntityType.OutputBehavior);
            m_selectOutputBehavior.Refresh();

            //Schedules stuff
            m_scheduleSelector.Initialize(Workspace);
            m_scheduleSelector.EntityTypes.Clear();
            // The byte filter shows only schedules of the Dynamic schedule type, and only
            // schedules can be picked.
            m_scheduleSelector.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.Dynamic });
            m_scheduleSelector.SelectableEntityTypes.Clear();
            m_scheduleSelector.SelectableEntityTypes.Add(EntityType.Schedule);
            m_scheduleSelector.Refresh();

            //Arming sounder
            InitializeComboEntityBrowser(DeviceType.LocalOutput, m_selectCountDownSounder);

            //Arming source
            InitializeComboEntityBrowser(DeviceType.LocalInput, m_inputsCombobox);
        }

        /// <summary>
        /// Initializes the given combo entity browser to contain only the specified device type
        /// </summary>
        private void InitializeComboEntityBrowser(DeviceType deviceType, ComboEntityBrowser comboEntityBrowser)
        {
            comboEntityBrowser.Initialize(Workspace);
            comboEntityBrowser.SelectableEntityTypes.Clear();
            comboEntityBrowser.SelectableEntityTypes.Add(EntityType.Device);
            // The two folder types can be shown in the browser but cannot be picked, because
            // SelectableEntityTypes holds only Device; devices are further limited to the given
            // type byte, for example LocalInput for the arming source.
            comboEntityBrowser.EntityTypes.Add(EntityType.UnitFolder);
            comboEntityBrowser.EntityTypes.Add(EntityType.AccessManagerFolder);
            comboEntityBrowser.EntityTypes.Add(EntityType.Device, (byte)deviceType);

            var provider = comboEntityBrowser.Provider;
            if (provider != null)
            {
                // The Contains check keeps the access manager role from being added twice; when
                // Provider is null, no role is added.
                if (!provider.RoleTypes.Contains(RoleGuids.AccessManager))
                {
                    provider.RoleTypes.Add(RoleGuids.AccessManager);
                }
            }
            comboEntityBrowser.Refresh();
        }

        private void InitializeConverters()
        {
            // A resource that is not a WorkspaceConverter is skipped by the pattern match, so only
            // matching converters get the workspace before bindings use them.
            if (Resources["EntityToNameConverter"] is WorkspaceConverter nameConverter)
            {
                nameConverter.Initialize(Workspace);
            }

            if (Resources["EntityToIconConverter"] is WorkspaceConverter iconConverter)
            {
                iconConverter.Initialize(Workspace);
            }
        }
    }
}
