using Lantedor.AccessControl.Resources.Images;


using Lantedor.Sentinel;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// A control that allows you to enter a new credential by using card identifier, keypad codes or license plates.
    /// </summary>
    public partial class ManualCredentialCtl : UserControl
    {

        #region Fields

        /// <summary>
        /// Represents the <see cref="CardFormat"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CardFormatProperty = DependencyProperty.Register("CardFormat", typeof(CardFormatItem), typeof(ManualCredentialCtl));

        /// <summary>
        /// Represents the <see cref="CredentialType"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CredentialTypeProperty = DependencyProperty.Register("CredentialType", typeof(CredentialType), typeof(ManualCredentialCtl),
            new PropertyMetadata(CredentialType.Card, CredentialTypePropertyChanged));

        /// <summary>
        /// Represents the <see cref="KeypadCode"/> DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty KeypadCodeProperty =
            DependencyProperty.Register("KeypadCode", typeof(string), typeof(ManualCredentialCtl), new PropertyMetadata(String.Empty, OnKeypadCodePropertyChanged));

        public static readonly DependencyProperty LicensePlateProperty =
            DependencyProperty.Register("LicensePlate", typeof(string), typeof(ManualCredentialCtl), new PropertyMetadata(String.Empty, OnLicensePlatePropertyChanged));
        /// <summary>
        /// Event handler for when the credential value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        private readonly ObservableCollection<CardFormatItem> m_cardFormats = new ObservableCollection<CardFormatItem>();

        #endregion

        #region Constructors

        public ManualCredentialCtl()
        {
            InitializeComponent();
            // Formats are loaded once per control, each with its own builder, so values typed in
            // one format survive switching to another and back. CardFormat stays null until
            // LoadUserSettings or the user picks one.
            InitializeCardFormats();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the currently selected card format.
        /// </summary>
        public CardFormatItem CardFormat
        {
            get { return (CardFormatItem)GetValue(CardFormatProperty); }
            set { SetValue(CardFormatProperty, value); }
        }

        /// <summary>
        /// Gets all the available card formats.
        /// </summary>
        public ReadOnlyObservableCollection<CardFormatItem> CardFormats
        {
            // Each read returns a new read-only wrapper over the same list, so later additions to
            // m_cardFormats still reach bound views.
            get { return new ReadOnlyObservableCollection<CardFormatItem>(m_cardFormats); }
        }

        /// <summary>
        /// Gets or sets the <see cref="CredentialType"/> of the control.
        /// </summary>
        public CredentialType CredentialType
        {
            get { return (CredentialType)GetValue(CredentialTypeProperty); }
            set { SetValue(CredentialTypeProperty, value); }
        }

        /// <summary>
        /// Gets whether this control content is valid.
        /// </summary>
        public bool IsStateValid
        {
            // Only card credentials are validated; keypad and licence plate always count as valid,
            // even when empty.
            get { return CredentialType != CredentialType.Card || IsCredentialReady(); }
        }

        /// <summary>
        /// Gets or sets the keypad code credential.
        /// </summary>
        public string KeypadCode
        {
            get { return (string)GetValue(KeypadCodeProperty); }
            set { SetValue(KeypadCodeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the license plate credential.
        /// </summary>
        public string LicensePlate
        {
            get { return (string)GetValue(LicensePlateProperty); }
            set { SetValue(LicensePlateProperty, value); }
        }

        /// <summary>
        /// Gets the string description of the selected credential type.
        /// </summary>
        public string TextualCredentialType
        {
            get
            {
                switch (CredentialType)
                {
                    case CredentialType.Card:
                        return TLanguage.GetString(1551);
                    case CredentialType.Keypad:
                        return TLanguage.GetString(1553);
                    case CredentialType.LicensePlate:
                        return TLanguage.GetString(4365);
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the ID of the selected card format.
        /// </summary>
        public string UniqueID
        {
            get
            {
                switch (CredentialType)
                {
                    case CredentialType.Card:
                        // Requires a selected CardFormat when the type is Card; IsStateValid
                        // returns false without one.
                        return CardFormat.Instance.GetUniqueId();
                    case CredentialType.Keypad:
                        return new TKeypad(KeypadCode).UniqueID;
                    case CredentialType.LicensePlate:
                        return new LicensePlateCredential(LicensePlate).UniqueID;
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets an XML representation of the credential data.
        /// </summary>
        public string XmlData
        {
            get
            {
                if (CredentialType == CredentialType.Card)
                {
                    try
                    {
                        // Any failure, including no selected format or incomplete fields, falls
                        // through to an empty string, so callers should check IsStateValid first.
                        return TCredentialUtils.GetXml(CardFormat.Instance.GetCredential());
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (CredentialType == CredentialType.Keypad)
                {
                    return TCredentialUtils.GetXml(new TKeypad(KeypadCode));
                }
                else if (CredentialType == CredentialType.LicensePlate)
                {
                    return TCredentialUtils.GetXml(new LicensePlateCredential(LicensePlate));
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Null until Initialize is called; LoadUserSettings and SaveUserSettings do nothing
        /// without it.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        #endregion

        #region Methods (Private)

        /// <summary>
        /// Invoked when the <see cref="KeypadCode"/> property changes.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Dependency property changed event.</param>
        private static void OnKeypadCodePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as ManualCredentialCtl;
            if (ctl != null)
            {
                ctl.OnValueChanged();
            }
        }

        /// <summary>
        /// Invoked when the <see cref="LicensePlate"/> property changes.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Dependency property changed event.</param>
        private static void OnLicensePlatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = d as ManualCredentialCtl;
            if (ctl != null)
            {
                ctl.OnValueChanged();
            }
        }

        /// <summary>
        /// Event handler for when the card format value changes.
        /// </summary>
        /// <param name="sender">Event source (FieldItem).</param>
        /// <param name="eventArgs">Arguments.</param>
        private void OnFieldItemValueChanged(object sender, EventArgs eventArgs)
        {
            // Only CardFormatItem senders are forwarded; that class re-raises field changes with
            // itself as sender.
            if (sender is CardFormatItem)
                OnValueChanged();
        }

        /// <summary>
        /// Event handler for when the credential value changes.
        /// </summary>
        private void OnValueChanged()
        {
            // Raised for type changes, keypad and plate edits, and field edits in any loaded
            // format, not only the selected one.
            if (ValueChanged != null)
            {
                ValueChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Handler for the preview key down event of the <see cref="TextBox"/> used to enter the field value.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Arguments.</param>
        private void OnValuePreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A WPF TextBox does not raise PreviewTextInput for Space, so the space is blocked
            // here at key level.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }          
        }

        /// <summary>
        /// Filters typed characters by the field's representation; other representations accept any
        /// character. Pasted text does not pass through here, so the IDataErrorInfo check on
        /// FieldItem still has to catch bad values.
        /// </summary>
        private void OnValuePreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The DataContext is the FieldItem of the item template row.
            FieldItem fieldItem = ((TextBox)sender).DataContext as FieldItem;

            if (fieldItem == null)
            {
                return;
            }

            switch (fieldItem.Definition.Representation)
            {
                case FormatFieldValue.ValueRepresentation.PositiveInteger:
                    if (!FormatFieldValue.IsValidPositiveInteger(e.Text))
                    {
                        e.Handled = true;
                    }
                    break;
                case FormatFieldValue.ValueRepresentation.Hexadecimal:
                    if (!FormatFieldValue.IsValidHexadecimalNumber(e.Text))
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Handler for the preview key down event of the <see cref="TextBox"/> used to enter the license plate.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Arguments.</param>
        private void OnLicensePlatePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        #endregion

        #region Methods (Public)

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="proxy">DatastoreProxy.</param>
        public void Initialize(IDatastoreProxy proxy)
        {
            Proxy = proxy;
        }

        /// <summary>
        /// Indicates whether the current card format has all its fields correctly filled.
        /// </summary>
        /// <returns>True when the credential is ready, false otherwise.</returns>
        public bool IsCredentialReady()
        {
            if (CardFormat != null)
            {
                // A selected format is ready only when every displayable field parsed. A format
                // with no displayable fields counts as ready.
                return CardFormat.Fields.All(fieldItem => fieldItem.FieldValue != null);
            }
            return false;
        }

        /// <summary>
        /// Loads the user settings.
        /// </summary>
        public void LoadUserSettings()
        {
            if (Proxy == null)
            {
                return;
            }

            // CurrentUser is used without a null check.
            var currentUser = Proxy.EntityManager.CurrentUser;

            // An unknown or removed format ID leaves CardFormat unchanged and loads no values.
            var item = m_cardFormats.FirstOrDefault(cf => cf.FormatID == currentUser.LastSelectedCredentialFormat);

            if (item != null)
            {
                CardFormat = item;

                foreach (var field in CardFormat.Fields)
                {
                    try
                    {
                        // Stored values are keyed by field name only, so formats that share a
                        // field name share a stored value.
                        if (currentUser.LastSelectedFieldValues.ContainsKey(field.Name))
                        {
                            field.Value = currentUser.LastSelectedFieldValues[field.Name];
                            if (field.Definition.AcceptsRange)
                            {
                                // Range fields get the saved value plus one, so a saved 1000 is
                                // offered as 1001 for the next card.
                                field.Value = FormatFieldValue.Increment(field.FieldValue).ToString();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Saves the user settings.
        /// </summary>
        public void SaveUserSettings()
        {
            if (Proxy == null)
            {
                return;
            }

            var item = CardFormat;

            if (item == null)
            {
                return;
            }

            var currentUser = Proxy.EntityManager.CurrentUser;
            currentUser.LastSelectedCredentialFormat = item.FormatID;

            foreach (var field in item.Fields)
            {
                // Raw text is saved even when it did not parse. Entries for fields of other
                // formats are left in the dictionary.
                currentUser.LastSelectedFieldValues[field.Name] = field.Value;
            }
        }

        #endregion

        #region Methods (Private Static)

        /// <summary>
        /// Event handler for when the credential type value changes.
        /// </summary>
        /// <param name="sender">Event source (ManualCredentialCtl).</param>
        /// <param name="e">Arguments.</param>
        private static void CredentialTypePropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var ctl = sender as ManualCredentialCtl;
            if (ctl != null)
            {
                ctl.OnValueChanged();
            }
        }

        private void InitializeCardFormats()
        {
            foreach (var format in CardFormatProvider.Instance.Items)
            {
                // One builder per format lives as long as the control.
                var cardFormatItem = new CardFormatItem(new CardIdentifierBuilder(format, null));
                cardFormatItem.ValueChanged += OnFieldItemValueChanged;
                m_cardFormats.Add(cardFormatItem);
            }
        }

        #endregion

        #region Classes
        /// <summary>
        /// Wraps one card format builder. The field list is fixed at construction and every field
        /// writes straight into that builder.
        /// </summary>
        public sealed class CardFormatItem
        {
            #region Fields

            private readonly ObservableCollection<FieldItem> m_fields = new ObservableCollection<FieldItem>();

            #endregion

            public CardFormatItem(CardIdentifierBuilder builder)
            {
                Instance = builder;

                foreach (var field in builder.Definition.GetDisplayableFields())
                {
                    // The lambda captures this format's builder, so a field can only ever update
                    // its own format.
                    var fieldItem = new FieldItem((fieldName, fieldValue) => builder.SetField(fieldName, fieldValue), field);
                    fieldItem.ValueChanged += OnValueChanged;
                    m_fields.Add(fieldItem);
                }
            }

            public event EventHandler ValueChanged;

            #region Properties

            /// <summary>
            /// Gets all the available fields.
            /// </summary>
            public ReadOnlyObservableCollection<FieldItem> Fields
            {
                get { return new ReadOnlyObservableCollection<FieldItem>(m_fields); }
            }

            /// <summary>
            /// Gets the ID for the card format.
            /// </summary>
            public Guid FormatID
            {
                get { return Instance.Definition.FormatID; }
            }

            /// <summary>
            /// Gets an instance of the card format builder.
            /// </summary>
            public CardIdentifierBuilder Instance { get; private set; }

            /// <summary>
            /// Gets the name of this card format.
            /// </summary>
            public string Name
            {
                get { return Instance.Definition.Name; }
            }

            #endregion

            #region Methods (Private)

            /// <summary>
            /// Event Handler for when the field value changes.
            /// </summary>
            /// <param name="sender">Event source (FieldItem).</param>
            /// <param name="eventArgs">Arguments.</param>
            private void OnValueChanged(object sender, EventArgs eventArgs)
            {
                if (sender is FieldItem)
                {
                    // Re-raised with this item as sender, which
                    // ManualCredentialCtl.OnFieldItemValueChanged relies on.
                    var fieldValueChanged = ValueChanged;
                    if (fieldValueChanged != null)
                    {
                        fieldValueChanged(this, EventArgs.Empty);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// A DependencyObject so Value can be bound two-way with a change callback; IDataErrorInfo
        /// shows a message when the text does not parse.
        /// </summary>
        public sealed class FieldItem : DependencyObject, IDataErrorInfo
        {
            #region Fields

            /// <summary>
            /// Represents the <see cref="Value"/> DependencyProperty.
            /// </summary>
            public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(FieldItem), new PropertyMetadata(string.Empty, OnPropertyValueChanged));

            private readonly Action<string, FormatFieldValue> m_setValue;
            private readonly FormatFieldDefinition m_defn;
            private FormatFieldValue m_fieldValue;

            #endregion

            public FieldItem(Action<string, FormatFieldValue> setValue, FormatFieldDefinition defn)
            {
                m_setValue = setValue;
                m_defn = defn;

                Name = defn.Name;

                // Default limit from the representation; replaced below when the definition
                // exposes a maximum value.
                ValueMaxLength = FormatFieldValue.GetMaximumAllowableCharacters(defn.Representation, 256);

                var hasMaxValue = (defn as IHasIntegralMaxValue);
                if (hasMaxValue != null)
                {
                    if (FormatFieldValue.IsNumericalRepresentation(defn.Representation))
                    {
                        var max = hasMaxValue.MaxValue;
                        
                        // The length of the maximum bounds the input, so a maximum of 65535 allows
                        // 5 characters and shows "0 - 65535".
                        ValueMaxLength = max.Length;
                        ToolTipRange = string.Format("{0} - {1}", 0, max);
                    }

                    // Bit fields are only handled here when the definition also exposes a maximum
                    // value; their length then follows the field mask.
                    if (defn.Representation == FormatFieldValue.ValueRepresentation.DisplayableBits)
                    {
                        var wiegandFiledDefinition = (defn as WiegandFieldDefinition);
                        if (wiegandFiledDefinition != null)
                        {
                            ValueMaxLength = FormatFieldValue.GetMaximumAllowableCharacters(FormatFieldValue.ValueRepresentation.DisplayableBits, wiegandFiledDefinition.FieldMask.Length);
                            ToolTipRange = TLanguage.GetString(10277);
                        }
                    }
                }
            }

            public event EventHandler ValueChanged;

            #region Properties

            /// <summary>
            /// Gets the underlying definition.
            /// </summary>
            public FormatFieldDefinition Definition
            {
                get { return m_defn; }
            }

            /// <summary>
            /// Gets the error message.
            /// </summary>
            public string Error
            {
                // No object-level error; errors are reported per property through the indexer.
                get { return null; }
            }

            /// <summary>
            /// Gets the field value.
            /// </summary>
            public FormatFieldValue FieldValue
            {
                get { return m_fieldValue; }
            }

            /// <summary>
            /// Gets the name of the field.
            /// </summary>
            public string Name
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets an error message indicating what is wrong with this object.
            /// </summary>
            /// <param name="name">The name of the property whose error message to get.</param>
            /// <returns>the error message for the property, or null when there is none.</returns>
            public string this[string name]
            {
                get
                {
                    string error = null;

                    if (name == "Value")
                    {
                        // check for any error message          
                        if (!string.IsNullOrEmpty(Value) && FieldValue == null)
                        {
                            error = TLanguage.GetString(3555);
                        }
                    }
                    return error;
                }
            }

            /// <summary>
            /// Gets the field tooltip range.
            /// </summary>
            public string ToolTipRange
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets or sets the field value.
            /// </summary>
            public string Value
            {
                get { return (string)GetValue(ValueProperty); }
                set { SetValue(ValueProperty, value); }
            }

            /// <summary>
            /// Gets the maximum allowed length.
            /// </summary>
            public int ValueMaxLength
            {
                get;               
                private set;
            }

            #endregion

            #region Methods (Private)

            /// <summary>
            /// Invoked when the <see cref="Value"/> property changes.
            /// </summary>
            /// <param name="d">Dependency object.</param>
            /// <param name="e">Dependency property changed event.</param>
            private static void OnPropertyValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var fieldItem = d as FieldItem;
                if (fieldItem != null)
                {
                    fieldItem.OnValueChanged();
                }
            }

            /// <summary>
            /// Handles the <see cref="ValueChanged"/> event of the <see cref="FieldItem"/>.
            /// </summary>
            private void OnValueChanged()
            {
                // Without a setter, FieldValue is never updated and no change is raised.
                if (m_setValue != null)
                {
                    try
                    {
                        // Parsed before being pushed to the builder. On failure the builder keeps
                        // its last valid value while FieldValue becomes null, which makes
                        // IsCredentialReady false. Only InvalidFieldValueException is caught; any
                        // other exception propagates.
                        m_fieldValue = FormatFieldValue.FromString(m_defn, Value);
                        m_setValue(m_defn.Name, m_fieldValue);
                    }
                    catch (InvalidFieldValueException)
                    {
                        m_fieldValue = null;
                    }

                    // Raised even when parsing failed, so listeners can re-evaluate validity.
                    var fieldValueChanged = ValueChanged;
                    if (fieldValueChanged != null)
                    {
                        fieldValueChanged(this, EventArgs.Empty);
                    }
                }
            }

            #endregion
        }

        #endregion
    }
}
