using System;
using System.Windows;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Platform.Windows.Controls.Model;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    /// <summary>The model of a credential being created or edited: its identifier and the cardholder it is assigned to.</summary>
    public class CredentialModel : EntityModel
    {
        public static readonly DependencyProperty CredentialIdentifierProperty =
            DependencyProperty.Register(nameof(CredentialIdentifier), typeof(CredentialIdentifierModel), typeof(CredentialModel), new PropertyMetadata(null));

        public CredentialModel(Lantedor.Workspace.IWorkspace workspace)
            : base(workspace)
        {
        }

        public CredentialIdentifierModel CredentialIdentifier
        {
            get { return (CredentialIdentifierModel)GetValue(CredentialIdentifierProperty); }
            set { SetValue(CredentialIdentifierProperty, value); }
        }

        /// <summary>The cardholder or visitor the credential is assigned to; empty when unassigned.</summary>
        public Guid Cardholder { get; set; }

        /// <summary>Whether the badge is shown; null to follow the cardholder.</summary>
        public bool? ShowBadge { get; set; }

        public override string ErrorMessage => CredentialIdentifier?.CardData == null ? "No credential was read or entered." : base.ErrorMessage;

        /// <summary>Loads the model from a credential an entry control returned (an existing entity, or a new credential).</summary>
        public void Initialize(CredentialEntry credentialEntry)
        {
            Initialize(credentialEntry.IsNew ? Guid.Empty : credentialEntry.Entity);
            CredentialIdentifier = new CredentialIdentifierModel(credentialEntry);
        }
    }
}
