// Written from its callers (040's IO configuration report names a unit's kind by its extension type).
namespace Lantedor.Sentinel.Common.Enumerations
{
    public enum AccessControlUnitType
    {
        Controller,
        MinimalController,
        DataAppender,
        IPSecDataAppender,
        IPEBridge,
        MSC1600,
    }
}
