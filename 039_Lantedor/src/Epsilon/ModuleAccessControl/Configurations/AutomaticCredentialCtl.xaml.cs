#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Sentinel.Credentials;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

#endregion Using Directives

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Automatic Credential Control
    /// </summary>
    public partial class AutomaticCredentialCtl
    {

        #region Events

        /// <summary>
        /// Credentials selection changed
        /// </summary>
        public event EventHandler StateChanged;

        #endregion

        #region Dependency properties

        /// <summary>
        /// Is multiple selection enabled property
        /// </summary>
        public static readonly DependencyProperty AllowMultipleSelectionProperty =
               DependencyProperty.Register("AllowMultipleSelection", typeof(bool), typeof(AutomaticCredentialCtl), new PropertyMetadata(true, OnPropertyAllowMultipleSelectionChanged));

        /// <summary>
        /// Card Reader Entry Property
        /// </summary>
        public static readonly DependencyProperty CardReaderEntryProperty =
             DependencyProperty.Register("CardReaderEntry", typeof(ICredentialEntryControl), typeof(AutomaticCredentialCtl), new PropertyMetadata(OnPropertyCardReaderEntryChanged));

        #endregion

        #region Instance data
        /// <summary>
        /// Holds the items shown in the list view; every item here has a matching key in
        /// m_htCredentials, so both collections must always be added to together.
        /// </summary>
        private readonly ObservableCollection<CredentialItem> m_credentials = new ObservableCollection<CredentialItem>();
        /// <summary>
        /// Used only as a set of keys (values are always null) to stop the same credential being
        /// listed twice; nothing ever removes a key, so a credential that was listed once is never
        /// listed again for this control.
        /// </summary>
        private readonly Hashtable m_htCredentials = new Hashtable();

        #endregion

        #region Constructors

        /// <summary>
        /// Automatic Credential constructor
        /// </summary>
        public AutomaticCredentialCtl()
        {
            // The list view must exist before the selection mode is applied, so
            // InitializeComponent has to run first.
            InitializeComponent();
            // The dependency property callback only fires on a change, so the default value of
            // true would never reach the list view without this explicit call.
            this.UpdateSelectionMode();
        }


        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether multiple selection is enabled.
        /// </summary>        
        public bool AllowMultipleSelection
        {
            get { return (bool)this.GetValue(AllowMultipleSelectionProperty); }
            set { this.SetValue(AllowMultipleSelectionProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit le Card Reader Entry
        /// </summary>
        public ICredentialEntryControl CardReaderEntry
        {
            get { return (ICredentialEntryControl)this.GetValue(CardReaderEntryProperty); }
            set { this.SetValue(CardReaderEntryProperty, value); }
        }

        /// <summary>
        /// Gets the credentials
        /// </summary>
        public ReadOnlyObservableCollection<CredentialItem> Credentials
        {
            // Returns a new read-only wrapper on every call; callers watching for changes should
            // keep one instance rather than read the property each time.
            get { return new ReadOnlyObservableCollection<CredentialItem>(m_credentials); }
        }

        /// <summary>
        /// Gets a value indicating if the state is valid.
        /// </summary>
        public bool IsStateValid
        {
            // The state is valid as soon as at least one credential is selected, whatever the
            // selection mode.
            get { return this.m_lvCredentials.SelectedItems.Count > 0; }
        }

        /// <summary>
        /// Gets the selected credentials tag info item
        /// </summary>
        public Collection<CredentialTagInfo> SelectedItems
        {
            get
            {
                Collection<CredentialTagInfo> selectedItemList = new Collection<CredentialTagInfo>();
                // Items come out in the list view's selection order, not the order they were
                // added.
                foreach (CredentialItem existingCredential in this.m_lvCredentials.SelectedItems)
                    selectedItemList.Add(existingCredential.Tag);
                return selectedItemList;
            }
        }

        # endregion Public Properties

        #region Private Properties

        private IDatastoreProxy Proxy { set; get; }
        private IWorkspace Workspace { set; get; }

        #endregion Private Properties
        # region Public Methods

        #region Dispose

        /// <summary>
        /// Performs additional custom processes when releasing or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">A Boolean value that indicates whether
        /// this method is being called due to a call to Dispose.</param>
        public void Dispose(bool disposing)
        {
            // This assumes the reader entry control implements IDisposable; the cast throws if it
            // does not. Setting the property to null afterwards runs the change callback, which
            // unhooks OnCredentialRetrieved from the disposed control.
            if (disposing && this.CardReaderEntry != null)
            {
                ((IDisposable)this.CardReaderEntry).Dispose();
                this.CardReaderEntry = null;
            }
        }

        #endregion

        #endregion Public Methods

        #region Private Methods

        #region Dependency property changed methods

        /// <summary>
        /// Respond to AllowMultipleSelection property changed event.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyAllowMultipleSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutomaticCredentialCtl activeCtl = d as AutomaticCredentialCtl;

            if (activeCtl != null)
                activeCtl.UpdateSelectionMode();
        }

        /// <summary>
        /// Respond to ReaderTypes property changed event.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnPropertyCardReaderEntryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AutomaticCredentialCtl activeCtl = d as AutomaticCredentialCtl;
            if (activeCtl != null)
            {
                // The old control is unhooked before the new one is hooked, so swapping controls
                // never leaves this handler attached to both, and setting the same instance twice
                // does not subscribe it twice.
                activeCtl.UnsubscribeCredentialRetrieved(e.OldValue as ICredentialEntryControl);
                activeCtl.SubscribeCredentialRetrieved(e.NewValue as ICredentialEntryControl);
            }
        }

        #endregion

        /// <summary>
        /// Event handler called when a credential is retrieved.
        /// </summary>
        /// <param name="sender">Reader card</param>
        /// <param name="e">Reader entry event arguments</param>
        private void OnCredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            CredentialEntry cardEntry = e.CredentialEntry;
            // An entry that is not new refers to a stored credential entity, and its raw data may
            // decode to several card formats; a new entry carries a credential that came straight
            // from the reader.
            if (!cardEntry.IsNew)
            {
                // In this case, the credential specified was added. It's not dynamically coming from the reader
                IBOCredential credential = this.Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(cardEntry.Entity);
                // BuildCredentialTagInfo fetches the entity a second time through this.Proxy, by
                // its guid, and yields null only if that second lookup fails.
                if (credential != null)
                    foreach (CredentialTagInfo credTag in this.BuildCredentialTagInfo(credential.EntityGuid, DateTime.Now))
                        this.AddCredentialItemToList(credTag);
            }
            else
            {
                // This case corresponds to the card reader sending a card to an edit box
                CredentialTagInfo aCredTag = new CredentialTagInfo(cardEntry.Credential, DateTime.Now.ToLocalTime())
                {
                    TextualCredentialCode = TCredentialUtils.GetCredentialCodeName(cardEntry.Credential, CardFormatProvider.Instance),
                    TextualCredentialType = TCredentialUtils.GetCredentialFormatName(cardEntry.Credential, CardFormatProvider.Instance)
                    
                };

                this.AddCredentialItemToList(aCredTag);
            }
        }

        /// <summary>
        /// Credentials selection changed
        /// </summary>
        private void OnCredentialsSelectionChanged(object sender, EventArgs e)
        {
            // Listeners are told only that the selection changed; they read SelectedItems or
            // IsStateValid to get the new state.
            if (this.StateChanged != null)
                this.StateChanged.Invoke(this, new EventArgs());
        }
        
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            // The workspace is stored first because InitializeCardReaderEntry and InitializeUser
            // both read it, or read the proxy taken from it.
            this.Workspace = workspace;
            if (workspace != null)
                this.Proxy = workspace.Proxy;
            // Setting CardReaderEntry here also subscribes to its CredentialRetrieved event
            // through the property change callback.
            this.InitializeCardReaderEntry();
            this.InitializeUser();
        }

        /// <summary>
        /// Clears the memory
        /// </summary>
        public void Uninitialize()
        {
            // Unlike Dispose(bool), this sets CardReaderEntry to null even when it is already
            // null, and that also unhooks the event handler.
            if (this.CardReaderEntry != null)
                ((IDisposable)this.CardReaderEntry).Dispose();
            this.CardReaderEntry = null;
        }

        /// <summary>
        /// Add a credential item to the list
        /// </summary>
        /// <param name="tagInfo">Tag inf of the credential to add</param>
        private void AddCredentialItemToList(CredentialTagInfo tagInfo)
        {
            // The key joins code, unique id and type with no separator, so one credential decoded
            // under two formats gives two entries, while a repeat read of the same card in the
            // same format is dropped.
            String keyString = tagInfo.TextualCredentialCode + tagInfo.UniqueID + tagInfo.TextualCredentialType;
            if (!this.m_htCredentials.ContainsKey(keyString))
            {
                // The "g" format shows a short date plus a short time, so the displayed read time
                // is only accurate to the minute.
                CredentialItem newCred = new CredentialItem(tagInfo.TextualCredentialType, tagInfo.EventTimestamp.ToString("g"), tagInfo.TextualCredentialCode, tagInfo);
                this.m_credentials.Add(newCred);
                this.m_htCredentials.Add(keyString, null);
            }
        }

        /// <summary>
        /// Builds credential tag info from a card
        /// </summary>
        /// <param name="guid">Credential guid</param>
        /// <param name="timestamp">Reading time</param>
        /// <returns>Credential tag info</returns>
        private IEnumerable<CredentialTagInfo> BuildCredentialTagInfo(Guid guid, DateTime timestamp)
        {
            // This returns null rather than an empty sequence when the entity is not found.
            IBOCredential credential = this.Proxy.EntityManager.GetEntity<IBOCredential>(guid);
            return credential != null ? this.BuildCredentialTagInfo(credential.XmlData, credential, timestamp) : null;
        }

        /// <summary>
        /// Builds credential tag info from a card
        /// </summary>
        /// <param name="xmlData">Xml data</param>
        /// <param name="timestamp">Reading time</param>
        /// <param name="credential"></param>
        /// <returns>Credential tag info</returns>
        private IEnumerable<CredentialTagInfo> BuildCredentialTagInfo(String xmlData, IBOCredential credential, DateTime timestamp)
        {
            List<CredentialTagInfo> credTag = new List<CredentialTagInfo>();
            // Passing Unknown leaves the credential type to be worked out from the XML; an
            // undecoded Wiegand result is expanded below.
            ICredential iCredentialBuilt = TCredentialUtils.BuildFromXml(xmlData, CredentialType.Unknown);

            if (iCredentialBuilt != null)
            {
                // A credential that decodes directly gives exactly one entry.
                if (iCredentialBuilt.CredentialType != CredentialType.UndecodedWiegand)
                {
                    CredentialTagInfo credentialTagInfo = new CredentialTagInfo(iCredentialBuilt, timestamp)
                    {
                        Entity = credential,
                        TextualCredentialCode = TCredentialUtils.GetCredentialCodeName(iCredentialBuilt, CardFormatProvider.Instance),
                        TextualCredentialType = TCredentialUtils.GetCredentialFormatName(iCredentialBuilt, CardFormatProvider.Instance)
                    };
                    credTag.Add(credentialTagInfo);
                }
                else
                {
                    // FormatType we got of the card wasn't recognized
                    TUndecodedWiegand wiegandIt = iCredentialBuilt as TUndecodedWiegand;
                    if (wiegandIt != null)
                    {
                        // Look if it matches one or more standard formats
                        var cardFormatsDefinitions = CardFormatProvider.Instance.FindCardFormat(wiegandIt.BitField);

                        // Create a Wiegand credential for each available format
                        foreach (CardFormatDefinition cardFormatDefinition in cardFormatsDefinitions)
                        {
                            // A fresh credential is built for each format so every candidate has
                            // its own FormatType while sharing the same bit field.
                            TUndecodedWiegand wiegandCredential = new TUndecodedWiegand
                            {
                                BitField = wiegandIt.BitField,
                                FormatType = cardFormatDefinition.FormatID
                            };
                            CredentialTagInfo credentialTagInfo = new CredentialTagInfo(wiegandCredential, timestamp)
                            {
                                Entity = credential,
                                TextualCredentialCode = TCredentialUtils.GetCredentialCodeName(wiegandCredential, CardFormatProvider.Instance),
                                TextualCredentialType = TCredentialUtils.GetCredentialFormatName(wiegandCredential, CardFormatProvider.Instance)
                            };
                            credTag.Add(credentialTagInfo);
                        }
                        // The Wiegand format is not recognized, send the raw data
                        if (cardFormatsDefinitions.Count == 0)
                        {
                            CredentialTagInfo credentialTagInfo = new CredentialTagInfo(wiegandIt, timestamp)
                            {
                                Entity = credential,
                                TextualCredentialCode = TCredentialUtils.GetCredentialCodeName(wiegandIt, CardFormatProvider.Instance),
                                TextualCredentialType = TCredentialUtils.GetCredentialFormatName(wiegandIt, CardFormatProvider.Instance)
                            };
                            credTag.Add(credentialTagInfo);
                        }
                    }
                }
            }
            // This may return an empty list, for example when the XML does not build a credential.
            return credTag;
        }

        /// <summary>
        /// Initialize the card reader entry
        /// </summary>
        private void InitializeCardReaderEntry()
        {
            if (this.Workspace == null)
                return;
            // The service is looked up through a different IWorkspace type, so the workspace
            // passed to Initialize must also implement that type or this cast throws.
            var credentialManagementService = ((Lantedor.Workspace.IWorkspace)this.Workspace).Services.Get<ICredentialManagementService>();
            if (credentialManagementService != null)
                this.CardReaderEntry = credentialManagementService.GetDefaultCardReaderEntryControl();            
        }

        /// <summary>
        /// Initializes the user
        /// </summary>
        [SuppressMessage("Microsoft.MaintainabilityRules", "CC0003:IfStatementMustNotContainTOODeepNestingOfControlStatement", Justification = "Original")]
        private void InitializeUser()
        {
            if (this.Proxy == null)
                return;
            IBOUser currentUser = this.Proxy.EntityManager.CurrentUser;
            // Users without the advanced credential privilege do not see the bit field. If no
            // current user is found, the column is left in place.
            if (currentUser != null && !PrivilegeHelper.IsGranted(this.Proxy, currentUser, Privilege.ViewAdvancedCredentialInformation))
            {
                // Column index 2 is assumed to be the bit field column, so the column order in the
                // XAML must keep it at that position.
                GridView gridView = this.m_lvCredentials.View as GridView;
                if (gridView != null)
                    // Remove bit field column
                    gridView.Columns.RemoveAt(2);
            }
        }

        /// <summary>
        /// Subscribe to Card Reader events
        /// </summary>
        /// <param name="instance">Card reader instance</param>
        private void SubscribeCredentialRetrieved(ICredentialEntryControl instance)
        {
            if (instance != null)
                instance.CredentialRetrieved += this.OnCredentialRetrieved;
        }

        /// <summary>
        /// Unsubscribe to Card Reader events
        /// </summary>
        /// <param name="instance">Card reader instance</param>
        private void UnsubscribeCredentialRetrieved(ICredentialEntryControl instance)
        {
            if (instance != null)
                instance.CredentialRetrieved -= this.OnCredentialRetrieved;
        }

        /// <summary>
        /// Updates the list view selection mode according the multi-select settings.
        /// </summary>
        private void UpdateSelectionMode()
        {
            // Switching to single selection does not clear an existing multi-item selection by
            // itself; the list view decides what stays selected.
            if (AllowMultipleSelection)
                this.m_lvCredentials.SelectionMode = SelectionMode.Extended;
            else
                this.m_lvCredentials.SelectionMode = SelectionMode.Single;
        }

        #endregion

        #region Nested types

        // *******************************************************************
        // CredentialItem
        //
        // Description: This class is for a credential displayed in the 
        // credential list. Contains both displayed information and 
        // information  about the credential.
        // *******************************************************************

        /// <summary>
        /// Credential item information
        /// </summary>
        public sealed class CredentialItem : DependencyObject
        {
            #region Public data
            /// <summary>
            /// Credential property
            /// </summary>
            public static readonly DependencyProperty CodeProperty =
                        DependencyProperty.Register("Code", typeof(String), typeof(CredentialItem));

            /// <summary>
            /// Timestamp property
            /// </summary>
            public static readonly DependencyProperty TimestampProperty =
                         DependencyProperty.Register("Timestamp", typeof(String), typeof(CredentialItem));

            /// <summary>
            /// Type property
            /// </summary>
            public static readonly DependencyProperty TypeProperty =
                        DependencyProperty.Register("Type", typeof(String), typeof(CredentialItem));
            #endregion 

            #region Constructors

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="type">Credential type</param>
            /// <param name="timestamp">Timestamp</param>
            /// <param name="code">Credential code</param>
            /// <param name="tag">Tag information</param>
            public CredentialItem(String type, String timestamp, String code, CredentialTagInfo tag)
            {
                this.Type = type;
                this.Timestamp = timestamp;
                this.Code = code;
                this.Tag = tag;
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets or sets the credential code of the credential item.
            /// </summary>
            public String Code
            {
                get { return (String)this.GetValue(CodeProperty); }
                set { this.SetValue(CodeProperty, value); }
            }

            /// <summary>
            /// Gets or sets the tag of this credential.
            /// </summary>
            public CredentialTagInfo Tag
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the timestamp of this credential.
            /// </summary>
            public String Timestamp
            {
                get { return (String)this.GetValue(TimestampProperty); }
                set { this.SetValue(TimestampProperty, value); }
            }

            /// <summary>
            /// Gets or sets the credential type of the credential item.
            /// </summary>
            public String Type
            {
                get { return (String)this.GetValue(TypeProperty); }
                set { this.SetValue(TypeProperty, value); }
            }
            #endregion Public Properties
        }



        /// <summary>
        /// Latest credential item
        /// </summary>
        public sealed class CredentialTagInfo
        {
            #region Private Data

            /// <summary>
            /// Credential entity
            /// </summary>
            private IBOCredential m_boCredential;

            /// <summary>
            /// Card read event timestamp
            /// </summary>
            private DateTime m_dtEventTimestamp;

            /// <summary>
            /// Credential
            /// </summary>
            private readonly ICredential m_iCredential;

            /// <summary>
            /// Entity name
            /// </summary>
            private String m_strEntityName;

            /// <summary>
            /// Xml data
            /// </summary>
            private readonly String m_strXmlData;

            #endregion

            #region Constructor

            /// <summary>
            /// Default constructor
            /// </summary>
            public CredentialTagInfo()
            {
            }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="iCredential">ICredential instance</param>
            /// <param name="dtEventTimestamp">The date of the event</param>
            public CredentialTagInfo(ICredential iCredential, DateTime dtEventTimestamp)
            {
                // The XML is captured when the object is built, so it reflects the credential as
                // it was at that moment.
                this.m_iCredential = iCredential;
                this.m_dtEventTimestamp = dtEventTimestamp;
                this.m_strXmlData = TCredentialUtils.GetXml(iCredential);
            }

            #endregion

            #region Public Properties

            /// <summary>
            /// Gets the credential
            /// </summary>
            public ICredential Credential
            {
                get
                {
                    return this.m_iCredential;
                }
            }

            /// <summary>
            /// Gets the credential type
            /// </summary>
            public CredentialType CredentialType
            {
                get
                {
                    // This throws if the parameterless constructor was used, because the
                    // credential is never set in that case; UniqueID behaves the same way.
                    return this.m_iCredential.CredentialType;
                }
            }

            /// <summary>
            /// Gets or sets the credential entity
            /// </summary>
            public IBOCredential Entity
            {
                get
                {
                    return this.m_boCredential;
                }
                set
                {
                    this.m_boCredential = value;
                }
            }

            /// <summary>
            /// Gets or sets the name of the entity
            /// </summary>
            public String EntityName
            {
                set
                {
                    this.m_strEntityName = value;
                }
                get
                {
                    return this.m_strEntityName;
                }
            }

            /// <summary>
            /// Gets the card read event timestamp
            /// </summary>
            public DateTime EventTimestamp
            {
                get
                {
                    return this.m_dtEventTimestamp;
                }
            }

            /// <summary>
            /// Gets a value indicating whether the credential already exists
            /// </summary>
            public Boolean Existing
            {
                get
                {
                    // A credential counts as existing only when an entity has been attached;
                    // credentials coming straight from the reader have none.
                    return this.m_boCredential != null;
                }
            }

            /// <summary>
            /// Gets or sets the credential code
            /// </summary>
            public String TextualCredentialCode { get; set; }

            /// <summary>
            /// Gets or sets the credential type
            /// </summary>
            public String TextualCredentialType { get; set; }

            /// <summary>
            /// Gets the credential unique id
            /// </summary>
            public String UniqueID
            {
                get
                {
                    return this.m_iCredential.UniqueID;
                }
            }

            /// <summary>
            /// Gets the xml data
            /// </summary>
            public String XmlData
            {
                get
                {
                    return this.m_strXmlData;
                }
            }

            #endregion

            # region Public Methods

            /// <summary>
            /// Sets the entity name
            /// </summary>
            /// <param name="nTotalCredentialCount">Total count</param>
            /// <param name="nCurrentIndex">Current index</param>
            /// <param name="sCredentialPrefix">Credential prefix</param>
            public void SetEntityName(Int32 nTotalCredentialCount, Int32 nCurrentIndex, String sCredentialPrefix)
            {
                StringBuilder sb = new StringBuilder();
                // A null prefix falls back to the read time; a prefix made only of spaces trims to
                // empty and falls back to the same value just below.
                String sPrefix = (sCredentialPrefix ?? this.m_dtEventTimestamp.ToString("g")).Trim();
                if (sPrefix.Length == 0)    // Empty prefix, we generate one
                    sPrefix = this.m_dtEventTimestamp.ToString("g");
                sb.Append(sPrefix);
                // A number suffix is added only when there is more than one credential, so a
                // single credential gets the bare prefix.
                if (nTotalCredentialCount > 1)
                {
                    sb.Append(" - ");
                    // The index is zero-padded to the digit count of the total. For example, a
                    // total of 12 gives Log10 = 1.07, truncated to 1, so the format is {0:d2} and
                    // index 3 prints as "03".
                    Int32 nDigits = (Int32)Math.Log10(nTotalCredentialCount);
                    String fmt = "{0:d" + (nDigits + 1) + "}";
                    sb.AppendFormat(fmt, nCurrentIndex);
                }
                this.m_strEntityName = sb.ToString();
            }

            #endregion
        }

        #endregion

        /// <summary>Releases the card reader entry control (039's credential configuration control disposes it so).</summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
