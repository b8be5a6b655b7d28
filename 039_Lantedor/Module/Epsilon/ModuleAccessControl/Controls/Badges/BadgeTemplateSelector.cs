// Written from its callers (the badge view page, the credential enrolment page, the print-and-enrol control): the
// badge selector of one credential, which it is given by the credential's entity.
using System;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Badges
{
    public class BadgeTemplateSelector : BadgeSelector
    {
        /// <summary>Raised when another badge template is selected.</summary>
        public event EventHandler SelectedBadgeChanged
        {
            add { BadgeChanged += value; }
            remove { BadgeChanged -= value; }
        }

        /// <summary>Shows the badge of the credential given (and its cardholder); nothing before Initialize.</summary>
        public void SetCardholderAndCredential(Guid credential)
        {
            if (Workspace != null)
            {
                Credential = new AccessControlModelFactory(Workspace).GetModel(EntityType.Credential, credential) as CredentialModel;
            }
        }

        /// <summary>The cardholder whose badge is shown, as the credential entry controls hold it (the print-and-enrol
        /// control hands its own on); the cardholder model is the one kind of cardholder model there is.</summary>
        public new Lantedor.Synergis.Common.Interfaces.Entities.Models.ICardholderModel Cardholder
        {
            get => base.Cardholder;
            set => base.Cardholder = (CardholderModel)value;
        }
    }
}
