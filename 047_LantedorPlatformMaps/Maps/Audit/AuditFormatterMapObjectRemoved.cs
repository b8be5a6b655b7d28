// Written from its registration (AuditFormatterLoader), after its sibling AuditFormatterMapObjectAdded:
// the audit text of a map object removed on a map.
using Lantedor.Directory.Proxy.Audit;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Audit
{
    public class AuditFormatterMapObjectRemoved : AuditFormatterEntityOwnership
    {
        protected override string GenerateMessage(string group, string member)
        {
            return string.Format(TLanguage.GetString(13142), member, group);
        }
    }
}
