// Written from its caller (047's AuditFormatterMapLayers): whether items joined or left a list.
namespace Lantedor.Platform.Audit
{
    public enum ListItemAdditionType
    {
        Add,
        Remove
    }
}
