/*
 * Code-behind for a WPF configuration sub-page that edits a zone's inputs, outputs, schedules,
 * schedule exceptions, state events and preferred access control unit. Initialize casts the base
 * Presenter to IOZonePropertyPagePresenter, resolves an access manager id, then sets up the entity
 * browsers and converters, and later handlers depend on that order. Selection changes and routed
 * add/delete commands pass data to the presenter, while the public Set and Select methods load
 * values back into the controls. The schedule and schedule-exception selectors exclude each
 * other's current selections, so one schedule cannot sit in both lists. Dispose releases the five
 * entity browsers.
 */
using Lantedor.AccessControl.Configurations;
using Lantedor.AccessControl.Windows.Controls;
using Lantedor.AccessControl.Windows.Data;
using Lantedor.Concurrency;
using Lantedor.Platform.DataModel;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Platform.Windows.Configuration;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sdk.Entities.Lists;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Themes;
using Lantedor.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Sentinel.Common.Config.Define;

namespace Lantedor.AccessControl.Module.Configurations.Zone
{
    /// <summary>
    /// Interaction logic for IOZonePropertyPage.xaml
    /// </summary>
    public partial class IOZonePropertyPage : ConfigurationSubPageView
    {
        /// <summary>
        /// Add input routed command
        /// </summary>
        public static RoutedUICommand AddInput = new RoutedUICommand(
                                                                nameof(AddInput),
                                                                nameof(AddInput),
                                                                typeof(IOZonePropertyPage));

        /// <summary>
        /// Add output routed command
        /// </summary>
        public static RoutedUICommand AddOutput = new RoutedUICommand(
                                                                nameof(AddOutput),
                                                                nameof(AddOutput),
                                                                typeof(IOZonePropertyPage));

        /// <summary>
        /// Delete input routed command
        /// </summary>
        public static RoutedUICommand DeleteInput = new RoutedUICommand(
                                                                nameof(DeleteInput),
                                                                nameof(DeleteInput),
                                                                typeof(IOZonePropertyPage), new InputGestureCollection { new KeyGesture(Key.Delete) });

        /// <summary>
        /// Delete output routed command
        /// </summary>
        public static RoutedUICommand DeleteOutput = new RoutedUICommand(
                                                                nameof(DeleteOutput),
                                                                nameof(DeleteOutput),
                                                                typeof(IOZonePropertyPage), new InputGestureCollection { new KeyGesture(Key.Delete) });

        /// <summary>
        /// Typed view of the base Presenter, assigned in Initialize and null before it; handlers
        /// that use it are mostly guarded by IsLoaded.
        /// </summary>
        IOZonePropertyPagePresenter m_presenter;

        /// <summary>
        /// Resolved once by InitializeAccessManagerId and left as Guid.Empty when no single manager
        /// can be chosen; ExpandSelectedEntity skips expansion in that case.
        /// </summary>
        private Guid m_accessManagerId;

        /// <summary>
        /// Default CTor
        /// </summary>
        public IOZonePropertyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set schedules to UI
        /// </summary>
        /// <param name="schedules"></param>
        public void SetSchedules(IEnumerable<Guid> schedules)
        {
            // Both lists are cleared before being rebuilt so no stale entries remain; for
            // schedules {A, B}, the schedule selector selects A and B and the exception selector
            // excludes A and B.
            m_scheduleSelector.SelectedEntities.Clear();
            m_scheduleExceptionSelector.ExcludedEntitites.Clear();
            foreach (Guid schedule in schedules)
            {
                m_scheduleSelector.SelectedEntities.Add(schedule);
                m_scheduleExceptionSelector.ExcludedEntitites.Add(schedule);
            }

            // Only the exception selector is refreshed, because its exclusion list is the one
            // whose change must be shown.
            m_scheduleExceptionSelector.Refresh();
        }

