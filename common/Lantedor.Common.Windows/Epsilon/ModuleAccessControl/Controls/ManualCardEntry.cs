using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Sentinel.Credentials;

// Written from its callers (040's credential filter, 039's credential service and dialogs): the card entry control in
// which a card format is chosen and its fields typed, in its plainest working form: a list of the known formats (the
// keypad PIN among them only once ShowPINOptionInMenu is called) and one text box a field of the chosen format.
namespace Lantedor.Epsilon.ModuleAccessControl.Controls
{
    public class ManualCardEntry : UserControl, ICredentialEntryControl, IDisposable
    {
        private readonly ComboBox m_formats = new ComboBox();
        private readonly StackPanel m_fields = new StackPanel();
        private readonly Dictionary<string, TextBox> m_values = new Dictionary<string, TextBox>();
        private bool m_showPin;

        public ManualCardEntry()
        {
            var panel = new StackPanel();
            panel.Children.Add(m_formats);
            panel.Children.Add(m_fields);
            Content = panel;
            m_formats.SelectionChanged += (sender, e) => OnFormatSelected(null);
            FillFormats();
        }

        public event EventHandler CardFormatChanged;

        public event EventHandler FieldValueChanged;

        /// <summary>A typed credential is read through <see cref="CardFormat"/>: this control reads none, so it never raises this.</summary>
        public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved { add { } remove { } }

        public CardEntryControlType OperationMode { get; set; }

        public bool ReadOnlyMode { get; set; }

        /// <summary>The chosen format with the values typed in its fields (the empty ones left out); null when none is chosen.</summary>
        public CardIdentifierBuilder CardFormat
        {
            get
            {
                var format = m_formats.SelectedItem as CardFormatDefinition;
                if (format == null)
                    return null;
                var values = format.Fields
                    .Where(f => m_values.ContainsKey(f.Name) && !string.IsNullOrEmpty(m_values[f.Name].Text))
                    .ToDictionary(f => f.Name, f => new FormatFieldValue(f.Representation, m_values[f.Name].Text));
                return new CardIdentifierBuilder(format, values);
            }
            set
            {
                if (value != null && !m_formats.Items.Contains(value.Definition))
                    m_formats.Items.Add(value.Definition);
                m_formats.SelectedItem = value == null ? null : value.Definition;
                OnFormatSelected(value);
            }
        }

        /// <summary>True when every typed value reads in its field's representation.</summary>
        public bool IsValid
        {
            get
            {
                var builder = CardFormat;
                if (builder == null)
                    return false;
                foreach (var value in builder.Values.Values)
                {
                    try { value.ToNumber(); }
                    catch (FormatException) { return false; }
                    catch (OverflowException) { return false; }
                }
                return true;
            }
        }

        public void ShowPINOptionInMenu()
        {
            m_showPin = true;
            FillFormats();
        }

        /// <summary>The fields of the chosen format left empty.</summary>
        public IEnumerable<string> GetEmptyFieldNames()
        {
            return m_values.Where(pair => string.IsNullOrEmpty(pair.Value.Text)).Select(pair => pair.Key).ToList();
        }

        public bool IsBatchEntryEnabled { get; set; }

        public int BatchCreationMaximum { get; set; }

        public Lantedor.Synergis.Common.Interfaces.Entities.Models.ICardholderModel Cardholder { get; set; }

        /// <summary>The formats come from the card format provider: the control needs nothing of the workspace.</summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
        }

        /// <summary>The control keeps no choices between uses.</summary>
        public void LoadUserSettings()
        {
        }

        public void SaveUserSettings()
        {
        }

        public void Dispose()
        {
            CardFormatChanged = null;
            FieldValueChanged = null;
        }

        private void FillFormats()
        {
            var selected = m_formats.SelectedItem;
            m_formats.Items.Clear();
            foreach (var format in CardFormatProvider.Instance.Items)
                if (m_showPin || format != CardIdentifierBuilder.PinCardFormatDefinition)
                    m_formats.Items.Add(format);
            if (selected != null && m_formats.Items.Contains(selected))
                m_formats.SelectedItem = selected;
        }

        private void OnFormatSelected(CardIdentifierBuilder values)
        {
            m_fields.Children.Clear();
            m_values.Clear();
            var format = m_formats.SelectedItem as CardFormatDefinition;
            if (format != null)
            {
                foreach (var field in format.Fields)
                {
                    FormatFieldValue value;
                    var box = new TextBox { IsReadOnly = false };
                    if (values != null && values.Values.TryGetValue(field.Name, out value))
                        box.Text = value.Text;
                    box.TextChanged += (sender, e) => FieldValueChanged?.Invoke(this, EventArgs.Empty);
                    m_fields.Children.Add(new Label { Content = field.Name });
                    m_fields.Children.Add(box);
                    m_values[field.Name] = box;
                }
            }
            CardFormatChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
