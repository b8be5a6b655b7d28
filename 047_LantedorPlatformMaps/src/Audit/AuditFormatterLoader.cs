/*
 * Registers the map-object audit formatters with the audit extraction engine. Each call pairs one
 * fixed identifier and the shared value 4794 with a formatter type. One identifier maps to the
 * added formatter, one maps to the removed formatter, and the remaining five all share the edited
 * formatter.
 */
using Lantedor.Platform.Audit;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Workflows;

namespace Lantedor.Platform.Maps.Audit
{
    /// <summary>
    /// AuditAttributeLoader designates a class that defines audit attributes for various service objects.
    /// </summary>
    public class AuditFormatterLoader : IAuditFormatterLoader
    {
        /// <summary>
        /// Registers the attributes.
        /// </summary>
        /// <param name="wfAuditTrails">The audit trails.</param>
        public void RegisterAttributes(IAuditExtractionEngine wfAuditTrails)
        {
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("2C3D6111-56CF-410C-9FDA-55BC59EA99F1", 4794, typeof(AuditFormatterMapObjectAdded)));
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("F7FA7789-A7F0-47B4-837A-7910B0F97577", 4794, typeof(AuditFormatterMapObjectRemoved)));
            // This line and the four after it reuse the edited formatter, so any change to that
            // class affects how all five identifiers are shown.
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("4DDC8E4D-C063-42EE-A5F4-B254B9C4D3DF", 4794, typeof(AuditFormatterMapObjectEdited)));
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("F4EC70CA-EB69-429C-85E0-944D22498668", 4794, typeof(AuditFormatterMapObjectEdited)));
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("0CE04725-3CCA-49B1-AC12-D3F9FE4260FC", 4794, typeof(AuditFormatterMapObjectEdited)));
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("B907DC6B-6A73-4939-B6A7-73AD60502B7A", 4794, typeof(AuditFormatterMapObjectEdited)));
            wfAuditTrails.AddAuditAttribute(new CustomAuditAttribute("ACC6522E-63D2-4613-A763-CF0A1FB69FCC", 4794, typeof(AuditFormatterMapObjectEdited)));
        }
    }
}
