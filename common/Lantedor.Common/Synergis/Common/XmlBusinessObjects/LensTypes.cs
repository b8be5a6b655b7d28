// Written from its callers in 054 (the camera hardware page lists the lens types of the camera unit's maker).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Common.XmlBusinessObjects
{
    /// <summary>The lens types the client can dewarp. The dewarping lens types are the media engine's and are not in
    /// this checkout, so none stands here: every camera lists only "(none)".</summary>
    public static class LensTypes
    {
        private static readonly List<LensType> s_lensTypes = new List<LensType>();

        /// <summary>The lens types of this maker (the case of its name aside) and those of no maker.</summary>
        public static IEnumerable<LensType> ListSupportedLensTypes(string manufacturer)
        {
            return s_lensTypes.Where(t => string.IsNullOrEmpty(t.Manufacturer) || string.Equals(t.Manufacturer, manufacturer, StringComparison.OrdinalIgnoreCase));
        }
    }
}
