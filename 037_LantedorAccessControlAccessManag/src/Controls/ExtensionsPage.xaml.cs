/*
 * Edits the role's list of supported access extensions and the ports of the selected one, holding
 * them in an XmlAccessManager parsed from Role.SpecificXml. LoadConfig rebuilds that object and
 * refreshes the shown list (m_extensions) and the selected extension's configuration control only
 * where they differ from it. The Add and Delete commands change the XML object and m_extensions
 * together, and a Modified event from the configuration control copies its ports back into the XML
 * object. SaveState writes the object back into the role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Lantedor.Platform.Windows.Controls.UnitExtensions;
using Lantedor.Platform.Windows.Controls.UnitExtensions.Model;
using Lantedor.RoleManagement.Interop;
using Lantedor.RoleManagement.Utilities.Controls;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Lantedor.Synergis.Routables.Notifications;
using Window = System.Windows.Window;
using AccessExtensionNotification = Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;

namespace Lantedor.AccessControl.AccessManager.Controls
{
    /// <summary>
    /// Rolepage to customize the Access Manager settings.
    /// </summary>
    public sealed partial class ExtensionsPage : ExtensionsPageBase
    {
        /// <summary>
        /// Set by LoadConfig from Role.SpecificXml and serialized back by SaveState; it is null
        /// before the first load and whenever there is no role.
        /// </summary>
        private XmlAccessManager m_xmlAccessManager = null;

        /// <summary>
        /// The unique identifier of the page.
        /// </summary>
        public override Guid Identifier { get { return new Guid("{0D9913BD-110F-4B5D-97E3-AB1A1853D7EB}"); } }

        /// <summary>
        /// The priority (or sorting order) of the page.
        /// </summary>
        public override int Priority { get { return 200; } }

        /// <summary>
        /// Read-only, so only this class can assign it through the key; the callback moves the
        /// Modified subscription and pushes XML into the new control.
        /// </summary>
        static readonly DependencyPropertyKey UnitConfigurationPropertyKey =
            DependencyProperty.RegisterReadOnly("UnitConfiguration",
                                                typeof(IUnitExtensionConfiguration),
                                                typeof(ExtensionsPage),
                                                new PropertyMetadata(null, OnPropertyUnitConfigurationChanged));

        public IUnitExtensionConfiguration UnitConfiguration
        {
            // Reads through the key's DependencyProperty, since the public property has no other
            // handle to it.
            get { return (IUnitExtensionConfiguration)GetValue(UnitConfigurationPropertyKey.DependencyProperty); }
            private set { SetValue(UnitConfigurationPropertyKey, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionsPage" /> class.
        /// </summary>
        public ExtensionsPage()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unsubscribing first and subscribing last means any Modified event the new control raises
        /// while its XML is being set is not handled by this page.
        /// </summary>
        private static void OnPropertyUnitConfigurationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ExtensionsPage extPage = sender as ExtensionsPage;
            if (extPage != null)
            {
                extPage.UnsubscribeUnitConfiguration(e.OldValue as IUnitExtensionConfiguration);
                extPage.OnUnitConfigurationChanged();
                extPage.SubscribeUnitConfiguration(e.NewValue as IUnitExtensionConfiguration);
            }
        }

        /// <summary>
        /// Called when the selected extension changed.
        /// </summary>
        protected override void OnExtensionChanged()
        {
            // Stays null when the service is missing or the id is unknown; assigning null still
            // unsubscribes the previous control.
            IUnitExtensionConfiguration ext = null;
            if (m_unitExtensionService != null)
            {
                IUnitExtension unitExtension = m_unitExtensionService.GetExtension(ExtensionId);
                if (unitExtension != null)
                    ext = unitExtension.Configuration;
            }

            UnitConfiguration = ext;
        }

        /// <summary>
        /// Called when the unit extension service is ready for use.
        /// </summary>
        protected override void OnUnitExtensionServiceReady()
        {
            // The list is built before the config is parsed; LoadConfig then rebuilds it only if
            // it does not match the parsed XML.
            LoadExtensionsList();
            LoadConfig();
        }

        #region Command handlers

        private void OnCommandAddCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void OnCommandAddExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog is disposed by the using block whatever its result.
            using (var dlg = new AddExtensionsDlg())
            {
                // Create a list with the role's supported extensions to exclude them
                var supportedExtensions = new List<Guid>();
                // Extensions already on the role are passed to the dialog so it can leave them
                // out.
                foreach (var ext in Extensions)
                    supportedExtensions.Add(ext.Id);

                dlg.Initialize(Workspace, UnitType.AccessControlUnit, supportedExtensions);
                // ShowDialog returns a nullable bool; only true applies the selection, so both
                // false and null leave everything unchanged.
                var dlgResult = ((Window)dlg).ShowDialog();

                if (dlgResult == true)
                {
                    foreach (var extension in dlg.SelectedExtensions)
                    {
                        // Selected extensions the service cannot resolve are skipped without a
                        // message.
                        var unitExtension = m_unitExtensionService.GetExtension(extension.Id);
                        if (unitExtension != null)
                        {
                            // A new entry starts from the extension's default configuration and is
                            // appended to both lists in the same order, which keeps
                            // CompareExtensionsList matching index by index.
                            string xmlConfig = unitExtension.Configuration.CreateDefaultConfiguration();
                            m_xmlAccessManager.SupportedExtensions.Add(AccessExtensionNotification.SupportedExtensionInfo.Deserialize(xmlConfig));
                            m_extensions.Add(extension);
                        }
                    }

                    OnModified();
                }
            }

            e.Handled = true;
        }

        private void OnCommandDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only while at least one list item is selected.
            e.CanExecute = m_supportedExtensions.SelectedItems.Count > 0;
            e.Handled = true;
        }

        private void OnCommandDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The selection is copied first, so removing items from m_extensions cannot change the
            // collection being enumerated.
            List<ExtensionItem> list = new List<ExtensionItem>(m_supportedExtensions.SelectedItems.Cast<ExtensionItem>());
            foreach (var removedItem in list)
            {
                m_extensions.Remove(removedItem);
                // RemoveAll drops every XML entry of that extension type, duplicates included.
                m_xmlAccessManager.SupportedExtensions.RemoveAll(extensionXml => extensionXml.ExtensionType == removedItem.Id);
            }

            OnModified();

            e.Handled = true;
        }

        #endregion

        #region Event handlers

        private void OnExtensionConfigurationControlModified(object sender, EventArgs e)
        {
            // Only Ports are taken from the control's XML; other fields of the stored entry stay
            // as they were. If there is no entry or the XML does not parse, the page is not marked
            // modified.
            var supportedExtensionInfo = m_xmlAccessManager.GetExtension(Extension.Id);
            if (supportedExtensionInfo != null)
            {
                var updatedSupportedExtensionInfo = AccessExtensionNotification.SupportedExtensionInfo.Deserialize(UnitConfiguration.SpecificXml);
                if (updatedSupportedExtensionInfo != null)
                {
                    supportedExtensionInfo.Ports = updatedSupportedExtensionInfo.Ports;
                    OnModified();
                }
            }
        }

        private void OnUnitConfigurationChanged()
        {
            // Needs both a control and a parsed config; the control is initialized with the
            // workspace before it receives the entry's XML.
            if (UnitConfiguration != null && m_xmlAccessManager != null)
            {
                var extension = m_xmlAccessManager.GetExtension(ExtensionId);
                if (extension != null)
                {
                    UnitConfiguration.Initialize(Workspace);
                    UnitConfiguration.SpecificXml = extension.Serialize();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the user chooses Reset on the role page.
        /// </summary>
        public override bool ResetState(bool removeFromCache)
        {
            // Reloading after the base reset replaces m_xmlAccessManager with the role's saved
            // XML, discarding unsaved edits.
            bool ret = base.ResetState(removeFromCache);
            LoadConfig();
            return ret;
        }

        /// <summary>
        /// Saves the page state into the role's configuration.
        /// </summary>
        /// <returns>
        /// The result of the base page's save.
        /// </returns>
        public override bool SaveState(bool beforeUnloading)
        {
            bool supportsModification = base.SaveState(beforeUnloading);
            // The whole XML object is written back whatever the base save returned.
            Role.SpecificXml = m_xmlAccessManager.Serialize();

            return supportsModification;
        }

        /// <summary>
        /// Call when the user asked to refresh the page.
        /// </summary>
        public override void RefreshPage()
        {
            base.RefreshPage();
            LoadConfig();
        }

        protected override void LoadConfig()
        {
            // Cleared first, so when there is no role the field stays null.
            m_xmlAccessManager = null;
            if (Role == null) return;

            m_xmlAccessManager = XmlAccessManager.Deserialize(Role.SpecificXml);
            // With no SupportedExtensions list, neither the shown list nor the configuration
            // control is refreshed.
            if (m_xmlAccessManager.SupportedExtensions != null)
            {
                // Rebuilding only on a mismatch leaves an unchanged list, and its items, as they
                // are.
                if (CompareExtensionsList() == false)
                    LoadExtensionsList();

                if (CompareCurrentExtensionConfiguration() == false)
                    LoadCurrentExtensionConfiguration();
            }
        }

        /// <summary>
        /// Compares the serialized strings exactly; returns false if either side is missing, and
        /// LoadCurrentExtensionConfiguration then does nothing in that case.
        /// </summary>
        private bool CompareCurrentExtensionConfiguration()
        {
            var extension = m_xmlAccessManager.GetExtension(ExtensionId);
            if (extension != null && UnitConfiguration != null)
            {
                var extensionXml = extension.Serialize();
                var unitXml = UnitConfiguration.SpecificXml;

                return extensionXml == unitXml;
            }
            return false;
        }

        private bool CompareExtensionsList()
        {
            int supportedExtensions = m_xmlAccessManager.SupportedExtensions.Count;
            int currentExtensions = m_extensions.Count;
            // Order matters: XML types [A, B] against list items [B, A] have equal counts but fail
            // at index 0, so the list is rebuilt.
            if (supportedExtensions != currentExtensions)
                return false;

            for (int i = 0; i < supportedExtensions; i++)
            {
                Guid supportedExtension = m_xmlAccessManager.SupportedExtensions[i].ExtensionType;
                Guid currentExtension = m_extensions[i].Id;

                if (supportedExtension != currentExtension)
                    return false;
            }

            return true;
        }

        private void LoadCurrentExtensionConfiguration()
        {
            var extension = m_xmlAccessManager.GetExtension(ExtensionId);
            if (extension != null && UnitConfiguration != null)
            {
                UnitConfiguration.SpecificXml = extension.Serialize();
            }
        }

        private void LoadExtensionsList()
        {
            // Without the service, the list is neither cleared nor loaded.
            if (m_unitExtensionService == null)
                return;

            m_extensions.Clear();
            if (m_xmlAccessManager != null)
            {
                foreach (AccessExtensionNotification.SupportedExtensionInfo item in m_xmlAccessManager.SupportedExtensions)
                {
                    var unitExtension = m_unitExtensionService.GetExtension(item.ExtensionType);
                    // Unresolvable types are logged and skipped, so m_extensions can be shorter
                    // than the XML list; CompareExtensionsList then fails on every LoadConfig and
                    // the list is rebuilt each time.
                    if (unitExtension != null)
                    {
                        var extensionItem = new ExtensionItem(unitExtension);
                        m_extensions.Add(extensionItem);
                    }
                    else
                        Logger.TraceWarning("Unable to load the following extension type: " + item.ExtensionType + ". Extension may not exist in the assemblies defined in Extensions.xml or extension doesn't exist anymore.");
                }
            }
        }

        /// <summary>
        /// Ignores null, so clearing UnitConfiguration needs no special case.
        /// </summary>
        private void SubscribeUnitConfiguration(IUnitExtensionConfiguration extCtl)
        {
            if (extCtl != null)
            {
                extCtl.Modified += OnExtensionConfigurationControlModified;
            }
        }

        /// <summary>
        /// Ignores null, which covers the first assignment when there is no old control.
        /// </summary>
        private void UnsubscribeUnitConfiguration(IUnitExtensionConfiguration extCtl)
        {
            if (extCtl != null)
            {
                extCtl.Modified -= OnExtensionConfigurationControlModified;
            }
        }

        #endregion
    }
}