        /// <summary>
        /// Set schedule exceptions to UI
        /// </summary>
        /// <param name="schedules"></param>
        public void SetScheduleExceptions(IEnumerable<Guid> schedules)
        {
            // Mirror of SetSchedules: schedule exceptions {C} become the exception selection and
            // are excluded from the regular schedule selector.
            m_scheduleExceptionSelector.SelectedEntities.Clear();
            m_scheduleSelector.ExcludedEntitites.Clear();
            foreach (Guid schedule in schedules)
            {
                m_scheduleExceptionSelector.SelectedEntities.Add(schedule);
                m_scheduleSelector.ExcludedEntitites.Add(schedule);
            }

            // The regular schedule selector is refreshed so it stops offering the newly excluded
            // exceptions.
            m_scheduleSelector.Refresh();
        }

        /// <summary>
        /// Select active event to UI
        /// </summary>
        /// <param name="customEventId"></param>
        public void SelectActiveStateEvent(int customEventId)
        {
            // Linear search of the combo items by EventId, and the first match is selected; every
            // item must be a CustomEventComboItem or the foreach cast throws.
            bool found = false;
            foreach (IOZonePropertyPagePresenter.CustomEventComboItem customEvent in m_cbActiveEvent.Items)
            {
                if (customEvent.EventId == customEventId)
                {
                    found = true;
                    m_cbActiveEvent.SelectedItem = customEvent;
                    break;
                }
            }

            // When no item has the requested id, the first item is selected instead of leaving the
            // previous selection in place.
            if (!found)
            {
                m_cbActiveEvent.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Select normal event in UI
        /// </summary>
        /// <param name="customEventId"></param>
        public void SelectNormalStateEvent(int customEventId)
        {
            // Same search-then-fallback as SelectActiveStateEvent, applied to the normal-state
            // combo.
            bool found = false;
            foreach (IOZonePropertyPagePresenter.CustomEventComboItem customEvent in m_cbNormalEvent.Items)
            {
                if (customEvent.EventId == customEventId)
                {
                    found = true;
                    m_cbNormalEvent.SelectedItem = customEvent;
                    break;
                }
            }

            if (!found)
            {
                m_cbNormalEvent.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Select trouble event in UI
        /// </summary>
        /// <param name="customEventId"></param>
        public void SelectTroubleStateEvent(int customEventId)
        {
            // Same search-then-fallback as SelectActiveStateEvent, applied to the trouble-state
            // combo.
            bool found = false;
            foreach (IOZonePropertyPagePresenter.CustomEventComboItem customEvent in m_cbTroubleEvent.Items)
            {
                if (customEvent.EventId == customEventId)
                {
                    found = true;
                    m_cbTroubleEvent.SelectedItem = customEvent;
                    break;
                }
            }

            if (!found)
            {
                m_cbTroubleEvent.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Select the current Access control unit
        /// </summary>
        public void SelectEntities()
        {
            // Re-displays the browser with the presenter's current unit, which Initialize must
            // already have assigned to m_presenter.
            m_selectAccessControlUnit.Refresh(m_presenter.SelectedAccessControlUnit);
        }

        /// <summary>
        /// Initilaize the preferred unit
        /// </summary>
        public void InitializePreferredUnit()
        {
            // Limits the browser to AccessControlUnit entities with an empty byte filter, and
            // makes that type the only selectable one.
            m_selectAccessControlUnit.Initialize(Workspace);
            m_selectAccessControlUnit.EntityTypes.Add(EntityType.AccessControlUnit, Array.Empty<byte>());
            m_selectAccessControlUnit.SelectableEntityTypes.Clear();
            m_selectAccessControlUnit.SelectableEntityTypes.Add(EntityType.AccessControlUnit);
            var dataProvider = m_selectAccessControlUnit.Provider;
            // The Contains check keeps the AccessManager role from being added twice if this runs
            // again; nothing is added when the browser has no provider.
            if (dataProvider != null && !dataProvider.RoleTypes.Contains(RoleGuids.AccessManager))
            {
                dataProvider.RoleTypes.Add(RoleGuids.AccessManager);
            }

            // The selection is set before Refresh so the refreshed browser shows the presenter's
            // unit.
            m_selectAccessControlUnit.SelectedEntity = m_presenter.SelectedAccessControlUnit;
            m_selectAccessControlUnit.Refresh();
        }

        /// <summary>
        /// Callback when the page is initialized
        /// </summary>
        protected override void Initialize()
        {
            // The base class runs first and supplies Presenter and Workspace, which are used
            // below.
            base.Initialize();

            m_presenter = (IOZonePropertyPagePresenter)Presenter;

            // Must follow the cast, because with several access managers the lookup reads
            // m_presenter.SelectedAccessControlUnit.
            InitializeAccessManagerId();

            m_scheduleSelector.Initialize(Workspace);
            m_scheduleSelector.EntityTypes.Clear();
            // The listed Schedule entities carry a DayType byte filter, while the selectable entry
            // uses an empty byte array.
            m_scheduleSelector.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.DayType });
            m_scheduleSelector.SelectableEntityTypes.Clear();
            m_scheduleSelector.SelectableEntityTypes.Add(EntityType.Schedule, Array.Empty<byte>());
            m_scheduleSelector.Refresh();

            // Configured the same way as the regular schedule selector, so both draw from the same
            // schedules and differ only in their exclusions.
            m_scheduleExceptionSelector.Initialize(Workspace);
            m_scheduleExceptionSelector.EntityTypes.Clear();
            m_scheduleExceptionSelector.EntityTypes.Add(EntityType.Schedule, new byte[] { (byte)ScheduleType.DayType });
            m_scheduleExceptionSelector.SelectableEntityTypes.Clear();
            m_scheduleExceptionSelector.SelectableEntityTypes.Add(EntityType.Schedule, Array.Empty<byte>());
            m_scheduleExceptionSelector.Refresh();

            // Both output behavior browsers list and allow selection of OutputBehavior entities
            // only.
            m_selectOutputBehavior.Initialize(Workspace);
            m_selectOutputBehavior.EntityTypes.Clear();
            m_selectOutputBehavior.EntityTypes.Add(EntityType.OutputBehavior, Array.Empty<byte>());
            m_selectOutputBehavior.SelectableEntityTypes.Clear();
            m_selectOutputBehavior.SelectableEntityTypes.Add(EntityType.OutputBehavior);
            m_selectOutputBehavior.Refresh();

            m_revertOutputBehavior.Initialize(Workspace);
            m_revertOutputBehavior.EntityTypes.Clear();
            m_revertOutputBehavior.EntityTypes.Add(EntityType.OutputBehavior, Array.Empty<byte>());
            m_revertOutputBehavior.SelectableEntityTypes.Clear();
            m_revertOutputBehavior.SelectableEntityTypes.Add(EntityType.OutputBehavior);
            m_revertOutputBehavior.Refresh();

            // The preferred unit browser and the converters are set up last, after the
            // workspace-bound browsers.
            InitializePreferredUnit();
            InitializeConverters();
        }

        private void InitializeConverters()
        {
            // Each converter is looked up by resource key and initialized only if the key exists
            // and holds a WorkspaceConverter; otherwise the pattern match fails and it is skipped.
            if (Resources["EntityToIconConverter"] is WorkspaceConverter entityIconConverter)
            {
                entityIconConverter.Initialize(Workspace);
            }

            if (Resources["EntityToNameConverter"] is WorkspaceConverter entityNameConverter)
            {
                entityNameConverter.Initialize(Workspace);
            }
        }

        private void InitializeAccessManagerId()
        {
            // Queries every external system of type AccessManager. Exactly one result is used
            // directly, and more than one falls back to the network parent of the presenter's
            // selected unit. Zero results or a failed query leave Guid.Empty. For example, with
            // managers M1 and M2 and a unit whose NetworkParent is M2, the id becomes M2.
            Guid accessManagerId = Guid.Empty;
            var exteranlSystemQuery = new ExternalSystemPageQuery();
            exteranlSystemQuery.ExternalSystemTypes = new List<ExternalSystemType>
            {
                ExternalSystemType.AccessManager
            };

            var externalSystemsFoundThatAreAccessManagers = new List<Guid>();
            SystemError systemError = null;
            int totalItems = 0;
            if (Proxy.EntityManager.EntityQuery(exteranlSystemQuery, out externalSystemsFoundThatAreAccessManagers, out systemError, out totalItems))
            {
                if (externalSystemsFoundThatAreAccessManagers.Count == 1)
                {
                    accessManagerId = externalSystemsFoundThatAreAccessManagers[0];
                }
                else if (externalSystemsFoundThatAreAccessManagers.Count > 1)
                {
                    // If no entity is returned for the unit, the id stays Guid.Empty.
                    var boAccessControlUnit = Proxy.EntityManager.GetEntity<IBOAccessControlUnit>(m_presenter.SelectedAccessControlUnit);
                    if (boAccessControlUnit != null)
                    {
                        accessManagerId = boAccessControlUnit.NetworkParent;
                    }
                }
            }

            m_accessManagerId = accessManagerId;
        }
        
        #region Event Handlers
        
        private void OnScheduleSelectionChanged(object sender, EventArgs e)
        {
            // The IsLoaded guard keeps selection events raised during setup from being pushed to
            // the presenter.
            if (IsLoaded)
            {
                // The presenter gets the new selection first, then the exception selector's
                // exclusions are rebuilt from it so the two lists stay disjoint.
                m_presenter.SetSchedules(m_scheduleSelector.SelectedEntities);
                m_scheduleExceptionSelector.ExcludedEntitites.Clear();
                foreach (Guid schedule in m_scheduleSelector.SelectedEntities)
                {
                    m_scheduleExceptionSelector.ExcludedEntitites.Add(schedule);
                }

                m_scheduleExceptionSelector.Refresh();
            }
        }

        private void OnExceptionScheduleSelectionChanged(object sender, EventArgs e)
        {
            if (IsLoaded)
            {
                // Mirror of OnScheduleSelectionChanged: exceptions go to the presenter and are
                // excluded from the regular schedule selector.
                m_presenter.SetScheduleExceptions(m_scheduleExceptionSelector.SelectedEntities);
                m_scheduleSelector.ExcludedEntitites.Clear();
                foreach (Guid schedule in m_scheduleExceptionSelector.SelectedEntities)
                {
                    m_scheduleSelector.ExcludedEntitites.Add(schedule);
                }

                m_scheduleSelector.Refresh();
            }
        }

        private void OnCommandAddOutputCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Adding an output is allowed only when the page is not read-only, fewer than 512
                // outputs are listed and the presenter reports a valid unit; with 512 listed it is
                // disabled. Before load, CanExecute keeps its default of false.
                e.CanExecute = !ControlBehavior.GetIsReadOnly(this) && m_lvOutputs.Items.Count < 512 && m_presenter.IsUnitValid;
            }
            // Marked handled whether or not the page is loaded, so the query does not route
            // further.
            e.Handled = true;
        }

        private void OnCommandAddOutputExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddOutput();
            e.Handled = true;
        }

        private void OnCommandAddInputCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Same rule as adding outputs, with a limit of 128 listed inputs.
                e.CanExecute = !ControlBehavior.GetIsReadOnly(this) && m_lvInputs.Items.Count < 128 && m_presenter.IsUnitValid;
            }
            e.Handled = true;
        }

