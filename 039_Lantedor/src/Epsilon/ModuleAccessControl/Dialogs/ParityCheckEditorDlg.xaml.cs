/*
 * Dialog for editing one parity check, bound to the wrapper it is given. Radio buttons set the
 * parity type once the window has loaded. Text-input handlers filter what can be typed into the
 * mask and position boxes. OK validates the edited check against the format length and the other
 * checks, and closes with a true result only when no errors are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class ParityCheckEditorDlg : Windows.Controls.CustomWindow.CustomWindow
    {
        #region Private fields
        /// <summary>
        /// Stays true until OnWindow_Loaded has set the radio buttons, so the Checked events that
        /// setting raises do not write the type back.
        /// </summary>
        private bool m_isLoading = true;

        private readonly int m_formatLength;
        private readonly IEnumerable<ParityCheck> m_otherParityChecks;
        #endregion

        #region Public Fields
        public ParityCheckWrapper EditedParityCheck { get; set; }
        #endregion

        #region Public methods

        // wrap basic type instead of references (Constructor changed accordingly)
        public ParityCheckEditorDlg(ParityCheckWrapper parityCheck, int formatLength, IEnumerable<ParityCheck> otherParityChecks)
        {
            InitializeComponent();
            m_formatLength = formatLength;

            EditedParityCheck = parityCheck;
            DataContext = EditedParityCheck;

            var originalMask = parityCheck.Mask;
            // Leaves out checks with the same mask as the one being edited, so validation does not
            // compare it with itself; a new check with an empty mask is compared with all of them.
            // The filter is lazy and runs only when OK validates.
            m_otherParityChecks = string.IsNullOrEmpty(originalMask)
                                              ? otherParityChecks
                                              : otherParityChecks.Where(field => !field.Mask.Equals(originalMask));

            FlowDirection = TLanguage.CultureFlowDirection;
        }
        #endregion

        #region Private methods
        private void OnEvenRadioButtonChecked(object sender, RoutedEventArgs e)
        {
            if (!m_isLoading)
            {
                EditedParityCheck.Type = ParityCheck.Type.Even;
            }
        }


        /// <summary>
        /// Rejects the whole input if any character is not numeric, '-' or ','.
        /// </summary>
        private void OnMask_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (char c in e.Text.ToCharArray())
            {
                if (!char.IsNumber(c) && c != '-' && c != ',')
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void OnOddRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (!m_isLoading)
            {
                EditedParityCheck.Type = ParityCheck.Type.Odd;
            }
        }

        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            var info = new List<FormatValidator.FormatError>();
            // Validates a fresh ParityCheck built from the wrapper; on errors the message is shown
            // and the dialog stays open.
            FormatValidator.ValidateParityCheck(EditedParityCheck.GetParityCheck(), m_formatLength, m_otherParityChecks, info);
            if (info.Count > 0)
            {
                EmoMessageBox.Show(FormatValidator.BuildStringMessage(info), string.Empty, TLanguage.GetString(Tags.Ok), EmoMessageBoxImage.Information);
            }
            else
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// Blocks non-digits, and also any input whose combined text would not parse as an Int32,
        /// such as a value past 2147483647: "214748364" followed by "8".
        /// </summary>
        private void OnPosition_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            foreach (var ch in e.Text.ToCharArray())
            {
                if (!char.IsNumber(ch))
                {
                    e.Handled = true;
                    break;
                }
            }

            try
            {
                Int32.Parse(ParityPosition.Text + e.Text);
            }
            catch (Exception)
            {
                e.Handled = true;
            }
        }

        private void OnWindow_Loaded(object sender, RoutedEventArgs e)
        {
            EvenRadioButton.IsChecked = EditedParityCheck.Type == ParityCheck.Type.Even;
            OddRadioButton.IsChecked = !EvenRadioButton.IsChecked;

            m_isLoading = false;
        }
        #endregion
    }
}
