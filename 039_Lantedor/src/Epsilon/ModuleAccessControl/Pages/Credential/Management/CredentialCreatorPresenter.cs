/*
 * Holds one credential for editing and exposes its state to WPF bindings through dependency
 * properties. A workspace is supplied either through the constructor or through Initialize, and
 * the InitializeCredential overloads then load a credential from a model, a Guid or a credential
 * entry. Replacing Credential triggers a property callback that moves the partition listener,
 * refreshes the Active Directory override controls and raises CredentialChanged. While subscribed,
 * remote datastore invalidations reload the credential and report unsaved local edits, and remote
 * removals of it are reported through ProxyUpdate. SaveEntity writes the credential back, and
 * Dispose detaches the proxy handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

using Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.AccessControl.Windows.Controls.Model;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.CustomFields.Editor;
using Lantedor.Platform.Windows.Controls.Model;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Windows.Controls;
using Lantedor.Sentinel.Common.Interfaces.Credentials;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management
{
    /// <summary>
    /// Used to manage the credential.
    /// </summary>
    public class CredentialCreatorPresenter : DependencyObject, IDisposable
    {
        #region Dependency properties

        /// <summary>
        /// Changes go through OnPropertyActiveDirectoryOverrideChanged, which copies the value into
        /// Credential and then refreshes the override controls.
        /// </summary>
        public static readonly DependencyProperty ActiveDirectoryOverrideProperty
            = DependencyProperty.Register("ActiveDirectoryOverride", typeof(bool), typeof(CredentialCreatorPresenter), new UIPropertyMetadata(false, OnPropertyActiveDirectoryOverrideChanged));

        /// <summary>
        /// Read-only outside this class: it is copied from the proxy during construction or
        /// Initialize and stays Undefined until then.
        /// </summary>
        private static readonly DependencyPropertyKey ApplicationTypePropertyKey
            = DependencyProperty.RegisterReadOnly("ApplicationType", typeof(ApplicationType), typeof(CredentialCreatorPresenter), new PropertyMetadata(ApplicationType.Undefined));

        /// <summary>
        /// Updated against each new credential, and UpdateExpirationStatusControlState also
        /// rewrites its ModifyStatus permission.
        /// </summary>
        public static readonly DependencyProperty CredentialPrivilegesProperty
            = DependencyProperty.Register("CredentialPrivileges", typeof(CredentialUserPrivilege), typeof(CredentialCreatorPresenter));

        /// <summary>
        /// The change callback receives the old model so that the partition listener can be moved
        /// from the old credential to the new one.
        /// </summary>
        public static readonly DependencyProperty CredentialProperty =
            DependencyProperty.Register("Credential", typeof(CredentialModel), typeof(CredentialCreatorPresenter), new PropertyMetadata(OnPropertyCredentialChanged));

        public static readonly DependencyProperty DefaultCustomFieldsValuesProperty
            = DependencyProperty.Register("DefaultCustomFieldsValues", typeof(CustomFieldsModel), typeof(CredentialCreatorPresenter));

        public static readonly DependencyProperty IsActiveDirectoryOverrideEnabledProperty
            = DependencyProperty.Register("IsActiveDirectoryOverrideEnabled", typeof(bool), typeof(CredentialCreatorPresenter), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsActiveDirectoryOverrideVisibleProperty
            = DependencyProperty.Register("IsActiveDirectoryOverrideVisible", typeof(bool), typeof(CredentialCreatorPresenter), new UIPropertyMetadata(false));

        /// <summary>
        /// Only a change to false has an effect through OnIsDirtyChanged, where it clears
        /// Credential.IsDirty; setting it to true leaves the model untouched.
        /// </summary>
        public static readonly DependencyProperty IsCredentialsDirtyProperty = DependencyProperty.Register("IsCredentialsDirty", typeof(bool), typeof(CredentialCreatorPresenter), new UIPropertyMetadata(false, OnPropertyIsDirtyChanged));

        public static readonly DependencyProperty UserPrivilegesProperty
            = DependencyProperty.Register("UserPrivileges", typeof(CredentialUserPrivilege), typeof(CredentialCreatorPresenter));

        /// <summary>
        /// Holds an empty string until UpdateUnknownFormatName computes a name.
        /// </summary>
        public static readonly DependencyProperty UnknownFormatNameProperty = DependencyProperty.Register("UnknownFormatName", typeof(string), typeof(CredentialCreatorPresenter), new UIPropertyMetadata(string.Empty));

        #endregion

        #region Fields

        /// <summary>
        /// Invalidation flags that alone do not require the credential to be reloaded.
        /// </summary>
        private const int IgnoredInvalidationFlags = 0x208C20;

        /// <summary>
        /// Raised when the status and expiration of the credential must be reloaded.
        /// </summary>
        public EventHandler<CredentialModelEventArgs> CredentialStatusExpirationChanged;

        #endregion

        #region Properties

        public bool ActiveDirectoryOverride
        {
            get => (bool)GetValue(ActiveDirectoryOverrideProperty);
            set => SetValue(ActiveDirectoryOverrideProperty, value);
        }

        public ApplicationType ApplicationType
        {
            get => (ApplicationType)GetValue(ApplicationTypePropertyKey.DependencyProperty);
            private set => SetValue(ApplicationTypePropertyKey, value);
        }

        public CredentialModel Credential
        {
            get => (CredentialModel)GetValue(CredentialProperty);
            set => SetValue(CredentialProperty, value);
        }

        /// <summary>
        /// Used to determine the privileges of the current user.
        /// </summary>
        public CredentialUserPrivilege CredentialPrivileges
        {
            get => (CredentialUserPrivilege)GetValue(CredentialPrivilegesProperty);
            private set => SetValue(CredentialPrivilegesProperty, value);
        }

        /// <summary>
        /// Gets or sets the default custom field values.
        /// </summary>
        public CustomFieldsModel DefaultCustomFieldsValues
        {
            get => (CustomFieldsModel)GetValue(DefaultCustomFieldsValuesProperty);
            set => SetValue(DefaultCustomFieldsValuesProperty, value);
        }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        public string ErrorMessage => Credential.IsValid ? string.Empty : Credential.ErrorMessage;

        /// <summary>
        /// Gets or sets a value indicating whether [active directory override enabled].
        /// </summary>
        /// <value>true if [active directory override enabled]; otherwise, false.</value>
        public bool IsActiveDirectoryOverrideEnabled
        {
            get => (bool)GetValue(IsActiveDirectoryOverrideEnabledProperty);
            set => SetValue(IsActiveDirectoryOverrideEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether [active directory override visible].
        /// </summary>
        /// <value>true if [active directory override visible]; otherwise, false.</value>
        public bool IsActiveDirectoryOverrideVisible
        {
            get => (bool)GetValue(IsActiveDirectoryOverrideVisibleProperty);
            set => SetValue(IsActiveDirectoryOverrideVisibleProperty, value);
        }

        /// <summary>
        /// Gets or sets all the isdirty flag of the credential uc.
        /// </summary>
        public bool IsCredentialsDirty
        {
            get => (bool)GetValue(IsCredentialsDirtyProperty);
            set => SetValue(IsCredentialsDirtyProperty, value);
        }

        /// <summary>
        /// Used to determine the privileges of the current user.
        /// </summary>
        public CredentialUserPrivilege UserPrivileges
        {
            get => (CredentialUserPrivilege)GetValue(UserPrivilegesProperty);
            private set => SetValue(UserPrivilegesProperty, value);
        }

        /// <summary>
        /// Gets or sets the name of the unknown format.
        /// </summary>
        public string UnknownFormatName
        {
            get => (string)GetValue(UnknownFormatNameProperty);
            set => SetValue(UnknownFormatNameProperty, value);
        }

        /// <summary>
        /// Null after the parameterless constructor until Initialize assigns it.
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Indicates if we are loading the cardholder
        /// </summary>
        private bool IsLoadingCardholder { get; set; }

        /// <summary>
        /// Gets or sets the Datastore service.
        /// </summary>
        /// <value>The Datastore service.</value>
        private IDatastoreProxy Proxy { get; set; }

        #endregion
        #region Events

        /// <summary>
        /// Occurs when the selected credential changes.
        /// </summary>
        public event EventHandler CredentialChanged;

        /// <summary>
        /// Called when the entity has been saved.
        /// </summary>
        public event EventHandler EntitySaved;

        /// <summary>
        /// On proxy update
        /// </summary>
        public event EventHandler<ProxyUpdateEventArgs> ProxyUpdate;

        #endregion

        #region Construction

        /// <summary>
        /// Leaves Workspace, Proxy, Credential and both privilege objects unset, so Initialize must
        /// run before any member that uses them; for example, InitializeCredential passes Workspace
        /// to each new CredentialModel.
        /// </summary>
        internal CredentialCreatorPresenter()
        {
        }

        /// <summary>
        /// Performs the same steps as Initialize.
        /// </summary>
        internal CredentialCreatorPresenter(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "Workspace");
            Guard.ArgumentNotNull(workspace.Proxy, "Proxy");

            Workspace = workspace;

            // Two separate privilege objects are kept: UserPrivileges is only created here, while
            // CredentialPrivileges is updated for each credential.
            UserPrivileges = new CredentialUserPrivilege(Workspace);
            CredentialPrivileges = new CredentialUserPrivilege(Workspace);

            // Setting Credential runs OnSelectedCredentialChanged, which calls
            // CredentialPrivileges.UpdatePrivileges, so the privilege objects must already exist
            // at this point.
            Credential = new CredentialModel(workspace);

            Proxy = Workspace.Proxy;
            ApplicationType = Proxy.ApplicationType;

            // Must come after Proxy is assigned, because SubscribeProxy does nothing when Proxy is
            // null.
            SubscribeProxy();

            DefaultCustomFieldsValues = new CustomFieldsModel(Workspace, Guid.Empty, EntityType.Credential);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases resources held by this instance.
        /// </summary>
        public void Dispose()
        {
            // Detaches only the two datastore handlers that SubscribeProxy attached.
            UnsubscribeProxy();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Forwards the static dependency property callback to the instance that owns the changed
        /// value.
        /// </summary>
        private static void OnPropertyActiveDirectoryOverrideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CredentialCreatorPresenter presenter)
            {
                presenter.OnActiveDirectoryOverrideChanged();
            }
        }

        private static void OnPropertyCredentialChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CredentialCreatorPresenter presenter)
            {
                // OldValue is null on the first assignment, and OnSelectedCredentialChanged skips
                // the detach step in that case.
                presenter.OnSelectedCredentialChanged(e.OldValue as CredentialModel);
            }
        }

        private static void OnPropertyIsDirtyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is CredentialCreatorPresenter presenter)
            {
                presenter.OnIsDirtyChanged();
            }
        }

        private void OnActiveDirectoryOverrideChanged()
        {
            // Marks the model dirty only on a real difference, so writing back a value the model
            // already holds is not counted as an edit.
            if (Credential != null && Credential.ActiveDirectoryOverride != ActiveDirectoryOverride)
            {
                Credential.ActiveDirectoryOverride = ActiveDirectoryOverride;
                Credential.IsDirty = true;
            }

            // Runs even when nothing was copied, so the override controls always reflect the
            // current credential.
            UpdateExpirationStatusControlState();
        }

        private void OnCredentialIsDirtyChanged(object sender, EventArgs<bool> e)
        {
            // Because of the compound OR, this handler can only raise the flag, never lower it;
            // for example, e.Data false leaves a true flag at true. Changes reported while a
            // cardholder is loading are ignored.
            IsCredentialsDirty |= !IsLoadingCardholder && e.Data;
        }

        private void OnCredentialPartitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Stores the last partition in the list as the current user's last selected partition;
            // the list [A, B] gives B, and an empty list gives Guid.Empty.
            if (Credential != null && Credential.Partitions != null && Proxy?.EntityManager?.CurrentUser != null)
            {
                Proxy.EntityManager.CurrentUser.LastSelectedPartition = Credential.Partitions.Count > 0 ? Credential.Partitions.Last() : Guid.Empty;
            }
        }

        private void OnIsDirtyChanged()
        {
            // Clearing the presenter's flag also clears the model's flag, which keeps the two in
            // step after a reset from outside.
            if (!IsCredentialsDirty)
            {
                Credential.IsDirty = false;
            }
        }

        /// <summary>
        /// Called when the proxy entity was updated.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs"/> instance containing the event data.</param>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            // Only updates from elsewhere are handled: local updates, rollbacks and anything
            // arriving while a cardholder is loading are skipped.
            if (Proxy != null && !e.IsLocalUpdate && !IsLoadingCardholder && !e.IsRollbackUpdate)
            {
                bool isDirty = false;
                // Created lazily, so it stays null unless at least one dirty credential is found.
                IList<string> updatedEntitiesInvalidated = null;

                foreach (EventUpdateData invalidate in e.Updates)
                {
                    // Any exception from one update is swallowed, and the loop continues with the
                    // next update.
                    try
                    {
                        EntityType type = invalidate.EntityType;

                        switch (type)
                        {
                            case EntityType.Credential:
                                // The ignored bits are masked out of ValidFlag, so an update whose
                                // flags all fall inside IgnoredInvalidationFlags gives zero and is
                                // skipped. The update must also refer to the credential currently
                                // shown.
                                if (((int)invalidate.ValidFlag & ~IgnoredInvalidationFlags) != 0 && Credential.Entity == invalidate.EntityGuid)
                                {
                                    // The name is recorded only when there were unsaved local
                                    // edits, but the reload below runs either way.
                                    if (Credential.IsDirty)
                                    {
                                        isDirty = true;
                                        if (updatedEntitiesInvalidated == null)
                                        {
                                            updatedEntitiesInvalidated = new List<string>();
                                        }

                                        updatedEntitiesInvalidated.Add(Credential.Name);
                                    }

                                    Credential.ReloadEntity();
                                    // Tells listeners to refresh the status and expiration shown
                                    // for the reloaded model.
                                    ReloadStatusExpirationControl();
                                }

                                break;
                        }
                    }
                    catch
                    {
                    }
                }

                // ProxyUpdate is raised only when a reloaded credential had unsaved changes, and
                // it carries the collected names.
                if (isDirty && ProxyUpdate != null)
                {
                    ProxyUpdate(this, new ProxyUpdateEventArgs(322, updatedEntitiesInvalidated));
                }
            }
        }

        private void ReloadStatusExpirationControl()
        {
            // CredentialStatusExpirationChanged is a public delegate field rather than an event,
            // so it is checked for null before it is invoked.
            if (CredentialStatusExpirationChanged != null)
            {
                CredentialStatusExpirationChanged(this, new CredentialModelEventArgs(Credential));
            }
        }

        /// <summary>
        /// Called when the proxy entity was removed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs"/> instance containing the event data.</param>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            // Unlike invalidation, removal is not suppressed during cardholder loading. Any remote
            // removal of the shown credential is reported, whether or not it had local edits, and
            // nothing is reloaded.
            if (Proxy != null && !e.IsLocalUpdate && !e.IsRollbackUpdate)
            {
                bool isDirty = false;
                IList<string> updatedEntitiesRemoved = null;

                foreach (EventInsertData remove in e.Updates)
                {
                    EntityType type = remove.EntityType;

                    switch (type)
                    {
                        case EntityType.Credential:
                            if (Credential.Entity == remove.EntityGuid)
                            {
                                isDirty = true;
                                if (updatedEntitiesRemoved == null)
                                {
                                    updatedEntitiesRemoved = new List<string>();
                                }

                                updatedEntitiesRemoved.Add(Credential.Name);
                            }

                            break;
                    }
                }


                if (isDirty && ProxyUpdate != null)
                {
                    // Raised only when the removed entity is the credential currently held.
                    ProxyUpdate(this, new ProxyUpdateEventArgs(318, updatedEntitiesRemoved));
                }
            }
        }

        private void OnSelectedCredentialChanged(CredentialModel oldCredential)
        {
            // Privileges are refreshed before the listeners are rewired, so handlers of
            // CredentialChanged see privileges that match the new credential.
            CredentialPrivileges.UpdatePrivileges(Credential);

            if (oldCredential != null)
            {
                // Detached from the previous model so that its partition edits no longer change
                // the user's last selected partition.
                oldCredential.Partitions.CollectionChanged -= OnCredentialPartitionsCollectionChanged;
            }

            if (Credential != null && Credential.Partitions != null)
            {
                // The new model's Partitions can be null, in which case no listener is attached.
                Credential.Partitions.CollectionChanged += OnCredentialPartitionsCollectionChanged;
            }

            // Recomputes the Active Directory override visibility and permissions for the new
            // credential.
            UpdateExpirationStatusControlState();

            CredentialChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns true and overwrites errorMessage only when the error's Guid resolves to a
        /// credential whose UniqueID matches the current card data. The message is localized text,
        /// a new line, a dash and the credential name. In every other case errorMessage is left as
        /// passed in and false is returned.
        /// </summary>
        public bool GetErrorMessage(SystemError error, ref string errorMessage)
        {
            var hasFoundLocalizedError = false;

            if (error != null && error.Guid != Guid.Empty)
            {
                var credentialBO = Proxy.EntityManager.GetEntity<IBOCredential>(error.Guid);

                if (credentialBO != null && Credential.CredentialIdentifier?.CardData != null && Credential.CredentialIdentifier.CardData.UniqueID == credentialBO.UniqueID)
                {
                    errorMessage = $"{TLanguage.GetString(4550)}{Environment.NewLine}-{Credential.Name}";

                    hasFoundLocalizedError = true;
                }
            }

            return hasFoundLocalizedError;
        }

        /// <summary>
        /// Initializes this instance with the given workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Repeats the constructor's steps for instances created with the parameterless
            // constructor.
            Guard.ArgumentNotNull(workspace, "Workspace");
            Guard.ArgumentNotNull(workspace.Proxy, "Proxy");

            Workspace = workspace;

            UserPrivileges = new CredentialUserPrivilege(Workspace);
            CredentialPrivileges = new CredentialUserPrivilege(Workspace);

            Credential = new CredentialModel(workspace);
            Proxy = Workspace.Proxy;
            ApplicationType = Proxy.ApplicationType;

            SubscribeProxy();

            DefaultCustomFieldsValues = new CustomFieldsModel(Workspace, Guid.Empty, EntityType.Credential);
        }

        /// <summary>
        /// Initializes the credential from another model.
        /// </summary>
        /// <param name="model">The model.</param>
        public void InitializeCredential(CredentialModel model)
        {
            // A null model is ignored, and the current credential stays in place.
            if (model != null)
            {
                // A fresh model is built from the entity and the passed model's values are copied
                // over it, so the passed instance itself is never held.
                var credentialModel = new CredentialModel(Workspace);

                if (Credential != null)
                {
                    // Detaching first means that dirty changes on the outgoing model no longer
                    // reach IsCredentialsDirty. This includes the one the ActiveDirectoryOverride
                    // assignment below can cause.
                    Credential.IsDirtyChanged -= OnCredentialIsDirtyChanged;
                }

                credentialModel.Initialize(model.Entity);
                credentialModel.CopyFrom(model);
                credentialModel.ShowBadge = true;

                CredentialPrivileges.UpdatePrivileges(credentialModel);

                // This runs while Credential is still the old model, so the override callback
                // compares against, and may write to, the outgoing credential.
                ActiveDirectoryOverride = credentialModel.ActiveDirectoryOverride;
                Credential = credentialModel;
                // Cleared after the copy so that copied values don't count as edits; the handler
                // is attached afterwards, so only later edits raise IsCredentialsDirty.
                Credential.IsDirty = false;

                Credential.IsDirtyChanged += OnCredentialIsDirtyChanged;

                UpdateUnknownFormatName();
                UpdateExpirationStatusControlState();
            }
        }

        /// <summary>
        /// Initializes the credential from its unique identifier.
        /// </summary>
        /// <param name="credentialGuid">The credential unique identifier.</param>
        public void InitializeCredential(Guid credentialGuid)
        {
            // This overload loads the credential by its Guid. Unlike the model overload, it
            // doesn't reset IsDirty after loading.
            var credentialModel = new CredentialModel(Workspace);

            if (Credential != null)
            {
                Credential.IsDirtyChanged -= OnCredentialIsDirtyChanged;
            }

            credentialModel.Initialize(credentialGuid);
            credentialModel.ShowBadge = true;

            CredentialPrivileges.UpdatePrivileges(credentialModel);

            // Set before Credential is replaced, with the same effect on the outgoing model as in
            // the model overload.
            ActiveDirectoryOverride = credentialModel.ActiveDirectoryOverride;
            Credential = credentialModel;
            Credential.IsDirtyChanged += OnCredentialIsDirtyChanged;
            UpdateUnknownFormatName();
            UpdateExpirationStatusControlState();
        }

        /// <summary>
        /// Initializes the credential from a credential entry.
        /// </summary>
        /// <param name="credentialEntry">The credential entry.</param>
        public void InitializeCredential(CredentialEntry credentialEntry)
        {
            // This overload doesn't copy ActiveDirectoryOverride, so the presenter keeps its
            // previous value. The override controls are still refreshed by the Credential change
            // callback.
            if (Credential != null)
            {
                Credential.IsDirtyChanged -= OnCredentialIsDirtyChanged;
            }

            var credentialModel = new CredentialModel(Workspace);
            credentialModel.Initialize(credentialEntry);
            credentialModel.ShowBadge = true;

            CredentialPrivileges.UpdatePrivileges(credentialModel);

            // The handler is attached before the model becomes Credential, unlike the other
            // overloads.
            credentialModel.IsDirtyChanged += OnCredentialIsDirtyChanged;
            Credential = credentialModel;

            UpdateUnknownFormatName();
        }

        /// <summary>
        /// Determines whether current Credential is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if Credential is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid()
        {
            // A missing credential is always invalid.
            if (Credential == null)
            {
                return false;
            }

            // Only existing credentials need to pass the model's validation; a new credential is
            // accepted even when Credential.IsValid is false.
            if (!Credential.IsNew && !Credential.IsValid)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the entity.
        /// </summary>
        /// <returns>True if completed, false if not</returns>
        public bool SaveEntity()
        {
            // With nothing dirty, it reports success without contacting the datastore.
            if (!IsCredentialsDirty)
            {
                return true;
            }

            bool result = true;

            // Federated credentials skip ToEntity and keep result true. For other credentials, a
            // null result from ToEntity makes the save fail.
            if (!Credential.IsFederated)
            {
                result = Credential.ToEntity() != null;
            }

            // The non-short-circuiting &= means SafeUpdateDS runs even when ToEntity has already
            // failed, and either failure makes result false.
            result &= Proxy.EntityManager.SafeUpdateDS(out var errors);
            if (!result && errors != null)
            {
                IBOEntity entity = null;
                // When the error names an entity that resolves, its name is appended in
                // parentheses to the message; otherwise only the message is shown.
                if (errors.GuidParam != Guid.Empty)
                {
                    entity = Proxy.EntityManager.GetEntity<IBOEntity>(errors.GuidParam);
                }

                if (entity == null)
                {
                    EmoMessageBox.Show(errors.GetResourceMessage(), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
                }
                else
                {
                    EmoMessageBox.Show($"{errors.GetResourceMessage()} ({entity.Name})", string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Information);
                }
            }

            if (result)
            {
                // On success the model's dirty flag is cleared before EntitySaved is raised, so
                // handlers see a clean model.
                Credential.IsDirty = false;

                EntitySaved?.Invoke(this, EventArgs.Empty);
            }

            return result;
        }

        /// <summary>
        /// Subscribes this instance to the proxy.
        /// </summary>
        private void SubscribeProxy()
        {
            // Does nothing without a proxy, for example after the parameterless constructor.
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Unsubscribes this instance from the proxy.
        /// </summary>
        private void UnsubscribeProxy()
        {
            // Mirrors SubscribeProxy and skips the work when no proxy is set.
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Updates the state of the expiration status control.
        /// </summary>
        private void UpdateExpirationStatusControlState()
        {
            // Both flags are reset first, so a null or non Active Directory credential hides and
            // disables the override.
            IsActiveDirectoryOverrideEnabled = false;
            IsActiveDirectoryOverrideVisible = false;

            if (Credential != null && Credential.IsActiveDirectory)
            {
                // Checks the status privilege against this specific credential entity.
                var hasPrivilegeToModify = Workspace.Privileges.HasPrivilege(Credential.Entity, Privilege.ChangeCredentialStatus);

                // Status changes are allowed only when the user has the privilege and the override
                // is on. For example, with the privilege but no override, the override control is
                // enabled while status editing stays blocked.
                CredentialPrivileges.ModifyStatus.IsAllowed = hasPrivilegeToModify && Credential.ActiveDirectoryOverride;
                IsActiveDirectoryOverrideVisible = true;
                IsActiveDirectoryOverrideEnabled = hasPrivilegeToModify;
            }
        }

        private void UpdateUnknownFormatName()
        {
            // Starts from the plain localized name and keeps it unless an unknown-type credential
            // yields card data.
            var formatName = TLanguage.GetString(708);

            if (Credential != null && Credential.CredentialType == CredentialType.Unknown)
            {
                var credential = (TUndecodedWiegand)Credential.CredentialIdentifier.ToICredential();
                if (credential != null)
                {
                    // Appends the bit length, so a 26-bit credential gives the localized name
                    // followed by "26 bits".
                    formatName = $"{TLanguage.GetString(708)} {credential.BitLength} bits";
                }
            }

            UnknownFormatName = formatName;
        }

        #endregion
    }
}
