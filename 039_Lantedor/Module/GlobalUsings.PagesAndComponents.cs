// Names the files of the module's pages, components and unit configuration pages give types declared once for their
// other callers, from namespaces those files do not import: each name points 039's callers at that one type.
// The asset viewer reads an invalidation's groups by the flags' singular name.
global using ValidFlag = Lantedor.Synergis.Common.Enumerations.ValidFlags;
// The cardholder management page's delete reads the update's result, declared beside the proxy's entity manager.
global using EntityUpdateResult = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EntityUpdateResult;
// The peripherals page compares a device's input state, the directory's input device state (042's, as IBODevice gives it).
global using InputState = Lantedor.IntrusionDetection.Ddk.InputState;
