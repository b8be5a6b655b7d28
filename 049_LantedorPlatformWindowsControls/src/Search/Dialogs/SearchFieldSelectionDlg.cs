using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Platform.Windows.Controls.Search.Dialogs
{
    /// <summary>
    /// Interaction logic for SearchFieldSelectionDlg.xaml
    /// </summary>
    public partial class SearchFieldSelectionDlg : WorkspaceWindow
    {
        // collections
        private readonly ObservableCollection<IField> m_colFields = new ObservableCollection<IField>();
        private readonly System.ComponentModel.ICollectionView m_colView;

        // RS-23694
        public SearchFieldSelectionDlg()
        {
            InitializeComponent();
            
            // Initialize the view.
            m_colView = CollectionViewSource.GetDefaultView(m_colFields);
            // Hides fields that are not displayable or whose privileges fail, though they stay in
            // the underlying list and its order.
            m_colView.Filter = FilterField;
            m_lvFields.ItemsSource = m_colView;

            FlowDirection = TLanguage.CultureFlowDirection;
        }

        #region DependencyProperty

        /// <summary>
        /// Dependency property which determine if we can move down.
        /// </summary>
        protected static readonly DependencyProperty CanMoveDownProperty =
            DependencyProperty.Register("CanMoveDown", typeof (bool), typeof (SearchFieldSelectionDlg));

        /// <summary>
        /// Dependency property which determine if we can move up.
        /// </summary>
        protected static readonly DependencyProperty CanMoveUpProperty =
            DependencyProperty.Register("CanMoveUp", typeof (bool), typeof (SearchFieldSelectionDlg));

        #endregion

        #region Public Properties

        /// <summary>
        /// Property that maintains a list of all Fields associated with a search configuration
        /// </summary>
        public IList<IField> Fields
        {
            set
            {
                // Clear the current set.
                m_colFields.Clear();
                // Add the value set to the current Field list 
                if (value!=null)
                {
                    foreach (Field @field in value)
                    {
                        // Clones are edited, so changes reach the caller only through the Fields
                        // getter, not the original field objects.
                        m_colFields.Add((IField)@field.Clone());
                    }
                    
                }
                
            }
            get
            {
                // return the set of currently maintained Fields
                return m_colFields;
            }
        }

        /// <summary>
        /// Indicate if we can move down current column
        /// </summary>
        private bool CanMoveDown
        {
            set { SetValue(CanMoveDownProperty, value); }
            get { return (bool) GetValue(CanMoveDownProperty); }
        }
        /// <summary>
        /// Indicate if we can move up current column
        /// </summary>
        private bool CanMoveUp
        {
            set { SetValue(CanMoveUpProperty, value); }
            get { return (bool) GetValue(CanMoveUpProperty); }
        }
        #endregion

        #region Events

        /// <summary>
        /// Event trigerred when user clicks Move Down Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonMoveDownClick(object sender, RoutedEventArgs e)
        {
            if (m_lvFields.SelectedItems.Count == 1)
            {
                var field = m_lvFields.SelectedItems[0] as Field;
                // Get the index of the field in the list. 
                int index = m_colFields.IndexOf(field);
                // Indices are those of the full list, hidden fields included, so a move can swap
                // with a field the user cannot see.
                if (index < m_colFields.Count - 1)
                {
                    // Move the field down the list.
                    var tmpItem = m_lvFields.SelectedItem;
                    m_colFields.Move(index, index + 1);
                    // The selection is restored after Move, because the view Refresh can drop it.
                    m_lvFields.SelectedItem = tmpItem;
                    m_colView.Refresh();
                    UpdateButtons();
                }
            }
        }

        /// <summary>
        /// Event trigerred when user clicks Move Up Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonMoveUpClick(object sender, RoutedEventArgs e)
        {
            if (m_lvFields.SelectedItems.Count == 1)
            {
                var field = m_lvFields.SelectedItems[0] as Field;
                // Get the index of the field in the list. 
                int index = m_colFields.IndexOf(field);
                if (index > 0)
                {
                    // Move the field up the list.
                    var tmpItem = m_lvFields.SelectedItem;
                    m_colFields.Move(index, index - 1);
                    m_lvFields.SelectedItem = tmpItem;
                    m_colView.Refresh();
                    UpdateButtons();
                }
            }
        }

        /// <summary>
        /// Event trigerred when user clicks OK Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonOKClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Event trigerred when selection in the list view changes 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnListFieldsSelectionChanged(object sender , SelectionChangedEventArgs e)
        {
            UpdateButtons();
        }

        /// <summary>
        /// Method is used to filter the displayed fields.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool FilterField(object obj)
        {
            if (obj is Field)
            {
                var field = obj as Field;
                bool show = field.IsDisplayable;
                show &= field.VerifyPrivileges(Proxy);
                return show;
                
            }
            return false;
        }

        /// <summary>
        /// Update the state of navigation buttons
        /// </summary>
        private void UpdateButtons()
        {
            CanMoveUp = m_lvFields.SelectedIndex > 0;
            // Compares a view index against the full list count, so with hidden fields the button
            // can stay enabled at the last visible item.
            CanMoveDown = m_lvFields.SelectedIndex >= 0 && m_lvFields.SelectedIndex < m_colFields.Count - 1;
        }

        #endregion
    }
}
