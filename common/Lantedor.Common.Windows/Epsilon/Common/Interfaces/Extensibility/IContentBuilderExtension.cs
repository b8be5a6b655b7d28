using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.Common.Interfaces.Extensibility
{
    /// <summary>A builder of tile contents the workspace asks, by priority, for the content of what is dropped on or sent to a tile.</summary>
    public interface IContentBuilderExtension
    {
        ContentTypes ContentTypes { get; }

        int Priority { get; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        /// <summary>The content of the input; null when the builder does not know it.</summary>
        ITileContentGroup Build(object input);
    }
}
