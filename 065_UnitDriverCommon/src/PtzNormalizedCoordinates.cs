using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace UnitDriverCommon
{
    /// <summary>
    /// Holds PTZ coordinates as raw strings keyed by XML element name, so unknown elements survive
    /// a parse and re-serialize round trip.
    /// </summary>
    public sealed class PtzNormalizedCoordinates
    {
        /// <summary>
        /// Dictionary containing the normalized coordinates
        /// </summary>
        private Dictionary<string, string> m_normalizedCoordinates;

        /// <summary>
        /// Accesses a normalized coordinate stored in this object by its key
        /// </summary>
        /// <param name="coordinateKey">Should be one of the standard normalized coordinates or one of the legacy coordinates</param>
        /// <returns>The value of the coordinate, or null if the coordinate does not exist or the key is invalid</returns>
        public string this[string coordinateKey]
        {
            // Null or empty keys read as null rather than throwing on the dictionary lookup.
            get
            {
                if(string.IsNullOrEmpty(coordinateKey))
                {
                    return null;
                }

                if(m_normalizedCoordinates.TryGetValue(coordinateKey,out string val))
                {
                    return val;
                }

                return null;
            }
            // Null or empty keys are silently ignored; a null value is stored and becomes an empty
            // element in the XML.
            set
            {
                if(!string.IsNullOrEmpty(coordinateKey))
                {
                    m_normalizedCoordinates[coordinateKey] = value;
                }
            }
        }

        #region Properties for standard normalized coordinates

        /// <summary>
        /// Indicates whether the normalized position contains a value for pan in the spherical coordinate space.
        /// </summary>
        public bool ContainsSphericalSpacePanValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("SphericalSpacePan");
            }
        }

        /// <summary>
        /// Gets or sets the pan value in the spherical space.
        /// </summary>
        public double SphericalSpacePanValue
        {
            get
            {
                return GetDoubleValueForKey("SphericalSpacePan");
            }
            set
            {
                m_normalizedCoordinates["SphericalSpacePan"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains a value for tilt in the spherical coordinate space.
        /// </summary>
        public bool ContainsSphericalSpaceTiltValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("SphericalSpaceTilt");
            }
        }

        /// <summary>
        /// Gets or sets the tilt value in the spherical space.
        /// </summary>
        public double SphericalSpaceTiltValue
        {
            get
            {
                return GetDoubleValueForKey("SphericalSpaceTilt");
            }
            set
            {
                m_normalizedCoordinates["SphericalSpaceTilt"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains a value for zoom.
        /// </summary>
        public bool ContainsZoomFactorValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("ZoomFactor");
            }
        }

        /// <summary>
        /// Gets or sets the zoom value.
        /// </summary>
        public double ZoomFactorValue
        {
            get
            {
                return GetDoubleValueForKey("ZoomFactor");
            }
            set
            {
                m_normalizedCoordinates["ZoomFactor"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains a value for pan in the Unknown Space.
        /// </summary>
        public bool ContainsUnknownSpacePanValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("UnknownSpacePan");
            }
        }

        /// <summary>
        /// Gets or sets the pan value in the Unknown Space.
        /// </summary>
        public double UnknownSpacePanValue
        {
            get
            {
                return GetDoubleValueForKey("UnknownSpacePan");
            }
            set
            {
                m_normalizedCoordinates["UnknownSpacePan"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains a value for tilt in the Unknown Space.
        /// </summary>
        public bool ContainsUnknownSpaceTiltValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("UnknownSpaceTilt");
            }
        }

        /// <summary>
        /// Gets or sets the tilt value in the Unknown Space.
        /// </summary>
        public double UnknownSpaceTiltValue
        {
            get
            {
                return GetDoubleValueForKey("UnknownSpaceTilt");
            }
            set
            {
                m_normalizedCoordinates["UnknownSpaceTilt"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains a value for zoom in the Unknown Space.
        /// </summary>
        public bool ContainsUnknownSpaceZoomValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("UnknownSpaceZoom");
            }
        }

        /// <summary>
        /// Gets or sets the zoom value in the Unknown Space.
        /// </summary>
        public double UnknownSpaceZoomValue
        {
            get
            {
                return GetDoubleValueForKey("UnknownSpaceZoom");
            }
            set
            {
                m_normalizedCoordinates["UnknownSpaceZoom"] = FormatDouble(value);
            }
        }
        #endregion

        /// <summary>
        /// Constructs a new instance of the PtzNormalizedPosition class without any values set.
        /// </summary>
        public PtzNormalizedCoordinates()
        {
            m_normalizedCoordinates = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructs a new instance of the PtzNormalizedPosition class using the normalized position from an 
        /// AddEvent script.
        /// </summary>
        /// <param name="xmlNormalizedCoordinates">The normalized position XML string from an AddEvent script.</param>
        internal PtzNormalizedCoordinates(string xmlNormalizedCoordinates)
        {
            // The dictionary must exist before parsing so a bad or empty string still yields a
            // usable, empty instance.
            m_normalizedCoordinates = new Dictionary<string, string>();

            XDocument doc = null;
            try
            {
                // Null becomes an empty string, which fails to parse and is caught below, so null
                // and malformed input both give no coordinates.
                doc = XDocument.Parse(xmlNormalizedCoordinates ?? string.Empty);
            }
            catch (XmlException)
            {
                doc = null;
            }

            if (doc != null && doc.Root != null)
            {
                // Only direct children of the root are read; the root name is not checked.
                // Duplicate element names keep the last value.
                foreach (var node in doc.Root.Elements())
                {
                    if(node != null && node.Name != null)
                    {
                        m_normalizedCoordinates[node.Name.LocalName] = node.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Constructs a new instance of the PtzNormalizedPosition class with information used to calcualte the legacy coordinates
        /// </summary>
        public PtzNormalizedCoordinates(double panOffset, double tiltOffset, bool invertPan, bool invertTilt) : this()
        {
            // These settings only affect the legacy PanPos and TiltPos conversions, not the
            // spherical or unknown-space values.
            PanOffset = panOffset;
            TiltOffset = tiltOffset;
            InvertPan = invertPan;
            InvertTilt = invertTilt;
        }

        /// <summary>
        /// Converts the current state to an XML string
        /// </summary>
        /// <returns>AddEvent normalized position representation of the current state</returns>
        internal string ConvertToXml()
        {
            // Dictionary order is not guaranteed, so element order in the output may differ from
            // the parsed input.
            XElement root = new XElement("PtzNormalizedPosition");
            foreach (KeyValuePair<string,string> kvPair in m_normalizedCoordinates)
            {
                root.Add( new XElement(kvPair.Key, kvPair.Value) );
            }
            return root.ToString();
        }

        /// <summary>
        /// Gets a double value for a key.  Returns double.NaN if the value could not be found or parsed.
        /// </summary>
        /// <param name="key">Key to use to find the value</param>
        /// <returns>Value of the key, double.NaN if value was not found or could not be parsed</returns>
        private double GetDoubleValueForKey(string key)
        {
            // Missing or unparsable values give NaN, so callers should check the Contains
            // properties or use double.IsNaN.
            if(m_normalizedCoordinates.TryGetValue(key, out string valueString))
            {
                if (double.TryParse(
                    valueString,
                    NumberStyles.AllowLeadingWhite | 
                    NumberStyles.AllowTrailingWhite | 
                    NumberStyles.AllowLeadingSign | 
                    NumberStyles.AllowDecimalPoint | 
                    NumberStyles.AllowThousands | 
                    NumberStyles.AllowExponent,
                    CultureInfo.InvariantCulture, 
                    out double result))
                {
                    return result;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// Formats a value to be safely serialized in the XML
        /// </summary>
        /// <param name="value">Value to format</param>
        /// <returns>String representation of the value</returns>
        private string FormatDouble(double value)
        {
            // G7 with invariant culture keeps a dot decimal separator whatever the thread culture;
            // precision is limited to 7 significant digits, so 123.456789 is written as
            // "123.4568".
            return value.ToString("G7", CultureInfo.InvariantCulture);
        }

        #region Legacy Coordinates

        /// <summary>
        /// Pan offset used for calculating legacy pan values
        /// </summary>
        internal double PanOffset { get; set; }

        /// <summary>
        /// Tilt offset used for calculating legacy tilt values
        /// </summary>
        internal double TiltOffset { get; set; }

        /// <summary>
        /// Whether pan should be inverted when calculating legacy pan values
        /// </summary>
        internal bool InvertPan { get; set; }

        /// <summary>
        /// Whether tilt should be inverted when calculating legacy tilt values
        /// </summary>
        internal bool InvertTilt { get; set; }

        /// <summary>
        /// Indicates whether the normalized position contains a value for legacy pan.
        /// </summary>
        public bool ContainsLegacyPanValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("PanPos");
            }
        }

        /// <summary>
        /// Gets or sets the pan value in the legacy coordinate space.
        /// </summary>
        public double LegacyPanValue
        {
            get
            {
                // The stored PanPos is normalized; reading reverses the offset and inversion to
                // return the legacy value.
                double pan = GetDoubleValueForKey("PanPos");
                return ReversePanOffsetAndInversion(pan);
            }
            set
            {
                // Writing applies the offset and inversion first, so PanPos is always stored in
                // [0, 360).
                value = ApplyPanOffsetAndInversion(value);
                m_normalizedCoordinates["PanPos"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains a value for legacy tilt.
        /// </summary>
        public bool ContainsLegacyTiltValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("TiltPos");
            }
        }

        /// <summary>
        /// Gets or sets the tilt value in the legacy coordinate space.
        /// </summary>
        public double LegacyTiltValue
        {
            get
            {
                double tilt = GetDoubleValueForKey("TiltPos");
                return ReverseTiltOffsetAndInversion(tilt);
            }
            set
            {
                // TiltPos is stored in (-180, 180] after the offset and inversion are applied.
                value = ApplyTiltOffsetAndInversion(value);
                m_normalizedCoordinates["TiltPos"] = FormatDouble(value);
            }
        }


        /// <summary>
        /// Indicates whether the normalized position contains a value for legacy zoom.
        /// </summary>
        public bool ContainsLegacyZoomValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("ZoomPos");
            }
        }

        /// <summary>
        /// Gets or sets the zoom value in the legacy coordinate space.
        /// </summary>
        public double LegacyZoomValue
        {
            get
            {
                return GetDoubleValueForKey("ZoomPos");
            }
            set
            {
                m_normalizedCoordinates["ZoomPos"] = FormatDouble(value);
            }
        }

        /// <summary>
        /// Indicates whether the normalized position contains context data.
        /// </summary>
        public bool ContainsContextDataValue
        {
            get
            {
                return m_normalizedCoordinates.ContainsKey("ContextData");
            }
        }

        /// <summary>
        /// Gets or sets the context data as an integer.
        /// </summary>
        public int ContextDataValue
        {
            get
            {
                // A missing or non-integer ContextData reads as int.MinValue, which is distinct
                // from the -1 default written by Serialize.
                if (!m_normalizedCoordinates.TryGetValue("ContextData", out string contextValue) ||
                    !int.TryParse(contextValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result))
                {
                    result = int.MinValue;
                }

                return result;
            }
            set
            {
                m_normalizedCoordinates["ContextData"] = value.ToString(CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Serializes the current normalized position into a normalized position XML.
        /// </summary>
        /// <returns>An normalized position XML string.</returns>
        public string Serialize()
        {
            // Serialize fills defaults into this instance, so calling it changes the Contains
            // results afterwards. With an offset set, a default legacy pan of 0 is stored as the
            // offset-adjusted value, not as 0.
            if (!ContainsLegacyPanValue) LegacyPanValue = 0.0;
            if (!ContainsLegacyTiltValue) LegacyTiltValue = 0.0;
            if (!ContainsLegacyZoomValue) LegacyZoomValue = 0.0;
            if (!ContainsContextDataValue) ContextDataValue = -1;

            return this.ConvertToXml();
        }

        /// <summary>
        /// Applies an offset and/or inversion to a pan value.  Used to calculate normailzed
        /// pan based on legacy pan and hardware-specific values
        /// </summary>
        /// <param name="pan">pan value</param>
        /// <returns>pan value with adjustments</returns>
        public double ApplyPanOffsetAndInversion(double pan)
        {
            // Offset is subtracted before inversion, so Reverse must invert before adding the
            // offset back. Example: offset 30, inverted, legacy 10 gives -(10-30)=20.
            if (PanOffset != 0.0)
            {
                pan = pan - PanOffset;
            }

            if (InvertPan)
            {
                pan = pan * -1.0;
            }

            // C# % keeps the dividend's sign, so negative results are shifted up by 360; for
            // example -20 becomes 340.
            pan = pan % 360.0;
            if (pan < 0.0)
            {
                pan = pan + 360.0;
            }
            return pan;
        }

        /// <summary>
        /// Applies an offset and/or inversion to a tilt value.  Used to calculate normailzed
        /// tilt based on legacy tilt and hardware-specific values
        /// </summary>
        /// <param name="tilt">tilt value</param>
        /// <returns>tilt value with adjustments</returns>
        public double ApplyTiltOffsetAndInversion(double tilt)
        {
            if (TiltOffset != 0.0)
            {
                tilt = tilt - TiltOffset;
            }

            if (InvertTilt)
            {
                tilt = tilt * -1.0;
            }

            // Wraps the result into [-180, 180]; for example 270 becomes -90 and -200 becomes 160.
            tilt = tilt % 360.0;
            if (tilt > 180.0)
            {
                tilt = tilt - 360.0;
            }

            if (tilt < -180.0)
            {
                tilt = tilt + 360.0;
            }
            return tilt;
        }

        /// <summary>
        /// Reverses an offset and/or inversion for a pan value.  Used to calculate legacy
        /// pan based on normalized pan
        /// </summary>
        /// <param name="pan">pan value</param>
        /// <returns>pan value with adjustments</returns>
        public double ReversePanOffsetAndInversion(double pan)
        {
            // Exact inverse of ApplyPanOffsetAndInversion with the steps in reverse order.
            // Example: offset 30, inverted, input 20 gives -20+30=10.
            if (InvertPan)
            {
                pan = pan * -1.0;
            }

            if (PanOffset != 0.0)
            {
                pan = pan + PanOffset;
            }

            pan = pan % 360.0;
            if (pan < 0.0)
            {
                pan = pan + 360.0;
            }
            return pan;
        }

        /// <summary>
        /// Reverses an offset and/or inversion for a tilt value.  Used to calculate legacy 
        /// tilt based on normalized tilt
        /// </summary>
        /// <param name="tilt">tilt value</param>
        /// <returns>tilt value with adjustments</returns>
        public double ReverseTiltOffsetAndInversion(double tilt)
        {
            // Mirrors ApplyTiltOffsetAndInversion in reverse order. NaN input stays NaN through
            // every step.
            if (InvertTilt)
            {
                tilt = tilt * -1.0;
            }

            if (TiltOffset != 0.0)
            {
                tilt = tilt + TiltOffset;
            }

            tilt = tilt % 360.0;
            if (tilt > 180.0)
            {
                tilt = tilt - 360.0;
            }

            if (tilt < -180.0)
            {
                tilt = tilt + 360.0;
            }

            return tilt;
        }

        /// <summary>
        /// Deserializes an XML string into a normalized position.
        /// </summary>
        /// <param name="normalizedPositionXml">The string containing the XML representation of a normalized position.</param>
        /// <returns>An instance of the PtzNormalizedCoordinates class containing information from the provided XMl string</returns>
        public static PtzNormalizedCoordinates Deserialize(string normalizedPositionXml)
        {
            // Never returns null; malformed XML yields an empty instance.
            return new PtzNormalizedCoordinates(normalizedPositionXml);
        }

        #endregion
    }
}
