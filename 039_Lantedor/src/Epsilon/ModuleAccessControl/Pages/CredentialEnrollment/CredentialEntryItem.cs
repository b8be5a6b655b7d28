namespace Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment
{
    using Lantedor.Sentinel.Common.Interfaces.Credentials;
    using Lantedor.Sentinel.Credentials;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using System;
    using System.Windows;

    /// <summary>
    /// Credential Item
    /// </summary>
    public class CredentialEntryItem : DependencyObject
    {
        #region Public Fields

        /// <summary>
        /// Name property
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(CredentialEntryItem));

        /// <summary>
        /// ErrorDescription property
        /// </summary>
        public static readonly DependencyProperty ErrorDescriptionProperty = DependencyProperty.Register("ErrorDescription", typeof(string), typeof(CredentialEntryItem));

        /// <summary>
        /// CanEnroll property
        /// </summary>
        public static readonly DependencyProperty CanEnrollProperty = DependencyProperty.Register(
            "CanEnroll", typeof(bool), typeof(CredentialEntryItem));

        /// <summary>
        /// IsDuplicated property
        /// </summary>
        public static readonly DependencyProperty IsDuplicatedProperty = DependencyProperty.Register(
            "IsDuplicated", typeof(bool), typeof(CredentialEntryItem));

        #endregion Public Fields

        #region Public Properties

        /// <summary>
        /// Credential name
        /// </summary>
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        /// <summary>
        /// Error description for this entry.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return (string)GetValue(ErrorDescriptionProperty);
            }
            set
            {
                SetValue(ErrorDescriptionProperty, value);
            }
        }

        /// <summary>
        /// Indicate whether this item can be enrolled. (Used in edit mode)
        /// </summary>
        public bool CanEnroll
        {
            get
            {
                return (bool)GetValue(CanEnrollProperty);
            }
            set
            {
                SetValue(CanEnrollProperty, value);
            }
        }

        /// <summary>
        /// True when the credential is a duplicate
        /// </summary>
        public bool IsDuplicated
        {
            get
            {
                return (bool)GetValue(IsDuplicatedProperty);
            }
            set
            {
                SetValue(IsDuplicatedProperty, value);
            }
        }

        /// <summary>
        /// Credential Entity
        /// </summary>
        public Guid CredentialEntity { get; set; }

        /// <summary>
        /// Card format
        /// </summary>
        public string CardFormat { get; set; }

        /// <summary>
        /// Code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Unique Id
        /// </summary>
        public string UniqueId { get; set; }

        /// <summary>
        /// Gets the credential.
        /// </summary>
        public ICredential Credential { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialEntryItem"/> class.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <param name="credential">The credential.</param>
        public CredentialEntryItem(string prefix, ICredential credential)
        {
            // Credential is assigned before SetData so that Code, CardFormat and UniqueId are
            // derived from the same object this item holds.
            this.Credential = credential;
            SetData(this.Credential);
            // For a new entry the Name is the given prefix, and the item can be enrolled.
            this.Name = prefix;
            this.CanEnroll = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialEntryItem"/> class.
        /// </summary>
        /// <param name="boCredential">The business credential.</param>
        public CredentialEntryItem(IBOCredential boCredential)
        {
            // An existing credential entity is rebuilt from its XML as a Standard-type credential;
            // CredentialEntity keeps the existing entity's guid.
            this.Credential = TCredentialUtils.BuildFromXml(boCredential.XmlData, CredentialType.Standard);
            SetData(this.Credential);
            this.CredentialEntity = boCredential.EntityGuid;
            this.Name = boCredential.Name;
            // Items built from an existing credential always carry the already-used message and
            // can never be enrolled.
            this.ErrorDescription = TLanguage.GetString(TLanguageIds.CredentialEntryAlreadyUsed);
            this.CanEnroll = false;
        }

        /// <summary>
        /// Fills Code, CardFormat and UniqueId from the credential; with a null credential those
        /// three stay null.
        /// </summary>
        private void SetData(ICredential credential)
        {
            var cardFormatProvider = CardFormatProvider.Instance;

            if (credential != null)
            {
                // For an undecoded Wiegand credential the format is resolved from the raw bits
                // first, so the code and format names below reflect it.
                if (credential.CredentialType == CredentialType.Wiegand)
                {
                    var cred = credential as TUndecodedWiegand;
                    if (cred != null)
                    {
                        // FormatType is set only when the bit field matches a single format;
                        // otherwise it is left as it was.
                        var fmtDef = cardFormatProvider.FindNonAmbiguousCardFormat(cred.BitField);
                        if (fmtDef != null)
                        {
                            // This writes into the credential object itself, so the caller's
                            // credential also sees the new FormatType.
                            cred.FormatType = fmtDef.FormatID;
                        }
                    }
                }
                this.Code = TCredentialUtils.GetCredentialCodeName(credential, cardFormatProvider);
                this.CardFormat = TCredentialUtils.GetCredentialFormatName(credential, cardFormatProvider);
                this.UniqueId = credential.UniqueID;
            }
        }

        #endregion Public Constructors
    }
}
