/*
 * Keeps a cardholder property view and its presenter in step through an expiration control. Edits
 * in the control are copied field by field into the presenter, and the presenter's StatusUpdated
 * event pushes its values back into the control, so each side shows the other's latest state. The
 * control handler is attached in the constructor and detached on dispose, while the presenter
 * handler follows the base class subscribe and unsubscribe hooks. Two button handlers restore
 * inherited settings by first setting the value and then the inherited flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// CardholderPropertyPage
    /// </summary>
    public partial class CardholderPropertyPage : ConfigurationSubPageView<CardholderPropertyPagePresenter>
    {
        /// <summary>
        /// Fallback level used by the security clearance revert when the cardholder has no parent
        /// access permission.
        /// </summary>
        private const int DefaultAccessPermissionLevel = 7;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderPropertyPage"/> class.
        /// </summary>
        public CardholderPropertyPage()
        {
            this.InitializeComponent();
            
            // Must come after InitializeComponent; before it the control field is still null and
            // the null check would skip the subscription.
            SubscribeStatusExpirationControl();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the view,
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to releases only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached only on managed disposal, and before base disposal while the
            // control reference is still usable.
            if (disposing)
            {
                UnsubscribeStatusExpirationControl();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets a value indicating whether the cardholder information is correct
        /// </summary>
        /// <value>bool</value>
        public bool IsCardholderInfoCorrect
        {
            get { return !m_expirationControl.IsDateRangeInvalid; }
        }

        private void OnExpirationControlValueChanged(object sender, EventArgs e)
        {
            if (m_expirationControl != null && Presenter != null)
            {
                // All five values are copied on every change, whichever one was edited, so the
                // presenter receives the control's full current state at once.
                Presenter.AccessStatus = m_expirationControl.Status;
                Presenter.ExpirationMode = m_expirationControl.ExpirationMode;
                Presenter.ActivationDate = m_expirationControl.ActivationDate;
                Presenter.ExpirationDate = m_expirationControl.ExpirationDate;
                Presenter.ExpirationDuration = m_expirationControl.ExpirationDuration;
            }
        }

        private void OnPresenterStatusUpdated(object sender, EventArgs e)
        {
            if (m_expirationControl != null && Presenter != null)
            {
                // Pushes the presenter's current values into the control in a single call, with
                // credential type None.
                m_expirationControl.SetStatusExpirationValues(Presenter.AccessStatus, Presenter.ExpirationMode, Presenter.ActivationDate, Presenter.ExpirationDate, Presenter.ExpirationDuration, CredentialType.None);
            }
        }

        /// <summary>
        /// Subscribes the presenter.
        /// </summary>
        protected override void SubscribePresenter()
        {
            base.SubscribePresenter();

            if (Presenter != null)
            {
                Presenter.StatusUpdated += OnPresenterStatusUpdated;
            }
        }

        /// <summary>
        /// Subscribes the status expiration control.
        /// </summary>
        private void SubscribeStatusExpirationControl()
        {
            if (m_expirationControl != null)
            {
                m_expirationControl.ValueChanged += OnExpirationControlValueChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the presenter.
        /// </summary>
        protected override void UnsubscribePresenter()
        {
            base.UnsubscribePresenter();

            if (Presenter != null)
            {
                Presenter.StatusUpdated -= OnPresenterStatusUpdated;
            }
        }

        /// <summary>
        /// Unsubscribes the status expiration control.
        /// </summary>
        private void UnsubscribeStatusExpirationControl()
        {
            if (m_expirationControl != null)
            {
                m_expirationControl.ValueChanged -= OnExpirationControlValueChanged;
            }
        }

        #region Button Click

        void OnButtonInheritAntipassbackExemptionClicked(object sender, RoutedEventArgs e)
        {
            // With no current value, the exemption keeps its present setting and only the inherit
            // flag changes.
            if (Presenter.AntipassbackExemptionCurrentValue.HasValue)
            {
                Presenter.AntipassbackExemption = Presenter.AntipassbackExemptionCurrentValue.Value;
            }

            Presenter.IsAntipassbackExemptionInherit = true;
        }

        void OnButtonRevertToInheritedSecurityClearanceClicked(object sender, RoutedEventArgs e)
        {
            var parentAccessPermissionProperty = Presenter.Cardholder.GetParentAccessPermission();
            if (parentAccessPermissionProperty != null)
            {
                // Uses the parent's level when one exists; with no parent permission the level
                // becomes 7.
                Presenter.AccessPermissionLevel = parentAccessPermissionProperty.Value;
            }
            else
            {
                Presenter.AccessPermissionLevel = DefaultAccessPermissionLevel;
            }

            Presenter.IsAccessPermissionLevelInherited = true;
        }

        #endregion
    }
}
