using Lantedor.Directory.Proxy.Audit;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Maps.Audit
{
    /// <summary>
    /// Manage field add map object
    /// </summary>
    public class AuditFormatterMapObjectAdded : AuditFormatterEntityOwnership
    {
        #region Methods

        /// <summary>
        /// Generates the audit trail message.
        /// </summary>
        /// <param name="group">The group name.</param>
        /// <param name="member">The member name.</param>
        /// <returns>The audit trail message</returns>
        protected override string GenerateMessage(string group, string member)
        {
            // The member fills placeholder {0} and the group fills {1}. The localized format
            // decides the wording and order.
            return string.Format(TLanguage.GetString(13141), member, group);
        }
        #endregion
    }
}
