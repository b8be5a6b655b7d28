// Written from its callers in 039 (the browse-to-manufacturer action opens an SMC unit's own web address first): the
// descriptor of a unit of the SMC extension, which is not in the checkout (no class implements it here).
namespace Lantedor.AccessControl.Extensions.Interfaces
{
    public interface ISMCDescriptor
    {
        /// <summary>The unit's web address as its extension keeps it; blank for none.</summary>
        string RequestBase { get; }
    }
}
