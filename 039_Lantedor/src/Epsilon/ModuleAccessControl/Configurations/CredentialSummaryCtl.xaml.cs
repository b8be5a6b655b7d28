using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Display the properties of a card.
    /// </summary>
    public partial class CredentialSummaryCtl
    {
        #region FormatFieldItem

        /// <summary>
        /// Value of a field in the Card format.
        /// </summary>
        public sealed class FormatFieldItem : DependencyObject
        {
            #region Fields

            /// <summary>
            /// Placeholder shown while a hideable value is masked. It is also the default of
            /// DisplayedValue, so an item that never gets a Value shows the mask and not an empty
            /// string.
            /// </summary>
            private const string Mask = "●●●●●●●●";
            private string m_value;

            #endregion

            #region Properties
            /// <summary>
            /// Gets or sets the bool that indicates if the value can be hidden if the
            /// information is confidential.
            /// </summary>
            public bool CanBeHidden { get; set; }

            /// <summary>
            /// Gets or sets the value of this instance to display.
            /// </summary>
            public string DisplayedValue
            {
                // DisplayedValue is what the template binds to. It is a dependency property so
                // that masking and unmasking update the UI without INotifyPropertyChanged.
                get { return (string)GetValue(ValueProperty); }
                set { SetValue(ValueProperty, value); }
            }

            /// <summary>
            /// Gets or sets whether or not the value can be displayed.
            /// </summary>
            public bool DisplayValue
            {
                get { return (bool)GetValue(DisplayValueProperty); }
                set { SetValue(DisplayValueProperty, value); }
            }

            /// <summary>
            /// Gets or sets the title of the field.
            /// </summary>
            public string Title { get; set; }

            /// <summary>
            /// Gets or sets the value of this instance.
            /// </summary>
            public string Value
            {
                get { return m_value; }
                set
                {
                    // Only a real change overwrites DisplayedValue. Assigning the same Value again
                    // leaves a masked display masked.
                    if (m_value != value)
                    {
                        // Setting Value always copies it to DisplayedValue, even when CanBeHidden
                        // is true. A caller that wants the value masked must change DisplayValue
                        // after setting Value.
                        m_value = value;
                        // We preserve the default behavior of the property. In any case, if the value,
                        // can be hidden, the UI will be automatically updated.
                        DisplayedValue = value;
                    }
                }
            }
            #endregion

            #region DependencyProperties

            /// <summary>
            /// DependencyProperty for <see cref="DisplayValue"/>.
            /// </summary>
            public static readonly DependencyProperty DisplayValueProperty = DependencyProperty.Register("DisplayValue", typeof(bool), typeof(FormatFieldItem),
                new UIPropertyMetadata(true, OnPropertyDisplayValueChanged));

            /// <summary>
            /// DependencyProperty for <see cref="DisplayedValue"/>.
            /// </summary>
            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("DisplayedValue", typeof(string), typeof(FormatFieldItem),
                new UIPropertyMetadata(Mask));

            #endregion

            #region Initialization

            /// <summary>
            /// Initializes a new instance of the <see cref="FormatFieldItem"/> class.
            /// </summary>
            public FormatFieldItem()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="FormatFieldItem"/> class.
            /// </summary>
            public FormatFieldItem(string title, string value)
            {
                Title = title;
                Value = value;
                // Value's setter has already copied the value, unless it equals the current null
                // m_value. This line makes sure a null value replaces the default mask.
                DisplayedValue = value;
            }

            #endregion

            #region Event handlers
            private static void OnPropertyDisplayValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var instance = d as CredentialSummaryCtl.FormatFieldItem;

                if (instance != null)
                {
                    instance.DisplayValueChanged();
                }
            }
            #endregion


            /// <summary>
            /// Gets the string representation of this instance.
            /// </summary>
            /// <returns>The string representation of this instance.</returns>
            public override string ToString()
            {
                return Title + ": " + DisplayedValue;
            }

            /// <summary>
            /// Called when the display value has changed.
            /// </summary>
            private void DisplayValueChanged()
            {
                // Items that are not hideable ignore DisplayValue and keep whatever DisplayedValue
                // was last set.
                if (CanBeHidden)
                {
                    // When DisplayValue is false the real text is not kept in DisplayedValue, so
                    // the bound text and ToString show only the mask.
                    DisplayedValue = DisplayValue ? Value : Mask;
                }
            }
        }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// DependencyProperty for <see cref="CanViewAdvancedInformation"/>.
        /// </summary>
        public static readonly DependencyProperty CanViewAdvancedInformationProperty =
            DependencyProperty.Register("CanViewAdvancedInformation", typeof(bool), typeof(CredentialSummaryCtl), new PropertyMetadata(false));

        /// <summary>
        /// DependencyPropertyKey for <see cref="CanViewPin"/>.
        /// </summary>
        public static readonly DependencyPropertyKey CanViewPinPropertyKey =
            DependencyProperty.RegisterReadOnly("CanViewPin", typeof(bool), typeof(CredentialSummaryCtl), new PropertyMetadata(false));


        /// <summary>
        /// DependencyProperty for <see cref="DisplayPin"/>.
        /// </summary>
        public static readonly DependencyProperty DisplayPinProperty = DependencyProperty.Register("DisplayPin", typeof(bool), typeof(CredentialSummaryCtl),
        new UIPropertyMetadata(false, OnPropertyDisplayPinChanged));

        #endregion

        #region Fields

        /// <summary>
        /// Backing list for CardFormatFields. Refresh rebuilds it from scratch, and DisplayPin is
        /// pushed onto every item in it.
        /// </summary>
        private readonly ObservableCollection<FormatFieldItem> m_formatFields = new ObservableCollection<FormatFieldItem>();
        private readonly CardFormatProvider m_oFormatProvider = CardFormatProvider.Instance;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value indicating if advanced information can be viewed.
        /// </summary>
        public bool CanViewAdvancedInformation
        {
            get { return (bool)GetValue(CanViewAdvancedInformationProperty); }
            set { SetValue(CanViewAdvancedInformationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value indicating if PIN can be viewed.
        /// </summary>
        public bool CanViewPin
        {
            get { return (bool)GetValue(CanViewPinPropertyKey.DependencyProperty); }
            private set { SetValue(CanViewPinPropertyKey, value); }
        }

        /// <summary>
        /// Gets the card format fields.
        /// </summary>
        public ReadOnlyObservableCollection<FormatFieldItem> CardFormatFields
        {
            // Each access returns a new read-only wrapper over the same list. Change notifications
            // still come from m_formatFields.
            get { return new ReadOnlyObservableCollection<FormatFieldItem>(m_formatFields); }
        }

        #region IBOCredential Credential

        private IBOCredential m_oCredential;

        /// <summary>
        /// Gets or sets the credential for which the summary must be displayed.
        /// </summary>
        public IBOCredential Credential
        {
            get { return m_oCredential; }
            set { m_oCredential = value; }
        }
        #endregion

        #region DisplayPin

        /// <summary>
        /// Gets or sets the value indicating if PIN can be displayed.
        /// </summary>
        public bool DisplayPin
        {
            get { return (bool)GetValue(DisplayPinProperty); }
            set { SetValue(DisplayPinProperty, value); }
        }
        #endregion

        #region IWorkspace Workspace
        private IWorkspace Workspace { get; set; }
        #endregion

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialSummaryCtl"/> class.
        /// </summary>
        public CredentialSummaryCtl()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handlers
        private static void OnPropertyDisplayPinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as CredentialSummaryCtl;

            if (instance != null)
            {
                instance.OnDisplayPinChanged();
            }
        }

        private void CardFormat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a Ctrl+double-click copies. A plain double-click does nothing.
            if (e.ClickCount == 2 && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                try
                {
                    // Returns before touching the clipboard, so the previous clipboard content is
                    // kept when there is no credential.
                    if (Credential == null)
                    {
                        return;
                    }

                    // Clearing first means a failed SetText leaves the clipboard empty rather than
                    // holding stale data.
                    Clipboard.Clear();
                    Clipboard.SetText(Credential.Credential.UniqueID);

                    // The storyboard is optional. It is played only when a resource with that key
                    // exists and is a Storyboard.
                    if (Resources["BlinkStoryboard"] is System.Windows.Media.Animation.Storyboard app)
                    {
                        app.Begin();
                    }
                }
                catch (COMException)
                {
                    // clipboard is busy
                }
            }
        }
        #endregion

        #region Interface

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            this.Workspace = workspace;
        }

        /// <summary>
        /// Refreshes the content.
        /// </summary>
        public void Refresh()
        {
            // Remove all items
            m_formatFields.Clear();

            // Reset DisplayPin
            DisplayPin = false;

            // Must run after the reset of DisplayPin and before the Add methods. Those methods
            // read CanViewPin and CanViewAdvancedInformation, which would otherwise belong to the
            // previous credential.
            SetPrivileges();

            // If no credential, we just clear the items
            if (Credential == null)
            {
                // With no credential, the list stays empty and both privileges stay false.
                return;
            }

            // The credential is rebuilt from its XML. If that fails and returns null, the control
            // shows nothing.
            ICredential credential = TCredentialUtils.BuildFromXml(Credential.XmlData, CredentialType.Undefined);

            if (credential == null)
            {
                return;
            }

            // The type checks pick exactly one branch. Any other credential type gets the single
            // unknown-format line.
            if (credential is TKeypad)
            {
                AddCardDataInformation(credential);
            }
            else if (credential is TUndecodedWiegand)
            {
                // The privilege is passed in rather than read inside the method, so decoded fields
                // follow the value SetPrivileges just computed.
                AddUndecodedWiegandInformation(credential, CanViewAdvancedInformation);
            }
            else if (credential is LicensePlateCredential)
            {
                AddLicensePlateInformation(credential);
            }
            else
            {
                AddUnknownInformation();
            }
        }

        #endregion

        #region Private
        private void OnDisplayPinChanged()
        {
            foreach (FormatFieldItem field in m_formatFields)
            {
                // Non-hideable items ignore this, so in practice it masks or unmasks the PIN only.
                field.DisplayValue = DisplayPin;
            }
        }

        /// <summary>
        /// Adds the card data information.
        /// </summary>
        /// <param name="credential">The credential.</param>
        private void AddCardDataInformation(ICredential credential)
        {
            string title = TLanguage.GetString(1913);
            string value = TCredentialUtils.GetCredentialFormatName(credential, m_oFormatProvider);

            m_formatFields.Add(new FormatFieldItem(title, value));

            FormatFieldItem field = new FormatFieldItem();

            field.Title = TLanguage.GetString(407);

            // The PIN row is added only when the user may see it. Without a keypad code the row
            // keeps the mask as its value.
            if (CanViewPin)
            {
                var pin = credential as TKeypad;
                if (pin != null)
                {
                    field.Value = pin.Code;
                    field.CanBeHidden = true;
                    // Set after Value so the callback replaces the copied code with the mask. The
                    // PIN starts hidden until DisplayPin becomes true.
                    field.DisplayValue = false;
                }

                m_formatFields.Add(field);
            }
        }

        /// <summary>
        /// Adds the license plate information.
        /// </summary>
        /// <param name="credential">The credential.</param>
        private void AddLicensePlateInformation(ICredential credential)
        {
            string title = TLanguage.GetString(1913);
            string value = TCredentialUtils.GetCredentialFormatName(credential, m_oFormatProvider);

            m_formatFields.Add(new FormatFieldItem(title, value));

            // Direct cast: this method must only be called for LicensePlateCredential, or it
            // throws InvalidCastException.
            LicensePlateCredential plateCredential = (LicensePlateCredential)credential;

            // The format name doubles as the title of the plate row.
            m_formatFields.Add(new FormatFieldItem(value, plateCredential.PlateId));
        }

        /// <summary>
        /// Adds the undecoded wiegand information.
        /// </summary>
        /// <param name="credential">The credential.</param>
        /// <param name="canViewAdvancedInformation">if set to <c>true</c> [can view advanced information].</param>
        private void AddUndecodedWiegandInformation(ICredential credential, bool canViewAdvancedInformation)
        {
            // Get the card format name
            string title = TLanguage.GetString(1913);

            TUndecodedWiegand undecodedWiegand = credential as TUndecodedWiegand;
            if (undecodedWiegand != null)
            {
                CardFormatDefinition cardFormat = m_oFormatProvider.GetCardFormat(undecodedWiegand.FormatType);
                // With no known definition for the format type, the unknown-format line is shown
                // instead of a name.
                if (cardFormat == null)
                {
                    // Can't display format name
                    AddUnknownInformation();
                    return;
                }

                // Add the card format name to the formatFields
                m_formatFields.Add(new FormatFieldItem(title, cardFormat.Name));

                // set the formatfields information
                IDictionary<string, FormatFieldValue> formatFields = CardFormatDefinition.Decode(cardFormat, undecodedWiegand.BitField);

                // if no format field matches, it will return null
                if (formatFields == null)
                {
                    // The format name row stays. Only the decoded fields are left out.
                    return;
                }

                if (canViewAdvancedInformation)
                {
                    // Only fields the definition marks as displayable are listed, in its order.
                    foreach (FormatFieldDefinition fieldDefinition in cardFormat.GetDisplayableFields())
                    {
                        string name = fieldDefinition.Name;
                        // The indexer throws KeyNotFoundException if a displayable field is
                        // missing from the decoded result.
                        FormatFieldValue item = formatFields[name];

                        // Because user can access and should access those fields
                        FormatFieldItem formatField = new FormatFieldItem { Title = name, DisplayedValue = item.ToString() };

                        m_formatFields.Add(formatField);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the unknown information.
        /// </summary>
        private void AddUnknownInformation()
        {
            // Never matching format field
            string title = TLanguage.GetString(1913);
            string value = TLanguage.GetString(708);
            m_formatFields.Add(new FormatFieldItem(title, value));
        }

        /// <summary>
        /// Sets the user privileges according to the selected credential.
        /// </summary>
        private void SetPrivileges()
        {
            // Both privileges are reset first, so a null credential, a missing workspace or a
            // failing condition leaves everything hidden.
            this.CanViewAdvancedInformation = false;
            this.CanViewPin = false;

            if (Credential != null && Workspace != null)
            {
                // Privileges are checked only for credentials that are unsynchronised and either
                // not shared or running, or that are Active Directory or federated entities. All
                // others keep both privileges false.
                if ((!Credential.Synchronised && (!Credential.Shared || Credential.Running)) ||
                    Credential.IsActiveDirectoryEntity || Credential.IsFederated)
                {
                    this.CanViewAdvancedInformation = Workspace.Privileges.HasPrivilege(Credential.EntityGuid, Privilege.ViewAdvancedCredentialInformation);
                    // Viewing a PIN requires both a PIN-type credential and the
                    // advanced-information privilege.
                    this.CanViewPin = Credential.CredentialType == CredentialType.Pin && CanViewAdvancedInformation;
                }
            }
        }
        #endregion
    }
}
