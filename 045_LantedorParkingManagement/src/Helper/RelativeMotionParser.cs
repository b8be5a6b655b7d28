/*
 * Extracts a camera's relative motion from a read's XML attribute string. Parse finds the first
 * Attribute element whose name attribute is RelativeMotion. It then matches that element's text
 * against a small table of accepted spellings. Blank input, a missing or unrecognized value, and
 * malformed XML all yield Unknown, and parse failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.ParkingManagement.Helper
{
    public class RelativeMotionParser
    {
        private const string AttributeKey = "Attribute";
        private const ParkingCameraRelativeMotion DefaultRelativeMotion = ParkingCameraRelativeMotion.Unknown;
        private readonly ILogger m_logger;
        private const string NameAttribute = "name";
        private const string RelativeMotionValue = "RelativeMotion";

        public RelativeMotionParser(ILogger logger)
        {
            Guard.ArgumentNotNull(logger, nameof(logger));
            m_logger = logger;
        }

        /// <summary>
        /// Each motion lists the spellings accepted for it; Unknown has no entry, so it is reached
        /// only through the default.
        /// </summary>
        private static readonly Dictionary<ParkingCameraRelativeMotion, List<string>> s_relativeMotionMappings = new Dictionary<ParkingCameraRelativeMotion, List<string>>
        {
            {ParkingCameraRelativeMotion.Approaching, new List<string> {"Approaching", "Closer"}},
            {ParkingCameraRelativeMotion.MovingAway, new List<string> {"Farther", "MovingAway"}}
        };

        public ParkingCameraRelativeMotion Parse(string xmlAttributes)
        {
            if (string.IsNullOrWhiteSpace(xmlAttributes))
            {
                return DefaultRelativeMotion;
            }

            try
            {
                var xDocument = XDocument.Parse(xmlAttributes);
                // Descendants finds Attribute elements at any depth; element names must match
                // exactly, while the name attribute's value is compared leniently through
                // IsXmlValueEqual.
                var relativeMotionValue = xDocument.Descendants(AttributeKey).Where(x => IsXmlValueEqual(x.Attribute(NameAttribute)?.Value, RelativeMotionValue)).Select(x => x.Value).FirstOrDefault();
                if (string.IsNullOrWhiteSpace(relativeMotionValue))
                {
                    return DefaultRelativeMotion;
                }
                // No spelling appears under two motions, so at most one mapping matches and First
                // simply takes it.
                var mappings = s_relativeMotionMappings.Where(stringList => stringList.Value.Any(s => IsXmlValueEqual(relativeMotionValue, s))).ToList();
                return mappings.Any() ? mappings.First().Key : DefaultRelativeMotion;
            }
            catch (Exception e)
            {
                // The null-conditional skips tracing when Error is null, and the raw XML is
                // included in the message to show what failed.
                m_logger.Error?.Trace(e, $"Failed to parse read attributes: {xmlAttributes}");
                return DefaultRelativeMotion;
            }
        }

        /// <summary>
        /// Spaces are removed and case is ignored before comparing, so "Moving Away" and
        /// "movingaway" both match MovingAway; a blank value on either side never matches.
        /// </summary>
        private static bool IsXmlValueEqual(string string1, string string2)
        {
            if (string.IsNullOrWhiteSpace(string1) || string.IsNullOrWhiteSpace(string2))
                return false;
            return string.Compare(string1.Replace(" ", string.Empty), string2.Replace(" ", string.Empty), StringComparison.InvariantCultureIgnoreCase) == 0;
        }
    }
}
