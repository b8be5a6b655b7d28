// Written from its callers in 039 (the card request dialog and the card requests list): what a card request asks for,
// bound by the request entry control.
using System;
using System.Windows;
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    public class CredentialRequestData : DependencyObject
    {
        public static readonly DependencyProperty ReasonProperty =
            DependencyProperty.Register("Reason", typeof(string), typeof(CredentialRequestData), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ActivationDateProperty =
            DependencyProperty.Register("ActivationDate", typeof(DateTime), typeof(CredentialRequestData), new PropertyMetadata(DateTime.MinValue));

        public static readonly DependencyProperty ActivationPeriodProperty =
            DependencyProperty.Register("ActivationPeriod", typeof(CredentialRequestActivationEnum), typeof(CredentialRequestData),
                new PropertyMetadata(CredentialRequestActivationEnum.OnDate));

        public static readonly DependencyProperty SelectedBadgeProperty =
            DependencyProperty.Register("SelectedBadge", typeof(Guid), typeof(CredentialRequestData),
                new PropertyMetadata(Guid.Empty, (d, e) => ((CredentialRequestData)d).OnSelectedBadgeChanged()));

        public static readonly DependencyProperty SendEmailWhenReadyProperty =
            DependencyProperty.Register("SendEmailWhenReady", typeof(bool), typeof(CredentialRequestData), new PropertyMetadata(false));

        public string Reason
        {
            get { return (string)GetValue(ReasonProperty); }
            set { SetValue(ReasonProperty, value); }
        }

        /// <summary>The date (UTC) the credential becomes active, when ActivationPeriod is UserSpecified.</summary>
        public DateTime ActivationDate
        {
            get { return (DateTime)GetValue(ActivationDateProperty); }
            set { SetValue(ActivationDateProperty, value); }
        }

        public CredentialRequestActivationEnum ActivationPeriod
        {
            get { return (CredentialRequestActivationEnum)GetValue(ActivationPeriodProperty); }
            set { SetValue(ActivationPeriodProperty, value); }
        }

        /// <summary>The badge template the credential is to be printed with.</summary>
        public Guid SelectedBadge
        {
            get { return (Guid)GetValue(SelectedBadgeProperty); }
            set { SetValue(SelectedBadgeProperty, value); }
        }

        public bool SendEmailWhenReady
        {
            get { return (bool)GetValue(SendEmailWhenReadyProperty); }
            set { SetValue(SendEmailWhenReadyProperty, value); }
        }

        /// <summary>The request as a credential keeps it.</summary>
        public Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest ToBusinessObject()
        {
            return new Lantedor.Synergis.Common.Interfaces.Credentials.CredentialRequest
            {
                Reason = Reason,
                ActivationDate = ActivationDate,
                ActivationPeriod = ActivationPeriod,
                BadgeTemplate = SelectedBadge,
                SendEmailWhenReady = SendEmailWhenReady,
            };
        }

        protected virtual void OnSelectedBadgeChanged()
        {
        }

        /// <summary>
        /// The credential the request stands for (039's card request dialog writes its XML on the credential): a
        /// requested card has no card data until it is read or printed, so there is none (its XML is empty).
        /// </summary>
        public Lantedor.AccessControl.Credentials.ICredential GetCredential()
        {
            return null;
        }
    }
}
