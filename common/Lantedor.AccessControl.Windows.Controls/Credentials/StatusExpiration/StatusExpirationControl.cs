using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Windows.Controls.Credentials.StatusExpiration
{
    /// <summary>
    /// The status and validity period of a cardholder or credential (its access status, activation and expiration)
    /// as the user edits them; raises <see cref="ValueChanged"/> when one changes.
    /// </summary>
    public class StatusExpirationControl : UserControl, IDisposable
    {
        public static readonly DependencyProperty CanModifyActivationDateProperty =
            DependencyProperty.Register(nameof(CanModifyActivationDate), typeof(bool), typeof(StatusExpirationControl),
                new PropertyMetadata(true, (d, e) => ((StatusExpirationControl)d).m_activation.IsEnabled = (bool)e.NewValue));

        public static readonly DependencyProperty CanModifyProfileProperty =
            DependencyProperty.Register(nameof(CanModifyProfile), typeof(bool), typeof(StatusExpirationControl),
                new PropertyMetadata(true, (d, e) => ((StatusExpirationControl)d).IsEnabled = (bool)e.NewValue));

        /// <summary>The service the dates are shown in the time zone of (the cardholder creator's).</summary>
        public static readonly DependencyProperty TimeZoneServiceProperty =
            DependencyProperty.Register(nameof(TimeZoneService), typeof(object), typeof(StatusExpirationControl), new PropertyMetadata(null));

        private readonly ComboBox m_status = new ComboBox { ItemsSource = Enum.GetValues(typeof(AccessStatus)) };
        private readonly ComboBox m_mode = new ComboBox { ItemsSource = Enum.GetValues(typeof(ExpirationMode)) };
        private readonly DatePicker m_activation = new DatePicker();
        private readonly DatePicker m_expiration = new DatePicker();
        private readonly TextBox m_duration = new TextBox();
        private bool m_isSetting;

        public StatusExpirationControl()
        {
            var panel = new StackPanel();
            panel.Children.Add(m_status);
            panel.Children.Add(m_activation);
            panel.Children.Add(m_mode);
            panel.Children.Add(m_expiration);
            panel.Children.Add(m_duration);
            Content = panel;
            m_status.SelectionChanged += (s, e) => OnValueChanged();
            m_mode.SelectionChanged += (s, e) => OnValueChanged();
            m_activation.SelectedDateChanged += (s, e) => OnValueChanged();
            m_expiration.SelectedDateChanged += (s, e) => OnValueChanged();
            m_duration.TextChanged += (s, e) => OnValueChanged();
        }

        public event EventHandler ValueChanged;

        /// <summary>True when the control edits a cardholder's (or visitor's) status, false for a credential's.</summary>
        public bool IsCardholder { get; set; }

        public bool CanModifyActivationDate
        {
            get { return (bool)GetValue(CanModifyActivationDateProperty); }
            set { SetValue(CanModifyActivationDateProperty, value); }
        }

        public bool CanModifyProfile
        {
            get { return (bool)GetValue(CanModifyProfileProperty); }
            set { SetValue(CanModifyProfileProperty, value); }
        }

        public object TimeZoneService
        {
            get { return GetValue(TimeZoneServiceProperty); }
            set { SetValue(TimeZoneServiceProperty, value); }
        }

        /// <summary>The kind of credential the values are of (None for a cardholder).</summary>
        public CredentialType CredentialType { get; private set; }

        public AccessStatus Status => m_status.SelectedItem is AccessStatus status ? status : default(AccessStatus);

        public ExpirationMode ExpirationMode => m_mode.SelectedItem is ExpirationMode mode ? mode : ExpirationMode.None;

        public DateTime ActivationDate => m_activation.SelectedDate ?? DateTime.MinValue;

        public DateTime ExpirationDate => m_expiration.SelectedDate ?? DateTime.MinValue;

        /// <summary>In days; 1 when the text is no positive number.</summary>
        public int ExpirationDuration => int.TryParse(m_duration.Text, out int days) && days > 0 ? days : 1;

        /// <summary>True when the expiration is a date and it does not come after the activation date.</summary>
        public bool IsDateRangeInvalid => IsDateRangeInvalidFor(ExpirationMode, ActivationDate, ExpirationDate);

        /// <summary>The rule of <see cref="IsDateRangeInvalid"/>: an expiration on a date must follow the activation date (when both are set).</summary>
        public static bool IsDateRangeInvalidFor(ExpirationMode mode, DateTime activationDate, DateTime expirationDate)
        {
            if (mode != ExpirationMode.Date && mode != ExpirationMode.SpecifiedDate)
                return false;
            return activationDate != DateTime.MinValue && expirationDate != DateTime.MinValue && expirationDate <= activationDate;
        }

        /// <summary>Shows the values of the entity (ValueChanged is not raised for them).</summary>
        public void SetStatusExpirationValues(AccessStatus status, ExpirationMode expirationMode, DateTime activationDate, DateTime expirationDate, int expirationDuration, CredentialType credentialType = CredentialType.None)
        {
            m_isSetting = true;
            try
            {
                CredentialType = credentialType;
                m_status.SelectedItem = status;
                m_mode.SelectedItem = expirationMode;
                m_activation.SelectedDate = activationDate == DateTime.MinValue ? (DateTime?)null : activationDate;
                m_expiration.SelectedDate = expirationDate == DateTime.MinValue ? (DateTime?)null : expirationDate;
                m_duration.Text = expirationDuration.ToString();
            }
            finally
            {
                m_isSetting = false;
            }
        }

        private void OnValueChanged()
        {
            if (!m_isSetting)
                ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            ValueChanged = null;
        }
    }
}
