/*
 * Gathers credentials read by continuous card-entry controls into an observable list, names them
 * from a numbered template, and creates them in the datastore in one batch. Each control's
 * CredentialRetrieved event leads to a handler that loads or names the entry, rejects duplicates
 * by UniqueId and caps the batch at MaxCredentialAdded. m_credentialEntries and m_hsCredentials
 * are kept in step, and every change to the list refreshes the count text. Initialize must run
 * first, because it sets the workspace and the shared CredentialTemplate. CreateCredentials writes
 * each enrollable entry onto that template and commits once. On failure it flags the failing entry
 * and rolls back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.TypedFields.TypedFieldItems;
using Lantedor.Sentinel.Common.XmlBusinessObjects.CustomField;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.AccessControl.Windows.Controls.Credentials;
using Lantedor.AccessControl.Windows.Controls.Credentials.CardIdentifier;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment
{
    /// <summary>
    /// Class of the CredentialEnrollmentPresenter.
    /// </summary>
    public class CredentialEnrollmentPresenter : DependencyObject
    {        
        /// <summary>
        /// With the default template, names read as the localized word followed by " #01", " #02"
        /// and so on. Changing the value renames every enrollable entry through the callback.
        /// </summary>
        public static readonly DependencyProperty CredentialPrefixProperty =
            DependencyProperty.Register("CredentialPrefix", typeof(string), typeof(CredentialEnrollmentPresenter),
                                        new PropertyMetadata(TLanguage.GetString("Credential") + " #" + "{##:1}", OnPropertyCredentialPrefixChanged));

        public static readonly DependencyProperty EnrolledCountDisplayProperty =
            DependencyProperty.Register("EnrolledCountDisplay", typeof (string), typeof (CredentialEnrollmentPresenter));

        public static readonly DependencyProperty CredentialTemplateProperty =
            DependencyProperty.Register("CredentialTemplate", typeof(CredentialModel), typeof(CredentialEnrollmentPresenter));

        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register("HasError", typeof(bool), typeof(CredentialEnrollmentPresenter));

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(CredentialEnrollmentPresenter));

        /// <summary>
        /// Entries shown to the user; its CollectionChanged handler keeps EnrolledCountDisplay
        /// current.
        /// </summary>
        private readonly ObservableCollection<CredentialEntryItem> m_credentialEntries = new ObservableCollection<CredentialEntryItem>();
        /// <summary>
        /// UniqueIds of the entries in m_credentialEntries, used to detect duplicates without
        /// scanning the list; each add and remove in this class touches both collections.
        /// </summary>
        private readonly HashSet<string> m_hsCredentials = new HashSet<string>();

        /// <summary>
        /// Upper bound on entries in one batch, also passed to each entry control as its batch
        /// maximum.
        /// </summary>
        public const int MaxCredentialAdded = 5000;

        public IWorkspace Workspace { get; private set; }

        /// <summary>
        /// Credential name template
        /// </summary>
        public string CredentialPrefix
        {
            get { return (string)GetValue(CredentialPrefixProperty); }
            set { SetValue(CredentialPrefixProperty, value); }
        }

        public string EnrolledCountDisplay
        {
            get { return (string)GetValue(EnrolledCountDisplayProperty); }
            set { SetValue(EnrolledCountDisplayProperty, value); }
        }

        /// <summary>
        /// The credential template containing the custom field values and the expiration settings
        /// </summary>
        public CredentialModel CredentialTemplate
        {
            get { return (CredentialModel)GetValue(CredentialTemplateProperty); }
            set { this.SetValue(CredentialTemplateProperty, value); }
        }

        /// <summary>
        /// The credentials list containing all the credentials recorded by the card reader.
        /// </summary>
        public ObservableCollection<CredentialEntryItem> CredentialEntries
        {
            get { return m_credentialEntries; }
        }

        public bool CanCreateCredentials
        {
            // Needs Initialize to have run, since CredentialTemplate is null until then; true only
            // when at least one entry is enrollable and the template is valid.
            get { return GetCanEnrollCredentials().Count > 0 && CredentialTemplate.IsValid; }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        public event EventHandler<EventArgs> MaximumCredentialBatchReached;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialEnrollmentPresenter"/> class.
        /// </summary>
        public CredentialEnrollmentPresenter()
        {
            m_credentialEntries.CollectionChanged += OnCredentialEntries_CollectionChanged;

            // Sets the count text at construction so it shows zero enrolled and zero records
            // before any read.
            UpdateCountDisplay();
        }

        /// <summary>
        /// Initialize the credential enrollmentPresenter
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            Guard.ArgumentNotNull(workspace, "Workspace");
            Guard.ArgumentNotNull(workspace.Proxy, "Proxy");

            Workspace = workspace;

            // One shared model serves as the template for every credential built in
            // CreateCredentials; the name set here is overwritten for each entry.
            CredentialTemplate = new CredentialModel(Workspace);
            CredentialTemplate.Initialize(Guid.Empty);
            CredentialTemplate.Name = "Unnamed";            
        }

        /// <summary>
        /// Creation of the list of valid credentials. 
        /// </summary>
        public bool CreateCredentials(out Lantedor.Synergis.Common.SystemError error)
        { 
            // Stays false, with error left null, when no credential management service is
            // registered.
            bool bResult = false;
            error = null;

            List<Guid> createdGuids = new List<Guid>();

            // Create access control credentials
            ICredentialManagementService credentialManagerService = this.Workspace.Services.Get<ICredentialManagementService>();
            if (credentialManagerService != null)
            {
                foreach (CredentialEntryItem entryItem in GetCanEnrollCredentials())
                {
                    // The template is changed for each entry, so ToEntity is called before moving
                    // on; each call yields a separate entity built from the template's current
                    // values.
                    CredentialTemplate.Name = entryItem.Name;
                    CredentialTemplate.CredentialIdentifier = new CredentialIdentifierModel(new CredentialEntry(entryItem.Credential));

                    IBOCredential credential = CredentialTemplate.ToEntity(true);

                    if (credential != null)
                    {
                        AssignCustomFields(credential);
                        createdGuids.Add(credential.EntityGuid);
                    }
                }
                // All entities built above are committed by a single UpdateDS call, so one failure
                // leaves the whole batch uncommitted.
                bResult = Workspace.Proxy.EntityManager.UpdateDS(out error);

                if (bResult == false)
                {
                    // Remove the errored credential from the list
                    IBOCredential credential = this.Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(error.Guid);
                    if (credential != null && m_hsCredentials.Contains(credential.UniqueID))
                    {
                        CredentialEntryItem credentialEntryItem = m_credentialEntries.First(credentialEntry => credentialEntry.UniqueId == credential.UniqueID);

                        if (credentialEntryItem != null)
                        {
                            credentialEntryItem.CanEnroll = false;
                            credentialEntryItem.ErrorDescription = TLanguage.GetString(error.ResourceId);
                        }
                    }

                    // Discards the pending entities created in the loop before a later attempt
                    // builds them again.
                    Workspace.Proxy.EntityManager.Rollback();
                }
                else
                {
                    // On success both collections are cleared together, which also refreshes the
                    // count text.
                    m_credentialEntries.Clear();
                    m_hsCredentials.Clear();
                }
            }
            return bResult;
        }

        public List<ICredentialEntryControl> GetBatchEntryControls()
        {
            List<ICredentialEntryControl> controls = new List<ICredentialEntryControl>();

            ICredentialManagementService credentialService = this.Workspace.Services.Get<ICredentialManagementService>();

            if (credentialService != null)
            {
                // Each continuous entry control type gets its own instance, with saved user
                // settings loaded, batch mode on and the same cap as MaxCredentialAdded. Every
                // instance reports reads to OnEntryControl_CredentialRetrieved.
                foreach (Type type in credentialService.EnumerateCardEntryControls(CardEntryControlType.Continuous))
                {
                    ICredentialEntryControl control = credentialService.CreateCardEntryControl(type);
                    control.LoadUserSettings();
                    control.IsBatchEntryEnabled = true;
                    control.BatchCreationMaximum = MaxCredentialAdded;
                    control.CredentialRetrieved += OnEntryControl_CredentialRetrieved;
                    controls.Add(control);
                }
            }
           
            return controls;
        }

        public string GetCredentialEntryControlName(ICredentialEntryControl control)
        {
            ICredentialManagementService credentialService = this.Workspace.Services.Get<ICredentialManagementService>();

            if (credentialService != null)
            {
                // Returns an empty string when the service is absent.
                return credentialService.GetCardEntryControlName((control.GetType()));
            }

            return string.Empty;
        }

        public void RemoveEntry(CredentialEntryItem entryItem)
        {
            // Removes the entry from both collections so duplicate detection matches the visible
            // list.
            m_credentialEntries.Remove(entryItem);
            m_hsCredentials.Remove(entryItem.UniqueId);
        }

        public void Sort(string sortBy, ListSortDirection direction)
        {
            // Sorting changes only the default collection view, so the underlying order used by
            // RenameAllCredentials is unaffected.
            ICollectionView view = CollectionViewSource.GetDefaultView(m_credentialEntries);

            view.SortDescriptions.Clear();

            // sortBy is compared with localized column headers. The Error check stands apart from
            // the chain below. An unknown header leaves the view unsorted, because the
            // descriptions were cleared first.
            if (sortBy == TLanguage.GetString("Error"))
            {
                view.SortDescriptions.Add(new SortDescription("CanEnroll", direction));
            }

            if (sortBy == TLanguage.GetString("Name"))
            {
                view.SortDescriptions.Add(new SortDescription("Name", direction));
            }
            else if (sortBy == TLanguage.GetString("CardFormat"))
            {
                view.SortDescriptions.Add(new SortDescription("CardFormat", direction));
            }
            else if (sortBy == TLanguage.GetString("Code"))
            {
                view.SortDescriptions.Add(new SortDescription("Code", direction));
            }
            else if (sortBy == TLanguage.GetString("EnrollmentErrorDescription"))
            {
                view.SortDescriptions.Add(new SortDescription("ErrorDescription", direction));
            }
        }

        private void AssignCustomFields(ICustomFieldEntity credential)
        {
            if (credential != null)
            {
                // For each custom field item of the template, cached extra data is refreshed on
                // the credential when the item supports it. The value is then written through the
                // field found by its Guid.
                foreach (TypedFieldItemValueBase customFieldItem in CredentialTemplate.CustomFields.CustomFieldItems)
                {
                    ICustomFieldCachedData customField = customFieldItem as ICustomFieldCachedData;
                    if (customField != null)
                    {
                        customField.UpdateExtraData(credential);
                    }

                    XmlCustomField.ColumnKeyPair columnKeyPair = customFieldItem.ToColumnKeyPair();
                    CustomFieldHelper.SetCustomFieldValue(CustomFieldHelper.GetCustomField(this.Workspace.Proxy, columnKeyPair.CustomFieldGuid),
                                                        credential,
                                                        columnKeyPair.Value);
                }
            }
        }

        /// <summary>
        /// Gives the name for the zero-based position nIndex among enrollable entries; with
        /// template "abc{##:1}" and nIndex 2 the result is "abc03".
        /// </summary>
        private string GetCredentialName(int nIndex)
        {
            int nDigitCount, nStartNumber;
            string strLeft = CredentialPrefix;
            string strRight = string.Empty;

            ParsePrefix(out strLeft, out strRight, out nDigitCount, out nStartNumber);

            return GetCredentialName(nDigitCount, strLeft, nIndex + nStartNumber, strRight);
        }

        /// <summary>
        /// Renumbers enrollable entries consecutively in list order and leaves the others as they
        /// are. With "abc{##:1}" and entries enrollable, not enrollable and enrollable, the names
        /// become "abc01", unchanged and "abc02".
        /// </summary>
        private void RenameAllCredentials()
        {
            int nDigitCount, nStartNumber;
            string strLeft = CredentialPrefix;
            string strRight = string.Empty;

            ParsePrefix(out strLeft, out strRight, out nDigitCount, out nStartNumber);

            int nIndex = nStartNumber;

            foreach (CredentialEntryItem entryItem in m_credentialEntries)
            {
                if (entryItem.CanEnroll)
                {
                    entryItem.Name = GetCredentialName(nDigitCount, strLeft, nIndex++, strRight);
                }
            }
        }

        private static string GetCredentialName(int nDigitCount, string strLeft, int nIndex, string strRight)
        {
            // Builds a format such as "{0}{1:d4}{2}", which pads the number with zeros to
            // nDigitCount digits. A count of 0 adds no padding, and longer numbers are not cut.
            return string.Format("{0}{1:d" + nDigitCount.ToString() + "}{2}", strLeft, nIndex, strRight);
        }

        // Credential Issue Format == {strLeft#nDigitCount:nStartNumber}strRight
        // Examples:
        //  Template           Result
        // ------------------------
        // "abc{####:1}def"   "abc0001def"
        // "abc{##:1}"        "abc01"
        // "abc{#:1}"         "abc1"
        // "abc{####:1000}"   "abc1000"

        private bool ParsePrefix(out string strLeft, out string strRight, out int nDigitCount, out int nStartNumber)
        {
            // Only the first braced group is used; the text before it becomes strLeft and the text
            // after it becomes strRight.
            Regex regexTemplate = new Regex(@"\{([^\}]+)\}");
            Regex regexCountNumber = new Regex(@"(?<DigitCount>\#+)(:(?<StartNumber>\d+))?");

            // When no braces are found, the whole prefix becomes strLeft, with zero digits and a
            // start of 0.
            nDigitCount = 0;
            nStartNumber = 0;
            strLeft = CredentialPrefix;
            strRight = String.Empty;

            try
            {
                Match matchTemplate = regexTemplate.Match(CredentialPrefix);

                if (matchTemplate != null && matchTemplate.Success)
                {
                    int nStart = matchTemplate.Index;
                    int nEnd = nStart + matchTemplate.Length;
                    strLeft = CredentialPrefix.Substring(0, nStart);
                    string strMatch = matchTemplate.Value;
                    strRight = CredentialPrefix.Substring(nEnd, CredentialPrefix.Length - nEnd);

                    Match matchCountNumber = regexCountNumber.Match(strMatch);

                    // When the group lacks ":number" or has no '#', StartNumber is empty, and
                    // int.Parse throws a FormatException that is caught. strLeft, strRight and
                    // nDigitCount are already set by then, so "abc{##}" yields "abc", 2 digits and
                    // start 0. Callers ignore the return value.
                    if (matchCountNumber != null)
                    {
                        string strCount = matchCountNumber.Groups["DigitCount"].Value;
                        string strValue = matchCountNumber.Groups["StartNumber"].Value;

                        nDigitCount = strCount.Length;
                        nStartNumber = int.Parse(strValue);
                    }
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (OverflowException)
            {
            }

            return false;
        }

        private void UpdateCountDisplay()
        {
            // Counts only enrollable entries, shown against the total number of records in the
            // list.
            long count = GetCanEnrollCredentials().Count;

            EnrolledCountDisplay = string.Format("{0} / {1}", string.Format(TLanguage.GetString("CredentialEnrolledCount"), count), string.Format("{0} {1}", m_credentialEntries.Count, TLanguage.GetString("Record")));
        }

        private void OnCredentialPrefixChanged()
        {
            RenameAllCredentials();
        }

        private List<CredentialEntryItem> GetCanEnrollCredentials()
        {
            // Recomputed on every call, so changes to CanEnroll are seen without any notification.
            return m_credentialEntries.Where(credentialEntryItem => credentialEntryItem.CanEnroll).ToList();
        }

        private void ResetError()
        {
            ErrorMessage = String.Empty;
            HasError = false;
        }

        private void SetError(string error)
        {
            ErrorMessage = error;
            HasError = true;
        }

        private void OnCredentialEntries_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCountDisplay();
        }

        private void OnEntryControl_CredentialRetrieved(object sender, CredentialEntryEventArgs e)
        {
            // Any earlier error message is cleared on each read, even one ignored because the
            // batch is full.
            ResetError();

            // Once the batch holds MaxCredentialAdded entries, further reads are ignored silently.
            if (m_credentialEntries.Count >= MaxCredentialAdded)
            {
                return; 
            }

            CredentialEntry credentialEntry = e.CredentialEntry;

            CredentialEntryItem entryItem = null;

            // add credentials from the system
            if (!credentialEntry.IsNew)
            {
                IBOCredential credential = this.Workspace.Proxy.EntityManager.GetEntity<IBOCredential>(credentialEntry.Entity);

                if (credential != null)
                {
                    entryItem = new CredentialEntryItem(credential);
                }
                else if (this.Workspace.Proxy.EntityManager.EntityExist(credentialEntry.Entity, true))
                {
                    SetError(TLanguage.GetString("Credential") + " - " + TLanguage.GetString("EntityInPendingDeletion"));
                }
            }
            else
            // add credentials scanned
            {
                // Renumbering first closes gaps left by removed or failed entries, so the new
                // entry takes the next number. With "abc{##:1}" and three enrollable entries, it
                // becomes "abc04".
                RenameAllCredentials();
                int nCount = GetCanEnrollCredentials().Count;

                entryItem = new CredentialEntryItem(GetCredentialName(nCount), credentialEntry.Credential);
            }

            if (entryItem != null)
            {
                // Check if we are scanning a duplicated credential
                if (m_hsCredentials.Contains(entryItem.UniqueId))
                {
                    CredentialEntryItem credentialEntry2 = m_credentialEntries.First(credentialEntry1 => credentialEntry1.UniqueId == entryItem.UniqueId);

                    credentialEntry2.IsDuplicated = true;
                    credentialEntry2.IsDuplicated = false;
                }
                else
                {
                    m_credentialEntries.Add(entryItem);
                    m_hsCredentials.Add(entryItem.UniqueId);
                }
            }

            // Fires on the read that fills the batch; later reads return early above, so they do
            // not raise it again.
            if (m_credentialEntries.Count == MaxCredentialAdded && MaximumCredentialBatchReached != null)
            {
                MaximumCredentialBatchReached(this, EventArgs.Empty);
            }
        }

        private static void OnPropertyCredentialPrefixChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static property callback; it forwards to the instance so a template change renames
            // the entries.
            CredentialEnrollmentPresenter pres = d as CredentialEnrollmentPresenter;
            if (pres != null)
            {
                pres.OnCredentialPrefixChanged();
            }
        }

        public void Dispose()
        {
            // Detaches the count handler before clearing, so clearing does not refresh the
            // display.
            m_credentialEntries.CollectionChanged -= OnCredentialEntries_CollectionChanged;
            m_credentialEntries.Clear();
            m_hsCredentials.Clear();
        }
    }

}
