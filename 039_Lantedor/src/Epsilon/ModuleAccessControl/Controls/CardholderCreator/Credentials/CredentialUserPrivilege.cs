/*
 * Tracks which credential actions the current user may perform, as ten UserPrivilege objects
 * exposed as dependency properties so that views can bind to each one's IsAllowed flag. The
 * constructor creates every UserPrivilege once and evaluates it against the workspace's global
 * privileges. Afterwards, callers refresh the same instances through the public UpdatePrivileges
 * overloads, either for a cardholder model or for a credential model. Each UserPrivilege decides
 * its own flag from the workspace, optionally narrowed by an entity's state. The outer object only
 * chooses which of those evaluations to run.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials
{
    using Lantedor.AccessControl.Windows.Controls.Credentials;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Windows.Controls.Model;
    using Lantedor.Synergis.Common.Enumerations;
    using System;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// Class for CredentialUserPrivilege associated with cardholder management view model.
    /// </summary>
    public class CredentialUserPrivilege : DependencyObject
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so each of these properties reads null until
        /// InitializePrivileges assigns a UserPrivilege instance. The registered names match the
        /// wrapper properties below.
        /// </summary>
        public static readonly DependencyProperty AddProperty = DependencyProperty.Register("Add", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty CanModifyUniqueIdProperty = DependencyProperty.Register("CanModifyUniqueId", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ModifyProperty = DependencyProperty.Register("Modify", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ModifyCustomFieldsProperty = DependencyProperty.Register("ModifyCustomFields", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ModifyNameProperty = DependencyProperty.Register("ModifyName", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ModifyOwnerProperty = DependencyProperty.Register("ModifyOwner", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ModifyStatusProperty = DependencyProperty.Register("ModifyStatus", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty PrintBadgeProperty = DependencyProperty.Register("PrintBadge", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        public static readonly DependencyProperty ViewAdvancedInfoProperty = DependencyProperty.Register("ViewAdvancedInfo", typeof(UserPrivilege), typeof(CredentialUserPrivilege));

        #endregion Dependency Properties

        /// <summary>
        /// Holds the workspace that every privilege evaluation queries. It is set once in the
        /// constructor and is not reassigned in this class.
        /// </summary>
        private IWorkspace Workspace { get; set; }

        #region CommandProperties

        /// <summary>
        /// Gets a value indicating whether can add.
        /// </summary>
        public UserPrivilege Add
        {
            get { return (UserPrivilege)GetValue(AddProperty); }
            set { SetValue(AddProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can modify unique id.
        /// </summary>
        public UserPrivilege CanModifyUniqueId
        {
            get { return (UserPrivilege)GetValue(CanModifyUniqueIdProperty); }
            set { SetValue(CanModifyUniqueIdProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can modify.
        /// </summary>
        public UserPrivilege Modify
        {
            get { return (UserPrivilege)GetValue(ModifyProperty); }
            set { SetValue(ModifyProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can modify custom fields.
        /// </summary>
        public UserPrivilege ModifyCustomFields
        {
            get { return (UserPrivilege)GetValue(ModifyCustomFieldsProperty); }
            set { SetValue(ModifyCustomFieldsProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can modify name.
        /// </summary>
        public UserPrivilege ModifyName
        {
            get { return (UserPrivilege)GetValue(ModifyNameProperty); }
            set { SetValue(ModifyNameProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can modify owner.
        /// </summary>
        public UserPrivilege ModifyOwner
        {
            get { return (UserPrivilege)GetValue(ModifyOwnerProperty); }
            set { SetValue(ModifyOwnerProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can modify status.
        /// </summary>
        public UserPrivilege ModifyStatus
        {
            get { return (UserPrivilege)GetValue(ModifyStatusProperty); }
            set { SetValue(ModifyStatusProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can print badge.
        /// </summary>
        public UserPrivilege PrintBadge
        {
            get { return (UserPrivilege)GetValue(PrintBadgeProperty); }
            set { SetValue(PrintBadgeProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can view.
        /// </summary>
        public UserPrivilege View
        {
            get { return (UserPrivilege)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether can view advanced info.
        /// </summary>
        public UserPrivilege ViewAdvancedInfo
        {
            get { return (UserPrivilege)GetValue(ViewAdvancedInfoProperty); }
            set { SetValue(ViewAdvancedInfoProperty, value); }
        }

        #endregion CommandProperties

        #region CTOR

        /// <summary>
        /// The workspace must be non-null, as enforced by the guard. Privileges are created and
        /// evaluated immediately, so the getters never return null after construction.
        /// </summary>
        internal CredentialUserPrivilege(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "workspace");
            Workspace = workspace;
            InitializePrivileges();
        }

        #endregion CTOR

        /// <summary>
        /// First resets all ten flags to the workspace-wide result. For a cardholder with a
        /// non-empty Entity id, it then narrows ModifyOwner to the partitions that cardholder
        /// belongs to.
        /// </summary>
        public void UpdatePrivileges(CardholderModel model)
        {
            if (Workspace != null)
            {
                UpdatePrivileges();

                // When the model is null or its Entity equals Guid.Empty, the step is skipped, and
                // ModifyOwner keeps the global result computed just above.
                if (model != null && model.Entity != Guid.Empty)
                {
                    // ModifyOwner is allowed only if at least one of the cardholder's partitions
                    // appears among the partitions in which the user holds that privilege. For
                    // example, with cardholder partitions {A, B} and privileged partitions {B, C},
                    // the intersection is {B}, so the result is true. With {C} alone, the
                    // intersection is empty and the result is false.
                    ModifyOwner.IsAllowed = model.Partitions.Intersect(Workspace.Proxy.SecurityManager.GetAllPartitions(ModifyOwner.Privilege.Id)).Any();
                }
            }
        }

        /// <summary>
        /// Chooses one of three evaluations. A null model gets the global check. A model whose
        /// CredentialIdentifier is new gets mostly forced grants. Any other model gets per-entity
        /// checks that also apply the imported and shared-not-running restrictions.
        /// </summary>
        public void UpdatePrivileges(CredentialModel model)
        {
            if (Workspace != null)
            {
                if (model == null)
                {
                    UpdatePrivileges();
                    return;
                }

                //In cardholder mode, all privileges attached with the cardholder are allowed for new credential
                if (model.CredentialIdentifier != null && model.CredentialIdentifier.IsNew)
                {
                    // These assignments change IsAllowed on the existing instances rather than
                    // replacing them, so bindings to paths such as Add.IsAllowed see the change.
                    Add.IsAllowed = true;
                    CanModifyUniqueId.IsAllowed = true;
                    Modify.IsAllowed = true;
                    ModifyCustomFields.IsAllowed = true;
                    ModifyName.IsAllowed = true;
                    ModifyOwner.IsAllowed = true;
                    ModifyStatus.IsAllowed = true;
                    // PrintBadge and ViewAdvancedInfo are the two exceptions to the forced grants
                    // above. They still follow the user's workspace-wide privilege.
                    PrintBadge.Update(Workspace);
                    View.IsAllowed = true;
                    ViewAdvancedInfo.Update(Workspace);
                }
                else
                {
                    // A model that is not new, or whose CredentialIdentifier is null, is checked
                    // against its own entity.
                    Add.Update(Workspace, model);
                    CanModifyUniqueId.Update(Workspace, model);
                    Modify.Update(Workspace, model);
                    ModifyCustomFields.Update(Workspace, model);
                    ModifyName.Update(Workspace, model);
                    ModifyOwner.Update(Workspace, model);
                    ModifyStatus.Update(Workspace, model);
                    PrintBadge.Update(Workspace, model);
                    View.Update(Workspace, model);
                    ViewAdvancedInfo.Update(Workspace, model);
                }
            }
        }

        /// <summary>
        /// View and ViewAdvancedInfo are the only privileges created with both exemption flags set.
        /// The other eight use the two-argument defaults of false.
        /// </summary>
        private void InitializePrivileges()
        {
            View = new UserPrivilege(Privilege.ViewCredentials, true, true);
            Add = new UserPrivilege(Privilege.AddCredentials);
            CanModifyUniqueId = new UserPrivilege(Privilege.ModifyCredentialInformation);
            Modify = new UserPrivilege(Privilege.ModifyCredentials);
            ModifyCustomFields = new UserPrivilege(Privilege.ModifyCredentialCustomFields);
            ModifyName = new UserPrivilege(Privilege.ModifyCredentialName);
            ModifyOwner = new UserPrivilege(Privilege.ModifyCredentialAssociationToCardholder);
            ModifyStatus = new UserPrivilege(Privilege.ChangeCredentialStatus);
            PrintBadge = new UserPrivilege(Privilege.PrintBadges);
            ViewAdvancedInfo = new UserPrivilege(Privilege.ViewAdvancedCredentialInformation, true, true);

            // Evaluates every new instance once, so each flag reflects the global privilege before
            // any model is supplied.
            UpdatePrivileges();
        }

        /// <summary>
        /// Gives a workspace-wide answer for all ten privileges, with no entity-specific narrowing.
        /// Both public overloads fall back to this.
        /// </summary>
        private void UpdatePrivileges()
        {
            if (Workspace != null)
            {
                Add.Update(Workspace);
                CanModifyUniqueId.Update(Workspace);
                Modify.Update(Workspace);
                ModifyCustomFields.Update(Workspace);
                ModifyName.Update(Workspace);
                ModifyOwner.Update(Workspace);
                ModifyStatus.Update(Workspace);
                PrintBadge.Update(Workspace);
                View.Update(Workspace);
                ViewAdvancedInfo.Update(Workspace);
            }
        }

        /// <summary>
        /// Class for UserPrivilege.
        /// </summary>
        public class UserPrivilege : DependencyObject
        {
            #region Nested DependencyProperties

            /// <summary>
            /// The default of false means a privilege reads as not allowed until one of the Update
            /// methods runs.
            /// </summary>
            public static readonly DependencyProperty IsAllowedProperty = DependencyProperty.Register("IsAllowed", typeof(bool), typeof(UserPrivilege), new UIPropertyMetadata(false));

            #endregion Nested DependencyProperties

            #region Properties

            /// <summary>
            /// Gets or sets a value indicating whether IsAllowed.
            /// </summary>
            public bool IsAllowed
            {
                get { return (bool)GetValue(IsAllowedProperty); }
                set { SetValue(IsAllowedProperty, value); }
            }

            /// <summary>
            /// When true, an entity imported from an external system does not force this privilege
            /// to false.
            /// </summary>
            private bool CanDoOnExternalSystem { get; set; }

            /// <summary>
            /// When true, a shared entity that is not running does not force this privilege to
            /// false.
            /// </summary>
            private bool CanDoOnNotRunningSharedEntity { get; set; }

            /// <summary>
            /// Gets a value indicating whether Privilege.
            /// </summary>
            public Privilege Privilege { get; private set; }

            #endregion Properties

            internal UserPrivilege(Privilege privilege, bool canDoOnExternalSystem, bool canDoOnNotRunningSharedEntity)
            {
                Privilege = privilege;
                CanDoOnExternalSystem = canDoOnExternalSystem;
                CanDoOnNotRunningSharedEntity = canDoOnNotRunningSharedEntity;
            }

            /// <summary>
            /// Creates a privilege that is denied on both imported entities and shared entities
            /// that are not running.
            /// </summary>
            internal UserPrivilege(Privilege privilege)
                : this(privilege, false, false)
            {
            }

            /// <summary>
            /// Starts from the entity-specific privilege check, then applies each restriction in
            /// turn. Each restriction can only turn the flag off, never on. For example, on a
            /// shared entity with Running false, Add becomes false even when HasPrivilege returned
            /// true, while View keeps its true result because it was created with both exemptions.
            /// A null model always yields false.
            /// </summary>
            public void Update(IWorkspace workspace, EntityModel entityModel)
            {
                if (entityModel != null)
                {
                    IsAllowed = workspace.Privileges.HasPrivilege(entityModel.Entity, Privilege);
                    if (entityModel.IsImportedFromExternalSystem && !CanDoOnExternalSystem)
                    {
                        IsAllowed = false;
                    }
                    if (entityModel.Shared && !entityModel.Running && !CanDoOnNotRunningSharedEntity)
                    {
                        IsAllowed = false;
                    }
                }
                else
                {
                    IsAllowed = false;
                }
            }

            /// <summary>
            /// Checks the privilege without reference to any entity. This is the workspace-wide
            /// result used for new credentials and null models.
            /// </summary>
            public void Update(IWorkspace workspace)
            {
                IsAllowed = workspace.Privileges.HasPrivilege(Privilege);
            }
        }
    }
}
