/*
 * Loads and keeps current one cardholder's groups, credentials, picture and combined access
 * status, and exposes them as dependency properties for display in the browser. The first Update
 * queues fetch requests through the config fetcher for groups, credentials and the picture,
 * computes an initial status, then marks the item loaded and starts monitoring cardholder and
 * credential changes. Fetch responses arrive in ConfigResponseReceived, which rebuilds the
 * matching list and clears its loading flag. Invalidations in OnInvalidated rebuild only the parts
 * named by the flags, and only once loaded. Builders that touch the collections or dependency
 * properties re-post themselves to the dispatcher thread when called from another thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using Lantedor.AccessControl.Module.Properties;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser.Cardholder
{
    /// <summary>
    /// Represent an entity in the cardholder browser
    /// </summary>
    public class CardholderItem : EntityConfigItem
    {
        #region Properties
        /// <summary>
        /// Gets the cardholder groups
        /// </summary>
        /// <remarks>Noguid is not included in the result.</remarks>
        public ReadOnlyObservableCollection<IBOCardholderGroup> CardholderGroups => new ReadOnlyObservableCollection<IBOCardholderGroup>(m_cardholderGroups);

        /// <summary>
        /// Gets the text listing the cardholder groups.
        /// </summary>
        public string CardholderGroupsText
        {
            // Holds the comma-separated group names built by UpdateCardholderGroupsText, or the
            // "None" text when the cardholder has no parents or no group names were collected.
            get { return (string)GetValue(CardholderGroupsTextProperty); }
            set { SetValue(CardholderGroupsTextProperty, value); }
        }

        /// <summary>
        /// Gets the credentials
        /// </summary>
        public ReadOnlyObservableCollection<IBOCredential> Credentials => new ReadOnlyObservableCollection<IBOCredential>(m_credentials);

        /// <summary>
        /// Gets the text listing the cardholder credentials.
        /// </summary>
        public string CredentialsText
        {
            // Holds the comma-separated credential code names built by UpdateCredentialsText, or
            // the "None" text when the cardholder has no credentials.
            get { return (string)GetValue(CredentialsTextProperty); }
            set { SetValue(CredentialsTextProperty, value); }
        }

        /// <summary>
        /// Gets a value on whether the credentials is currently being loaded.
        /// </summary>
        public bool LoadingCredentials
        {
            // Set to true by LoadCredentials only when the cardholder has credentials. It is
            // cleared on the dispatcher whenever a credential response arrives.
            get { return (bool)GetValue(LoadingCredentialsProperty); }
            set { SetValue(LoadingCredentialsProperty, value); }
        }

        /// <summary>
        /// Gets a value on whether the cardholder groups is currently being loaded.
        /// </summary>
        public bool LoadingGroups
        {
            // Set to true by LoadCardholderGroups only when the cardholder has parents. It is
            // cleared on the dispatcher whenever a group response arrives.
            get { return (bool)GetValue(LoadingGroupsProperty); }
            set { SetValue(LoadingGroupsProperty, value); }
        }

        /// <summary>
        /// Gets the image associated with the entity.
        /// </summary>
        public BitmapSource Picture
        {
            // Filled by UpdatePicture from the cardholder; when the cardholder yields no picture,
            // the NA100 image is used instead.
            get { return (BitmapSource)GetValue(PictureProperty); }
            set { SetValue(PictureProperty, value); }
        }

        /// <summary>
        /// Gets the access status of the entity.
        /// </summary>
        public AccessStatus Status
        {
            // Defaults to Inactive and is recomputed by UpdateCardholderStatus from the cardholder
            // and its loaded credentials.
            get { return (AccessStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the current entity can be switched to "Active".
        /// </summary>
        public bool CanSetActive
        {
            // Set by RefreshCommands together with CanSetInactive. When a status change is
            // allowed, exactly one of the two is true; otherwise both are false.
            get { return (bool)GetValue(CanSetActiveProperty); }
            set { SetValue(CanSetActiveProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the current entity can be switched to "Inactive".
        /// </summary>
        public bool CanSetInactive
        {
            get { return (bool)GetValue(CanSetInactiveProperty); }
            set { SetValue(CanSetInactiveProperty, value); }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderItem" /> class.
        /// </summary>
        /// <param name="proxy">The proxy to the directory.</param>
        /// <param name="entity">The guid of the entity associated with this object.</param>
        /// <param name="workspace">The workspace containing the datastore proxy</param>
        /// <param name="fetcher">The fetcher responsible for asynchronous get requests</param>
        /// <param name="deleter">The deleter responsible for asynchronous delete requests </param>
        public CardholderItem(
            IDatastoreProxy proxy,
            Guid entity,
            IWorkspace workspace,
            EntityConfigFetcher fetcher,
            EntityDeleter deleter)
            : base(proxy, entity, workspace, fetcher, deleter)
        {
        }

        /// <inheritdoc/>
        protected override void OnInvalidated(Guid entity, EntityType type, ValidFlags flags)
        {
            // Always call base invalidation function first
            base.OnInvalidated(entity, type, flags);

            // Any invalidation that reaches this item when its entity is not a cardholder stops
            // here, after the base handling.
            var card = m_boEntity as IBOCardholder;
            if (card == null)
            {
                return;
            }

            switch (type)
            {
                case EntityType.CardholderType:
                    {
                        // Cardholder invalidations for other cardholders are ignored; only this
                        // item's own Guid counts.
                        if (entity != Guid)
                        {
                            return;
                        }

                        // Name is refreshed even before the first load, since it needs no fetch.
                        if (flags.HasFlag(ValidFlags.Name))
                        {
                            Name = card.Name;
                        }

                        // The other flags are acted on only after Update has run, because the
                        // first Update already fetches everything these branches would rebuild.
                        if (m_loaded)
                        {
                            if (flags.HasFlag(ValidFlags.Credentials))
                            {
                                BuildCredentialsList();
                            }

                            if (flags.HasFlag(ValidFlags.Groups))
                            {
                                BuildCardholderGroupsList();
                            }

                            if (flags.HasFlag(ValidFlags.Status))
                            {
                                // Posted to the dispatcher because Status is a dependency
                                // property, and dependency properties can only be set on the
                                // thread that owns the object.
                                Dispatcher.BeginInvoke((Action)UpdateCardholderStatus);
                            }

                            if (flags.HasFlag(ValidFlags.Picture))
                            {
                                LoadPicture();
                            }
                        }

                        break;
                    }
                case EntityType.CredentialType:
                    {
                        // A credential invalidation matters only once loaded, and only when the
                        // credential belongs to this cardholder.
                        if (m_loaded && Proxy != null && card.Credentials.Contains(entity))
                        {
                            // The status is recomputed only when the credential is present in the
                            // entity manager and its status changed.
                            if (Proxy.EntityManager.GetEntity<IBOCredential>(entity) != null && flags.HasFlag(ValidFlags.Status))
                            {
                                Dispatcher.BeginInvoke((Action)UpdateCardholderStatus);
                            }
                        }

                        break;
                    }
            }
        }

        /// <inheritdoc/>
        public override void ConfigResponseReceived(EntityConfigRequest request)
        {
            switch (request.Type)
            {
                case EntityType.CardholderType:
                    // A cardholder response answers the picture request made in LoadPicture.
                    UpdatePicture();
                    break;
                case EntityType.CardholderGroupType:
                    BuildCardholderGroupsList();
                    // BuildCardholderGroupsList re-posts itself at Normal priority, the same
                    // priority this BeginInvoke uses. When called off the UI thread, the list is
                    // therefore rebuilt before the flag clears.
                    Dispatcher.BeginInvoke((Action)(() => LoadingGroups = false));
                    break;
                case EntityType.CredentialType:
                    BuildCredentialsList();
                    Dispatcher.BeginInvoke((Action)(() => LoadingCredentials = false));
                    break;
            }
        }

        /// <inheritdoc/>
        public override void Update()
        {
            // The guard makes every Update after the first a no-op, so the fetches are issued only
            // once per item.
            if (!m_loaded)
            {
                LoadCardholderGroups();
                LoadCredentials();
                LoadPicture();
                // At this point m_credentials is still empty, so the status reflects the
                // cardholder alone; BuildCredentialsList recomputes it when credential responses
                // arrive.
                UpdateCardholderStatus();

                m_loaded = true;
                // Monitoring starts after loading, covering the two entity types that
                // OnInvalidated handles.
                MonitoredEntityTypes = new EntityTypeCollection
                {
                    {EntityType.CardholderType},
                    {EntityType.CredentialType}
                };
            }
        }

        /// <summary>
        /// Called when the current cardholder status has been updated.
        /// </summary>
        public override void RefreshCommands()
        {
            // The base class refreshes its own commands first; this override then sets only the
            // status toggles.
            base.RefreshCommands();

            var card = Entity as IBOCardholder;
            if (card == null)
            {
                return;
            }

            // Example: with the privilege granted and the cardholder not synchronised, a status of
            // Inactive gives CanSetActive true and CanSetInactive false, while Active gives the
            // reverse. Any status other than Active allows setting Active.
            if (Workspace.Privileges.HasPrivilege(Guid, Privilege.ChangeCardholderStatus) && !card.Synchronised)
            {
                CanSetActive = card.AccessStatus != AccessStatus.Active;
                CanSetInactive = !CanSetActive;
            }
            else
            {
                CanSetActive = false;
                CanSetInactive = false;
            }
        }

        private void BuildCardholderGroupsList()
        {
            // When called from another thread, the method queues itself on the dispatcher and
            // returns; the rebuild then runs on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)BuildCardholderGroupsList);
                return;
            }

            // The list is cleared first, so repeated rebuilds replace its contents instead of
            // adding duplicates.
            m_cardholderGroups.Clear();

            var card = m_boEntity as IBOCardholder;
            if (card != null)
            {
                foreach (var guid in card.Parents)
                {
                    // Only groups already present in the entity manager are listed; unresolved
                    // parents are skipped until a later rebuild finds them.
                    var cardholder = Proxy.EntityManager.GetEntity<IBOCardholderGroup>(guid);
                    if (cardholder != null)
                    {
                        m_cardholderGroups.Add(cardholder);
                    }
                }
            }

            UpdateCardholderGroupsText();
        }

        private void BuildCredentialsList()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)BuildCredentialsList);
                return;
            }

            // The list is cleared first, so repeated rebuilds replace its contents instead of
            // adding duplicates.
            m_credentials.Clear();

            var card = m_boEntity as IBOCardholder;
            if (card != null)
            {
                foreach (var guid in card.Credentials)
                {
                    // Only credentials already present in the entity manager are listed; any not
                    // yet fetched are skipped.
                    var credential = Proxy.EntityManager.GetEntity<IBOCredential>(guid);
                    if (credential != null)
                    {
                        m_credentials.Add(credential);
                    }
                }
            }

            UpdateCredentialsText();
            // The status depends on the credentials, so it is recomputed each time the credential
            // list changes.
            UpdateCardholderStatus();
        }

        /// <summary>
        /// Issues one fetch request per Guid, each tagged with this item as requester, the entity
        /// type and the flags wanted.
        /// </summary>
        private void FetchConfigs(System.Collections.Generic.IEnumerable<Guid> entities, EntityType type, ValidFlags flags)
        {
            foreach (var entity in entities)
            {
                ConfigFetcher.Fetch(new EntityConfigRequest()
                {
                    Entity = entity,
                    Type = type,
                    Requester = this,
                    Flags = flags
                });
            }
        }

        private void LoadCardholderGroups()
        {
            if (Entity == null)
            {
                return;
            }

            // With no parents, the "None" text is shown directly and no fetch is issued, so
            // LoadingGroups never turns on.
            if (Entity.Parents.Count == 0)
            {
                CardholderGroupsText = TLanguage.GetString(570); // None
                return;
            }

            // Always true in practice, since this method is only called from Update before
            // m_loaded is set.
            if (!m_loaded)
            {
                LoadingGroups = true;
            }

            FetchConfigs(Entity.Parents, EntityType.CardholderGroupType, ValidFlags.Name | ValidFlags.Status);
        }

        private void LoadCredentials()
        {
            var card = Entity as IBOCardholder;
            if (card == null)
            {
                return;
            }

            // With no credentials, the "None" text is shown directly and no fetch is issued, so
            // LoadingCredentials never turns on.
            if (card.Credentials.Count == 0)
            {
                CredentialsText = TLanguage.GetString(570); // None
                return;
            }

            if (!m_loaded)
            {
                LoadingCredentials = true;
            }

            // Only the Status flag is requested for credentials, since UpdateCardholderStatus
            // reads their AccessStatus.
            FetchConfigs(card.Credentials, EntityType.CredentialType, ValidFlags.Status);
        }

        private void LoadPicture()
        {
            if (Entity == null)
            {
                return;
            }

            // The picture is fetched for the cardholder's own Guid; its response is handled by
            // UpdatePicture.
            FetchConfigs(new[] { Entity.EntityGuid }, EntityType.CardholderType, ValidFlags.Picture);
        }

        private void UpdateCardholderGroupsText()
        {
            // Example: groups named "Staff" and "Night" give "Staff, Night"; a separator is added
            // before every name but the first.
            var str = new StringBuilder();
            foreach (var group in m_cardholderGroups)
            {
                if (str.Length > 0)
                {
                    str.Append(@", ");
                }

                str.Append(group.Name);
            }

            CardholderGroupsText = str.ToString();

            // An empty result becomes the "None" text, including when every group name is empty.
            if (string.IsNullOrEmpty(CardholderGroupsText))
            {
                CardholderGroupsText = TLanguage.GetString(570); // None
            }
        }

        /// <summary>
        /// Starts from the cardholder's own status and, while it remains Active, takes each
        /// credential's status in turn. Example: a cardholder that is Active with credentials
        /// Active, Inactive, Active ends as Inactive, because once Status leaves Active the
        /// remaining credentials are not read. A cardholder that is not Active keeps its own status
        /// whatever its credentials are.
        /// </summary>
        private void UpdateCardholderStatus()
        {
            var card = Entity as IBOCardholder;
            if (card != null)
            {
                Status = card.AccessStatus;
                foreach (var credential in m_credentials)
                {
                    if (Status == AccessStatus.Active)
                    {
                        Status = credential.AccessStatus;
                    }
                }
            }
        }

        private void UpdateCredentialsText()
        {
            var str = new StringBuilder();
            foreach (var credential in m_credentials)
            {
                if (str.Length > 0)
                {
                    str.Append(@", ");
                }

                // Each credential's XmlData is parsed as a Yabadge credential; entries that do not
                // parse add no code name.
                var c = TCredentialUtils.BuildFromXml(credential.XmlData, CredentialType.Yabadge);
                if (c != null)
                {
                    str.Append(TCredentialUtils.GetCredentialCodeName(c, CardFormatProvider.Instance));
                }
            }

            CredentialsText = str.ToString();

            if (string.IsNullOrEmpty(CredentialsText))
            {
                CredentialsText = TLanguage.GetString(570); // None
            }
        }

        private void UpdatePicture()
        {
            if (!Dispatcher.CheckAccess())
            {
                // Re-posted to the dispatcher because Picture is a dependency property that must
                // be set on the owning thread.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)UpdatePicture);
                return;
            }

            var card = Entity as IBOCardholder;
            if (card != null)
            {
                Picture = (BitmapSource)card.GetPicture();
            }

            // This also covers a non-cardholder entity, so Picture always ends up with some image.
            if (Picture == null)
            {
                Picture = ImageProvider.GetImageSource(Images.LargeImage.NA100);
            }
        }

        /// <summary>
        /// Dependency property for <see cref="CardholderGroupsText"/>.
        /// </summary>
        public static readonly DependencyProperty CardholderGroupsTextProperty =
            DependencyProperty.Register(nameof(CardholderGroupsText), typeof(string), typeof(CardholderItem),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Dependency property for <see cref="CredentialsText"/>.
        /// </summary>
        public static readonly DependencyProperty CredentialsTextProperty =
            DependencyProperty.Register(nameof(CredentialsText), typeof(string), typeof(CardholderItem),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Dependency property for <see cref="LoadingCredentials"/>.
        /// </summary>
        public static readonly DependencyProperty LoadingCredentialsProperty =
            DependencyProperty.Register(nameof(LoadingCredentials), typeof(bool), typeof(CardholderItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for <see cref="LoadingGroups"/>.
        /// </summary>
        public static readonly DependencyProperty LoadingGroupsProperty =
            DependencyProperty.Register(nameof(LoadingGroups), typeof(bool), typeof(CardholderItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for <see cref="Picture"/>.
        /// </summary>
        public static readonly DependencyProperty PictureProperty =
            DependencyProperty.Register(nameof(Picture), typeof(BitmapSource), typeof(CardholderItem),
                new PropertyMetadata(null));

        /// <summary>
        /// Dependency property for <see cref="Status"/>.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register(nameof(Status), typeof(AccessStatus), typeof(CardholderItem),
                new PropertyMetadata(AccessStatus.Inactive));

        /// <summary>
        /// Dependency property for <see cref="CanSetActive"/>.
        /// </summary>
        public static readonly DependencyProperty CanSetActiveProperty =
            DependencyProperty.Register(nameof(CanSetActive), typeof(bool), typeof(CardholderItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for <see cref="CanSetInactive"/>.
        /// </summary>
        public static readonly DependencyProperty CanSetInactiveProperty =
            DependencyProperty.Register(nameof(CanSetInactive), typeof(bool), typeof(CardholderItem),
                new PropertyMetadata(false));

        /// <summary>
        /// Backing list for CardholderGroups; each read of that property wraps this same list in a
        /// new read-only view. It is changed only inside BuildCardholderGroupsList, on the
        /// dispatcher thread.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<IBOCardholderGroup> m_cardholderGroups
            = new System.Collections.ObjectModel.ObservableCollection<IBOCardholderGroup>();

        /// <summary>
        /// Backing list for Credentials, changed only inside BuildCredentialsList on the dispatcher
        /// thread. UpdateCardholderStatus reads it to combine the credential statuses.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<IBOCredential> m_credentials
            = new System.Collections.ObjectModel.ObservableCollection<IBOCredential>();

        /// <summary>
        /// Set once by the first Update. Until then, OnInvalidated skips rebuilds, and
        /// LoadCardholderGroups and LoadCredentials turn on their loading flags.
        /// </summary>
        private bool m_loaded;
    }
}
