/*
 * Holds the credentials of the cardholder being edited in the cardholder creator, shows them
 * through a sorted WPF collection view, and writes them back to the cardholder entity on save.
 * Setting Cardholder, either directly or through the parent presenter's EntityChanged event,
 * clears Items and rebuilds them from the datastore proxy cache. The assign, replace and remove
 * methods edit Items and raise IsCredentialsDirty, and SaveEntity turns each item into an entity,
 * links it to the cardholder and detaches credentials that are no longer listed. Proxy
 * invalidation and removal events reload or drop matching items and report the affected names
 * through ProxyUpdate. Callers wrap a cardholder load in PreSetCardholder and PostSetCardholder so
 * that dirty notifications raised while loading do not mark the credentials dirty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Windows.Controls.CustomFields.Editor;
using Lantedor.Directory.Proxy.Helpers;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator.Credentials
{
    /// <summary>
    /// Presents the credentials aspects of a cardholder for the card holder creator
    /// </summary>
    public class CredentialsPresenter : DependencyObject, IDisposable
    {
        /// <summary>
        /// Dependency property declarations
        /// </summary>
        public static readonly DependencyProperty CanProperty =
            DependencyProperty.Register(
                nameof(CanEditPin),
                typeof(bool),
                typeof(CredentialsPresenter));

        /// <summary>
        /// Its change callback runs OnCardholderChanged, which discards Items and reloads them. WPF
        /// skips the callback when the new value equals the old one, so setting the same model
        /// again does nothing; RefreshCredentials forces a reload in that case.
        /// </summary>
        public static readonly DependencyProperty CardholderProperty =
            DependencyProperty.Register(
                nameof(Cardholder),
                typeof(CardholderModel),
                typeof(CredentialsPresenter),
                new UIPropertyMetadata(OnCardholderPropertyChanged));

        /// <summary>
        /// The constructor fills this with a custom fields model built for Guid.Empty and the
        /// Credential entity type; nothing else in this class reads or changes it.
        /// </summary>
        public static readonly DependencyProperty DefaultCustomFieldsValuesProperty =
            DependencyProperty.Register(
                nameof(DefaultCustomFieldsValues),
                typeof(CustomFieldsModel),
                typeof(CredentialsPresenter));

        /// <summary>
        /// Defaults to false. Its change callback runs OnIsDirtyChanged, so setting it back to
        /// false also clears IsDirty on every item in Items.
        /// </summary>
        public static readonly DependencyProperty IsCredentialsDirtyProperty =
            DependencyProperty.Register(
                nameof(IsCredentialsDirty),
                typeof(bool),
                typeof(CredentialsPresenter),
                new UIPropertyMetadata(false, OnPropertyIsDirtyChanged));

        /// <summary>
        /// Built once in the constructor from the workspace; AssignCredential checks its Add and
        /// ModifyOwner entries before accepting a credential.
        /// </summary>
        public static readonly DependencyProperty UserPrivilegesProperty =
            DependencyProperty.Register(
                nameof(UserPrivileges),
                typeof(CredentialUserPrivilege),
                typeof(CredentialsPresenter));

        /// <summary>
        /// Dependency property declarations for Active Directory Override
        /// </summary>
        public static readonly DependencyProperty IsActiveDirectoryOverrideVisibleProperty =
            DependencyProperty.Register(
                nameof(IsActiveDirectoryOverrideVisible),
                typeof(bool),
                typeof(CredentialsPresenter),
                new UIPropertyMetadata(false));

        /// <summary>
        /// The three Active Directory flags default to false and have no change callback; this
        /// class only stores them for bindings.
        /// </summary>
        public static readonly DependencyProperty IsActiveDirectoryOverrideEnabledProperty =
            DependencyProperty.Register(
                nameof(IsActiveDirectoryOverrideEnabled),
                typeof(bool),
                typeof(CredentialsPresenter),
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty ActiveDirectoryOverrideProperty =
            DependencyProperty.Register(
                nameof(ActiveDirectoryOverride),
                typeof(bool),
                typeof(CredentialsPresenter),
                new UIPropertyMetadata(false));

        /// <summary>
        /// Cast from a fixed numeric flag set; AddPrefetchQuery and OnCardholderChanged both pass
        /// it, so the prefetched data matches what the reload asks for.
        /// </summary>
        private const ValidFlags s_CredentialModelValidFlags = (ValidFlags)163843;

        /// <summary>
        /// Default view of Items, created in the constructor with its sort order. Every add and
        /// remove path calls Refresh on it so the sort is applied again.
        /// </summary>
        private readonly ICollectionView m_credentialsListView;

        /// <summary>
        /// Setting this starts a full reload of Items through the dependency property callback.
        /// </summary>
        public CardholderModel Cardholder
        {
            get => (CardholderModel)GetValue(CardholderProperty);
            set => SetValue(CardholderProperty, value);
        }

        public CustomFieldsModel DefaultCustomFieldsValues
        {
            get => (CustomFieldsModel)GetValue(DefaultCustomFieldsValuesProperty);
            set => SetValue(DefaultCustomFieldsValuesProperty, value);
        }

        /// <summary>
        /// Whether the credentials are dirty and need to be saved before exiting the card holder
        /// </summary>
        public bool IsCredentialsDirty
        {
            // Raised by item dirty events, assignment, replacement and removal; cleared by
            // loading, PreSetCardholder and PostSetCardholder.
            get => (bool)GetValue(IsCredentialsDirtyProperty);
            set => SetValue(IsCredentialsDirtyProperty, value);
        }

        /// <summary>
        /// True between PreSetCardholder and PostSetCardholder. While it is set,
        /// OnCredentialIsDirtyChanged cannot raise the dirty flag and OnProxyEntityInvalidated
        /// ignores updates.
        /// </summary>
        private bool IsLoadingCardholder { get; set; }

        /// <summary>
        /// Gets the user privileges.
        /// </summary>
        /// <value>The user privileges.</value>
        public CredentialUserPrivilege UserPrivileges
        {
            // The setter is private; the value is assigned only in the constructor.
            get => (CredentialUserPrivilege)GetValue(UserPrivilegesProperty);
            private set => SetValue(UserPrivilegesProperty, value);
        }

        /// <summary>
        /// Property bound to the pin edition checkbox
        /// </summary>
        public bool CanEditPin
        {
            // Backed by CanProperty, which is registered under the CanEditPin name, so bindings
            // and property metadata see it as CanEditPin.
            get => (bool)GetValue(CanProperty);
            set => SetValue(CanProperty, value);
        }

        /// <summary>
        /// Parent presenter. Its EntityType decides visitor handling in IsValid and
        /// NameNewCredential, and its Cardholder name is used when naming new credentials. Dispose
        /// sets it to null.
        /// </summary>
        private CardholderCreatorPresenter CardholderPresenter { get; set; }

        /// <summary>
        /// The items (credentials) managed by the control
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<CredentialModel> Items { get; set; }

        /// <summary>
        /// Gets the list of credentials guids.
        /// </summary>
        public List<Guid> Credentials
        {
            // Builds a new list on each read. Items whose IsNew is true are left out, and the
            // result is empty when Items is null or empty; AssignCredential searches it.
            get
            {
                var returnList = new List<Guid>();
                if (Items != null && Items.Count > 0)
                {
                    foreach (var item in Items)
                    {
                        if (!item.IsNew) returnList.Add(item.Entity);
                    }
                }
                return returnList;
            }
        }

        /// <summary>
        /// Same object as Workspace.Proxy, which the constructor guards against null before
        /// assigning.
        /// </summary>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// The same view instance as m_credentialsListView; removal uses it to move the current
        /// position.
        /// </summary>
        public ICollectionView View => m_credentialsListView;

        /// <summary>
        /// The current workspace
        /// </summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Whether the Active Directory override option is visible
        /// </summary>
        public bool IsActiveDirectoryOverrideVisible
        {
            get => (bool)GetValue(IsActiveDirectoryOverrideVisibleProperty);
            set => SetValue(IsActiveDirectoryOverrideVisibleProperty, value);
        }

        /// <summary>
        /// Whether the Active Directory override option is enabled
        /// </summary>
        public bool IsActiveDirectoryOverrideEnabled
        {
            get => (bool)GetValue(IsActiveDirectoryOverrideEnabledProperty);
            set => SetValue(IsActiveDirectoryOverrideEnabledProperty, value);
        }

        /// <summary>
        /// Whether the Active Directory values are overridden
        /// </summary>
        public bool ActiveDirectoryOverride
        {
            get => (bool)GetValue(ActiveDirectoryOverrideProperty);
            set => SetValue(ActiveDirectoryOverrideProperty, value);
        }

        /// <summary>
        /// Raised at most once per proxy event: with 322 and the names of dirty items that were
        /// reloaded after an invalidation, or with 318 and the names of items dropped after a
        /// removal.
        /// </summary>
        public event EventHandler<ProxyUpdateEventArgs> ProxyUpdate;

        /// <summary>
        /// Raised only when SaveEntity actually processed dirty credentials and succeeded; the
        /// early return for clean credentials does not raise it.
        /// </summary>
        public event EventHandler EntitySaved;

        /// <summary>
        /// Constructor
        /// </summary>
        internal CredentialsPresenter(IWorkspace workspace, CardholderCreatorPresenter cardholderPresenter)
        {
            // Items must exist before the view is taken. GetDefaultView returns the shared default
            // view of this collection, so any binding made directly to Items uses the same sorted
            // view.
            Items = new System.Collections.ObjectModel.ObservableCollection<CredentialModel>();
            m_credentialsListView = CollectionViewSource.GetDefaultView(Items);
            m_credentialsListView.SortDescriptions.Add(new System.ComponentModel.SortDescription(CredentialModel.NameProperty.Name, System.ComponentModel.ListSortDirection.Ascending));
            // DependencyProperty.ToString returns the property name, so this format builds a
            // dotted path from the credential identifier to its Entity property as the second sort
            // key.
            m_credentialsListView.SortDescriptions.Add(new System.ComponentModel.SortDescription(string.Format("{0}.{1}", CredentialModel.CredentialIdentifierProperty, CardIdentifier.CredentialIdentifierModel.EntityProperty), System.ComponentModel.ListSortDirection.Ascending));
            m_credentialsListView.SortDescriptions.Add(new System.ComponentModel.SortDescription(CredentialModel.NameProperty.Name, System.ComponentModel.ListSortDirection.Ascending));
            // The guards run before Workspace, Proxy or the parent presenter is stored and before
            // any event subscription is made.
            Guard.ArgumentNotNull(workspace, "Workspace");
            Guard.ArgumentNotNull(workspace.Proxy, "Proxy");
            Guard.ArgumentNotNull(cardholderPresenter, "Presenter");
            Workspace = workspace;
            UserPrivileges = new CredentialUserPrivilege(Workspace);
            Proxy = Workspace.Proxy;
            CardholderPresenter = cardholderPresenter;
            // Both subscriptions must come after Proxy and CardholderPresenter are assigned,
            // because each Subscribe method does nothing when its source is null.
            SubscribeProxy();
            SubscribeCardholderPresenter();
            DefaultCustomFieldsValues = new CustomFieldsModel(Workspace, Guid.Empty, EntityType.Credential);
        }

        /// <summary>
        /// Indicates whether the presenter is in a valid state (valid credentials)
        /// </summary>
        public bool IsValid()
        {
            // Returns false at the first invalid item. For visitors, new credentials are skipped
            // whether or not they are valid. An empty Items returns true.
            foreach (var credentialInfo in Items)
            {
                if (CardholderPresenter.EntityType == EntityType.Visitor && credentialInfo.IsNew) continue;
                if (!credentialInfo.IsValid)
                    return false;
            }
            return true;
        }

        public string ErrorMessage
        {
            get
            {
                // Returns the message of the first invalid item in Items order, or an empty
                // string. It does not skip new visitor credentials the way IsValid does.
                foreach (var credentialInfo in Items)
                {
                    if (!credentialInfo.IsValid)
                        return credentialInfo.ErrorMessage;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Adds every credential Guid of the cached cardholder to the caller's batched query, using
        /// the same flags as the reload. If the cardholder is not in the entity cache, nothing is
        /// added.
        /// </summary>
        public void AddPrefetchQuery(EntityGuidQuery prefetchQuery, Guid cardholderGuid)
        {
            var cardholderDescriptor = Workspace.Proxy.EntityManager.GetEntity<IBOCardholder>(cardholderGuid);
            if (cardholderDescriptor != null)
            {
                foreach (var credential in cardholderDescriptor.Credentials)
                {
                    prefetchQuery.AddQuery(credential, EntityType.Credential, s_CredentialModelValidFlags);
                }
            }
        }

        /// <summary>
        /// Returns true only when it set errorMessage; otherwise the caller's string is left
        /// unchanged. A null error, a credential Guid not found in the cache, or an error type
        /// other than FloorsOrSimultaneousUsePassages all return false.
        /// </summary>
        public bool GetErrorMessage(SystemError error, ref string errorMessage)
        {
            var found = false;
            if (error == null) return false;
            if (error.Guid != Guid.Empty)
            {
                var duplicateCredential = Proxy.EntityManager.GetEntity<IBOCredential>(error.Guid);
                if (duplicateCredential != null)
                {
                    // Matches on the card data UniqueID of the reported credential, not on its
                    // Guid. Items without an identifier or card data are skipped.
                    var dupCredList = Items.Where(item => item.CredentialIdentifier != null && (item.CredentialIdentifier.CardData != null && item.CredentialIdentifier.CardData.UniqueID == duplicateCredential.UniqueID)).ToList();

                    if (dupCredList.Count > 0)
                    {
                        // The result is resource 4550, a line break, a dash and the first matching
                        // item's Name, so one match named Main gives the resource text, then -Main
                        // on the next line.
                        errorMessage = string.Format("{0}{1}-{2}", TLanguage.GetString(4550), Environment.NewLine, dupCredList[0].Name);
                        found = true;
                    }
                }
            }
            else if (error.ErrorType == ErrorType.FloorsOrSimultaneousUsePassages)
            {
                errorMessage = error.GetResourceMessage();
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Called before a cardholder is loaded; IsLoadingCardholder stays true until
        /// PostSetCardholder, so item dirty events raised during the load are ignored.
        /// </summary>
        public void PreSetCardholder()
        {
            IsCredentialsDirty = false;
            IsLoadingCardholder = true;
        }

        /// <summary>
        /// Clears the dirty flag after the loading flag is dropped, so any item changes made during
        /// the load do not leave the credentials marked dirty.
        /// </summary>
        public void PostSetCardholder()
        {
            IsLoadingCardholder = false;
            IsCredentialsDirty = false;
        }

        /// <summary>
        /// errorResourceId stays -1 unless a credential already belongs to another cardholder, in
        /// which case it becomes 4184. Clean credentials return true without touching boCardholder.
        /// A null boCardholder returns false. The loop stops at the first failure; items handled
        /// before it keep the cardholder link already set on their entities, and the detach step is
        /// then skipped.
        /// </summary>
        public bool SaveEntity(IBOCardholder boCardholder, out Int32 errorResourceId)
        {
            errorResourceId = -1;
            if (!IsCredentialsDirty)
                return true;
            var saveResult = false;
            if (boCardholder != null)
            {
                saveResult = true;
                var credentialGuidList = new List<Guid>();
                foreach (var item in Items)
                {
                    // Only new credentials on a visitor get their partitions replaced by the
                    // visitor's partitions.
                    if (item.IsNew && boCardholder is IBOVisitor)
                    {
                        // clear default partitions and set the cardholders partitions instead
                        item.Partitions.Clear();
                        foreach (var cardholderPartitionGuid in boCardholder.Partitions)
                        {
                            var cardholderPartition = Workspace.Proxy.EntityManager.GetEntity<IBOPartition>(cardholderPartitionGuid);
                            // A partition is copied only if it is in the cache, is not already
                            // listed, and the current user holds AddCredentials on it. If none
                            // qualify, the item ends up with no partitions.
                            if (!item.Partitions.Contains(cardholderPartitionGuid) && cardholderPartition != null
                                && cardholderPartition.UserHasEntityPrivilege(Proxy.CurrentUserGuid, (Guid)Privilege.AddCredentials).IsGranted)
                            {
                                item.Partitions.Add(cardholderPartitionGuid);
                            }
                        }
                    }

                    // A null entity from ToEntity fails the whole save without setting an error
                    // resource.
                    var newCredential = item.ToEntity();
                    if (newCredential == null)
                    {
                        saveResult = false;
                        break;
                    }

                    // A credential already linked to a different cardholder is refused rather than
                    // moved; an unlinked credential or one already on this cardholder passes.
                    if (newCredential.Cardholder != Guid.Empty && newCredential.Cardholder != boCardholder.EntityGuid)
                    {
                        {
                            errorResourceId = 4184;
                            saveResult = false;
                            break;
                        }
                    }
                    newCredential.Cardholder = boCardholder.EntityGuid;
                    credentialGuidList.Add(newCredential.EntityGuid);
                }
                //remove any credential that was taken off the cardholder
                if (saveResult)
                {
                    // Except yields the distinct Guids the cardholder still lists but the save did
                    // not produce. For example, with A, B and C on the cardholder and only A and C
                    // in Items, B has its Cardholder cleared.
                    foreach (var deletedCredentialGuid in boCardholder.Credentials.Except(credentialGuidList))
                    {
                        if (deletedCredentialGuid != Guid.Empty)
                        {
                            var deletedCredential = Proxy.EntityManager.GetEntity<IBOCredential>(deletedCredentialGuid);
                            if (deletedCredential != null)
                            {
                                deletedCredential.Cardholder = Guid.Empty;
                                //when unenrolling a temp card, cancel the activation date because it was entered without the user's knowledge
                                if (deletedCredential.CredentialType == CredentialType.TemporaryCard)
                                {
                                    // Only temporary cards get their pending request cancelled;
                                    // other credential types are just unlinked.
                                    deletedCredential.CancelCredentialRequest();
                                }
                            }
                        }
                    }
                }
            }

            if (saveResult && EntitySaved != null)
            {
                EntitySaved(this, EventArgs.Empty);
            }

            return saveResult;
        }

        /// <summary>
        /// Returns without showing the dialog when the model refuses a temporary card. The card is
        /// added only when the dialog returns true, and only a new card is given a generated name
        /// first.
        /// </summary>
        public void AssignTempCard(CredentialModel model)
        {
            if (!model.CanAssignTempCard())
                return;

            using (var tcDlg = new AssignTempCardDlg(Workspace, model))
            {
                if (tcDlg.ShowDialog() == true)
                {
                    var temporaryCard = tcDlg.TemporaryCard;
                    if (temporaryCard != null && temporaryCard.IsNew)
                    {
                        NameNewCredential(temporaryCard);
                    }
                    AddCredential(temporaryCard);
                }
            }
        }

        /// <summary>
        /// Gets the user privileges for a specific credential model.
        /// </summary>
        /// <param name="model">Model to check the privileges.</param>
        public CredentialUserPrivilege GetUserPrivileges(CredentialModel model)
        {
            // Builds a new privilege object for each call, separate from the UserPrivileges
            // property, and fills it from the given model.
            var privileges = new CredentialUserPrivilege(Workspace);
            privileges.UpdatePrivileges(model);
            return privileges;
        }

        /// <summary>
        /// Determine whether the user can remove the specified credentials.
        /// </summary>
        /// <param name="credentials">List of selected within the list view.</param>
        /// <returns>True if the user can remove the cardholder.</returns>
        public bool CanRemoveCredentials(IList credentials)
        {
            // Returns true as soon as any one selected item is removable, either because its
            // identifier is new or because the user may change its cardholder link. A null or
            // empty list gives false. Each element is cast to CredentialModel, so other element
            // types throw.
            if (credentials == null || credentials.Count == 0)
                return false;

            foreach (CredentialModel item in credentials)
            {
                // Anyone is allowed to remove new (just created) credentials
                if ((item.CredentialIdentifier.IsNew) ||
                    Workspace.Privileges.HasPrivilege(item.Entity, Privilege.ModifyCredentialAssociationToCardholder))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Perform user action to remove credentials.
        /// </summary>
        /// <param name="credentials">List of selected within the list view.</param>
        public void DoRemoveCredentials(IList credentials)
        {
            if (CanRemoveCredentials(credentials))
            {
                //Keep the records in a temporary, because this will be a circular update
                //Inner Loop : change collection -> Trigger Grid update, Outer Loop: Enumerating the collection -> Error
                var removeList = new List<CredentialModel>(credentials.OfType<CredentialModel>());
                foreach (var item in removeList)
                {
                    // Before removal, the current item in the view moves off the credential being
                    // removed: to the next item if it is first in sorted order, otherwise to the
                    // previous one. With A, B, C, removing A leaves B current, and removing C also
                    // leaves B current. When only one item remains, the position is not changed.
                    if (Items.Count > 1)
                    {
                        View.MoveCurrentTo(item);
                        if (View.CurrentPosition == 0)
                        {
                            View.MoveCurrentToNext();
                        }
                        else
                        {
                            View.MoveCurrentToPrevious();
                        }
                        View.Refresh();
                    }
                    RemoveCredential(item);
                }
                // RemoveCredential does not touch the dirty flag, so the flag is raised here once
                // after the whole batch.
                IsCredentialsDirty = true;
            }
        }

        /// <summary>
        /// Determine whether the user can remove the specified credential.
        /// </summary>
        /// <param name="model">CredentialModel.</param>
        /// <returns>True if the user can remove the credential.</returns>
        public bool CanRemoveCredential(CredentialModel model)
        {
            // Wraps the single model in a list so the list rules apply, including the
            // new-identifier exemption.
            return CanRemoveCredentials(new List<CredentialModel> { model });
        }

        /// <summary>
        /// Removes the given credential.
        /// </summary>
        /// <param name="model">CredentialModel.</param>
        public void DoRemoveCredential(CredentialModel model)
        {
            // Goes through the list path, which repeats the privilege check and raises the dirty
            // flag.
            DoRemoveCredentials(new List<CredentialModel> { model });
        }

        /// <summary>
        /// Replaces an existing credential with a newly created one.
        /// </summary>
        /// <param name="modelOriginal">Original model to replace</param>
        /// <param name="modelNew">New model to be added.</param>
        public void ReplaceCredential(CredentialModel modelOriginal, CredentialModel modelNew)
        {
            // Does nothing if either model is null or the original is not in Items. The new model
            // is appended, and the sorted view decides where it appears.
            if (modelOriginal == null || modelNew == null)
                return;

            if (Items.Contains(modelOriginal))
            {
                Items.Remove(modelOriginal);
                Items.Add(modelNew);
                IsCredentialsDirty = true;
                View.Refresh();
            }
        }

        /// <summary>
        /// Handler called when the users chooses to assign a credential to the cardholder
        /// </summary>
        public CredentialModel AssignCredential(CredentialEntry credentialEntry, out Int32 errorResourceId)
        {
            // The checks stop at the first failure and set errorResourceId: for new entries, 4551
            // without the Add privilege and 862 when an item has the same card UniqueID; for
            // existing entries, 4148 when the credential is not cached, 4550 for an
            // external-system owner or missing privileges, 4184 when another cardholder owns it,
            // and 4487 for a duplicate UniqueID. Success adds the model and returns it; failure
            // returns null.
            bool hasError = false;
            errorResourceId = -1;

            var credentialInformation = new CredentialModel(Workspace);
            credentialInformation.Initialize(credentialEntry);

            if (credentialEntry.IsNew)
            {
                if (!UserPrivileges.Add.IsAllowed)
                {
                    hasError = true;
                    errorResourceId = 4551;
                }
                else if (Items.Where(credentials => credentials.CredentialIdentifier != null && credentials.CredentialIdentifier.CardData != null && credentials.CredentialIdentifier.CardData.UniqueID == credentialEntry.Credential.UniqueID).Any())
                {
                    hasError = true;
                    errorResourceId = 862;
                }
                else
                {
                    // Only accepted new credentials get a generated name; existing ones keep the
                    // name Initialize gave them.
                    NameNewCredential(credentialInformation);
                }
            }
            else
            {
                var credentialDescriptor = Proxy.EntityManager.GetEntity<IBOCredential>(credentialEntry.Entity);
                if (credentialDescriptor == null)
                {
                    errorResourceId = 4148;
                    hasError = true;
                }
                else if (credentialDescriptor.IsImportedFromExternalSystem && credentialDescriptor.Owners.MasterRoleType != ExternalSystemType.LenelOnGuardOsdp //Excluding owners from LenelOnGuardOsdp will prevent us from taking of credentials from LenelOnGuard sites
                    || !UserPrivileges.ModifyOwner.IsAllowed || !(Workspace.Privileges.HasPrivilege(credentialInformation.Entity, Privilege.ModifyCredentialAssociationToCardholder)))
                {
                    hasError = true;
                    errorResourceId = 4550;
                }
                else if (credentialDescriptor.Cardholder != Guid.Empty && !Credentials.Contains(credentialDescriptor.Cardholder) && credentialDescriptor.Cardholder != Cardholder.Entity)
                {
                    {
                        hasError = true;
                        errorResourceId = credentialDescriptor.Cardholder != Cardholder.Entity ? 4184 : 4487;
                    }
                }
                else if (Items.Where(credentials => credentials.CredentialIdentifier != null && credentials.CredentialIdentifier.CardData != null && credentials.CredentialIdentifier.CardData.UniqueID == credentialEntry.Credential.UniqueID).Any())
                {
                    hasError = true;
                    errorResourceId = 4487;
                }
            }

            if (!hasError)
            {
                // With no Cardholder set, the model keeps whatever cardholder Initialize loaded
                // from the entry.
                if (Cardholder != null)
                {
                    credentialInformation.Cardholder = Cardholder.Entity;
                }
                AddCredential(credentialInformation);
                IsCredentialsDirty = true;
            }
            return (!hasError) ? credentialInformation : null;
        }

        /// <summary>
        /// Assigns the credential from CredentialInformation. Has no checks
        /// Only to be used when assigning credentials programmatically..
        /// </summary>
        public void AssignCredential(CredentialModel credentialInfo)
        {
            // Skips every privilege and duplicate check and does not raise IsCredentialsDirty
            // itself.
            AddCredential(credentialInfo);
        }

        /// <summary>
        /// Refresh credentials from Cardholder.
        /// </summary>
        public void RefreshCredentials()
        {
            // Calls the reload directly, because assigning the same Cardholder again would not
            // trigger the property callback.
            OnCardholderChanged();
        }

        /// <summary>
        /// Add a new credential
        /// </summary>
        private void AddCredential(CredentialModel credentialInfo)
        {
            // Subscribing to the item's dirty event lets changes made inside a credential raise
            // IsCredentialsDirty.
            Items.Add(credentialInfo);

            credentialInfo.IsDirtyChanged += OnCredentialIsDirtyChanged;
            View.Refresh();
        }

        /// <summary>
        /// Clear the credentials (keep the dirty flags).
        /// </summary>
        private void ClearCredentials()
        {
            // Handlers are detached before clearing so that removed models no longer feed the
            // dirty flag. IsCredentialsDirty is not changed here.
            foreach (var credential in Items)
            {
                credential.IsDirtyChanged -= OnCredentialIsDirtyChanged;
            }
            Items.Clear();
        }

        /// <summary>
        /// Visitors get resource 1882 as the name part. Other cardholders use the parent's
        /// cardholder Name, or resource 101 when it is null or empty. That part is put into the
        /// resource 624 format string. A null model is ignored.
        /// </summary>
        private void NameNewCredential(CredentialModel credentialModel)
        {
            if (credentialModel != null)
            {
                string cardholderName;
                if (CardholderPresenter.EntityType == EntityType.Visitor)
                {
                    cardholderName = TLanguage.GetString(1882);
                }
                else
                {
                    cardholderName = string.IsNullOrEmpty(CardholderPresenter.Cardholder.Name) ? TLanguage.GetString(101) : CardholderPresenter.Cardholder.Name;
                }
                credentialModel.Name = string.Format(TLanguage.GetString(624), cardholderName);
            }
        }

        /// <summary>
        /// Remove the credential.
        /// </summary>
        private void RemoveCredential(CredentialModel credentialInfo)
        {
            // Unsubscribes before removing so that a removed model no longer affects the dirty
            // flag.
            credentialInfo.IsDirtyChanged -= OnCredentialIsDirtyChanged;

            Items.Remove(credentialInfo);
            View.Refresh();
        }

        /// <summary>
        /// Setting the dependency property here triggers the same reload as any other Cardholder
        /// assignment.
        /// </summary>
        void OnCardholderEntityChanged(object sender, CardholderModelEventArgs e)
        {
            Cardholder = e.NewCardholderEntity;
        }

        /// <summary>
        /// Callback invoked when the cardholder changes and the credentials need to be updated
        /// </summary>
        private void OnCardholderChanged()
        {
            // Items are emptied and the flag is cleared first, so a null Cardholder, or one
            // missing from the cache, leaves an empty, clean list.
            ClearCredentials();
            IsCredentialsDirty = false;
            if (Cardholder != null)
            {
                var currentOwner = Proxy.EntityManager.GetEntity<IBOCardholder>(Cardholder.Entity);

                if (currentOwner != null)
                {
                    var credentialList = currentOwner.Credentials;

                    var query = new EntityGuidQuery();
                    foreach (var credential in credentialList)
                    {
                        query.AddQuery(credential, EntityType.Credential, s_CredentialModelValidFlags);
                    }

                    // Fetches all listed credentials in one batched query before the models are
                    // initialized one by one.
                    Proxy.EntityManager.EntityQuery(query);

                    var addIdentifier = true;
                    // Badges are shown only for small lists: five credentials show badges, six do
                    // not.
                    var showCardBadge = credentialList.Count <= 5;
                    foreach (var guidKey in credentialList)
                    {
                        var credentialInfo = new CredentialModel(Workspace);
                        credentialInfo.Initialize(guidKey);
                        credentialInfo.ShowBadge = showCardBadge;

                        // Only credentials whose own Cardholder matches this cardholder are added;
                        // other Guids in the cardholder's list are skipped.
                        if (credentialInfo.Cardholder == Cardholder.Entity)
                        {
                            AddCredential(credentialInfo);

                            if (addIdentifier)
                            {
                                addIdentifier = false; // only assign the first identifier
                            }
                        }
                    }
                    View.MoveCurrentToFirst();
                }
            }
            View.Refresh();
        }

        /// <summary>
        /// Whenever a property becomes !dirty, we need to go over the whole thing to make sure no one else is dirty.
        /// </summary>
        private void OnIsDirtyChanged()
        {
            // When the flag goes back to false, every item's IsDirty is reset. Any dirty events
            // these resets raise carry false, and OnCredentialIsDirtyChanged ORs them in, so they
            // cannot raise the flag again.
            if (!IsCredentialsDirty)
            {
                foreach (CredentialModel credential in Items)
                {
                    credential.IsDirty = false;
                }
            }
        }

        /// <summary>
        /// Event handler for credential changes.
        /// </summary>
        /// <param name="sender">Object sending the event</param>
        /// <param name="e">Optional argument</param>
        private void OnCredentialIsDirtyChanged(object sender, Lantedor.EventArgs<bool> e)
        {
            // This handler can only raise the flag, never clear it. The single & evaluates both
            // sides: during loading, true & true becomes false & true, which is false, so the flag
            // stays as it was.
            IsCredentialsDirty |= (!IsLoadingCardholder & e.Data);
        }

        /// <summary>
        /// Method called by the constructor to subscribe to the proxy
        /// </summary>
        private void SubscribeProxy()
        {
            // Handlers attach to the proxy's EntityManager, so they must be detached through
            // UnsubscribeProxy on Dispose.
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
            }
        }

        /// <summary>
        /// Method called upon construction to subscribe to the cardholder presenter
        /// </summary>
        private void SubscribeCardholderPresenter()
        {
            if (CardholderPresenter != null)
            {
                CardholderPresenter.EntityChanged += OnCardholderEntityChanged;
            }
        }

        /// <summary>
        /// Mirrors SubscribeCardholderPresenter and is called from Dispose before the reference is
        /// set to null.
        /// </summary>
        private void UnsubscribeCardholderPresenter()
        {
            if ((CardholderPresenter != null) && (CardholderPresenter.EntityChanged != null))
            {
                CardholderPresenter.EntityChanged -= OnCardholderEntityChanged;
            }
        }

        /// <summary>
        /// Invoked when the IsDirty property has changed.
        /// </summary>
        private static void OnPropertyIsDirtyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Static dependency property callback that forwards the change to the instance.
            var presenter = sender as CredentialsPresenter;
            if (presenter != null)
            {
                presenter.OnIsDirtyChanged();
            }
        }

        private void OnProxyEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            // Updates are ignored while a cardholder is loading and for rollback updates.
            if ((Proxy != null) && !IsLoadingCardholder && !e.IsRollbackUpdate)
            {
                bool updateOccurred = false;
                IList<string> updatedNames = null;
                var updates = e.Updates;
                foreach (var item in updates)
                {
                    var updateDataId = item.EntityGuid;
                    switch (item.EntityType)
                    {
                        case EntityType.Credential:
                            {
                                // The ValidFlag is cast to int and ANDed with the complement of a
                                // fixed mask. The result is nonzero only when some flag bit
                                // outside that mask is set, so updates that touch only masked bits
                                // do not reload anything.
                                if (((int)item.ValidFlag & ~2133024) != 0)
                                {
                                    var credentials = Items.Where(items => items.Entity == updateDataId);
                                    foreach (var credential in credentials)
                                    {
                                        // Every matching item is reloaded, but only items that
                                        // were dirty before the reload are reported in
                                        // ProxyUpdate.
                                        if (credential.IsDirty)
                                        {
                                            updateOccurred = true;
                                            if (updatedNames == null)
                                            {
                                                updatedNames = new List<string>();
                                            }
                                            updatedNames.Add(credential.Name);
                                        }
                                        credential.ReloadEntity();
                                    }
                                }
                                break;
                            }
                    }
                }
                if (updateOccurred && ProxyUpdate != null)
                {
                    ProxyUpdate(this, new ProxyUpdateEventArgs(322, updatedNames));
                }
            }
        }

        private void OnProxyEntityRemoved(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs e)
        {
            // Unlike invalidation, removals are handled even while a cardholder is loading.
            if ((Proxy != null) && !e.IsRollbackUpdate)
            {
                bool updateOccurred = false;
                IList<string> updatedNames = null;
                var updates = e.Updates;
                foreach (var item in updates)
                {
                    var removeDataId = item.EntityGuid;
                    switch (item.EntityType)
                    {
                        case EntityType.Credential:
                            {
                                // ToArray takes a snapshot first, because RemoveCredential changes
                                // Items and a lazy query over the ObservableCollection would throw
                                // once the collection changes during enumeration.
                                var credentials = Items.Where(items => items.Entity == removeDataId).ToArray();
                                foreach (var credential in credentials)
                                {
                                    updateOccurred = true;
                                    if (updatedNames == null)
                                    {
                                        updatedNames = new List<string>();
                                    }
                                    updatedNames.Add(credential.Name);
                                    RemoveCredential(credential);
                                }
                                break;
                            }
                    }
                }
                if (updateOccurred && ProxyUpdate != null)
                {
                    ProxyUpdate(this, new ProxyUpdateEventArgs(318, updatedNames));
                }
            }
        }

        /// <summary>
        /// Invoked when the Cardholder property has changed.
        /// </summary>
        private static void OnCardholderPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Static dependency property callback that forwards to the instance's reload logic.
            var presenter = sender as CredentialsPresenter;
            if (presenter != null)
            {
                presenter.OnCardholderChanged();
            }
        }

        /// <summary>
        /// Proxy events are detached first so none arrive while Items is being cleared.
        /// ClearCredentials removes the item handlers, and the parent presenter is detached last
        /// and its reference dropped.
        /// </summary>
        public void Dispose()
        {
            UnsubscribeProxy();
            ClearCredentials();
            UnsubscribeCardholderPresenter();
            CardholderPresenter = null;
        }


    }
}
