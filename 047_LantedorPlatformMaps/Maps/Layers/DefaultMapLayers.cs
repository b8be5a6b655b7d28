// Written from its callers (MapItem, the field-of-view layer and adorner, MapHost): the ids of the
// layers every map has.
using System;

namespace Lantedor.Platform.Maps.Layers
{
    public static class DefaultMapLayers
    {
        /// <summary>The layer of the items that name no layer of their own.</summary>
        public static readonly Guid DefaultId = new Guid("{B4F1E9A0-1C6B-4D3E-9A51-7E0A3C2D5F10}");

        /// <summary>The layer of the cameras' fields of view.</summary>
        public static readonly Guid FovId = new Guid("{2E6D7C41-8B3A-4F59-A0C2-5D1E9B7F3A24}");
    }
}
