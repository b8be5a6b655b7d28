/*
 * Provides a modal editor for one field of a card format: the constructor takes the field wrapper
 * and its card format, binds the window to the wrapper, and keeps the format length, parity bit
 * positions and the format's other fields for validation. While the window loads, the type combo
 * box is set to match the wrapper and selection changes are ignored; afterwards, picking a new
 * type replaces the wrapper with a fresh one of that type. Preview handlers filter typed
 * characters, and the OK button validates the field before it closes the dialog with a true
 * result.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Lantedor.Platform.Windows.Controls;
    using Lantedor.Sentinel.Credentials;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Windows.Controls;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    // Interaction logic for CustomCardFieldEditorDlg.xaml
    public partial class CustomCardFieldEditorDlg : WorkspaceWindow {

        #region Properties

        /// <summary>
        /// Wrapper being edited and the window's DataContext; it is a different object from the one
        /// passed in once the user changes the field type.
        /// </summary>
        public FormatFieldWrapper EditedFormatField { get; set; }

        /// <summary>
        /// Length of a sized field; each change is pushed into the current wrapper through
        /// OnPropertyFieldLengthChanged.
        /// </summary>
        public int FieldLength {
            get { return (int)GetValue(FieldLengthProperty); }
            set { SetValue(FieldLengthProperty, value); }
        }

        /// <summary>
        /// Upper bound for the length, set once from the format length divided by 4, for example 32
        /// gives 8.
        /// </summary>
        public int FieldMaxLength {
            get { return (int)GetValue(FieldMaxLengthProperty); }
            set { SetValue(FieldMaxLengthProperty, value); }
        }

        /// <summary>
        /// Largest value that fits in FieldLength decimal digits, 10^FieldLength - 1; for example a
        /// length of 3 gives 999.
        /// </summary>
        public long FieldMaxValue {
            get { return (long)GetValue(FieldMaxValueProperty); }
            set { SetValue(FieldMaxValueProperty, value); }
        }

        #endregion

        #region Class Members
        public static readonly DependencyProperty FieldLengthProperty =
            DependencyProperty.Register("FieldLength", typeof(int), typeof(CustomCardFieldEditorDlg), new PropertyMetadata(0, OnPropertyFieldLengthChanged));

        public static readonly DependencyProperty FieldMaxLengthProperty =
            DependencyProperty.Register("FieldMaxLength", typeof(int), typeof(CustomCardFieldEditorDlg), new PropertyMetadata(0));

        public static readonly DependencyProperty FieldMaxValueProperty =
            DependencyProperty.Register("FieldMaxValue", typeof(long), typeof(CustomCardFieldEditorDlg), new PropertyMetadata(0L));

        readonly int m_formatLength;
        readonly IEnumerable<FormatFieldDefinition> m_otherFields;
        readonly IEnumerable<int> m_parityBitPositions;
        /// <summary>
        /// Stays true until OnWindow_Loaded ends, so selecting the initial combo item does not
        /// replace the wrapper.
        /// </summary>
        bool m_isLoading = true;

        #endregion

        #region Constructors

        public CustomCardFieldEditorDlg(FormatFieldWrapper formatField, CardFormatWrapper cardFormat) {
            InitializeComponent();
            m_formatLength = cardFormat.FormatLength;
            // Integer division drops any remainder, so a format length of 26 gives 6.
            FieldMaxLength = m_formatLength / 4;

            var otherFields = cardFormat.GetCardFormat().Fields.ToList();
            m_parityBitPositions = cardFormat.ParityChecks.Select(parityChecks => parityChecks.Position);

            EditedFormatField = formatField;
            // Bindings read from the wrapper, so the DataContext must follow every replacement of
            // EditedFormatField.
            DataContext = EditedFormatField;

            // Remove current field from other list to avoid warning about fields conflicts
            if (!string.IsNullOrEmpty(formatField.Name)) {
                for (int index = 0; index < otherFields.Count; index++) {
                    var field = otherFields[index];
                    if (field.Name.Equals(formatField.Name)) {
                        otherFields.Remove(field);
                    }
                }
            }
            // Validation in OnButtonOK_Click compares the edited field only against these entries.
            m_otherFields = otherFields;

            FlowDirection = TLanguage.CultureFlowDirection;

            var abaField = EditedFormatField as SizedABAFieldWrapper;
            if (abaField != null) {
                // This assignment also fires the change callback, which writes the same length
                // back into the wrapper.
                FieldLength = abaField.FieldLength;
                FieldMaxValue = (long)Math.Pow(10, FieldLength) - 1;
            }
        }
        #endregion

        #region User Events

        void OnFieldTypeSelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!m_isLoading) {
                // The new wrapper starts with default values, so the field's position is saved
                // here and restored at the end.
                int currentOrderValue = EditedFormatField.Order;

                if (e.AddedItems.Count > 0) {
                    // The chosen item's text is matched, ignoring case, against localized strings,
                    // so the item content must equal those strings exactly.
                    if (((ComboBoxItem)e.AddedItems[0]).Content.ToString().Equals(TLanguage.GetString(3674), StringComparison.InvariantCultureIgnoreCase)) {
                        EditedFormatField = new DelimitedABAFieldWrapper();
                    }
                    else if (((ComboBoxItem)e.AddedItems[0]).Content.ToString().Equals(TLanguage.GetString(3675), StringComparison.InvariantCultureIgnoreCase)) {
                        EditedFormatField = new SizedABAFieldWrapper();
                    }
                    else if (((ComboBoxItem)e.AddedItems[0]).Content.ToString().Equals(TLanguage.GetString(3646), StringComparison.InvariantCultureIgnoreCase)) {
                        EditedFormatField = new DelimiterABAWrapper();
                    }
                    SetWindowTitle();
                    DataContext = EditedFormatField;
                }
                EditedFormatField.Order = currentOrderValue;
            }
        }

        void OnMask_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            foreach (char c in e.Text.ToCharArray()) {
                // Only the typed fragment is checked, not the resulting text; char.IsNumber also
                // accepts non-ASCII numeric characters.
                if (!char.IsNumber(c) && c != '-' && c != ',') {
                    e.Handled = true;
                    return;
                }
            }
        }

        void OnName_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            foreach (char c in e.Text.ToCharArray()) {
                if (!char.IsLetterOrDigit(c)) {
                    e.Handled = true;
                    return;
                }
            }
        }

        void OnFieldFixedValue_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Filtering applies only to Wiegand fields; for other field types, and for Wiegand
            // representations other than decimal and hexadecimal, any input is accepted.
            var wiegand = EditedFormatField as WiegandFieldWrapper;
            if (wiegand != null) {
                switch (wiegand.ValueRepresentation) {
                    case FormatFieldValue.ValueRepresentation.Decimal:
                        if (!FormatFieldValue.IsValidPositiveInteger(e.Text)) {
                            e.Handled = true;
                        }
                        break;
                    case FormatFieldValue.ValueRepresentation.Hexadecimal:
                        if (!FormatFieldValue.IsValidHexadecimalNumber(e.Text)) {
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        void OnButtonOK_Click(object sender, RoutedEventArgs e) {
            var errors = new List<FormatValidator.FormatError>();
            // Errors are gathered into the list rather than thrown; checks cover the format
            // length, the parity bit positions and the other fields.
            FormatValidator.ValidateField(EditedFormatField.GetFormatField(), m_formatLength, m_parityBitPositions, m_otherFields, errors);
            if (errors.Count > 0) {
                EmoMessageBox.Show(FormatValidator.BuildStringMessage(errors, 6), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning, null);
                // The dialog stays open so the user can correct the field.
                return;
            }
            
            // Setting DialogResult closes the modal window and returns true to the caller of
            // ShowDialog.
            DialogResult = true;
        }

        void OnWindow_Loaded(object sender, RoutedEventArgs e) {
            // Any wrapper that is neither sized nor a delimiter falls back to the Delimited item.
            if (FieldType.Visibility == Visibility.Visible) {
                if (EditedFormatField is SizedABAFieldWrapper) {
                    FieldType.SelectedItem = FieldType.FindName("Sized");
                } else if (EditedFormatField is DelimiterABAWrapper) {
                    FieldType.SelectedItem = FieldType.FindName("Delimiter");
                } else {
                    FieldType.SelectedItem = FieldType.FindName("Delimited");
                }
            }
            // Cleared only after the initial selection, whose change event was ignored because
            // this flag was still true.
            m_isLoading = false;
            SetWindowTitle();
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Called for each FieldLength change, including the assignment in the constructor.
        /// </summary>
        static void OnPropertyFieldLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var editor = d as CustomCardFieldEditorDlg;
            if (editor != null) {
                editor.OnFieldLengthChanged();
            }
        }

        /// <summary>
        /// Has no effect unless the current wrapper is sized; in that case it updates both the
        /// wrapper's length and FieldMaxValue.
        /// </summary>
        void OnFieldLengthChanged() {
            var abaField = EditedFormatField as SizedABAFieldWrapper;
            if (abaField != null) {
                abaField.FieldLength = FieldLength;
                FieldMaxValue = (long)Math.Pow(10, FieldLength) - 1;
            }
        }

        /// <summary>
        /// The delimiter check comes first; a wrapper that matches none of the four types leaves
        /// the title unchanged.
        /// </summary>
        void SetWindowTitle() {
            if (EditedFormatField is DelimiterABAWrapper) {
                Title = TLanguage.GetString(3672);
            } else if (EditedFormatField is SizedABAFieldWrapper) {
                Title = TLanguage.GetString(3671);
            } else if (EditedFormatField is DelimitedABAFieldWrapper) {
                Title = TLanguage.GetString(3670);
            } else if (EditedFormatField is WiegandFieldWrapper) {
                Title = TLanguage.GetString(3673);
            }
        }
        #endregion
    }
}
