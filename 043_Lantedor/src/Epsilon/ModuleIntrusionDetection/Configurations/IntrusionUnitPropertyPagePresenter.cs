/*
 * Serves as a configuration sub-page for intrusion panel entities, hosting an IntrusionUnitControl
 * whose XML state is loaded from and saved to the unit's SpecificExtensionXml. When CustomControl
 * changes, the property callback moves the CustomActionLaunched and Modified subscriptions from
 * the old control to the new one. Edits in the control mark the configuration changed, and its
 * custom actions are sent as actions addressed to the unit. Initialize subscribes to entity
 * invalidation and Dispose unsubscribes. Remote icon updates refresh the cached areas, inputs and
 * outputs, and ClearLogAfterDownload writes straight through to the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Lantedor.Epsilon.Common.Interfaces.Configurations;
using Lantedor.Epsilon.Common.Interfaces.Presenters;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Ddk.Controls;
using Lantedor.IntrusionDetection.Routables;
using Lantedor.IntrusionDetection.UnitExtensions;
using Lantedor.Platform.Common.Core;
using Lantedor.Platform.Routables;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.Helpers;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.DataTypes;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Windows.Data.Configurations;
using Lantedor.Windows.Controls;
using Action = Lantedor.Synergis.Routables.Actions.Action;
using EntityImage = Lantedor.Platform.Common.Core.EntityImage;
using ImageProvider = Lantedor.Sentinel.Resources.ImageProvider;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Configurations
{
    /// <summary>
    ///   A IntrusionUnitPage presenter.
    /// </summary>
    [EntityConfigurationSubPage(EntityType.IntrusionPanel)]
    public sealed class IntrusionUnitPropertyPagePresenter : ConfigurationSubPagePresenter
    {
        #region Dependency properties
        /// <summary>
        ///   CanClearLogAfterDownload dependancy property.
        /// </summary>
        public static readonly DependencyProperty CanClearLogAfterDownloadProperty =
            DependencyProperty.Register("CanClearLogAfterDownload", typeof(bool), typeof(IntrusionUnitPropertyPagePresenter), new PropertyMetadata(false));

        /// <summary>
        ///   ClearLogAfterDownload dependancy property.
        /// </summary>
        public static readonly DependencyProperty ClearLogAfterDownloadProperty =
            DependencyProperty.Register("ClearLogAfterDownload", typeof(bool), typeof(IntrusionUnitPropertyPagePresenter), new PropertyMetadata(false, OnPropertyClearLogAfterDownloadChanged));

        /// <summary>
        ///   CustomControl dependancy property.
        /// </summary>
        static readonly DependencyPropertyKey CustomControlPropertyKey =
            DependencyProperty.RegisterReadOnly("CustomControl", typeof(IntrusionUnitControl),
                typeof(IntrusionUnitPropertyPagePresenter), new PropertyMetadata(null, OnPropertyCustomControlChanged));

        #endregion

        #region Constructors / Initialization
        /// <summary>
        ///   Initializes a new instance of the <see cref="IntrusionUnitPropertyPagePresenter"/> class.
        /// </summary>
        public IntrusionUnitPropertyPagePresenter()
        {
            // The display name comes from the localized string table and the icon from the shared
            // module image set, so the page is labeled before Initialize runs.
            Name = TLanguage.GetString(216);
            Icon = (System.Windows.Media.ImageSource)ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.IntrusionDetectionModule);
        }

        /// <summary>
        ///   Release the resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaches the handler attached in Initialize, so the entity manager's event no longer
            // holds a reference to this presenter after disposal.
            Proxy.EntityManager.EntityInvalidated -= OnEntityManagerEntityInvalidated;

            base.Dispose(disposing);
        }
        #endregion

        #region Dependency property callbacks
        /// <summary>
        ///   Property clear log after download changed callback.
        /// </summary>
        static void OnPropertyClearLogAfterDownloadChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared by all instances, so the cast recovers the
            // instance whose property changed; any other DependencyObject is ignored.
            var presenter = sender as IntrusionUnitPropertyPagePresenter;
            if (presenter != null)
            {
                presenter.OnClearLogAfterDownloadChanged();
            }
        }

        static void OnPropertyCustomControlChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var presenter = sender as IntrusionUnitPropertyPagePresenter;
            if (presenter != null)
            {
                // The old control is unsubscribed before the new one is subscribed, so a replaced
                // control's custom actions and edits no longer reach this presenter.
                presenter.UnsubsribeCustomControl(e.OldValue as IntrusionUnitControl);
                presenter.OnCustomControlChanged();
                presenter.SubsribeCustomControl(e.NewValue as IntrusionUnitControl);
            }
        }

        void OnClearLogAfterDownloadChanged()
        {
            var intrusionUnit = Entity as IBOIntrusionUnit;

            // The equality check skips the write and the notification when the property already
            // matches the entity, so only a real difference marks the configuration modified; an
            // entity that is not an intrusion unit is ignored.
            if (intrusionUnit != null && intrusionUnit.ClearLogsAfterDownload != ClearLogAfterDownload)
            {
                intrusionUnit.ClearLogsAfterDownload = ClearLogAfterDownload;
                FireConfigurationChanged();
            }
        }

        void OnCustomActionLaunched(object sender, CustomActionEventArgs e)
        {
            IBOIntrusionUnit intrusionUnit = Entity as IBOIntrusionUnit;
            if (intrusionUnit != null)
            {
                // The action targets the unit itself by its guid and carries the control's payload
                // as given; a null result means nothing is sent.
                var uiAction = ActionHelper.CreateActionExecuteCustomAlarmPanel(Proxy, intrusionUnit.EntityGuid, e.ActionPayload);
                // Setup the action parameters. Add recipient original from UA Properties, others original from Workspace
                if (uiAction != null)
                {
                    // Source, recipient, timestamp and routing fields are filled in before
                    // SendAction.
                    InitializeWithRecipient(Proxy, uiAction, intrusionUnit.EntityGuid);
                    Proxy.EventManager.SendAction(uiAction);
                }
            }
        }

        void OnCustomControlChanged()
        {
        }
        #endregion

        #region events handler
        void OnEntityManagerEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            // Local updates are skipped, so only changes made elsewhere refresh icons.
            if (!e.IsLocalUpdate)
            {
                // IO updates.
                List<Guid> listOfIO = m_instrusionAreas.Select(ia => ia.EntityGuid).ToList();
                // The guid lists are built once per event. Each update goes to the first
                // collection that holds its guid, checked in the order areas, inputs, outputs; for
                // example, a guid present in both inputs and outputs updates only the input's
                // icon.
                List<Guid> listOfInputs = m_inputs.Select(ia => ia.EntityGuid).ToList();
                List<Guid> listOfOutputs = m_outputs.Select(ia => ia.EntityGuid).ToList();
                foreach (var update in e.Updates)
                {
                    // Only updates carrying the Icon flag are handled here; other flags are
                    // ignored.
                    if (update.IsFlagSet(ValidFlags.Icon))
                    {
                        if (listOfIO.Contains(update.EntityGuid))
                        {
                            // The small image is fetched again from the proxy so the cached area
                            // shows the new icon.
                            m_instrusionAreas.Find(ia => ia.EntityGuid == update.EntityGuid).Icon = EntityImage.GetSmallImage(Proxy, update.EntityGuid, true);
                        }
                        else if (listOfInputs.Contains(update.EntityGuid))
                        {
                            m_inputs.Find(ia => ia.EntityGuid == update.EntityGuid).Icon = EntityImage.GetSmallImage(Proxy, update.EntityGuid, true);
                        }
                        else if (listOfOutputs.Contains(update.EntityGuid))
                        {
                            m_outputs.Find(ia => ia.EntityGuid == update.EntityGuid).Icon = EntityImage.GetSmallImage(Proxy, update.EntityGuid, true);
                        }
                    }
                }
            }
        }

        void OnModified(object sender, EventArgs e)
        {
            // Any edit inside the custom control marks the page changed, without comparing values.
            FireConfigurationChanged();
        }

        #endregion

        #region IWorkspaceConfigurationPagePresenter members
        /// <summary>
        ///   Create a user interface associated to the window presenter
        /// </summary>
        /// <returns>Window page user interface</returns>
        public override IConfigurationSubPageView CreateView()
        {
            return new IntrusionUnitPropertyPage();
        }

        /// <summary>
        ///   Initializes the presenter
        /// </summary>
        /// <param name="workspace"></param>
        public override void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);

            // Subscribes after base initialization, which makes Proxy available; Dispose removes
            // the subscription.
            Proxy.EntityManager.EntityInvalidated += OnEntityManagerEntityInvalidated;
        }

        #endregion

        #region Protected member
        protected override void OnEntityGuidChanged()
        {
            base.OnEntityGuidChanged();

            // If no intrusion unit is found, IsTabVisible keeps its previous value. Otherwise the
            // tab is shown only when the extension is found and flagged as legacy, and an unknown
            // extension id hides it.
            IBOIntrusionUnit intrusionUnit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(EntityGuid);
            if (intrusionUnit is not null)
            {
                UnitExtensionInfo unitExtensionInfo = IntrusionExtensionLoader.FindExtension(intrusionUnit.ExtensionId);
                IsTabVisible = unitExtensionInfo?.IsLegacyExtension ?? false;
            }
        }

        protected override bool ResetState(bool removeFromCache)
        {
            // The base reset runs first, then the control is reloaded from the entity's
            // SpecificExtensionXml, so it shows the XML the entity holds after the reset;
            // XElement.Parse throws if that string is not well-formed XML.
            bool result = base.ResetState(removeFromCache);
            if (Entity is IBOIntrusionUnit && CustomControl != null)
            {
                // If we have unsaved data, then we should recover it.
                IBOIntrusionUnit intrusionUnit = (IBOIntrusionUnit)Entity;
                CustomControl.State = System.Xml.Linq.XElement.Parse(intrusionUnit.SpecificExtensionXml);
            }

            return result;
        }

        protected override bool SaveState(bool beforeUnloading)
        {
            if (Entity is IBOIntrusionUnit && CustomControl != null)
            {
                // An invalid control blocks the save: a warning is shown and false is returned
                // before the base SaveState, so nothing is written to the entity.
                if (!CustomControl.IsValid)
                {
                    EmoMessageBox.Show(TLanguage.GetString(8434), string.Empty, TLanguage.GetString(25), EmoMessageBoxImage.Warning);
                    return false;
                }
                else
                {
                    ((IBOIntrusionUnit)Entity).SpecificExtensionXml = CustomControl.State.ToString();
                }
            }
            // The control's serialized state was already copied into the entity above, so the base
            // save includes it.
            return base.SaveState(beforeUnloading);
        }

        /// <summary>
        ///   Monitored valid flags. Override it if you want to refresh the IHM regarding entity modifications.
        /// </summary>
        protected override ValidFlags MonitoredValidFlags
        {
            // Only relation changes on the entity are monitored by this page.
            get { return ValidFlags.Relations; }
        }

        /// <summary>
        ///   Initialize action to send with user, context and timestamp information.
        /// </summary>
        /// <param name="proxy">The proxy to use.</param>
        /// <param name="action">Action to initialize.</param>
        /// <param name="recipient">Recipient application guid.</param>
        static void InitializeWithRecipient(IDatastoreProxy proxy, Action action, Guid recipient)
        {
            // The source application, the recipient and the current UTC time are stamped onto the
            // action, and routing data is then taken from the recipient's owners.
            action.SourceApplication = proxy.ApplicationGuid;
            action.Recipient = recipient;
            action.Timestamp = DateTime.UtcNow;

            // If the recipient entity is not found, the external entity, external system and
            // destination list are left as they were.
            IBOEntity ibo = proxy.EntityManager.GetEntity<IBOEntity>(recipient);
            if (ibo != null)
            {
                action.ExternalEntity = ibo.Owners.MasterExternalEntity;
                action.ExternalSystem = ibo.Owners.MasterRole;
                // The master application is appended, so entries already in
                // DestinationApplications remain.
                action.DestinationApplications.Add(ibo.Owners.MasterApplication);
            }
        }

        #endregion

        #region Custom control subscriptions
        void SubsribeCustomControl(IntrusionUnitControl ctl)
        {
            // Null is ignored, so the property callback can pass a null old or new value when the
            // control is first set or cleared.
            if (ctl != null)
            {
                ctl.CustomActionLaunched += OnCustomActionLaunched;
                ctl.Modified += OnModified;
            }
        }

        void UnsubsribeCustomControl(IntrusionUnitControl ctl)
        {
            if (ctl != null)
            {
                ctl.CustomActionLaunched -= OnCustomActionLaunched;
                ctl.Modified -= OnModified;
            }
        }
        #endregion

        #region Public properties
        /// <summary>
        ///   Gets or sets a value indicating whether the property ClearLogAfterDownload is active for edition
        /// </summary>
        public bool CanClearLogAfterDownload
        {
            get { return (bool)GetValue(CanClearLogAfterDownloadProperty); }
            set { SetValue(CanClearLogAfterDownloadProperty, value); }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether All log are cleared after upload.
        /// </summary>
        public bool ClearLogAfterDownload
        {
            get { return (bool)GetValue(ClearLogAfterDownloadProperty); }
            set { SetValue(ClearLogAfterDownloadProperty, value); }
        }

        public IntrusionUnitControl CustomControl
        {
            get { return (IntrusionUnitControl)GetValue(CustomControlPropertyKey.DependencyProperty); }
            private set
            {
                // A WPF element can have only one logical parent, so a control still hosted by a
                // ContentControl other than this page's m_contentControl is detached first.
                // Dispatcher.Invoke is synchronous at Render priority, so the detach completes
                // before SetValue.
                if (value != null && value.Parent != null && !ReferenceEquals(value.Parent, ((IntrusionUnitPropertyPage)SpecificPage).m_contentControl))
                {
                    // In Entity.ExtensionXML, when GotFocus, IntrusionPanelDDK call queuePendingOutputSearch.
                    // Before the search was starting, switch to another config page => raise Router changed at IntrusionPanelDDK => call OnDetectChangeInRelayRelationality => call IntrusionPanelDDK control's dispose: clear IOs.
                    // In context, IO state's valued had not set yet => not show out of sync sign even when Toggle state is off compare to device's state.
                    // There was no problem with active search since it was already have valued.
                    Dispatcher.Invoke(new System.Action
                    (
                        () => { ((System.Windows.Controls.ContentControl)value.Parent).Content = null; }
                    ), DispatcherPriority.Render);
                }

                // Setting the value through the read-only key raises
                // OnPropertyCustomControlChanged, which swaps the event subscriptions.
                SetValue(CustomControlPropertyKey, value);
            }
        }

        /// <summary>
        ///   Gets the priority of the presenter.
        /// </summary>
        /// <value>An integer>A configuration page having a higher priority will be displayed first in this entity configuration.</value>
        public override int Priority => 100;
        #endregion

        #region Private member
        private Guid m_roleGuid;
        /// <summary>
        /// Cached areas, inputs and outputs whose icons OnEntityManagerEntityInvalidated refreshes
        /// by matching EntityGuid.
        /// </summary>
        private readonly List<IntrusionDetection.Ddk.Controls.IO> m_inputs = new();
        private readonly List<IntrusionDetection.Ddk.Controls.IntrusionArea> m_instrusionAreas = new();
        private readonly List<IntrusionDetection.Ddk.Controls.IO> m_outputs = new();

        private IUnitExtensionService UnitExtensionService
        {
            // The service is resolved from the workspace on every access, using a cast to the
            // workspace interface that exposes Services.
            get { return ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<IUnitExtensionService>(); }
        }
        #endregion
    }
}
