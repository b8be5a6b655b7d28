/*
 * Presents the access-control tab of system configuration and keeps its bindable values in step
 * with a system-configuration business object held in m_boSystemConfig. Values flow in through
 * RefreshData, which copies stored settings into dependency properties, the print-reason list and
 * the card-format list. Edits flow back through property-changed callbacks that write to the
 * object only when State is Loaded, and each write is followed by FireConfigurationChanged. Card
 * formats are edited in memory: each CustomCardFormatItem carries an OriginalState and a pending
 * CurrentState, and SaveState turns those into add, update or remove calls before the base save
 * runs and the list is reloaded. Print reasons are also gathered locally and handed over as one
 * CredentialRequestXml during SaveState.
 */
using System;
using System.Linq;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Interfaces.Pages;
using Lantedor.Synergis.Windows.Data.Configurations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Sealed presenter for one configuration tab, tied by the attribute to
    /// TaskCustomItem.AccessControl; whether the tab is shown is decided in OnEntityGuidChanged.
    /// </summary>
    [CustomConfigurationSubPageAttribute(TaskCustomItem.AccessControl)]
    public sealed class AccessControlPropertyPagePresenter : ConfigurationSubPagePresenter
    {
        /// <summary>
        /// Working copy of the credential print reasons, in display order; filled by
        /// LoadCredentialRequestPrintReasons and handed back only by
        /// UpdateCredentialRequestPrintReasons during SaveState.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<string> m_credentialRequestReasons = new System.Collections.ObjectModel.ObservableCollection<string>();

        /// <summary>
        /// Working list of card formats; rows marked Deleted stay here until the next save or
        /// reload, so their pending state survives until then.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem> m_customCardFormatItems = new System.Collections.ObjectModel.ObservableCollection<Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem>();
        /// <summary>
        /// Business object the page reads and writes; it is assigned only on the administrator path
        /// of OnEntityGuidChanged, so it stays null until that path runs.
        /// </summary>
        private Lantedor.Sentinel.DSProxy.BO.TBOSystemConfig m_boSystemConfig;
        /// <summary>
        /// Text shown beside the day count, chosen by UpdateDayLabel from the current count.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CredentialExpiringInLabelProperty = System.Windows.DependencyProperty.Register("CredentialExpiringInLabel", typeof(string), typeof(AccessControlPropertyPagePresenter), new System.Windows.PropertyMetadata(string.Empty));
        /// <summary>
        /// Day count for credential expiry; it shares its change callback with
        /// UseCredentialExpiring because both feed the single stored CredentialExpireInXDays value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CredentialExpiringInProperty = System.Windows.DependencyProperty.Register("CredentialExpiringIn", typeof(int), typeof(AccessControlPropertyPagePresenter), new System.Windows.PropertyMetadata(0, OnPropertyCredentialExpiringInChanged));
        public static readonly System.Windows.DependencyProperty ForceIncidentToOverrideDoorProperty = System.Windows.DependencyProperty.Register("ForceIncidentToOverrideDoor", typeof(bool), typeof(AccessControlPropertyPagePresenter), new System.Windows.PropertyMetadata(OnPropertyForceIncidentToOverrideDoorChanged));
        /// <summary>
        /// The default of 20 applies until RefreshData copies in the stored MaxImageFileSizeInKB
        /// value.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ImageMaximumFileSizeProperty = System.Windows.DependencyProperty.Register("ImageMaximumFileSize", typeof(int), typeof(AccessControlPropertyPagePresenter), new System.Windows.UIPropertyMetadata(20, OnPropertyImageMaximumFileSizeChanged));
        /// <summary>
        /// When false, the stored day count becomes 0, which is how the off state is kept in the
        /// business object.
        /// </summary>
        public static readonly System.Windows.DependencyProperty UseCredentialExpiringProperty = System.Windows.DependencyProperty.Register("UseCredentialExpiring", typeof(bool), typeof(AccessControlPropertyPagePresenter), new System.Windows.PropertyMetadata(false, OnPropertyCredentialExpiringInChanged));

        public int CredentialExpiringIn
        {
            get { return (int)GetValue(CredentialExpiringInProperty); }
            set { SetValue(CredentialExpiringInProperty, value); }
        }

        public string CredentialExpiringInLabel
        {
            get { return (string)GetValue(CredentialExpiringInLabelProperty); }
            set { SetValue(CredentialExpiringInLabelProperty, value); }
        }

        /// <summary>
        /// Each read wraps the same backing collection in a new read-only view, so callers see
        /// later changes but cannot add or remove items directly.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<string> CredentialRequestReasons
        {
            get { return new System.Collections.ObjectModel.ReadOnlyObservableCollection<string>(m_credentialRequestReasons); }
        }

        /// <summary>
        /// Read-only view over the working card-format list; changes go through the Edit and Delete
        /// methods so their states are tracked.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem> CustomCardFormatItems
        {
            get { return new System.Collections.ObjectModel.ReadOnlyObservableCollection<CustomCardFormatItem>(m_customCardFormatItems); }
        }

        public bool ForceIncidentToOverrideDoor
        {
            get { return (bool)GetValue(ForceIncidentToOverrideDoorProperty); }
            set { SetValue(ForceIncidentToOverrideDoorProperty, value); }
        }

        public int ImageMaximumFileSize
        {
            get { return (int)GetValue(ImageMaximumFileSizeProperty); }
            set { SetValue(ImageMaximumFileSizeProperty, value); }
        }

        public override int Priority
        {
            get { return 100; }
        }

        public override System.Windows.Media.ImageSource TabImage
        {
            get { return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.AccessControl); }
        }

        public bool UseCredentialExpiring
        {
            get { return (bool)GetValue(UseCredentialExpiringProperty); }
            set { SetValue(UseCredentialExpiringProperty, value); }
        }

        /// <summary>
        /// Only invalidations whose flag fits within this pair make
        /// OnSystemConfigurationInvalidated call SetState.
        /// </summary>
        protected override Lantedor.Synergis.Common.Enumerations.ValidFlags MonitoredValidFlags
        {
            get { return Lantedor.Synergis.Common.Enumerations.ValidFlags.AccessControlSettings | Lantedor.Synergis.Common.Enumerations.ValidFlags.CustomCardFormats; }
        }

        /// <summary>
        /// The caption comes from language resource 1701, and the icon is the same image that
        /// TabImage returns.
        /// </summary>
        public AccessControlPropertyPagePresenter()
        {
            Name = Lantedor.Sentinel.Resources.TLanguage.GetString(1701);
            Icon = Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.AccessControl);
        }

        /// <summary>
        /// Shared callback for CredentialExpiringIn and UseCredentialExpiring; it ignores any
        /// DependencyObject that is not this presenter.
        /// </summary>
        private static void OnPropertyCredentialExpiringInChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AccessControlPropertyPagePresenter presenter = d as AccessControlPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnCredentialExpiringInChanged();
            }
        }

        private static void OnPropertyForceIncidentToOverrideDoorChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AccessControlPropertyPagePresenter presenter = sender as AccessControlPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnForceIncidentToOverrideDoorChanged();
            }
        }

        private static void OnPropertyImageMaximumFileSizeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AccessControlPropertyPagePresenter presenter = d as AccessControlPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnImageMaximumFileSizeChanged();
            }
        }

        /// <summary>
        /// The tab is shown only when the user is logged on, the entity is set, the user is an
        /// administrator, the system configuration is a TBOSystemConfig and its license enables
        /// Synergis features. If the user is not logged on or there is no entity, IsTabVisible
        /// keeps its previous value.
        /// </summary>
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();
            if (((Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IConnectionHandler)Proxy).IsLoggedOn && Entity != null)
            {
                bool isVisible = false;
                if (Proxy.IsAdministrator)
                {
                    m_boSystemConfig = Proxy.EntityManager.SystemConfiguration as Lantedor.Sentinel.DSProxy.BO.TBOSystemConfig;
                    if (m_boSystemConfig != null)
                    {
                        isVisible = m_boSystemConfig.License.SynergisFeaturesEnabled;
                    }
                }
                IsTabVisible = isVisible;
            }
        }

        protected override void OnSystemConfigurationInvalidated(Lantedor.Synergis.Routables.Events.EventUpdateData update, bool isLocalUpdate)
        {
            base.OnSystemConfigurationInvalidated(update, isLocalUpdate);
            // HasFlag is true when every bit of update.ValidFlag lies within the monitored pair,
            // so an update carrying either flag qualifies, while one that mixes in other flags
            // does not.
            if (m_boSystemConfig != null && MonitoredValidFlags.HasFlag(update.ValidFlag))
            {
                SetState(update.ValidFlag, false);
            }
        }

        /// <summary>
        /// Writes the expiry setting only when a business object exists and the page is Loaded, so
        /// property sets made outside that state leave the object untouched.
        /// </summary>
        private void OnCredentialExpiringInChanged()
        {
            if (m_boSystemConfig != null && State == ConfigurationSubPagePresenter.ModelState.Loaded)
            {
                if (UseCredentialExpiring)
                {
                    // A count of 0 would read back as off, so switching on with 0 raises it to 1.
                    // That set re-enters this method, which writes 1, and the outer call then
                    // writes 1 again. Example: UseCredentialExpiring true with
                    // CredentialExpiringIn 0 gives CredentialExpireInXDays 1.
                    if (CredentialExpiringIn == 0)
                    {
                        CredentialExpiringIn = 1;
                    }
                    m_boSystemConfig.CredentialExpireInXDays = CredentialExpiringIn;
                }
                else
                {
                    // The day-count property keeps its value here, so switching back on writes
                    // that kept count rather than starting from 1.
                    m_boSystemConfig.CredentialExpireInXDays = 0;
                }
                UpdateDayLabel();
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Same guard as the expiry callback: the business object is written only in the Loaded
        /// state.
        /// </summary>
        private void OnForceIncidentToOverrideDoorChanged()
        {
            if (m_boSystemConfig == null || State != ConfigurationSubPagePresenter.ModelState.Loaded)
            {
                return;
            }
            m_boSystemConfig.ForceIncidentToOverrideDoor = ForceIncidentToOverrideDoor;
            FireConfigurationChanged();
        }

        private void OnImageMaximumFileSizeChanged()
        {
            if (m_boSystemConfig == null || State != ConfigurationSubPagePresenter.ModelState.Loaded)
            {
                return;
            }
            // The integer is copied unchanged; no range check is made here.
            m_boSystemConfig.MaxImageFileSizeInKB = ImageMaximumFileSize;
            FireConfigurationChanged();
        }

        /// <summary>
        /// Each call builds a new AccessControlPropertyPage; RefreshListView and
        /// UpdateCustomCardFormats cast SpecificPage back to this type.
        /// </summary>
        public override Lantedor.Platform.Windows.Controls.Configurations.IConfigurationSubPageView CreateView()
        {
            return new AccessControlPropertyPage();
        }

        /// <summary>
        /// Adding a text that is already present changes nothing and raises no change.
        /// </summary>
        public void AddCredentialRequestPrintReason(string printReason)
        {
            if (!m_credentialRequestReasons.Contains(printReason))
            {
                m_credentialRequestReasons.Add(printReason);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Only marks the given items Deleted; they stay in the list and are removed from storage
        /// by SetCustomCardFormatState at save. An empty list raises no change.
        /// </summary>
        public void DeleteCustomCardFormats(System.Collections.Generic.List<Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem> customCardFormats)
        {
            bool hasDeleted = false;
            foreach (CustomCardFormatItem item in customCardFormats)
            {
                item.CurrentState = CustomCardFormatItem.ItemState.Deleted;
                hasDeleted = true;
            }
            if (hasDeleted)
            {
                // CurrentState is a plain property with no change notification, so the list view's
                // default view is refreshed by hand.
                RefreshListView();
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Replaces the first occurrence of oldValue in place and keeps its position; an absent
        /// oldValue changes nothing. newValue is not compared with the other reasons.
        /// </summary>
        public void EditCredentialRequestPrintReason(string oldValue, string newValue)
        {
            if (m_credentialRequestReasons.Contains(oldValue))
            {
                int index = m_credentialRequestReasons.IndexOf(oldValue);
                if (index > -1)
                {
                    m_credentialRequestReasons[index] = newValue;
                    FireConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// With isAdding the editor opens with no format; editing needs a selected item and passes
        /// in its format. Once the dialog is accepted, the result is checked against the other
        /// items, including those marked Deleted, for a matching name or FormatID. Any match shows
        /// the collected messages and discards the edit.
        /// </summary>
        public void EditCustomCardFormat(Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem selectedItem, bool isAdding)
        {
            Lantedor.Sentinel.Credentials.CardFormatDefinition format = null;
            if (!isAdding)
            {
                if (selectedItem == null)
                {
                    return;
                }
                format = selectedItem.Format;
            }

            using (Lantedor.Epsilon.ModuleAccessControl.Dialogs.CustomCardFormatEditorDlg dialog = new Lantedor.Epsilon.ModuleAccessControl.Dialogs.CustomCardFormatEditorDlg(Workspace, format))
            {
                dialog.Owner = ((Lantedor.Workspace.IWorkspace)Workspace).ActiveMonitor.Window;
                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    format = dialog.EditedCardFormat;
                    System.Text.StringBuilder errors = new System.Text.StringBuilder();
                    foreach (CustomCardFormatItem item in m_customCardFormatItems)
                    {
                        // When editing, the selected item is skipped so that an unchanged name or
                        // ID does not clash with itself; when adding, every item is compared.
                        if (item != selectedItem || isAdding)
                        {
                            if (item.Name == format.Name)
                            {
                                errors.AppendLine(string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(3362), format.Name));
                            }
                            // Both checks can match the same item, which then adds two lines to
                            // the message.
                            if (item.Format.FormatID == format.FormatID)
                            {
                                errors.AppendLine(string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(3386), format.Name));
                            }
                        }
                    }

                    if (errors.Length > 0)
                    {
                        Lantedor.Windows.Controls.EmoMessageBox.Show(errors.ToString(), string.Empty, Lantedor.Sentinel.Resources.TLanguage.GetString(25), Lantedor.Windows.Controls.EmoMessageBoxImage.Error, null);
                        return;
                    }

                    if (isAdding)
                    {
                        // New rows get Id -1. The Id is used only for update and remove, which
                        // apply to Original rows, and the reload after SaveState gives each row
                        // its stored Id.
                        CustomCardFormatItem newItem = new CustomCardFormatItem(format, -1);
                        // CurrentState stays at its default, Original, so SetCustomCardFormatState
                        // adds this row unless it is later marked Deleted.
                        newItem.OriginalState = CustomCardFormatItem.ItemState.New;
                        m_customCardFormatItems.Add(newItem);
                    }
                    else
                    {
                        foreach (CustomCardFormatItem item in m_customCardFormatItems)
                        {
                            if (item == selectedItem)
                            {
                                // Setting Format runs Update again, so the Name and Description
                                // shown in the list follow the edited format. A row that is still
                                // New stays New and will be added, not updated.
                                item.Format = format;
                                item.CurrentState = CustomCardFormatItem.ItemState.Modified;
                                RefreshListView();
                            }
                        }
                    }
                    FireConfigurationChanged();
                }
            }
        }

        /// <summary>
        /// A missing reason (IndexOf returns -1) and the last row do not move. Example: with three
        /// reasons, index 1 moves to 2, and index 2 stays where it is.
        /// </summary>
        public void MoveDownCardRequestReason(string cardRequestReason)
        {
            int index = m_credentialRequestReasons.IndexOf(cardRequestReason);
            if (index >= 0 && index < m_credentialRequestReasons.Count - 1)
            {
                m_credentialRequestReasons.Move(index, index + 1);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// The test index &gt; 0 excludes both the first row and a missing reason (-1).
        /// </summary>
        public void MoveUpCardRequestReason(string cardRequestReason)
        {
            int index = m_credentialRequestReasons.IndexOf(cardRequestReason);
            if (index > 0)
            {
                m_credentialRequestReasons.Move(index, index - 1);
                FireConfigurationChanged();
            }
        }

        /// <summary>
        /// Reloads formats and print reasons, then copies stored settings into the dependency
        /// properties. Those sets fire the change callbacks, which write back only in the Loaded
        /// state.
        /// </summary>
        public override void RefreshData()
        {
            UpdateCustomCardFormats();
            LoadCredentialRequestPrintReasons();
            if (m_boSystemConfig != null)
            {
                // A stored 0 means expiry is off; UpdateCredentialExpiringIn maps that to the two
                // properties.
                UpdateCredentialExpiringIn(m_boSystemConfig.CredentialExpireInXDays);
                ImageMaximumFileSize = m_boSystemConfig.MaxImageFileSizeInKB;
                ForceIncidentToOverrideDoor = m_boSystemConfig.ForceIncidentToOverrideDoor;
            }
        }

        /// <summary>
        /// Removes each given reason that is present, and raises a change even when none was found
        /// or the sequence is empty.
        /// </summary>
        public void RemoveCredentialRequestPrintReason(System.Collections.Generic.IEnumerable<string> printReasons)
        {
            foreach (string printReason in printReasons)
            {
                if (m_credentialRequestReasons.Contains(printReason))
                {
                    m_credentialRequestReasons.Remove(printReason);
                }
            }
            FireConfigurationChanged();
        }

        /// <summary>
        /// Reloads formats when any update is a SystemConfiguration change flagged
        /// CustomCardFormats. The reload clears the list, so pending unsaved format states are
        /// replaced by the stored elements.
        /// </summary>
        protected override void OnProxyEntityInvalidated(object sender, Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            base.OnProxyEntityInvalidated(sender, e);
            if (e.Updates.Any(update => update.EntityType == Lantedor.Synergis.Common.Enumerations.EntityType.SystemConfiguration
                                        && update.IsFlagSet(Lantedor.Synergis.Common.Enumerations.ValidFlags.CustomCardFormats)))
            {
                UpdateCustomCardFormats();
            }
        }

        /// <summary>
        /// Drops local edits by reloading formats and print reasons from the business object after
        /// the base reset, then passes the base result through.
        /// </summary>
        protected override bool ResetState(bool removeFromCache)
        {
            bool result = base.ResetState(removeFromCache);
            UpdateCustomCardFormats();
            LoadCredentialRequestPrintReasons();
            return result;
        }

        /// <summary>
        /// The order matters: format changes and print reasons are handed to the configuration
        /// before the base save, and formats are reloaded afterwards so rows carry stored Ids and
        /// Original states again.
        /// </summary>
        protected override bool SaveState(bool isUnloading)
        {
            SetCustomCardFormatState();
            UpdateCredentialRequestPrintReasons();
            bool result = base.SaveState(isUnloading);
            UpdateCustomCardFormats();
            return result;
        }

        /// <summary>
        /// Clears first, so repeated loads do not pile up entries; reasons are added in the order
        /// the helper returns them.
        /// </summary>
        private void LoadCredentialRequestPrintReasons()
        {
            m_credentialRequestReasons.Clear();
            foreach (string printReason in Lantedor.Directory.Proxy.Helpers.AccessManagerAuditHelper.GetCredentialRequestPrintReasons(m_boSystemConfig).PrintReasons)
            {
                m_credentialRequestReasons.Add(printReason);
            }
        }

        private void RefreshListView()
        {
            // SpecificPage is cast to the AccessControlPropertyPage that CreateView builds, and
            // the view over its list's ItemsSource is refreshed.
            System.Windows.Data.CollectionViewSource.GetDefaultView(((AccessControlPropertyPage)SpecificPage).m_lvCustomCardFormats.ItemsSource).Refresh();
        }

        /// <summary>
        /// Turns each row's pair of states into one storage call. New and not Deleted adds the
        /// element; Original and Deleted removes it by Id; Original and Modified updates it by Id.
        /// New then Deleted does nothing, because that row was never stored. A failed call shows an
        /// error and the loop goes on with the next row.
        /// </summary>
        private void SetCustomCardFormatState()
        {
            foreach (CustomCardFormatItem item in m_customCardFormatItems)
            {
                // Each row's format is serialized as CardFormat XML before its states are checked;
                // the add and update branches use this text.
                System.IO.StringWriter writer = new System.IO.StringWriter();
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Lantedor.Sentinel.Credentials.CardFormat));
                serializer.Serialize(writer, item.Format.ToMutableFormat());

                if (item.OriginalState == CustomCardFormatItem.ItemState.New && item.CurrentState != CustomCardFormatItem.ItemState.Deleted)
                {
                    // Audit failures are logged and do not stop the write that follows.
                    try
                    {
                        Lantedor.Directory.Proxy.Helpers.AccessManagerAuditHelper.AuditCustomCardFormatCreated(Proxy.EntityManager.SystemConfiguration, item.Name);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceError(ex);
                    }

                    if (!m_boSystemConfig.AddSystemConfigElement(Lantedor.Synergis.Common.Config.Enumerations.SystemConfigurationType.CustomCardFormat, writer.ToString()))
                    {
                        string itemText = string.Format("{0} {1}", Lantedor.Sentinel.Resources.TLanguage.GetString(3385), item.Name);
                        Lantedor.Windows.Controls.EmoMessageBox.Show(string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(1505), itemText), string.Empty, Lantedor.Sentinel.Resources.TLanguage.GetString(25), Lantedor.Windows.Controls.EmoMessageBoxImage.Error, null);
                    }
                    else
                    {
                        // A successful add makes the row Original; a failed add leaves it New.
                        item.OriginalState = CustomCardFormatItem.ItemState.Original;
                    }
                }
                else if (item.OriginalState == CustomCardFormatItem.ItemState.Original)
                {
                    if (item.CurrentState == CustomCardFormatItem.ItemState.Deleted)
                    {
                        try
                        {
                            Lantedor.Directory.Proxy.Helpers.AccessManagerAuditHelper.AuditCustomCardFormatDeleted(Proxy.EntityManager.SystemConfiguration, item.Name);
                        }
                        catch (Exception ex)
                        {
                            Logger.TraceError(ex);
                        }

                        // Removal goes by the stored Id, with Guid.Empty as the third argument.
                        if (!m_boSystemConfig.RemoveSystemConfigElement(Lantedor.Synergis.Common.Config.Enumerations.SystemConfigurationType.CustomCardFormat, item.Id, Guid.Empty))
                        {
                            string itemText = string.Format("{0} {1}", Lantedor.Sentinel.Resources.TLanguage.GetString(3385), item.Name);
                            Lantedor.Windows.Controls.EmoMessageBox.Show(string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(867), itemText), string.Empty, Lantedor.Sentinel.Resources.TLanguage.GetString(25), Lantedor.Windows.Controls.EmoMessageBoxImage.Error, null);
                        }
                    }
                    else if (item.CurrentState == CustomCardFormatItem.ItemState.Modified)
                    {
                        try
                        {
                            Lantedor.Directory.Proxy.Helpers.AccessManagerAuditHelper.AuditCustomCardFormatUpdated(Proxy.EntityManager.SystemConfiguration, item.Name);
                        }
                        catch (Exception ex)
                        {
                            Logger.TraceError(ex);
                        }

                        // Rewrites the element with this Id using the XML just serialized.
                        if (!m_boSystemConfig.UpdateSystemConfigElement(Lantedor.Synergis.Common.Config.Enumerations.SystemConfigurationType.CustomCardFormat, item.Id, writer.ToString()))
                        {
                            string itemText = string.Format("{0} {1}", Lantedor.Sentinel.Resources.TLanguage.GetString(3385), item.Name);
                            Lantedor.Windows.Controls.EmoMessageBox.Show(string.Format(Lantedor.Sentinel.Resources.TLanguage.GetString(1505), itemText), string.Empty, Lantedor.Sentinel.Resources.TLanguage.GetString(25), Lantedor.Windows.Controls.EmoMessageBoxImage.Error, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a stored day count to the two properties: 0 turns expiry off and leaves
        /// CredentialExpiringIn as it was, while any other value turns it on and copies the count.
        /// The label is updated in both cases.
        /// </summary>
        private void UpdateCredentialExpiringIn(int expiringIn)
        {
            if (expiringIn == 0)
            {
                UseCredentialExpiring = false;
            }
            else
            {
                UseCredentialExpiring = true;
                CredentialExpiringIn = expiringIn;
            }
            UpdateDayLabel();
        }

        /// <summary>
        /// Builds a new CredentialRequestXml holding each working reason in list order and hands it
        /// to the helper in one call.
        /// </summary>
        private void UpdateCredentialRequestPrintReasons()
        {
            Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig.CredentialRequestXml credentialRequest = new Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig.CredentialRequestXml();
            foreach (string printReason in m_credentialRequestReasons)
            {
                credentialRequest.PrintReasons.Add(printReason);
            }
            Lantedor.Directory.Proxy.Helpers.AccessManagerAuditHelper.SetCredentialRequestPrintReasons(Proxy.EntityManager.SystemConfiguration, credentialRequest);
        }

        /// <summary>
        /// Rebuilds the working list from the stored CustomCardFormat elements; each is
        /// deserialized into a CardFormatDefinition and tagged with its element Id, and both states
        /// start at Original. With no business object nothing is done and the list stays as it was.
        /// </summary>
        private void UpdateCustomCardFormats()
        {
            if (m_boSystemConfig != null)
            {
                m_customCardFormatItems.Clear();
                foreach (Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.SystemConfigData data in m_boSystemConfig.GetSystemConfigElements(Lantedor.Synergis.Common.Config.Enumerations.SystemConfigurationType.CustomCardFormat))
                {
                    CustomCardFormatItem item = new CustomCardFormatItem(new Lantedor.Sentinel.Credentials.CardFormatDefinition(Lantedor.Sentinel.Credentials.CardFormat.Deserialize(data.Data)), data.Id);
                    if (!m_customCardFormatItems.Contains(item))
                    {
                        m_customCardFormatItems.Add(item);
                    }
                }
                AccessControlPropertyPage page = (AccessControlPropertyPage)SpecificPage;
                // Rebinding the list view and clearing its selection means no row from before the
                // Clear stays selected.
                page.m_lvCustomCardFormats.ItemsSource = m_customCardFormatItems;
                page.m_lvCustomCardFormats.SelectedItem = null;
            }
        }

        /// <summary>
        /// Counts above 1 use resource 775, and 0 or 1 use resource 38. Example: 5 gives 775, while
        /// 1 gives 38.
        /// </summary>
        private void UpdateDayLabel()
        {
            if (CredentialExpiringIn > 1)
            {
                CredentialExpiringInLabel = Lantedor.Sentinel.Resources.TLanguage.GetString(775);
                return;
            }
            CredentialExpiringInLabel = Lantedor.Sentinel.Resources.TLanguage.GetString(38);
        }

        /// <summary>
        /// Row of the card-format list. Name and Description are dependency properties so the view
        /// can bind to them, and Update copies them from Format whenever Format is set.
        /// </summary>
        public sealed class CustomCardFormatItem : System.Windows.DependencyObject
        {
            public static readonly System.Windows.DependencyProperty DescriptionProperty = System.Windows.DependencyProperty.Register("Description", typeof(string), typeof(CustomCardFormatItem), new System.Windows.PropertyMetadata(string.Empty));
            public static readonly System.Windows.DependencyProperty NameProperty = System.Windows.DependencyProperty.Register("Name", typeof(string), typeof(CustomCardFormatItem), new System.Windows.PropertyMetadata(string.Empty));

            /// <summary>
            /// Backing field for Format; assign it through the property so Name and Description
            /// stay in step.
            /// </summary>
            private Lantedor.Sentinel.Credentials.CardFormatDefinition m_format;

            /// <summary>
            /// Pending action for this row; it is a plain property, so views do not see its changes
            /// until they are refreshed.
            /// </summary>
            public Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem.ItemState CurrentState { get; set; }

            public string Description
            {
                get { return (string)GetValue(DescriptionProperty); }
                set { SetValue(DescriptionProperty, value); }
            }

            public Lantedor.Sentinel.Credentials.CardFormatDefinition Format
            {
                get { return m_format; }
                set
                {
                    m_format = value;
                    Update();
                }
            }

            /// <summary>
            /// Stored element Id used for update and remove; -1 for rows added but not yet saved.
            /// </summary>
            public int Id { get; set; }

            public string Name
            {
                get { return (string)GetValue(NameProperty); }
                set { SetValue(NameProperty, value); }
            }

            /// <summary>
            /// Tells whether the row came from storage (Original) or was added locally (New).
            /// </summary>
            public Lantedor.Epsilon.ModuleAccessControl.Configurations.AccessControlPropertyPagePresenter.CustomCardFormatItem.ItemState OriginalState { get; set; }

            /// <summary>
            /// format must not be null, because Update reads its Name and Description.
            /// </summary>
            public CustomCardFormatItem(Lantedor.Sentinel.Credentials.CardFormatDefinition format, int id)
            {
                Format = format;
                Id = id;
                Update();
            }

            /// <summary>
            /// Copies Name and Description from Format; a null Format raises
            /// NullReferenceException.
            /// </summary>
            public void Update()
            {
                Name = Format.Name;
                Description = Format.Description;
            }

            /// <summary>
            /// Both state properties start as Original, since it is the zero value.
            /// </summary>
            public enum ItemState : int
            {
                Original = 0,
                New = 1,
                Modified = 2,
                Deleted = 3,
            }
        }
    }
}
