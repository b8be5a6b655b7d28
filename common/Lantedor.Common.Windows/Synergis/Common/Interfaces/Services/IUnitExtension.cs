// Written from its callers in 039 and 043 (an extension found by IUnitExtensionService, read for its name or
// asked as the kind of extension a part knows).
namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>A unit extension: the plug-in of one manufacturer's units.</summary>
    public interface IUnitExtension
    {
        string Name { get; }
    }
}
