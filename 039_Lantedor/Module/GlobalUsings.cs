// The access-control unit the first commit's 039 files name from the entity namespace is the one entity interface
// declared beside 037's and 038's callers: the name points 039's callers at that one type.
global using IBOAccessControlUnit = Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject.IBOAccessControlUnit;
// The credential its files name from Lantedor.Sentinel.Common.Interfaces.Credentials is the one credential interface
// the readers' credentials (TUndecodedWiegand) implement.
global using ICredential = Lantedor.AccessControl.Credentials.ICredential;
// The event data of the search controls' query, which its files name without importing the directory's event namespace.
global using BeforeQueryLaunchedEventArgs = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs.BeforeQueryLaunchedEventArgs;
