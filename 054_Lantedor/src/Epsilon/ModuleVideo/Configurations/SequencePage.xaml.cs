using System.Collections.Generic;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Windows.Data.Input;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Interaction logic for SequencePage.xaml
    /// </summary>
    public partial class SequencePage : ConfigurationSubPageView
    {
        #region Constants, Local and Static Members

        private SequencePagePresenter m_presenter;

        /// <summary>
        /// Add child command
        /// </summary>
        public static RoutedUICommand AddSequenceChild;

        /// <summary>
        /// Delete child command
        /// </summary>
        public static RoutedUICommand DeleteSequenceChild;

        /// <summary>
        /// Edit child command
        /// </summary>
        public static RoutedUICommand EditSequenceChild;

        /// <summary>
        /// Move child up command
        /// </summary>
        public static RoutedUICommand MoveUpSequenceChild;

        /// <summary>
        /// Move child down command
        /// </summary>
        public static RoutedUICommand MoveDownSequenceChild;

        static SequencePage()
        {
            AddSequenceChild = new RoutedUICommand("AddChild", "AddChild", typeof(SequencePage));
            DeleteSequenceChild = new RoutedUICommand("DeleteChild", "DeleteChild", typeof(SequencePage));
            EditSequenceChild = new RoutedUICommand("EditChild", "EditChild", typeof(SequencePage));
            MoveUpSequenceChild = new RoutedUICommand("MoveUpChild", "MoveUpChild", typeof(SequencePage));
            MoveDownSequenceChild = new RoutedUICommand("MoveDownChild", "MoveDownChild", typeof(SequencePage));
            // Delete is the only command given a keyboard gesture; the others are invoked from the
            // page's buttons or menus.
            DeleteSequenceChild.InputGestures.Add(new SingleKeyGesture(Key.Delete));
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref = "SequencePage" /> class.
        /// </summary>
        public SequencePage()
        {
            InitializeComponent();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Handles the add sequence child command.
        /// </summary>
        private void OnCommandAddChild_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            m_presenter.AddChild();
            e.Handled = true;
        }

        /// <summary>
        /// Handles the delete sequence child command can execute flag.
        /// </summary>
        private void OnCommandDeleteChild_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete works on any number of selected children, unlike edit and move which need
            // exactly one.
            e.CanExecute = m_listChildren.SelectedItems.Count > 0 && m_presenter.IsEditable;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the delete sequence child command.
        /// </summary>
        private void OnCommandDeleteChild_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied first because deleting a child can change SelectedItems
            // while it is being enumerated.
            List<SequenceChildModel> children = new List<SequenceChildModel>();
            foreach (SequenceChildModel child in m_listChildren.SelectedItems)
            {
                children.Add(child);
            }

            foreach (SequenceChildModel child in children)
            {
                m_presenter.DeleteChild(child);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command edit child can execute.
        /// </summary>
        private void OnCommandEditChild_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = m_listChildren.SelectedItems.Count == 1 && m_presenter.IsEditable;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command edit child.
        /// </summary>
        private void OnCommandEditChild_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // SelectedItem is checked by type because the list may hold something other than a
            // SequenceChildModel.
            var child = m_listChildren.SelectedItem as SequenceChildModel;
            if (child != null)
            {
                m_presenter.EditChild(child);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command add Sequence can execute.
        /// </summary>
        private void OnCommandAddSequenceCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Adding is allowed whenever the presenter says the sequence is editable, regardless
            // of selection.
            e.CanExecute = m_presenter.IsEditable;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command move up child can execute.
        /// </summary>
        private void OnCommandMoveUpChild_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving up needs a single selection that is not already first, index 0.
            e.CanExecute = m_listChildren.SelectedItems.Count == 1 && m_listChildren.SelectedIndex > 0 && m_presenter.IsEditable;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command move up child.
        /// </summary>
        private void OnCommandMoveUpChild_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var child = m_listChildren.SelectedItem as SequenceChildModel;
            if (child != null)
            {
                m_presenter.MoveUpChild(child);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command move down child can execute.
        /// </summary>
        private void OnCommandMoveDownChild_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Moving down needs a single selection that is not last; with 4 items, indexes 0 to 2
            // qualify.
            e.CanExecute = m_listChildren.SelectedItems.Count == 1 && m_listChildren.SelectedIndex >= 0 && m_listChildren.SelectedIndex < m_listChildren.Items.Count - 1 && m_presenter.IsEditable;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the command move down child.
        /// </summary>
        private void OnCommandMoveDownChild_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var child = m_listChildren.SelectedItem as SequenceChildModel;
            if (child != null)
            {
                m_presenter.MoveDownChild(child);
            }
            e.Handled = true;
        }
        #endregion

        /// <summary>
        /// Initialize additional members of the user interface. This method is called at the end of the
        /// constructor, once the presenter is set and the data context defined.
        /// </summary>
        protected override void Initialize()
        {
            // The base initialization sets Presenter, so the cast must come after it; every
            // command handler relies on m_presenter being set here.
            base.Initialize();

            // Repeat the cast safety of the base class.
            m_presenter = (SequencePagePresenter)Presenter;
        }
    }
}
