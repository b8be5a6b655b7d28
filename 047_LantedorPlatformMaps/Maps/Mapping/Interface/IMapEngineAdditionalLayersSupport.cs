// Written from its callers (GeographicMapCanvas, MapLayerSelectionCtl): a map engine that shows layers
// imported from other maps.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Mapping.Controls;

namespace Lantedor.Mapping.Interface
{
    public interface IMapEngineAdditionalLayersSupport
    {
        bool IsProviderInitialized { get; }

        Task LoadMapsAsync(List<IMapTreeItem> maps, CancellationToken cancellationToken);

        Task PopulateLayers(IMapTreeItem map);

        void ZoomToContent(IMapTreeItem item);

        Task MoveLayer(IMapTreeItem item, int step);

        /// <summary>Keeps the layers as they are, to go back to them when a change is cancelled.</summary>
        void TakeSnapshot();

        /// <summary>Goes back to the layers kept by TakeSnapshot.</summary>
        void RollbackSnapshot();

        /// <summary>The folders of layers of the imported maps.</summary>
        Task<IEnumerable<IMapTreeItem>> GetFolderTreeForItems(IEnumerable<IMapTreeItem> maps);

        void SetSpecificLayerOpacity(IMapTreeItem layer, double opacity);

        void SetSpecificLayerVisibility(IMapTreeItem layer, bool isVisible);
    }
}
