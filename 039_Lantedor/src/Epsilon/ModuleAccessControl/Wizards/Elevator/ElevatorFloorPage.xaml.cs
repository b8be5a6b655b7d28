namespace Lantedor.Epsilon.ModuleAccessControl.Wizards.Elevator
{
    using Lantedor.Platform.Windows.Controls.Wizards;
    using Lantedor.Platform.Windows.Controls.Wizards.Pages;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Windows.Controls;
    using Lantedor.Windows.Controls.Wizards;
    using Lantedor.Windows.Data;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ElevatorFloorPage.xaml
    /// </summary>
    public partial class ElevatorFloorPage : Lantedor.Platform.Windows.Controls.Wizards.Pages.WizardPageBase
    {
        #region Fields

        private ObservableCollection<FloorItem> m_floors = new ObservableCollection<FloorItem>();

        #endregion

        #region Properties
        /// <summary>
        /// Gets or Sets the value of Floors.
        /// The floors of the elevator being created by the wizard.
        /// </summary>
        public ObservableCollection<FloorItem> Floors
        {
            get
            {
                return m_floors;
            }

            private set
            {
                m_floors = value;
            }

        }

        /// <summary>
        /// Gets a value indicating whether the current page content is valid.
        /// Used to disable the Next and Finish buttons.
        /// </summary>
        /// <value><c>true</c> if the current page content is valid; otherwise, <c>false</c>.</value>
        public override bool IsStateValid
        {
            get
            {
                // At least one floor is required before Next is enabled.
                return Floors.Count > 0;
            }
        }

        /// <summary>
        /// Gets the step title of the page as seen in the title area of the page next to the step number.
        /// </summary>
        /// <value></value>
        public override string StepTitle
        {
            get
            {
                return TLanguage.GetString(1915);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ElevatorFloorPage"/> class.
        /// </summary>
        /// <param name="oWSM">The O WSM.</param>
        /// <param name="oBackPage">The oBackPage.</param>
        /// <param name="oNextPage">The oNextPage.</param>
        public ElevatorFloorPage(WizardStateMachine oWSM, GetPageDelegate oBackPage, GetPageDelegate oNextPage) :
            base(oWSM, oBackPage, oNextPage)
        {
            InitializeComponent();
            m_floorCountGrid.Visibility = Visibility.Visible;
            m_floorEditGrid.Visibility = Visibility.Collapsed;
            // This is the same 500 cap that OnCommandAddCanExecute enforces for manual adds.
            m_floorCountNumericUpDown.Maximum = 500;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when [command add can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Keep this limit equal to the NumericUpDown maximum set in the constructor, so manual
            // adds cannot go past the 500 batch cap.
            e.CanExecute = (m_floors.Count < 500);
        }

        /// <summary>
        /// Called when [command add executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            m_floors.Add(new FloorItem(TLanguage.GetString(1904)));
            // The new floor is selected and put in edit mode so the user can rename it right away.
            m_floorListBox.SelectedItem = m_floors[m_floors.Count - 1];
            m_floors[m_floors.Count - 1].IsInEditMode = true;
            // Floors.Count changed, and that count is what IsStateValid checks.
            RaiseStateChanged();
        }

        /// <summary>
        /// Called when [command delete can execute].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Extended selection allows several floors to be deleted at once, but at least one
            // must be selected.
            e.CanExecute = m_floorListBox != null && m_floorListBox.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Called when [command delete executed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ExecutedRoutedEventArgs"/> instance containing the event data.</param>
        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Selected items are copied first because removing a floor also removes it from
            // SelectedItems, which would change that collection while it is being enumerated.
            List<FloorItem> toDelete = new List<FloorItem>();
            foreach (FloorItem floor in m_floorListBox.SelectedItems)
            {
                toDelete.Add(floor);
            }
            foreach (FloorItem floor in toDelete)
            {
                Floors.Remove(floor);
            }
            RaiseStateChanged();
        }

        /// <summary>
        /// Called when [floors batch create button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnFloorBatchCreateButtonClicked(object sender, RoutedEventArgs e)
        {
            m_floorEditGrid.Visibility = Visibility.Visible;
            m_floorCountGrid.Visibility = Visibility.Collapsed;
            // A count of 0 still switches to the edit view but adds no floors, so IsStateValid
            // stays false until a floor is added.
            int toFormat = (int)m_floorCountNumericUpDown.Value;
            int nbCount = 0;

            // nbCount is the digit count of the requested total minus one: 9 gives 0, 10 to 99
            // give 1, and 120 gives 2.
            while (toFormat >= 10)
            {
                toFormat /= 10;
                nbCount++;
            }

            for (int i = 0; i < (int)m_floorCountNumericUpDown.Value; i++)
            {
                // Totals below 10 need no padding, so each name is just the label and the number.
                if (nbCount != 0)
                {
                    int currentCount = 0;
                    int currentValue = i + 1;

                    while (currentValue >= 10)
                    {
                        currentValue /= 10;
                        currentCount++;
                    }

                    // This pads with zeros to the width of the requested total. For 120 floors,
                    // floor 7 gets "00" and ends in "007", floor 45 ends in "045", and floor 120
                    // gets no padding. Equal widths keep the names in numeric order when they are
                    // sorted as text.
                    string floorName = new string('0', nbCount - currentCount);

                    m_floors.Add(new FloorItem(string.Format(@"{0} {1}{2}", (TLanguage.GetString(1904)), floorName,(i+1))));
                }
                else
                {
                    m_floors.Add(new FloorItem(string.Format(@"{0} {1}", (TLanguage.GetString(1904)), (i + 1).ToString())));
                }
            }
            RaiseStateChanged();
        }

        /// <summary>
        /// Called when [floor reset button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnFloorResetButtonClicked(object sender, RoutedEventArgs e)
        {
            // The count view is shown only at start and after this clear, so batch creation always
            // begins with an empty list.
            m_floors.Clear();
            m_floorEditGrid.Visibility = Visibility.Collapsed;
            m_floorCountGrid.Visibility = Visibility.Visible;
            RaiseStateChanged();
        }

        /// <summary>
        /// Called when [floor text block key down].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void OnFloorTextBlockKeyDown(object sender, KeyEventArgs e)
        {
            // Return only ends editing. Other keys are left to the editable text block.
            if (e.Key == Key.Return)
            {
               if(sender is EditableTextBlock)
               {
                   (sender as EditableTextBlock).IsInEditMode = false;
               }
            }
        }
        #endregion

    }

    /// <summary>
    /// Floor class
    /// </summary>
    public class FloorItem
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Floor property.
        /// </summary>
        /// <value>The Floor.</value>
        public string Floor
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the IsInEditMode property.
        /// </summary>
        /// <value>The is in edit mode.</value>
        public bool IsInEditMode
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FloorItem"/> class.
        /// </summary>
        /// <param name="floor">The Floor.</param>
        public FloorItem(string floor)
        {
            Floor = floor;
            // Floors made by the batch start out of edit mode. Only the Add command turns edit
            // mode on.
            IsInEditMode = false;
        }
        #endregion
    }
}