        private void OnCommandAddInputExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddInput();
            e.Handled = true;
        }

        private void OnCommandDeleteOutputCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Despite its name, isEnabled holds the read-only flag, so deletion needs an
                // editable page and at least one selected output.
                bool isEnabled = ControlBehavior.GetIsReadOnly(this);
                e.CanExecute = !isEnabled && m_lvOutputs.SelectedItems.Count > 0;
            }

            e.Handled = true;
        }

        private void OnCommandDeleteOutputExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied into a typed list before the presenter is called; each
            // selected item must be an OutputItem or the cast throws.
            var deletedItems = new List<IOZonePropertyPagePresenter.OutputItem>();
            foreach (var output in m_lvOutputs.SelectedItems)
            {
                deletedItems.Add((IOZonePropertyPagePresenter.OutputItem)output);
            }

            m_presenter.DeleteOutputs(deletedItems);
            e.Handled = true;
        }

        private void OnCommandDeleteInputCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (IsLoaded)
            {
                // Same rule as deleting outputs, applied to the input list.
                bool isEnabled = ControlBehavior.GetIsReadOnly(this);
                e.CanExecute = !isEnabled && m_lvInputs.SelectedItems.Count > 0;
            }

            e.Handled = true;
        }

        private void OnCommandDeleteInputExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selected inputs are copied into a typed list the same way; each must be an
            // InputItem.
            var deletedItems = new List<IOZonePropertyPagePresenter.InputItem>();
            foreach (var input in m_lvInputs.SelectedItems)
            {
                deletedItems.Add((IOZonePropertyPagePresenter.InputItem)input);
            }

            m_presenter.DeleteInputs(deletedItems);
            e.Handled = true;
        }

        /// <summary>
        /// Callback when the entity browser is about to launch a query
        /// Here we filter access control unit state to only offline units
        /// </summary>
        /// <param name="source">The entity browser</param>
        /// <param name="e">The arguments</param>
        private void OnAccessControlUnitSelectorBeforeQueryLaunched(object source, BeforeQueryLaunchedEventArgs e)
        {
            // Only EntityPageQuery queries are changed, requiring the Online state to be off;
            // other query types pass through unchanged.
            if (e.Query is EntityPageQuery query)
            {
                query.State.StateMustBeOff(States.Online);
            }
        }

        private void OnComboEntityBrowserRefreshed(object sender, EventArgs e)
        {
            // The sender is assumed to be a ComboEntityBrowser; any other sender makes the cast
            // throw.
            ExpandSelectedEntity((ComboEntityBrowser)sender);
        }

        private void ExpandSelectedEntity(ComboEntityBrowser comboEntityBrowser)
        {
            // Expansion happens only when the browser has no selection; if an entity is already
            // selected the tree is left as it is.
            if (comboEntityBrowser.SelectedEntity != Guid.Empty)
            {
                return;
            }

            //Callback to expand the selected LACU
            Action accessManagerExpandedCallback = () =>
            {
                // Expands every tree item found for the presenter's selected unit; nothing happens
                // when the unit is Guid.Empty or has no items.
                var presenter = Presenter as IOZonePropertyPagePresenter;
                if (presenter != null && presenter.SelectedAccessControlUnit != Guid.Empty)
                {
                    var items = comboEntityBrowser.GetItem(presenter.SelectedAccessControlUnit);
                    if (items != null)
                    {
                        if (items.Count >= 1)
                        {
                            foreach (var item in items)
                            {
                                item.BeginExpand();
                            }
                        }
                    }
                }
            };

            //Find the access manager id, and expand it
            if (m_accessManagerId != Guid.Empty)
            {
                // Expansion starts only when exactly one tree item matches the access manager. Its
                // asynchronous expansion completes first, then the unit items beneath it are
                // expanded.
                var items = comboEntityBrowser.GetItem(m_accessManagerId);
                if (items?.Count == 1)
                {
                    var parentItem = items[0];
                    Callflow.BeginExecuteNow(parentItem.ExpandAsync(), asyncResult =>
                    {
                        Action processCallback = () =>
                        {
                            // The unit is expanded only if the parent actually ended up expanded.
                            if (parentItem.IsExpanded)
                            {
                                accessManagerExpandedCallback();
                            }
                        };

                        // The completion may arrive off the UI thread, so the callback runs
                        // directly on the dispatcher thread and is queued with BeginInvoke
                        // otherwise.
                        if (Dispatcher.CheckAccess())
                        {
                            processCallback();
                        }
                        else
                        {
                            Dispatcher.BeginInvoke(processCallback);
                        }
                    });
                }
            }
        }
        #endregion
        #region IDispose
        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; each browser is then disposed once and nulled, so a
            // repeated call skips it.
            base.Dispose(disposing);

            if (disposing)
            {
                if (m_selectAccessControlUnit != null)
                {
                    m_selectAccessControlUnit.Dispose();
                    m_selectAccessControlUnit = null;
                }

                if (m_scheduleSelector != null)
                {
                    m_scheduleSelector.Dispose();
                    m_scheduleSelector = null;
                }

                if (m_scheduleExceptionSelector != null)
                {
                    m_scheduleExceptionSelector.Dispose();
                    m_scheduleExceptionSelector = null;
                }

                if (m_selectOutputBehavior != null)
                {
                    m_selectOutputBehavior.Dispose();
                    m_selectOutputBehavior = null;
                }

                if (m_revertOutputBehavior != null)
                {
                    m_revertOutputBehavior.Dispose();
                    m_revertOutputBehavior = null;
                }
            }
        }
        #endregion
    }
}
