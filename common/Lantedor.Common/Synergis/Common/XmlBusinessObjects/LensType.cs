// Written from its callers in 054 (the camera hardware page lists the lens types a camera supports, by maker, and
// picks the camera's own by its identifier).
using System;

namespace Lantedor.Synergis.Common.XmlBusinessObjects
{
    /// <summary>A type of camera lens (a fisheye or panomorph lens of a maker) that the video client can dewarp.</summary>
    [Serializable]
    public class LensType
    {
        public LensType()
        {
        }

        public LensType(Guid id, string manufacturer, bool onlyAvailableWhenSpecified)
        {
            Id = id;
            Manufacturer = manufacturer;
            OnlyAvailableWhenSpecified = onlyAvailableWhenSpecified;
        }

        public Guid Id { get; set; }

        /// <summary>The lens's maker, as the hardware page shows it.</summary>
        public string Manufacturer { get; set; }

        /// <summary>True for a lens offered only to a camera that already names it.</summary>
        public bool OnlyAvailableWhenSpecified { get; set; }
    }
}
