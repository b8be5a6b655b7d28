/*
 * Code-behind for a page that lists a video unit's peripheral devices and connects routed commands
 * (delete, edit, enable, disable) to the list's current selection. Initialize stores the base
 * Presenter as m_presenter, and the handlers rely on it being set first. Each CanExecute handler
 * tests the selected DeviceItem objects against the unit's state. The matching Executed handler
 * either passes the work to presenter methods, or, for enable and disable, rebuilds a cloned list
 * of the unit's device infos. That list is assigned back to the unit before a
 * configuration-changed notification is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Commands;
using Lantedor.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Unit;


namespace Lantedor.Epsilon.ModuleVideo.Configurations
{

    /// <summary>
    /// Interaction Logic for PeripheralsPage.xaml
    /// </summary>
    public partial class PeripheralsPage
    {
        #region Members

        /// <summary>Command for disabling the device</summary>
        public static RoutedUICommand DisableDeviceCommand = new RoutedUICommand("DisableDeviceCommand", "DisableDeviceCommand", typeof(PeripheralsPage));


        /// <summary>Command for enabling the device</summary>
        public static RoutedUICommand EnableDeviceCommand = new RoutedUICommand("EnableDeviceCommand", "EnableDeviceCommand", typeof(PeripheralsPage));

        #endregion

        #region Private Members

        /// <summary>The presenter</summary>
        private PeripheralsPagePresenter m_presenter;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public PeripheralsPage()
        {
            // InitializeComponent builds the XAML elements such as m_lvDevices; m_presenter stays
            // null until Initialize runs.
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Delete command can execute
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments of the event</param>
        ///
        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is only considered for IBOUnit entities; if the cast fails, CanExecute keeps
            // its default of false but the event is still marked handled.
            var video = m_presenter.Entity as IBOUnit;

            if (video != null)
            {
                // The parent unit must be running, and one qualifying selected item is enough:
                // selecting one stopped device together with one encoder still enables the
                // command.
                var isParentRunning = video.Running;
                var canExecute = false;
                foreach (PeripheralsPagePresenter.DeviceItem item in m_lvDevices.SelectedItems)
                {
                    // A qualifying item has a device that is not running and is not an
                    // IBOVideoEncoderDevice; OnCommandDeleteExecuted uses the same filter.
                    if (item.Device != null && !item.Device.Running && !(item.Device is IBOVideoEncoderDevice))
                    {
                        canExecute = true;
                        break;
                    }
                }
                e.CanExecute = isParentRunning && canExecute;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Delete command has been Executed
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments of the event</param>
        ///
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var video = m_presenter.Entity as IBOUnit;
            // The running state is checked again here instead of relying on the result of
            // CanExecute.
            if (video != null && video.Running)
            {
                List<Guid> itemsToRemove = new List<Guid>();

                foreach (PeripheralsPagePresenter.DeviceItem item in m_lvDevices.SelectedItems)
                {
                    // Non-qualifying items in a mixed selection are skipped, so only stopped,
                    // non-encoder devices are removed.
                    if (item.Device != null && !item.Device.Running && !(item.Device is IBOVideoEncoderDevice))
                    {
                        itemsToRemove.Add(item.Device.EntityGuid);
                    }
                }
                // The presenter receives entity GUIDs, not the list items.
                m_presenter.RemoveDevices(itemsToRemove);
            }
            e.Handled = true;
        }

        private void OnCommandDisableDeviceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Before the page is loaded the event is left unhandled, so routing continues past
            // this page.
            if (!IsLoaded)
                return;

            foreach (PeripheralsPagePresenter.DeviceItem item in m_lvDevices.SelectedItems)
            {
                // Disable is offered when at least one selected item is currently enabled and
                // passes IsEntityEnableable.
                if (item.IsEnabled && IsEntityEnableable(item))
                {
                    e.CanExecute = true;
                    break;
                }
            }

            e.Handled = true;
        }

        private void OnCommandDisableDeviceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Passing false clears the enabled state of eligible selected items.
            UpdateUnitDeviceInfos(false);
            e.Handled = true;
        }

        /// <summary>
        /// Edit command can execute
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments of the event</param>
        ///
        private void OnCommandEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var canExecute = false;
            // Edit is offered only for exactly one selected item, and only if that item is
            // editable; a multiple selection leaves CanExecute false.
            if (m_lvDevices.SelectedItems.Count == 1)
            {
                var item = m_lvDevices.SelectedItem as PeripheralsPagePresenter.DeviceItem;
                if (item != null)
                {
                    canExecute = item.IsEditable;
                }
            }
            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Edit command has been executed
        /// </summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The arguments of the event</param>
        ///
        private void OnCommandEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With one selected item that is not a DeviceItem, the event is left unhandled.
            if (m_lvDevices.SelectedItems.Count == 1)
            {
                var item = m_lvDevices.SelectedItem as PeripheralsPagePresenter.DeviceItem;
                if (item != null)
                {
                    m_presenter.EditDevice(item);
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                // Any selection count other than one goes to EditDevices as a sequence of
                // DeviceItem.
                m_presenter.EditDevices(m_lvDevices.SelectedItems.Cast<PeripheralsPagePresenter.DeviceItem>());
                e.Handled = true;
            }
        }

        private void OnCommandEnableDeviceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            foreach (PeripheralsPagePresenter.DeviceItem item in m_lvDevices.SelectedItems)
            {
                // This mirrors the disable check: at least one selected item must be currently
                // disabled and enableable.
                if (!item.IsEnabled && IsEntityEnableable(item))
                {
                    e.CanExecute = true;
                    break;
                }
            }
            e.Handled = true;
        }

        private void OnCommandEnableDeviceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Passing true sets the enabled state on eligible selected items.
            UpdateUnitDeviceInfos(true);
            e.Handled = true;
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Initializes this entity editor.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // This is a direct cast, so a Presenter of any other type throws InvalidCastException.
            m_presenter = (PeripheralsPagePresenter)Presenter;
        }

        /// <summary>
        /// Determines whether a device to enable or disable
        /// </summary>
        /// <param name="item">The item to enable or disable</param>
        private bool IsEntityEnableable(PeripheralsPagePresenter.DeviceItem item)
        {
            // This test is narrower than delete's: the entity must be an IBOVideoUnit that is not
            // read-only, and the item itself must report IsEnableable.
            var video = m_presenter.Entity as IBOVideoUnit;
            if (video != null && !video.IsReadOnly && item.IsEnableable)
            {
                // Ghost items pass without a lookup; other items need a UnitDeviceInfo whose Id
                // equals item.Guid.
                if (item is PeripheralsPagePresenter.GhostDeviceItem)
                {
                    return true;
                }
                return new List<IUnitDeviceInfo>(video.UnitDeviceInfos).FirstOrDefault(c => c.Id.Equals(item.Guid)) != null;
            }
            return false;
        }
        /// <summary>
        /// Updates the unit's DeviceInfo items depending if we enable or disable a device
        /// </summary>
        /// <param name="enable">True to update unit device info items as enabled, false if to disable</param>
        private void UpdateUnitDeviceInfos(bool enable)
        {
            var video = m_presenter.Entity as IBOVideoUnit;
            if (video != null)
            {
                bool changed = false;
                // Changes are applied to the Clone() results, which are collected into a new list
                // that replaces UnitDeviceInfos at the end.
                var units = video.UnitDeviceInfos.Select(d => (IUnitDeviceInfo)d.Clone()).ToList();
                foreach (PeripheralsPagePresenter.DeviceItem item in m_lvDevices.SelectedItems)
                {
                    // Items already in the target state are skipped: enabling a selection of one
                    // enabled and one disabled item touches only the disabled one.
                    if (enable != item.IsEnabled && IsEntityEnableable(item))
                    {
                        var ghostDevice = item is PeripheralsPagePresenter.GhostDeviceItem;
                        Guid DeviceGuid = Guid.Empty;

                        // Set IsEnabled, and IsEditable to match for non-ghost devices
                        item.IsEnabled = enable;
                        
                        // Ghost items are matched by GhostDeviceGuid and keep their IsEditable
                        // value; other items are matched by Guid, and IsEditable follows the new
                        // enabled state.
                        if (ghostDevice)
                        {
                            var ghost = item as PeripheralsPagePresenter.GhostDeviceItem;
                            DeviceGuid = ghost.GhostDeviceGuid;
                        }
                        else
                        {
                            item.IsEditable = enable;
                            DeviceGuid = item.Guid;
                        }

                        // If no info matches, the item keeps its new IsEnabled value but nothing
                        // is copied into the unit list for it.
                        var unitInfoItem = units.FirstOrDefault(c => c.Id.Equals(DeviceGuid));
                        if (unitInfoItem != null)
                        {
                            changed = true;
                            // The item's enabled state, name and enableable flag are copied onto
                            // the cloned info.
                            unitInfoItem.IsEnabled = item.IsEnabled;
                            unitInfoItem.Name = item.Name;
                            unitInfoItem.IsEnableable = item.IsEnableable;
                        }
                    }
                }

                // Set new Ibo Unit's device info. only if we actually changed values
                if (changed)
                {
                    // The list is assigned and the change is signalled only when at least one info
                    // was updated, so a selection with no match leaves the unit untouched.
                    video.UnitDeviceInfos = units;
                    m_presenter.FireConfigurationChanged();
                }
            }
        }
        #endregion
    }

}
