// Written from its caller (047's AuditFormatterMapLayers): a layer of a map as the map's XML keeps it.
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Map
{
    public class LayerXml
    {
        public Guid Id { get; set; }

        public bool IsDisplayed { get; set; }
    }
}
