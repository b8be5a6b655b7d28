/*
 * Keeps a staging view model's SelectedUnits collection in step with a list's selection. The
 * selection-changed handler applies each added and removed item, then notifies the view model
 * once.
 */
using Lantedor.IntrusionDetection.Module.Staging.ViewModels;
using Lantedor.IntrusionDetection.Routables;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.IntrusionDetection.Module.Staging.Controls
{
    /// <summary>
    /// Interaction logic for IntrusionUnitStagingListControl.xaml
    /// </summary>
    public partial class IntrusionUnitStagingListControl : UserControl
    {
        internal StagingViewModel ViewModel
        {
            get
            {
                // The `as` cast yields null whenever DataContext holds anything other than a
                // StagingViewModel.
                return this.DataContext as StagingViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public IntrusionUnitStagingListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every added or removed item is cast to StagedUnitViewModel, so the list must contain
        /// only that type. OnSelectedUnitsChanged runs after both loops, once per event, so it sees
        /// the final selection.
        /// </summary>
        private void OnUnitConfigsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems != null)
            {
                foreach (object o in e.AddedItems)
                {
                    ViewModel.SelectedUnits.Add((StagedUnitViewModel)o);
                }
            }

            if (e.RemovedItems != null)
            {
                foreach (object o in e.RemovedItems)
                {
                    ViewModel.SelectedUnits.Remove((StagedUnitViewModel)o);
                }
            }

            ViewModel.OnSelectedUnitsChanged();
        }
    }
}
