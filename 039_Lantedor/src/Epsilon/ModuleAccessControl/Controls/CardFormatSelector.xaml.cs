/*
 * A WPF user control that offers card format definitions in a combo box and, when one is picked,
 * builds an undecoded Wiegand credential from it. SetFormat empties the previous state and list,
 * adds the given formats, then selects the first one. That selection runs the selection handler,
 * which sets CardFormat and Credential and raises CredentialChanged, so callers read the two
 * public fields after the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    /// <summary>
    /// Interaction logic for CardFormatSelector.xaml
    /// </summary>
    public partial class CardFormatSelector : UserControl
    {
        #region Events

        public event EventHandler CredentialChanged;

        #endregion

        #region Properties

        public ICredential Credential;
        public CardFormatDefinition CardFormat;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CardFormatSelector class.
        /// </summary>
        public CardFormatSelector()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        private void OnComboCardFormatsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection, such as after Items.Clear in ResetControls, has no added items,
            // so Credential stays null and no event fires.
            if (e.AddedItems.Count > 0)
            {
                CardFormat = e.AddedItems[0] as CardFormatDefinition;
                Credential = new TUndecodedWiegand(CardFormat);

                if (CredentialChanged != null)  CredentialChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Sets the format of the card.
        /// </summary>
        /// <param name="cardFormats">The card formats.</param>
        public void SetFormat(IEnumerable<CardFormatDefinition> cardFormats)
        {
            ResetControls();

            // An empty sequence leaves the combo empty and both fields null, and no event is
            // raised; a null sequence makes Any throw.
            if (cardFormats.Any())
            {
                foreach (CardFormatDefinition cardFormat in cardFormats)
                {
                    m_comboCardFormats.Items.Add(cardFormat);
                }

                // Selecting index 0 raises SelectionChanged, so the first format becomes the
                // current credential without any user action.
                m_comboCardFormats.SelectedIndex = 0;
            }
        }

        private void ResetControls()
        {
            Credential = null;
            CardFormat = null;

            m_comboCardFormats.Items.Clear();
        }
    }
}
