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
    }
}
