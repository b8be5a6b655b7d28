/*
 * Code-behind for a configuration sub-page that lists a unit's peripheral devices in m_lvDevices,
 * decides whether delete and edit are available for the current selection, and forwards those
 * actions to the presenter. The presenter is taken from the base Presenter in Initialize, so the
 * handlers assume Initialize has already run. Delete applies only while the owning unit is
 * running, and only to selected devices that are not running. Edit runs as a single-device edit or
 * a bulk edit, depending on how many items are selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lantedor.IntrusionDetection.Module.EntityItems;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls.Configurations;

namespace Lantedor.IntrusionDetection.Module.Configurations
{
    /// <summary>
    /// Interaction logic for PeripheralsPage.xaml
    /// </summary>
    public partial class PeripheralsPage : ConfigurationSubPageView
    {
        /// <summary>
        /// Assigned in Initialize by casting the base Presenter, and null until then.
        /// </summary>
        private PeripheralsPagePresenter m_presenter;

        public static RoutedUICommand DisableDeviceCommand =
            new RoutedUICommand("DisableDeviceCommand", "DisableDeviceCommand", typeof(PeripheralsPage));

        public static RoutedUICommand EnableDeviceCommand =
            new RoutedUICommand("EnableDeviceCommand", "EnableDeviceCommand", typeof(PeripheralsPage));

        public PeripheralsPage()
        {
            this.InitializeComponent();
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var iBOUnit = m_presenter.Entity as IBOUnit;
            // When the entity is not an IBOUnit, CanExecute keeps its default of false, but the
            // event is still marked handled.
            if (iBOUnit != null)
            {
                var unitRunning = iBOUnit.Running;
                
                var isAnySelectedDevicesDisabled = false;
                // The scan stops at the first selected device that is not running, and items with
                // a null Device are ignored, so one stopped device among several running ones is
                // enough.
                foreach (IntrusionDeviceItem item in m_lvDevices.SelectedItems)
                {
                    if (item.Device != null && !item.Device.Running)
                    {
                        isAnySelectedDevicesDisabled = true;
                        break;
                    }
                }

                // Example: with the unit running and one stopped device selected, this is true;
                // with the unit stopped, it is false whatever the selection.
                e.CanExecute = unitRunning && isAnySelectedDevicesDisabled;
            }
            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var iBOUnit = m_presenter.Entity as IBOUnit;
            if (iBOUnit != null && iBOUnit.Running)
            {
                var devicesToRemove = new List<Guid>();

                // Get the IDs of all selected disabled devices
                foreach (IntrusionDeviceItem item in m_lvDevices.SelectedItems)
                {
                    // Besides not running, the device must not be a video encoder, so the list can
                    // be empty; it is passed to the presenter either way.
                    if (item.Device != null && !item.Device.Running && !(item.Device is IBOVideoEncoderDevice))
                    {
                        devicesToRemove.Add(item.Device.EntityGuid);
                    }
                }

                m_presenter.RemoveDevices(devicesToRemove);
            }
            e.Handled = true;
        }

        private void OnCommandEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var canEdit = false;
            // With nothing selected, neither branch runs and canEdit stays false.
            var selectedItemsCount = m_lvDevices.SelectedItems.Count;
            if (selectedItemsCount == 1)
            {
                var selectedItem = m_lvDevices.SelectedItem as IntrusionDeviceItem;
                if (selectedItem != null)
                {
                    canEdit = selectedItem.IsEditable;
                }
            }
            else if (selectedItemsCount > 1)
            {
                var selectedItems = m_lvDevices.SelectedItems.OfType<IntrusionDeviceItem>().ToList();
                // OfType drops items that are not IntrusionDeviceItem, so any such item makes the
                // count fall short and blocks the edit.
                canEdit = selectedItems.Count(s => s.IsEditable) == selectedItemsCount;
                
                canEdit = canEdit && selectedItems.All(x => x.Device != null);
                if (canEdit)
                {
                    // First is reached only with more than one item, all having a Device. Example:
                    // three devices of the same DeviceType pass, but one differing type disables
                    // the bulk edit.
                    var firstDeviceType = selectedItems.First().Device.DeviceType;
                    canEdit = canEdit && selectedItems.Skip(1).All(x => x.Device.DeviceType == firstDeviceType);
                }
            }
            e.CanExecute = canEdit;
        }

        private void OnCommandEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_lvDevices.SelectedItems.Count == 1)
            {
                var selectedItem = m_lvDevices.SelectedItem as IntrusionDeviceItem;
                if (selectedItem != null)
                {
                    m_presenter.EditDevice(selectedItem);
                    e.Handled = true;
                }
            }
            else
            {
                // Cast expects every selected item to be an IntrusionDeviceItem.
                m_presenter.EditDevices(m_lvDevices.SelectedItems.Cast<IntrusionDeviceItem>());
                e.Handled = true;
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The cast comes after base initialization, which is where Presenter is read from.
            m_presenter = (PeripheralsPagePresenter)Presenter;
        }

        private bool IsEntityEnableable(IntrusionDeviceItem item)
        {
            return false;
       }

    }
    
}
