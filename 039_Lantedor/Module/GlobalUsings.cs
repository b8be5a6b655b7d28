// The access-control unit the first commit's 039 files name from the entity namespace is the one entity interface
// declared beside 037's and 038's callers: the name points 039's callers at that one type.
global using IBOAccessControlUnit = Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.IBOAccessControlUnit;
// The credential its files name from Lantedor.Sentinel.Common.Interfaces.Credentials is the one credential interface
// the readers' credentials (TUndecodedWiegand) implement.
global using ICredential = Lantedor.AccessControl.Credentials.ICredential;
// The event data of the search controls' query, which its files name without importing the directory's event namespace.
global using BeforeQueryLaunchedEventArgs = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.BeforeQueryLaunchedEventArgs;
// Types its files name from namespaces they do not import, declared once for their other callers: each name points
// 039's callers at that one type.
global using IInitialConfigurationWizardPage = Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage.IInitialConfigurationWizardPage;
global using IEventLauncherSynchronize = Lantedor.Sentinel.Common.DataSet.Video.IEventLauncherSynchronize;
global using IUnitSwapper = Lantedor.Synergis.Routables.Actions.VideoManagement.IUnitSwapper;
global using SwapUnitResult = Lantedor.Synergis.Routables.Actions.VideoManagement.SwapUnitResult;
global using DrillDownDescriptor = Lantedor.Epsilon.Common.Interfaces.Reporting.DrillDownDescriptor;
global using EventUpdateData = Lantedor.Synergis.Routables.Events.EventUpdateData;
global using CopyConfigProviderAttribute = Lantedor.Synergis.Windows.Data.CopyConfig.CopyConfigProviderAttribute;
global using AppFilter = Lantedor.Sentinel.Common.Config.AppFilter;
global using TEventFilter = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.TEventFilter;
// The cardholder picture converter the management panes name without importing its namespace (050 declares it).
global using CardholderRowToImageConverter = Lantedor.Synergis.Windows.Data.Converters.CardholderRowToImageConverter;
// The unit kind its files name from Lantedor.Synergis.Common.Config.Enumerations (in full in some), where many also
// import Lantedor.Sentinel.Common.Enumerations, which holds 040's list of the same name: the name is the first.
global using AccessControlUnitType = Lantedor.Synergis.Common.Config.Enumerations.AccessControlUnitType;
// The cardholder group loop check its cardholder configuration and identity tab name without importing its namespace.
global using CardholderGroupParentHelper = Lantedor.Synergis.Common.CardholderGroupParentHelper;
// The credential identifier model the assign card dialog names from the card identifier namespace: the one model of
// the access-control controls library.
global using CredentialIdentifierModel = Lantedor.AccessControl.Windows.Controls.Credentials.CredentialIdentifierModel;
// The card identifier namespace the credentials tab names the credential identifier model from: the access-control
// controls library's credential namespace, which holds that one model.
global using CardIdentifier = Lantedor.AccessControl.Windows.Controls.Credentials;
// The device its unit swapper builds from a device's XML (IDeviceExtensionDescriptor.BuildDeviceFromXml), which its
// files name IDevice without importing a namespace that declares it: the name points them at that one type.
global using IDevice = Lantedor.Sentinel.Common.Interfaces.DeviceExtension.IDeviceExtensionDevice;
