/*
 * Keeps the registry of credential entry control types and creates, shows and privilege-checks
 * instances of them. It also keeps a live count of pending credential requests. The count is set
 * to zero and re-queried with a count-only pending-status query on each log on. A matching query
 * completion then adds the result, and incoming credential request events move the count up or
 * down. `Initialize` starts the count if the proxy is already logged on, hooks the workspace and
 * proxy events, and registers the default controls; `Dispose` unhooks those events.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Lantedor.AccessControl.Interfaces.Components;
    using Lantedor.AccessControl.Interfaces.Services;
    using Lantedor.AccessControl.Windows.Controls.Credentials;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleAccessControl.Controls;
    using Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials;
    using Lantedor.Epsilon.ModuleAccessControl.Dialogs;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.EntityDesigners;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.Common.Role.Component;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Components;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
    using Lantedor.Synergis.Routables;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Windows.Data.Diagnostics;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Services;

    // Disable resharper warning "Member hides static member from outer class". DependencyProperty inherited all the time
#pragma warning disable 108
    public class CredentialManagementService : DependencyObject, IService, ICredentialManagementService, IDisposable
    {
        /// <summary>
        /// Read-only dependency property with default 0; outside code reads it through
        /// `CredentialRequestsCount`, and only this class can set it, through the key.
        /// </summary>
        public static readonly DependencyPropertyKey CredentialRequestsCountPropertyKey = DependencyProperty.RegisterReadOnly("CredentialRequestsCount", typeof(int), typeof(CredentialManagementService), new PropertyMetadata(0));

        /// <summary>
        /// Registered control types in registration order; `RegisterEntryControl` keeps out
        /// duplicates.
        /// </summary>
        private readonly List<Type> m_credentialEntryControlTypes;

        /// <summary>
        /// Id returned by the latest count query; completions carrying any other id are ignored.
        /// </summary>
        private int m_queryId = 0;

        public int CredentialRequestsCount
        {
            get { return (int)GetValue(CredentialRequestsCountPropertyKey.DependencyProperty); }

            private set { SetValue(CredentialRequestsCountPropertyKey, value); }
        }

        public IWorkspace Workspace { get; private set; }

        public CredentialManagementService()
        {
            this.m_credentialEntryControlTypes = new List<Type>();
        }
#pragma warning restore 108


        public void Dispose()
        {
            this.UnsubscribeWorkspace();
            this.UnsubscribeProxy();
        }

        /// <summary>
        /// Adds to the current value, which `ResetCredentialRequestCount` set to 0 when it started
        /// this query. Failed completions leave the count unchanged.
        /// </summary>
        private void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs e)
        {
            if (m_queryId == e.UniqueId && e.Success)
                this.CredentialRequestsCount += e.Count;
        }

        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            ResetCredentialRequestCount();
        }

        /// <summary>
        /// Replacing `m_queryId` makes the completion of any earlier query still in flight be
        /// ignored.
        /// </summary>
        private void ResetCredentialRequestCount()
        {
            CredentialRequestsCount = 0;
            this.m_queryId = this.Workspace.Proxy.EntityManager.BeginEntityQuery(new CredentialPageQuery
            {
                CountOnly = true,
                AccessStatus = { AccessStatus.Pending }
            });
        }



        /// <summary>
        /// Adds the print-and-enroll control only when at least one registered badge printer
        /// supports decoding; `RegisterEntryControl` ignores the type if it is already listed.
        /// </summary>
        private void OnWorkspaceModulesLoaded(object sender, EventArgs e)
        {
            var badgePrinters = this.Workspace.Components[Components.BadgePrinter];
            if (badgePrinters != null)
            {
                if (badgePrinters.OfType<IBadgePrinter>().Any(badgePrinter => badgePrinter.SupportsDecoding))
                {
                    RegisterEntryControl(typeof(PrintAndEnrollCredential));
                }
            }
        }

        /// <summary>
        /// `ValidateType` throws `ArgumentException` for a type that does not implement
        /// `ICredentialEntryControl`, so a bad type fails here rather than returning null.
        /// </summary>
        public ICredentialEntryControl CreateCardEntryControl(Type type)
        {
            if (ValidateType(type))
            {
                return CreateControl(type);
            }

            return null;
        }

        /// <summary>
        /// `Both` returns every registered type. Any other value returns types whose attribute
        /// matches it or is `Both`; for example, `Add` yields Add and Both controls but not Remove
        /// ones. Types without the attribute appear only for `Both`.
        /// </summary>
        public List<Type> EnumerateCardEntryControls(CardEntryControlType entryType)
        {
            return this.m_credentialEntryControlTypes.FindAll(IsEntryTypeOf(entryType));
        }

        /// <summary>
        /// Prefers the attribute's `EntryName` and falls back to the localized `NameResourceId`
        /// string when the name is null or empty. A type without the attribute gets an empty
        /// string.
        /// </summary>
        public string GetCardEntryControlName(Type type)
        {
            CredentialEntryControlAttribute credentialEntry = GetCredentialEntryControlAttribute(type);

            if (credentialEntry != null)
            {
                if (string.IsNullOrEmpty(credentialEntry.EntryName))
                {
                    return TLanguage.GetString(credentialEntry.NameResourceId);
                }

                return credentialEntry.EntryName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Shows the control in a modal dialog centered on the active monitor window and titled
        /// with the control's entry name. The credential is returned only when `ShowDialog` yields
        /// true; a cancelled or closed dialog gives null.
        /// </summary>
        public CredentialEntry GetCredentialFromControl(ICredentialEntryControl control)
        {
            using (var entryDialog = new CredentialEntryControlDialog())
            {
                entryDialog.Initialize(this.Workspace, control);
                entryDialog.Owner = this.Workspace.ActiveMonitor.Window;
                entryDialog.Title = this.GetCardEntryControlName(control.GetType());
                entryDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                if (entryDialog.ShowDialog().GetValueOrDefault())
                {
                    return entryDialog.Credential;
                }
            }

            return null;
        }

        /// <summary>
        /// Created directly, not looked up in the registry, so it works even after
        /// `AutomaticCredentialReader` has been unregistered.
        /// </summary>
        public ICredentialEntryControl GetDefaultCardReaderEntryControl()
        {
            return CreateControl(typeof(AutomaticCredentialReader));
        }

        /// <summary>
        /// Request, Add and Both controls need both add-credential and modify-association
        /// privileges; Remove needs only modify-association. Any other value adds no privilege, so
        /// only the partition lookup decides. The result is false when the type has no attribute,
        /// when the partition is not found, or when any required privilege is not granted for the
        /// current user.
        /// </summary>
        public bool HasPrivilege(Type controlType, Guid partitionGuid)
        {
            bool isAllowed = false;

            CredentialEntryControlAttribute credentialEntry = GetCredentialEntryControlAttribute(controlType);

            if (credentialEntry != null)
            {
                List<Privilege> privileges = new List<Privilege>();

                switch (credentialEntry.CardEntryControlType)
                {
                    case CardEntryControlType.Request:
                    case CardEntryControlType.Add:
                    case CardEntryControlType.Both:
                        privileges.Add(Privilege.AddCredentials);
                        privileges.Add(Privilege.ModifyCredentialAssociationToCardholder);
                        break;
                    case CardEntryControlType.Remove:
                        privileges.Add(Privilege.ModifyCredentialAssociationToCardholder);
                        break;
                }

                var partition = this.Workspace.Proxy.EntityManager.GetEntity<IBOPartition>(partitionGuid);

                if (partition != null)
                {
                    isAllowed = true;

                    foreach (var privilege in privileges)
                    {
                        if (!partition.UserHasEntityPrivilege(this.Workspace.Proxy.CurrentUserGuid, privilege).IsGranted)
                        {
                            isAllowed = false;

                            break;
                        }
                    }
                }
            }

            return isAllowed;
        }

        /// <summary>
        /// The explicit cast throws if the workspace is not the Epsilon workspace type. Default
        /// controls are registered last, after the event hooks are in place.
        /// </summary>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            this.Workspace = (IWorkspace)workspace;

            // Too late to use the LoggedOn event, since it will be already passed
            if (this.Workspace != null && this.Workspace.Proxy != null && this.Workspace.Proxy.IsLoggedOn)
            {
                this.ResetCredentialRequestCount();
            }

            this.SubscribeWorkspace();

            this.SubscribeProxy();

            this.AddDefaultEntryControls();
        }

        /// <summary>
        /// Registering a type that is already listed does nothing, so repeated calls keep one
        /// entry.
        /// </summary>
        public void RegisterEntryControl(Type typeOfControl)
        {
            if (ValidateType(typeOfControl) && !this.m_credentialEntryControlTypes.Contains(typeOfControl))
            {
                this.m_credentialEntryControlTypes.Add(typeOfControl);
            }
        }

        /// <summary>
        /// Removing a type that is not registered is a no-op.
        /// </summary>
        public void UnregisterEntryControl(Type typeOfControl)
        {
            if (ValidateType(typeOfControl))
            {
                this.m_credentialEntryControlTypes.Remove(typeOfControl);
            }
        }

        /// <summary>
        /// Looks only at attributes declared on the type itself, not inherited ones, and uses the
        /// first one found.
        /// </summary>
        private static CredentialEntryControlAttribute GetCredentialEntryControlAttribute(Type type)
        {
            object[] atributes = type.GetCustomAttributes(typeof(CredentialEntryControlAttribute), false);

            if (atributes.Length > 0)
            {
                return (CredentialEntryControlAttribute)atributes[0];
            }

            return null;
        }

        /// <summary>
        /// The returned predicate captures `entryType`, so one predicate serves a whole `FindAll`
        /// pass.
        /// </summary>
        private static Predicate<Type> IsEntryTypeOf(CardEntryControlType entryType)
        {
            return delegate (Type type)
            {
                if (entryType == CardEntryControlType.Both)
                {
                    return true;
                }

                CredentialEntryControlAttribute entry = GetCredentialEntryControlAttribute(type);
                return entry != null && (entry.CardEntryControlType == entryType || entry.CardEntryControlType == CardEntryControlType.Both);
            };
        }

        /// <summary>
        /// Never returns false: it either returns true or throws `ArgumentException`, so callers'
        /// false branches are not taken.
        /// </summary>
        private static bool ValidateType(Type type)
        {
            var typeToValidated = typeof(ICredentialEntryControl);

            if (!type.IsImplementationOf(typeToValidated))
            {
                throw new ArgumentException(type.Name + " does not implement " + typeToValidated.Name + " interface");
            }

            return true;
        }

        /// <summary>
        /// Registration order here becomes the order `EnumerateCardEntryControls` returns these
        /// types in.
        /// </summary>
        private void AddDefaultEntryControls()
        {
            this.RegisterEntryControl(typeof(AutomaticCredentialReader));
            this.RegisterEntryControl(typeof(ManualCardEntry));
            this.RegisterEntryControl(typeof(ExistingCardEntry));
            this.RegisterEntryControl(typeof(CardPinEntry));
            this.RegisterEntryControl(typeof(CardLicensePlateEntry));
            this.RegisterEntryControl(typeof(RequestCardEntry));
        }

        /// <summary>
        /// Returns null only when `CreateInstance` itself fails. If a later initialization step
        /// throws, the exception is traced and the already constructed instance is still returned.
        /// </summary>
        private ICredentialEntryControl CreateControl(Type type)
        {
            ICredentialEntryControl entryControl = null;

            try
            {
                entryControl = (ICredentialEntryControl)Activator.CreateInstance(type);

                // Order matter, OperationMode set the visibility of the ui.
                entryControl.Initialize(this.Workspace);
                entryControl.OperationMode = CardEntryControlType.Both;
                entryControl.LoadUserSettings();
            }
            catch (Exception ex)
            {
                ApplicationDiagnostic.Trace("Unable to create the credential entry control", ex);
            }

            return entryControl;
        }

        /// <summary>
        /// A request counts only if the current user can access both its cardholder and its
        /// credential.
        /// </summary>
        private bool IsRequestDisplayable(CredentialRequestEvent requestEvent)
        {
            return this.Workspace.Proxy.EntityManager.CurrentUser.HasAccess(requestEvent.CardholderId) &&
                this.Workspace.Proxy.EntityManager.CurrentUser.HasAccess(requestEvent.CredentialId);
        }

        /// <summary>
        /// New requests raise the count. Cancelled or completed requests lower it, but only while
        /// it is above zero, so it never goes negative. Other routable kinds and event types are
        /// ignored.
        /// </summary>
        private void ProxyRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            if (e.Routable.RoutableType != RoutableType.Event)
                return;
            if (!(e.Routable is CredentialRequestEvent))
                return;

            var requestEvent = (CredentialRequestEvent)e.Routable;

            switch (requestEvent.Type)
            {
                case EventType.CredentialRequestEntryNew:
                    if (this.IsRequestDisplayable(requestEvent))
                        this.CredentialRequestsCount++;

                    break;
                case EventType.CredentialRequestEntryCanceled:
                case EventType.CredentialRequestEntryDone:

                    if (this.CredentialRequestsCount > 0 && this.IsRequestDisplayable(requestEvent))
                        this.CredentialRequestsCount--;

                    break;
            }
        }

        private void SubscribeProxy()
        {
            if (this.Workspace != null && this.Workspace.Proxy != null)
            {
                this.Workspace.Proxy.LoggedOn += this.OnProxyLoggedOn;
                this.Workspace.Proxy.RoutableReceived += this.ProxyRoutableReceived;
                this.Workspace.Proxy.EntityManager.EntityQueryCompleted += this.OnProxyEntityQueryCompleted;
            }
        }

        private void SubscribeWorkspace()
        {
            if (this.Workspace != null)
            {
                this.Workspace.Modules.Loaded += this.OnWorkspaceModulesLoaded;
            }
        }

        /// <summary>
        /// Mirrors `SubscribeProxy` handler for handler, so `Dispose` detaches everything it
        /// attached.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (this.Workspace != null && this.Workspace.Proxy != null)
            {
                this.Workspace.Proxy.LoggedOn -= this.OnProxyLoggedOn;
                this.Workspace.Proxy.RoutableReceived -= this.ProxyRoutableReceived;
                this.Workspace.Proxy.EntityManager.EntityQueryCompleted -= this.OnProxyEntityQueryCompleted;
            }
        }

        private void UnsubscribeWorkspace()
        {
            if (this.Workspace != null)
            {
                this.Workspace.Modules.Loaded -= this.OnWorkspaceModulesLoaded;
            }
        }
    }
}
