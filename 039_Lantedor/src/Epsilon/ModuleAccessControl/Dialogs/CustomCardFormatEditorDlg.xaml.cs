/*
 * Edits a credential card format in a WPF dialog: the chosen format type (Wiegand or delimited
 * ABA), its ordered fields, its ordered parity checks and the one field that may act as an
 * incrementer. All editing goes through a CardFormatWrapper that is set as the DataContext, and
 * sub-dialogs edit copies that are written back only when confirmed. Any change to the field
 * collection rebuilds the list of incrementer candidates. The m_isLoading flag holds back the
 * radio buttons' Checked handlers, which clear all fields and parity checks, while the dialog is
 * loading or an import sets the radios. OK, export, import and the credential test each run
 * FormatValidator first and show an error list instead of going on when it finds errors.
 */
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs.CustomCardFormatEditor;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using FormatError = Lantedor.Sentinel.Credentials.FormatValidator.FormatError;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    /// <summary>
    /// Credential card format editor.
    /// </summary>
    public partial class CustomCardFormatEditorDlg
    {
        #region Fields

        // Types of Commands
        public static RoutedUICommand AddFieldCommand { get; private set; }
        /// <summary>
        /// Routed commands are created once in the static constructor, so every dialog instance
        /// shares the same command objects.
        /// </summary>
        public static RoutedUICommand AddParityCheckCommand { get; private set; }
        public static RoutedUICommand EditFieldCommand { get; private set; }
        public static RoutedUICommand EditParityCheckCommand { get; private set; }
        public static RoutedUICommand MoveDownFieldCommand { get; private set; }
        public static RoutedUICommand MoveDownParityCheckCommand { get; private set; }
        public static RoutedUICommand MoveUpFieldCommand { get; private set; }
        public static RoutedUICommand MoveUpParityCheckCommand { get; private set; }

        //All Formatted Fields
        private readonly ObservableCollection<FormatFieldWrapper> m_incrementalFormatFields;

        // Used for the access control user interface.
        private readonly CardFormatWrapper m_objCardFormatWrapper;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the CardFormatDefinition.
        /// </summary>
        public CardFormatDefinition EditedCardFormat
        {
            // Each read calls GetCardFormat on the wrapper, so it reflects the edits made so far.
            get { return m_objCardFormatWrapper.GetCardFormat(); }
        }

        /// <summary>
        /// Returns the possible incremental fields
        /// </summary>
        public ObservableCollection<FormatFieldWrapper> IncrementalFormatFields
        {
            // Holds a placeholder first, then every field that currently qualifies as an
            // incrementer; UpdateCanIncrementFormatFields rebuilds it.
            get { return m_incrementalFormatFields; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the eight shared commands, each with a display text, a name and this dialog type
        /// as owner.
        /// </summary>
        static CustomCardFormatEditorDlg()
        {
            AddParityCheckCommand = new RoutedUICommand("Add an item", "AddParityCheck",
                typeof(CustomCardFormatEditorDlg));
            EditParityCheckCommand = new RoutedUICommand("Edit an item", "EditParityCheck", typeof(CustomCardFormatEditorDlg));
            MoveUpParityCheckCommand = new RoutedUICommand("Move up an item", "MoveUpParityCheck", typeof(CustomCardFormatEditorDlg));
            MoveDownParityCheckCommand = new RoutedUICommand("Move down an item", "MoveDownParityCheck", typeof(CustomCardFormatEditorDlg));

            AddFieldCommand = new RoutedUICommand("Add an item", "AddFieldCheck", typeof(CustomCardFormatEditorDlg));
            EditFieldCommand = new RoutedUICommand("Edit an item", "EditFieldCheck", typeof(CustomCardFormatEditorDlg));
            MoveUpFieldCommand = new RoutedUICommand("Move up an item", "MoveUpFieldCheck", typeof(CustomCardFormatEditorDlg));
            MoveDownFieldCommand = new RoutedUICommand("Move down an item", "MoveDownFieldCheck", typeof(CustomCardFormatEditorDlg));
        }

        /// <summary>
        /// When cardFormat is null this behaves like the workspace-only constructor and starts from
        /// an empty wrapper.
        /// </summary>
        public CustomCardFormatEditorDlg(IWorkspace workspace, CardFormatDefinition cardFormat)
            : this()
        {
            Initialize(workspace);
            // Convert the mutable card format to a format wrapper
            m_objCardFormatWrapper = cardFormat != null ? new CardFormatWrapper(cardFormat) : new CardFormatWrapper();
            // The wrapper must exist before this point, because the bindings and every handler
            // below read it.
            DataContext = m_objCardFormatWrapper;

            //Fill the Incremental Candidates
            UpdateCanIncrementFormatFields();
            // Subscribing only after the first fill means later adds, removes and clears of fields
            // keep the incrementer candidates current.
            m_objCardFormatWrapper.FormatFields.CollectionChanged += OnFormatFields_CollectionChanged;
        }

        public CustomCardFormatEditorDlg(IWorkspace workspace)
            : this()
        {
            Initialize(workspace);
            // Convert the mutable card format to a format wrapper
            m_objCardFormatWrapper = new CardFormatWrapper();
            DataContext = m_objCardFormatWrapper;
            //Fill the Incremental Candidates
            UpdateCanIncrementFormatFields();
            m_objCardFormatWrapper.FormatFields.CollectionChanged += OnFormatFields_CollectionChanged;
        }

        /// <summary>
        /// Both public constructors chain here so the candidate list exists before they call
        /// UpdateCanIncrementFormatFields.
        /// </summary>
        private CustomCardFormatEditorDlg()
        {
            m_incrementalFormatFields = new ObservableCollection<FormatFieldWrapper>();
            InitializeComponent();
            FlowDirection = TLanguage.CultureFlowDirection;
        }

        /// <summary>
        /// Starts true and stays true until OnWindow_Loaded, so radio buttons checked during setup
        /// do not wipe the format.
        /// </summary>
        private bool m_isLoading = true;

        #endregion

        #region Event handling.

        /// <summary>
        /// Switching to ABA after loading discards every field and parity check, because they were
        /// built for the other type.
        /// </summary>
        void OnABARadio_Checked(object sender, RoutedEventArgs e)
        {
            if (!m_isLoading)
            {
                m_objCardFormatWrapper.CardFormatType = CardFormatType.DelimitedABA;
                m_objCardFormatWrapper.FormatFields.Clear();
                m_objCardFormatWrapper.ParityChecks.Clear();
            }
        }
        /// <summary>
        /// Runs before the click reaches the radio button; marking the event handled when the user
        /// declines keeps the current type and its fields.
        /// </summary>
        void OnABARadio_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!CheckTypeSwitch())
            {
                e.Handled = true;
                return;
            }

            ABARadioButton.IsChecked = true;
        }

        /// <summary>
        /// Only one candidate may be incremental: all flags are cleared, then the selected item is
        /// flagged. Choosing the placeholder flags only the placeholder, which is not part of
        /// FormatFields, so no real field stays incremental.
        /// </summary>
        private void OnComboIncrementalFields_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (FormatFieldWrapper wrapper in m_incrementalFormatFields)
            {
                wrapper.IsIncremental = false;
            }
            var selectedItem = m_comboIncrementerField.SelectedItem as FormatFieldWrapper;

            if (selectedItem != null)
                selectedItem.IsIncremental = true;
        }

        /// <summary>
        /// Adding a field is always allowed.
        /// </summary>
        void OnCommandAddFieldCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        /// <summary>
        /// The new field's wrapper class follows the format type, so an ABA format gets ABA fields
        /// and a Wiegand format gets Wiegand fields.
        /// </summary>
        void OnCommandAddFieldExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FormatFieldWrapper objFormatField = null;

            if (m_objCardFormatWrapper.CardFormatType == CardFormatType.DelimitedABA)
            {
                objFormatField = new DelimitedABAFieldWrapper();
            }
            else if (m_objCardFormatWrapper.CardFormatType == CardFormatType.Wiegand)
            {
                objFormatField = new WiegandFieldWrapper();
            }

            using (var objFieldDlg = new CustomCardFieldEditorDlg(objFormatField, m_objCardFormatWrapper))
            {
                objFieldDlg.Initialize(Workspace);
                objFieldDlg.Owner = this;

                // The field is added only when the editor is confirmed; a cancelled editor leaves
                // the format untouched.
                if (objFieldDlg.ShowDialog() == true)
                {
                    objFormatField = objFieldDlg.EditedFormatField;
                    m_objCardFormatWrapper.AddField(objFormatField);

                    // Selects the last row of the field collection so the user sees the field just
                    // added.
                    FieldsList.SelectedIndex = m_objCardFormatWrapper.FormatFields.Count - 1;
                }
            }

            // Focus and scrolling run whether or not a field was added.
            FieldsList.Focus();
            FieldsList.ScrollIntoView(FieldsList.SelectedItem);
            e.Handled = true;
        }

        void OnCommandAddParityCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        void OnCommandAddParityCheckExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A fresh check goes to the editor together with the format length and the existing
            // checks converted with toMutable.
            ParityCheckWrapper parityCheckWrapped = new ParityCheckWrapper();
            // Select is lazy: the conversion runs when the editor enumerates the sequence, not
            // here.
            IEnumerable<ParityCheck> goodMutableChecks = m_objCardFormatWrapper.GetCardFormat().ParityChecks.Select(check => check.toMutable());
            // Set dialog settings
            ParityCheckEditorDlg objParityCheckDlg = new ParityCheckEditorDlg(parityCheckWrapped, m_objCardFormatWrapper.FormatLength, goodMutableChecks)
            {
                Owner = this,
            };

            // Displays dialog box
            bool? fIsOk = objParityCheckDlg.ShowDialog();

            parityCheckWrapped = objParityCheckDlg.EditedParityCheck;

            // Only a confirmed editor adds the check; otherwise the returned check is dropped.
            if (fIsOk == true)
            {
                // Add the result of the dialog in the list and select it (clicked ok)
                m_objCardFormatWrapper.AddParityCheck(parityCheckWrapped);
                ParityChecksList.SelectedIndex = m_objCardFormatWrapper.ParityChecks.Count - 1;
            }

            ParityChecksList.Focus();
            ParityChecksList.ScrollIntoView(ParityChecksList.SelectedItem);

            e.Handled = true;
        }

        /// <summary>
        /// Deletion needs a selected field.
        /// </summary>
        void OnCommandDeleteFieldCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (FieldsList.SelectedItem != null);
            e.Handled = true;
        }

        void OnCommandDeleteFieldExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (FieldsList.SelectedItem != null)
            {
                // Asks for confirmation; the field is removed only on an explicit Yes.
                EmoMessageBoxInput fAnswer =
                    EmoMessageBox.Show(TLanguage.GetString(3660), string.Empty, TLanguage.GetString(305),
                        TLanguage.GetString(303),
                        EmoMessageBoxImage.Question, EmoMessageBoxInput.Yes).Input;

                if (fAnswer == EmoMessageBoxInput.Yes)
                {
                    m_objCardFormatWrapper.RemoveField((FormatFieldWrapper)FieldsList.SelectedItem);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// Deletion needs a selected parity check.
        /// </summary>
        void OnCommandDeleteParityCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ParityChecksList.SelectedItem != null);
            e.Handled = true;
        }

        void OnCommandDeleteParityCheckExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParityChecksList.SelectedItem != null)
            {
                // Same confirmation as for fields, with its own prompt text.
                EmoMessageBoxInput fAnswer =
                    EmoMessageBox.Show(TLanguage.GetString(3661), string.Empty, TLanguage.GetString(305),
                        TLanguage.GetString(303),
                        EmoMessageBoxImage.Question, EmoMessageBoxInput.Yes).Input;

                if (fAnswer == EmoMessageBoxInput.Yes)
                {
                    m_objCardFormatWrapper.RemoveParityCheck((ParityCheckWrapper)ParityChecksList.SelectedItem);
                }
            }

            e.Handled = true;
        }

        void OnCommandEditFieldCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (FieldsList.SelectedItem != null);
            e.Handled = true;
        }

        /// <summary>
        /// The editor works on a clone, so cancelling leaves the original field unchanged.
        /// </summary>
        void OnCommandEditFieldExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (FieldsList.SelectedItem != null)
            {
                // The index is saved because replacing the selected object can clear the list's
                // selection.
                int selectedIndex = FieldsList.SelectedIndex;
                FormatFieldWrapper objFormatField = ((FormatFieldWrapper)FieldsList.SelectedItem).Clone() as FormatFieldWrapper;

                using (var objFieldDlg = new CustomCardFieldEditorDlg(objFormatField, m_objCardFormatWrapper))
                {
                    objFieldDlg.Initialize(Workspace);
                    objFieldDlg.Owner = this;

                    if (objFieldDlg.ShowDialog() == true)
                    {
                        objFormatField = objFieldDlg.EditedFormatField;
                        // Finds the original by reference, not by value, and puts the edited copy
                        // in its slot, keeping the field's position.
                        for (int i = 0; i < m_objCardFormatWrapper.FormatFields.Count; i++)
                        {
                            if (m_objCardFormatWrapper.FormatFields[i] == FieldsList.SelectedItem)
                            {
                                m_objCardFormatWrapper.FormatFields[i] = objFormatField;
                                break;
                            }
                        }
                    }
                }
                // Reapplies the saved index so the edited field stays selected.
                FieldsList.SelectedIndex = selectedIndex;
                FieldsList.Focus();
                FieldsList.ScrollIntoView(FieldsList.SelectedItem);

            }

            e.Handled = true;
        }

        void OnCommandEditParityCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ParityChecksList.SelectedItem != null);
            e.Handled = true;
        }

        void OnCommandEditParityCheckExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParityChecksList.SelectedItem != null)
            {
                int selectedIndex = ParityChecksList.SelectedIndex;
                // As with fields, the check is cloned so a cancelled edit changes nothing.
                ParityCheckWrapper objParityCheck = ((ParityCheckWrapper)ParityChecksList.SelectedItem).Clone() as ParityCheckWrapper;

                CardFormatDefinition tempFormat = m_objCardFormatWrapper.GetCardFormat();
                // The sequence handed to the editor includes the unedited version of the check
                // being edited.
                var goodMutableChecks = tempFormat.ParityChecks.Select(good => good.toMutable());
                // Set dialog settings
                ParityCheckEditorDlg objParityCheckDlg = new ParityCheckEditorDlg(objParityCheck, m_objCardFormatWrapper.FormatLength, goodMutableChecks)
                {
                    Owner = this,
                };

                // Displays dialog box
                var fIsOk = objParityCheckDlg.ShowDialog();

                if (fIsOk.HasValue && fIsOk.Value)
                {
                    objParityCheck = objParityCheckDlg.EditedParityCheck;
                    for (int i = 0; i < m_objCardFormatWrapper.ParityChecks.Count; i++)
                    {
                        // Reference comparison with the selected item finds the slot of the
                        // original check, which keeps its place in the order.
                        if (m_objCardFormatWrapper.ParityChecks[i] == ParityChecksList.SelectedItem)
                        {
                            // Replace the field
                            m_objCardFormatWrapper.ParityChecks[i] = objParityCheck;
                            break;
                        }
                    }
                }

                // Restores the selection that the replacement may have cleared.
                ParityChecksList.SelectedIndex = selectedIndex;
                ParityChecksList.Focus();
                ParityChecksList.ScrollIntoView(ParityChecksList.SelectedItem);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Needs exactly one selected field that is not the last. With four fields, index 2 may
        /// move down but index 3 may not, since 3 &lt; 4 - 1 fails.
        /// </summary>
        void OnCommandMoveDownFieldCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (FieldsList.SelectedIndex >= 0) &&
                (FieldsList.SelectedIndex < FieldsList.Items.Count - 1) &&
                (FieldsList.SelectedItems.Count == 1);
            e.Handled = true;
        }

        void OnCommandMoveDownFieldExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The wrapper decides whether the move happened; the selection follows only on
            // success.
            if (FieldsList.Items.Count > 0 && FieldsList.SelectedItem != null)
            {
                int selectedIndex = FieldsList.SelectedIndex;
                if (m_objCardFormatWrapper.MoveFieldDown((FormatFieldWrapper)FieldsList.SelectedItem))
                {
                    // Only update the selectedIndex after the "Move" was sucessfull
                    m_objCardFormatWrapper.FormatFieldsView.Refresh();
                    FieldsList.SelectedIndex = selectedIndex + 1;
                }
            }

            FieldsList.Focus();
            FieldsList.ScrollIntoView(FieldsList.SelectedItem);
            e.Handled = true;
        }

        /// <summary>
        /// Same rule as for fields: a single selection that is not the last row.
        /// </summary>
        void OnCommandMoveDownParityCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ParityChecksList.SelectedIndex >= 0) &&
                (ParityChecksList.SelectedIndex < ParityChecksList.Items.Count - 1) &&
                (ParityChecksList.SelectedItems.Count == 1);
            e.Handled = true;
        }

        void OnCommandMoveDownParityCheckExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParityChecksList.Items.Count > 0 && ParityChecksList.SelectedItem != null)
            {
                int selectedIndex = ParityChecksList.SelectedIndex;
                List<FormatError> returnErrors;
                // The wrapper validates the reordered checks and reports problems through
                // returnErrors, returning false if the move is rejected.
                if (m_objCardFormatWrapper.MoveParityCheckDown((ParityCheckWrapper)ParityChecksList.SelectedItem, out returnErrors))
                {
                    // No errors were found after the move, continue with the refresh of the UI
                    m_objCardFormatWrapper.ParityChecksView.Refresh();
                    // After a move down the check sits one row lower, so the selection follows it.
                    ParityChecksList.SelectedIndex = selectedIndex + 1;
                }
                else if (returnErrors != null)
                {
                    // A failed move with no error list shows nothing; with errors, they are joined
                    // into one message.
                    EmoMessageBox.Show(FormatValidator.BuildStringMessage(returnErrors), String.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
                }
            }

            ParityChecksList.Focus();
            ParityChecksList.ScrollIntoView(ParityChecksList.SelectedItem);
            e.Handled = true;
        }

        /// <summary>
        /// Moving up needs a single selection that is not the first row (index above 0).
        /// </summary>
        void OnCommandMoveUpFieldCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (FieldsList.SelectedIndex > 0) &&
                (FieldsList.SelectedItems.Count == 1);
            e.Handled = true;
        }

        void OnCommandMoveUpFieldExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (FieldsList.Items.Count > 0 && FieldsList.SelectedItem != null)
            {
                int selectedIndex = FieldsList.SelectedIndex;
                // Mirrors the move-down path, with the selection going to the previous index on
                // success.
                if (m_objCardFormatWrapper.MoveFieldUp((FormatFieldWrapper)FieldsList.SelectedItem))
                {
                    // Only update the selectedIndex after the "Move" was sucessfull
                    m_objCardFormatWrapper.FormatFieldsView.Refresh();

                    FieldsList.SelectedIndex = selectedIndex - 1;
                }
            }

            FieldsList.Focus();
            FieldsList.ScrollIntoView(FieldsList.SelectedItem);
            e.Handled = true;
        }

        /// <summary>
        /// Same move-up rule for parity checks.
        /// </summary>
        void OnCommandMoveUpParityCheckCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (ParityChecksList.SelectedIndex > 0) &&
                (ParityChecksList.SelectedItems.Count == 1);
            e.Handled = true;
        }

        void OnCommandMoveUpParityCheckExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParityChecksList.Items.Count > 0 && ParityChecksList.SelectedItem != null)
            {
                int selectedIndex = ParityChecksList.SelectedIndex;
                List<FormatError> returnErrors;
                // The wrapper may reject the move up and return the validation errors that caused
                // it.
                if (m_objCardFormatWrapper.MoveParityCheckUp((ParityCheckWrapper)ParityChecksList.SelectedItem, out returnErrors))
                {
                    // No errors were found after the move, continue with the refresh of the UI
                    m_objCardFormatWrapper.ParityChecksView.Refresh();
                    ParityChecksList.SelectedIndex = selectedIndex - 1;
                }
                else if (returnErrors != null)
                {
                    // Reports the errors that blocked the move; the order stays as it was.
                    EmoMessageBox.Show(FormatValidator.BuildStringMessage(returnErrors), String.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
                }
            }

            ParityChecksList.Focus();
            ParityChecksList.ScrollIntoView(ParityChecksList.SelectedItem);
            e.Handled = true;
        }

        void OnExportXml_Click(object sender, RoutedEventArgs e)
        {
            // Takes the current edits as a definition; an invalid format is never written to a
            // file.
            CardFormatDefinition def = m_objCardFormatWrapper.GetCardFormat();
            try
            {
                // Each error is listed in an ErrorListDlg with its category and message, and the
                // export stops there.
                List<FormatError> errors = FormatValidator.ValidateCardFormat(def);
                if (errors.Count > 0)
                {
                    ErrorListDlg objErrorListDlg = new ErrorListDlg();
                    objErrorListDlg.Owner = this;
                    objErrorListDlg.Header = TLanguage.GetString(3657);
                    objErrorListDlg.Footer = TLanguage.GetString(3658);
                    foreach (FormatError error in errors)
                    {
                        objErrorListDlg.AddItem(error.Category, error.Message, ErrorListDlg.Severity.Error);
                    }
                    objErrorListDlg.ShowDialog();
                }
                else
                {
                    // The file filter comes from a localized resource string; the save dialog asks
                    // before overwriting an existing file.
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    string filter = $"{TLanguage.GetString(3361)}";
                    saveFileDialog.Filter = filter;
                    saveFileDialog.FilterIndex = 0;
                    saveFileDialog.RestoreDirectory = true;
                    saveFileDialog.OverwritePrompt = true;

                    // Cancelling the save dialog ends the export without writing anything.
                    if (saveFileDialog.ShowDialog() != true)
                        return;

                    using (StreamWriter objWriter = new StreamWriter(saveFileDialog.FileName))
                    {
                        // Serialize the object
                        XmlSerializer objSerializer = new XmlSerializer(typeof(CardFormat));
                        objSerializer.Serialize(objWriter, def.ToMutableFormat());
                        objWriter.Flush();
                        objWriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from validation, the dialogs or file writing lands here and is
                // shown with its message.
                StringBuilder objError = new StringBuilder();
                objError.Append(string.Format(TLanguage.GetString(3659), TLanguage.GetString(3385)));
                objError.Append(":  ");
                objError.Append(ex.Message);
                EmoMessageBox.Show(objError.ToString(), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Any change to the field collection (add, remove, replace, clear) rebuilds the
        /// incrementer candidates.
        /// </summary>
        void OnFormatFields_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCanIncrementFormatFields();
        }

        /// <summary>
        /// Reads a format from XML, validates it and only then replaces the format being edited.
        /// </summary>
        private void OnImportXmlButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Create an OpenFileDialog
                OpenFileDialog openFileDialog = new OpenFileDialog();
                string filter = $"{TLanguage.GetString(3361)}";
                openFileDialog.Filter = filter;
                openFileDialog.FilterIndex = 0;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog() != true)
                    return;

                // The file is parsed into a CardFormat and wrapped as a CardFormatDefinition so it
                // can be validated.
                var cardFormat = new CardFormatDefinition(CardFormat.ImportFromXMLFile(openFileDialog.FileName))
                    ;

                // Passing true picks the import footer for the error list; an invalid file leaves
                // the current format as it is.
                if (!ValidateCustomCard(cardFormat, true))
                    return;

                m_objCardFormatWrapper.LoadNewCardFormat(cardFormat);

                // Raising the flag stops the radio Checked handlers from clearing the fields and
                // checks that were just loaded.
                m_isLoading = true;
                if (m_objCardFormatWrapper.CardFormatType == CardFormatType.Wiegand)
                {
                    m_wiegandRadioButton.IsChecked = true;
                    ABARadioButton.IsChecked = false;
                }
                else if (m_objCardFormatWrapper.CardFormatType == CardFormatType.DelimitedABA)
                {
                    m_wiegandRadioButton.IsChecked = false;
                    ABARadioButton.IsChecked = true;
                }
                // The flag is lowered again so later radio clicks by the user behave normally.
                m_isLoading = false;
            }
            catch (Exception ex)
            {
                // Read and parse failures are shown in a message box together with the exception
                // text.
                StringBuilder objError = new StringBuilder();
                objError.Append(string.Format(TLanguage.GetString(1505), TLanguage.GetString(3385)));
                objError.Append(":  ");
                objError.Append(ex.Message);
                EmoMessageBox.Show(objError.ToString(), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog as accepted; a format that fails validation
        /// keeps it open.
        /// </summary>
        void OnOkButton_Click(object sender, RoutedEventArgs e)
        {
            if (ValidateCustomCard(EditedCardFormat, false))
                DialogResult = true;
        }
        void OnValidateWithCredentialButton_Click(object sender, RoutedEventArgs e)
        {
            // Testing only starts for a format that passes validation, so decoding is never tried
            // on an invalid format.
            if (ValidateCustomCard(EditedCardFormat, false))
            {
               using (var credentialDlg = new EntityBrowserDlg())
                {
                    credentialDlg.Initialize(Workspace);
                    // The browser is limited to credentials, one selection at a time, and also
                    // offers synchronized entities.
                    credentialDlg.AllowSynchronizedEntities = true;
                    credentialDlg.EntityTypes.Add(EntityType.Credential);
                    credentialDlg.SelectionMode = SelectionMode.Single;

                    var r = credentialDlg.ShowDialog();

                    // Proceeds only when the browser was confirmed and returned a selection; the
                    // first selected id is used.
                    if ((r.HasValue && r.Value) && credentialDlg.SelectedEntities.Count > 0)
                    {
                        Guid guid = credentialDlg.SelectedEntities[0];
                        EntityHandle(guid);
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of the ABA handler: after loading, choosing Wiegand clears all fields and parity
        /// checks.
        /// </summary>
        void OnWiegandRadio_Checked(object sender, RoutedEventArgs e)
        {
            if (!m_isLoading)
            {
                m_objCardFormatWrapper.CardFormatType = CardFormatType.Wiegand;
                m_objCardFormatWrapper.FormatFields.Clear();
                m_objCardFormatWrapper.ParityChecks.Clear();
            }
        }
        /// <summary>
        /// Same guard as for ABA: a declined prompt marks the click handled so the type does not
        /// change.
        /// </summary>
        void OnWiegandRadio_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!CheckTypeSwitch())
            {
                e.Handled = true;
                return;
            }
            m_wiegandRadioButton.IsChecked = true;
        }

        /// <summary>
        /// Sets the radios to the loaded type while m_isLoading is still true, so their Checked
        /// handlers leave the format intact; only then does loading end.
        /// </summary>
        void OnWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // This event is called after initial property set
            if (EditedCardFormat.Type == CardFormatType.DelimitedABA)
            {
                ABARadioButton.IsChecked = true;
                m_wiegandRadioButton.IsChecked = false;
            }
            else
            {
                ABARadioButton.IsChecked = false;
                m_wiegandRadioButton.IsChecked = true;
            }
            m_isLoading = false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Pops up the MsgBox to Warn about Clearing the Format Fields
        /// </summary>
        private bool CheckTypeSwitch()
        {
            // No prompt during loading or when there are no fields. Only the field count is
            // checked, so a format with parity checks but no fields switches type without a prompt
            // and loses those checks.
            if (!m_isLoading && m_objCardFormatWrapper.FormatFields.Count > 0)
            {
                EmoMessageBoxInput input = EmoMessageBox.Show(TLanguage.GetString(3667), string.Empty, TLanguage.GetString(305), TLanguage.GetString(303),
                    EmoMessageBoxImage.Warning, EmoMessageBoxInput.Yes).Input;
                // Only an explicit No cancels the switch; any other answer lets it go ahead.
                if (input == EmoMessageBoxInput.No)
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Tests the edited format against a stored credential: it must be an undecoded Wiegand
        /// credential of matching bit length that this format decodes, and other formats that also
        /// decode it are reported.
        /// </summary>
        private void EntityHandle(Guid guid)
        {   
            var credential = Proxy.EntityManager.GetEntity<IBOCredential>(guid);

            var u = credential.Credential as TUndecodedWiegand;
            if (u != null)
            {
                // A credential whose bit length differs from the format length cannot be tested
                // and gets a message instead.
                if ((long)u.BitLength != m_objCardFormatWrapper.FormatLength)
                {
                    EmoMessageBox.Show(TLanguage.GetString(3662), string.Empty, TLanguage.GetString(25),
                        EmoMessageBoxImage.Exclamation);
                }
                else
                {
                    // Gets the system card format provider, used below to find other formats
                    // matching the bits and to name the credential.
                    var cardProvider = GetSystemConfigCardFormatProvider();
                    CardFormatDefinition deff = m_objCardFormatWrapper.GetCardFormat();

                    List<CardFormatDefinition> formats = new List<CardFormatDefinition>();
                    
                    // Decode returning null means this format cannot read the credential's bits.
                    bool found = CardFormatDefinition.Decode(deff, u.BitField) != null;

                    //Find if the credential could have been decoded by any other card format
                    if (found)
                    {
                        // Asks the provider for every format matching the bits, then drops the
                        // entry with the same FormatID so only competing formats remain.
                        formats = cardProvider.FindCardFormat(u.BitField);
                        foreach (var cardFormatDefinition in formats)
                        {
                            //Remove the currently selected card format
                            if (cardFormatDefinition.FormatID == deff.FormatID)
                            {
                                formats.Remove(cardFormatDefinition);
                                // The break is required: removing an item and then continuing the
                                // foreach over the same list would throw.
                                break;
                            }
                        }
                    }
                    if (!found)
                    {
                        EmoMessageBox.Show(TLanguage.GetString(3663), string.Empty, TLanguage.GetString(25),
                            EmoMessageBoxImage.Exclamation);
                    }
                    else
                    {
                        // If other formats also decode the credential, their names are listed one
                        // per line in a warning.
                        if (formats.Count > 0)
                        {
                            StringBuilder sd = new StringBuilder();
                            foreach (var cardFormatDefinition in formats)
                            {
                                sd.AppendLine(" - " + cardFormatDefinition.Name);
                            }

                            EmoMessageBox.Show(
                                String.Format(TLanguage.GetString(3664),
                                    sd), string.Empty, TLanguage.GetString(25),
                                EmoMessageBoxImage.Warning);
                        }
                        else
                        {
                            // Otherwise the credential's code name is shown, with the format
                            // string used when the name comes back empty.
                            string codeName = TCredentialUtils.GetCredentialCodeName(credential.Credential, cardProvider);
                            if (codeName == string.Empty)
                                codeName = deff.FormatString;
                            EmoMessageBox.Show(TLanguage.GetString(3665) + "\n\n" + TLanguage.GetString(3647) + ": " + codeName, string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Information);
                        }
                    }
                }
            }
            else
            {
                // Credentials that are not undecoded Wiegand cannot be tested here.
                EmoMessageBox.Show(
                    TLanguage.GetString(3666), string.Empty, TLanguage.GetString(25),
                    EmoMessageBoxImage.Exclamation);
            }
        }

        private CardFormatProvider GetSystemConfigCardFormatProvider()
        {
            // Reads the list of system configuration entities and takes the card format provider
            // of the first one.
            var systemConfigList = Proxy.EntityManager.GetEntityList(EntityType.SystemConfig);

            var systemConfig = Proxy.EntityManager.GetEntity<TBOSystemConfig>(systemConfigList[0]);

            return systemConfig.CardFormatProvider;
        }

        /// <summary>
        /// Adds the New Candidates to the Incremental List
        /// If the Field is null then the Format will not be Incremental
        /// </summary>
        private void UpdateCanIncrementFormatFields()
        {
            // Rebuilt from scratch on each call, so the candidates always match the current
            // fields.
            m_incrementalFormatFields.Clear();
            // The placeholder stays first and stands for "no incremental field".
            m_incrementalFormatFields.Add(new EmptyFormatFieldWrapper());
            foreach (FormatFieldWrapper field in m_objCardFormatWrapper.FormatFields)
            {
                // A field qualifies only if it is not fixed and its representation is numerical.
                if (!field.Fixed && FormatFieldValue.IsNumericalRepresentation(field.Definition.Representation))
                {
                    m_incrementalFormatFields.Add(field);
                }
                else if (field.IsIncremental)
                {
                    //A previous incremental field, changed to fixed or non incremental type
                    //The fields has to know not to be incremental anymore
                    field.IsIncremental = false;
                }

                // The field still flagged as incremental becomes the combo selection again, which
                // keeps the flags consistent through the selection handler.
                if (field.IsIncremental)
                {
                    m_comboIncrementerField.SelectedItem = field;
                }
            }
        }

        private bool ValidateCustomCard(CardFormatDefinition cardFormat, bool fromImport)
        {
            GetSystemConfigCardFormatProvider();

            // Any validation error blocks the caller: the errors are listed in a dialog and false
            // is returned.
            List<FormatError> errors = FormatValidator.ValidateCardFormat(cardFormat);
            if (errors.Any())
            {
                ErrorListDlg objErrorListDlg = new ErrorListDlg();
                objErrorListDlg.Owner = this;
                objErrorListDlg.Header = TLanguage.GetString(3668);
                // The footer text depends on whether the format came from an import or from the
                // editor.
                objErrorListDlg.Footer = fromImport ? TLanguage.GetString(4271) : TLanguage.GetString(3669);
                foreach (FormatError error in errors)
                {
                    objErrorListDlg.AddItem(error.Category, error.Message, ErrorListDlg.Severity.Error);
                }
                objErrorListDlg.ShowDialog();
                return false;
            }
            return true;
        }
        #endregion
    }
}
