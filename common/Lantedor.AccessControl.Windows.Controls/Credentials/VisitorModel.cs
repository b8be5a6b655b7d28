using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Windows.Controls.Credentials
{
    /// <summary>The model of a visitor in the cardholder creator: a cardholder of the visitor kind.</summary>
    public class VisitorModel : CardholderModel
    {
        public VisitorModel(Lantedor.Workspace.IWorkspace workspace)
            : base(workspace)
        {
        }

        public override EntityType EntityType => EntityType.Visitor;

        /// <summary>True when the custom field values are to be written even if unchanged (a visitor matched with an
        /// archived one is saved as a new visitor).</summary>
        public bool IsCustomFieldDirty { get; set; }

        /// <summary>The cardholder escorting the visitor; empty when none.</summary>
        public System.Guid Escort { get; set; }

        /// <summary>True when the visitor may not be let in without an escort.</summary>
        public bool MandatoryEscort { get; set; }

        /// <summary>False when an escort is mandatory and none is given.</summary>
        public bool IsVisitorEscortValid => !MandatoryEscort || Escort != System.Guid.Empty;
    }
}
