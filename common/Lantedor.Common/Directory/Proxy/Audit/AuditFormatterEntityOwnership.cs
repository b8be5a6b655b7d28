// Written from its subclass (047's AuditFormatterMapObjectAdded): the audit text of an entity that
// joined or left another (a member and its group), worded by the subclass.
using Lantedor.Platform.Audit;

namespace Lantedor.Directory.Proxy.Audit
{
    public abstract class AuditFormatterEntityOwnership : AuditFormatter
    {
        /// <summary>The group's and the member's names, as the record's value keeps them ("group,member").</summary>
        public override AuditDataDisplay Translate(AuditData auditData, AuditAttribute auditAttribute)
        {
            string[] names = (auditData.ValueEx ?? string.Empty).Split(new[] { ',' }, 2);
            string group = names[0];
            string member = names.Length > 1 ? names[1] : string.Empty;
            return new AuditDataDisplay(auditData.EntityId, auditData.PropertyId) { Message = GenerateMessage(group, member) };
        }

        protected abstract string GenerateMessage(string group, string member);
    }
}
