using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Windows.Input;
using Lantedor.Windows.Controls;
using System;

namespace Lantedor.Platform.Windows.Controls.Rename
{
    /// <summary>
    /// Popup to be used for rename and delete operations.
    /// </summary>
    public partial class RenamePopup : ModalPopup, IComponentConnector
    {
        #region Public Dependency Properties

        /// <summary>
        /// Action Text.
        /// </summary>
        public static readonly DependencyProperty ActionTextProperty =
                DependencyProperty.Register("ActionText", typeof(string), typeof(RenamePopup), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Checkbox label.
        /// </summary>
        public static readonly DependencyProperty CheckBoxLabelTextProperty =
                DependencyProperty.Register("CheckBoxLabelText", typeof(string), typeof(RenamePopup), new PropertyMetadata(TLanguage.GetString(2569)));

        /// <summary>
        /// Checkbox checked.
        /// </summary>
        public static readonly DependencyProperty IsCheckboxCheckedProperty =
                DependencyProperty.Register("IsCheckboxChecked", typeof(bool), typeof(RenamePopup));

        /// <summary>
        /// Checkbox shown.
        /// </summary>
        public static readonly DependencyProperty IsCheckboxShownProperty =
                DependencyProperty.Register("IsCheckboxShown", typeof(bool), typeof(RenamePopup));

        /// <summary>
        /// Whether user is logged on
        /// </summary>
        public static readonly DependencyProperty IsUserLoggedOnProperty =
                DependencyProperty.Register("IsUserLoggedOn", typeof(bool), typeof(RenamePopup));

        /// <summary>
        /// Whether or not the inputz is valid.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
                DependencyProperty.Register("IsValid", typeof(bool), typeof(RenamePopup));

        /// <summary>
        /// Label Text.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
                DependencyProperty.Register("LabelText", typeof(string), typeof(RenamePopup));

        /// <summary>
        /// The contents of the text.
        /// </summary>
        public static readonly DependencyProperty NameTextProperty =
                DependencyProperty.Register("NameText", typeof(string), typeof(RenamePopup), new PropertyMetadata(string.Empty));

        #endregion

        #region Public Properties

        /// <summary>
        /// Action Text.
        /// </summary>
        public string ActionText
        {
            get { return (string)GetValue(ActionTextProperty); }
            set { SetValue(ActionTextProperty, value); }
        }

        /// <summary>
        /// Checkbox label.
        /// </summary> 
        public string CheckBoxLabelText
        {
            get { return (string)GetValue(CheckBoxLabelTextProperty); }
            set { SetValue(CheckBoxLabelTextProperty, value); }
        }

        /// <summary>
        /// Whether or not the user confirmed the changes.
        /// </summary>
        public bool DialogResult { get; set; }

        /// <summary>
        /// Regex representing invalid characters for validation.
        /// </summary>
        public Regex InvalidRegex { get; set; }

        /// <summary>
        /// Checkbox checked.
        /// </summary>
        public bool IsCheckboxChecked
        {
            get { return (bool)GetValue(IsCheckboxCheckedProperty); }
            set { SetValue(IsCheckboxCheckedProperty, value); }
        }

        /// <summary>
        /// Checkbox shown.
        /// </summary>
        public bool IsCheckboxShown
        {
            get { return (bool)GetValue(IsCheckboxShownProperty); }
            set { SetValue(IsCheckboxShownProperty, value); }
        }

        /// <summary>
        /// Gets plus sets whether user is logged on
        /// </summary>
        public bool IsUserLoggedOn
        {
            get { return (bool)GetValue(IsUserLoggedOnProperty); }
            set { SetValue(IsUserLoggedOnProperty, value); }
        }

        /// <summary>
        /// Whether or not the name was valid.
        /// </summary>
        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Label Text.
        /// <remarks>Like 'Partition name'</remarks>
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        /// <summary>
        /// The contents of the text.
        /// </summary>
        public string NameText
        {
            get { return (string)GetValue(NameTextProperty); }
            set { SetValue(NameTextProperty, value); }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public RenamePopup()
        {
            InitializeComponent();

            // Initialize default values
            LabelText = TLanguage.GetString(159);
            ActionText = TLanguage.GetString(1447);
            // The flow direction follows the current UI culture, which matters for right-to-left
            // languages.
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        #endregion

        #region Events

        /// <summary>
        /// Triggered when the popup is becoming visible.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            // All text is selected and focused on show, so typing replaces the current name.
            m_tbName.SelectAll();
            Keyboard.Focus(m_tbName);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Triggered when the button action (e.g. rename) has been clicked.
        /// </summary>
        /// <param name="sender">See inherited documentation.</param>
        /// <param name="e">See inherited documentation.</param>
        private void OnButtonActionClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // DialogResult is set before Close so that code reacting to the close sees the choice.
            Close();
        }

        /// <summary>
        /// Triggered when the button cancel has been clicked.
        /// </summary>
        /// <param name="sender">See inherited documentation.</param>
        /// <param name="e">See inherited documentation.</param>
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Triggers when the text has changed.
        /// </summary>
        /// <param name="sender">See inherited documentation.</param>
        /// <param name="e">See inherited documentation.</param>
        private void OnNameTextChanged(object sender, TextChangedEventArgs e)
        {
            // A name is valid when it is not blank and has at most 100 characters; e.g. 101
            // characters, or three spaces, disables the action button.
            IsValid = !String.IsNullOrWhiteSpace(m_tbName.Text) && m_tbName.Text.Length <= 100;

            // The regex is only run on names that already pass the length and blank checks; any
            // match anywhere in the name makes it invalid.
            if (IsValid && InvalidRegex != null)
            {
                IsValid &= !InvalidRegex.IsMatch(m_tbName.Text);
            }
        }

        #endregion
        public void Initialize(IWorkspace workspace)
        {
            // The workspace is cast to the other IWorkspace type, so a workspace that does not
            // implement it throws InvalidCastException.
            base.Initialize((Lantedor.Workspace.IWorkspace)workspace);
            IsUserLoggedOn = workspace.Proxy.IsLoggedOn;
        }
    }
}
