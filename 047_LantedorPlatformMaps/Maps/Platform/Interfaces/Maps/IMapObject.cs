// Written from its implementer (MapObject) and callers (MapHost, clustering, smart-click): an
// object placed on a map.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapObject
    {
        Guid Type { get; }

        Guid Guid { get; }

        Guid Id { get; }

        Guid? Map { get; }

        Guid? Link { get; }

        Guid LayerId { get; }

        double Latitude { get; set; }

        double Longitude { get; set; }

        double RelativeHeight { get; set; }

        double RelativeWidth { get; set; }

        double Rotation { get; set; }

        int ZIndex { get; set; }

        bool IsClusterable { get; }

        IMapObjectProvider Owner { get; }

        /// <summary>The object's serialized data, as the map keeps it.</summary>
        string Data { get; set; }

        bool IsSerializable { get; }

        /// <summary>The fields of the last event shown on the object.</summary>
        Lantedor.Synergis.Common.Interfaces.Fields.FieldsCollection Fields { get; set; }

        System.Windows.Point Scale { get; set; }

        IEnumerable<Lantedor.Epsilon.Common.Interfaces.Pages.PrefetchQueryData> Prefetch();

        IWorkspace Workspace { get; }

        void Initialize(IWorkspace workspace, IMapObjectProvider owner);

        IMapObjectView CreateView(IMapContext context);

        bool IsValid();

        string Serialize(Guid mapId);

        void Deserialize(Guid mapId, string xml);
    }
}
