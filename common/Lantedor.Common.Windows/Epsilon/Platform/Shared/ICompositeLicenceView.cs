using Lantedor.Epsilon.Common.Interfaces.Workspace;

// Written from its implementer in 049 (License/LicenseView).
namespace Lantedor.Epsilon.Platform.Shared
{
    /// <summary>
    /// A licence view made of several pages (overview, one page per product) that the host shows in its
    /// about or licence dialog, once it has a workspace to give it.
    /// </summary>
    public interface ICompositeLicenceView
    {
        /// <summary>Gives the view and its pages the workspace whose Directory licence they show.</summary>
        void Initialize(IWorkspace workspace);
    }
}
