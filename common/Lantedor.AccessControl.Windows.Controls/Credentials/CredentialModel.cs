using System;
using System.Windows;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Platform.Windows.Controls.CustomFields.Editor;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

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

        // Read and written by 039's cardholder creator, credential creator and enrolment, badge selector and card dialogs.
        public CredentialType CredentialType { get; set; }

        public AccessStatus AccessStatus { get; set; }

        public DateTime ActivationDate { get; set; }

        /// <summary>DateTime.MinValue for none.</summary>
        public DateTime ExpirationDate { get; set; }

        public ExpirationMode ExpirationMode { get; set; }

        /// <summary>In days, for an expiration counted from the first use.</summary>
        public int ExpirationDuration { get; set; }

        public Guid LastSelectedBadgeTemplate { get; set; }

        /// <summary>True for a credential that an Active Directory synchronization created.</summary>
        public bool IsActiveDirectory { get; private set; }

        /// <summary>True when the status is set here and not by the Active Directory (the model is then dirty).</summary>
        public bool ActiveDirectoryOverride
        {
            get { return m_activeDirectoryOverride; }
            set
            {
                if (m_activeDirectoryOverride == value)
                    return;
                m_activeDirectoryOverride = value;
                IsDirty = true;
            }
        }

        private bool m_activeDirectoryOverride;

        public bool IsFederated { get; private set; }

        private Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy => (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy;

        /// <summary>Loads the model from the credential entity (an empty guid: a new credential, active from now, with no expiration).</summary>
        public override void Initialize(Guid entity)
        {
            base.Initialize(entity);
            CustomFields = new CustomFieldsModel(Workspace, entity, EntityType.Credential);
            var credential = entity == Guid.Empty ? null : Proxy?.EntityManager?.GetEntity<IBOCredential>(entity);
            if (credential == null)
            {
                AccessStatus = AccessStatus.Active;
                ActivationDate = DateTime.UtcNow;
                ExpirationDate = DateTime.MinValue;
                ExpirationMode = ExpirationMode.Never;
                ExpirationDuration = 1;
                return;
            }
            Name = credential.Name;
            Cardholder = credential.Cardholder;
            CredentialType = credential.CredentialType;
            AccessStatus = credential.AccessStatus;
            ActivationDate = credential.ActivationDate;
            ExpirationDate = credential.ExpirationDate;
            ExpirationMode = credential.ExpirationMode;
            ExpirationDuration = credential.ExpirationDuration;
            LastSelectedBadgeTemplate = credential.LastSelectedBadgeTemplate;
            IsActiveDirectory = credential.IsActiveDirectoryEntity;
            m_activeDirectoryOverride = credential.ActiveDirectoryOverride;
            IsFederated = credential.IsFederated;
            Partitions.Clear();
            foreach (Guid partition in credential.Partitions)
                Partitions.Add(partition);
            IsDirty = false;
        }

        /// <summary>Reads the credential entity again (its changes made elsewhere replace the model's).</summary>
        public void ReloadEntity()
        {
            Initialize(Entity);
        }

        /// <summary>Takes the values of another model of the credential (the identifier, the cardholder, status and validity).</summary>
        public void CopyFrom(CredentialModel model)
        {
            Name = model.Name;
            CredentialIdentifier = model.CredentialIdentifier;
            Cardholder = model.Cardholder;
            ShowBadge = model.ShowBadge;
            CredentialType = model.CredentialType;
            AccessStatus = model.AccessStatus;
            ActivationDate = model.ActivationDate;
            ExpirationDate = model.ExpirationDate;
            ExpirationMode = model.ExpirationMode;
            ExpirationDuration = model.ExpirationDuration;
            LastSelectedBadgeTemplate = model.LastSelectedBadgeTemplate;
            IsActiveDirectory = model.IsActiveDirectory;
            m_activeDirectoryOverride = model.ActiveDirectoryOverride;
            IsFederated = model.IsFederated;
            Partitions.Clear();
            foreach (Guid partition in model.Partitions)
                Partitions.Add(partition);
        }

        /// <summary>A temporary card replaces a credential that exists, is of this system and is assigned to a cardholder.</summary>
        public bool CanAssignTempCard()
        {
            return !IsNew && !IsFederated && Cardholder != Guid.Empty;
        }

        /// <summary>Writes the model to its credential entity (created first when the model is new, unless createIfNew is false); null when there is none.</summary>
        public IBOCredential ToEntity(bool createIfNew = true)
        {
            var manager = Proxy?.EntityManager;
            if (manager == null)
                return null;
            IBOCredential credential = IsNew ? (createIfNew ? manager.CreateEntity<IBOCredential>(EntityType.Credential) : null) : manager.GetEntity<IBOCredential>(Entity);
            if (credential == null)
                return null;
            credential.BeginEdit();
            credential.Name = Name;
            credential.Cardholder = Cardholder;
            var cardData = CredentialIdentifier?.CardData;
            if (cardData != null)
                credential.XmlData = Lantedor.Sentinel.Credentials.TCredentialUtils.GetXml(cardData);
            if (CredentialType != CredentialType.None)
                credential.CredentialType = CredentialType;
            credential.AccessStatus = AccessStatus;
            credential.ActivationDate = ActivationDate;
            credential.ExpirationDate = ExpirationDate;
            credential.ExpirationMode = ExpirationMode;
            credential.ExpirationDuration = ExpirationDuration;
            credential.LastSelectedBadgeTemplate = LastSelectedBadgeTemplate;
            credential.ActiveDirectoryOverride = ActiveDirectoryOverride;
            foreach (Guid partition in Partitions)
                if (!credential.Partitions.Contains(partition))
                    credential.Partitions.Add(partition);
            credential.EndEdit();
            if (IsNew)
                Entity = credential.EntityGuid;
            IsDirty = false;
            return credential;
        }
    }
}
