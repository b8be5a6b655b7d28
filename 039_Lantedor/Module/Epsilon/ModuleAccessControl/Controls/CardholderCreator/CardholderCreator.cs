// The rest of the cardholder creator view (its code-behind is in src/): the dirty state its paper badge menu reads.
namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator
{
    public partial class CardholderCreator
    {
        /// <summary>True when the edited cardholder or its direct access rules changed since they were loaded.</summary>
        private bool IsEntityDirty()
        {
            return Presenter.IsEntityDirty();
        }
    }
}
