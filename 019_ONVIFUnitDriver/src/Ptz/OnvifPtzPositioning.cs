/*
 * Translates between the driver's integer pan, tilt and zoom values (hundredths of a unit) and
 * ONVIF PTZ vectors, choosing for each kind of move the best coordinate space the camera's PTZ
 * node offers. InitializePositions and InitializeTranslations read PtzNode.SupportedPTZSpaces,
 * store the chosen space descriptions and bind the matching conversion delegates. They must run
 * before the Calculate methods that invoke those delegates, and InitializePositions must come
 * first: the relative millimeter zoom choice checks the absolute zoom space.
 * CalculateAbsolutePosition and CalculateRelativePosition build PTZVector objects from driver
 * values. CalculatePosition turns a camera vector back into driver values and fills a
 * PtzNormalizedCoordinates record, which the normalized overload of CalculateAbsolutePosition can
 * later replay.
 */
using OnvifServicesLatest;
using System;
using System.Linq;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.Ptz
{
    internal class OnvifPtzPositioning
    {
        #region Private delegate

        /// <summary>
        /// Signature shared by the spherical and generic pan/tilt converters, so absolute and
        /// relative conversion can bind either one; the four min/max arguments give the driver-side
        /// range that only the generic converter maps from.
        /// </summary>
        private delegate Vector2D GetPanTiltDelegate(Space2DDescription space, float pan, float tilt, float minPan, float minTilt, float maxPan, float maxTilt);
        /// <summary>
        /// Signature shared by the millimeter and generic zoom converters; minZoomFactor is the low
        /// end of the driver zoom range, 1 for absolute moves and -MaxZoomFactor for relative
        /// moves, and only the generic converter reads it.
        /// </summary>
        private delegate Vector1D GetZoomDelegate(Space1DDescription space, float zoomPosition, float minZoomFactor);
        /// <summary>
        /// Rebuilds a pan/tilt vector from a stored record, returning null when the record lacks
        /// the values for the bound space.
        /// </summary>
        private delegate Vector2D GetNormalizedPanTiltDelegate(PtzNormalizedCoordinates normalizedCoordinates);
        /// <summary>
        /// Zoom counterpart of the normalized pan/tilt delegate, also returning null when the
        /// needed stored value is missing.
        /// </summary>
        private delegate Vector1D GetNormalizedZoomDelegate(PtzNormalizedCoordinates normalizedCoordinates);

        #endregion

        #region private members

        /// <summary>
        /// Absolute pan/tilt space chosen at initialization, or null when no usable one exists; it
        /// decides IsAbsolutePositionSupported together with the zoom space and supplies the
        /// clamping bounds for the normalized converters.
        /// </summary>
        private Space2DDescription m_absolutePanTiltPositionSpace;
        /// <summary>
        /// Absolute zoom space; in the millimeter case its XRange.Min also serves as the focal
        /// length of factor 1 in GetZoomMillimeter, for both absolute and relative moves.
        /// </summary>
        private Space1DDescription m_absoluteZoomPositionSpace;
        /// <summary>
        /// Relative spaces are set only by InitializeTranslations and decide
        /// IsRelativePositionSupported.
        /// </summary>
        private Space2DDescription m_relativePanTiltTranslationSpace;
        private Space1DDescription m_relativeZoomTranslationSpace;
        /// <summary>
        /// Converter delegates stay null until the matching Initialize method reaches a branch that
        /// assigns them, so no Calculate method may be called before that.
        /// </summary>
        private GetPanTiltDelegate GetPanTiltPosition;
        private GetPanTiltDelegate GetPanTiltTranslation;
        private GetZoomDelegate GetZoomPosition;
        private GetZoomDelegate GetZoomTranslation;
        /// <summary>
        /// Unlike the main converters, which are assigned in both branches, the normalized
        /// converters are assigned only when the preferred space or the generic space is actually
        /// found.
        /// </summary>
        private GetNormalizedPanTiltDelegate GetNormalizedPanTiltPosition;
        private GetNormalizedZoomDelegate GetNormalizedZoomPosition;

        #endregion

        #region public members

        /// <summary>
        /// Must be set before either Initialize method and before CalculatePosition, which reads
        /// its space arrays directly instead of the stored choices.
        /// </summary>
        public PTZNode PtzNode { get; set; }

        /// <summary>
        /// True only when both an absolute pan/tilt and an absolute zoom space were chosen; missing
        /// either one makes absolute moves unsupported as a whole.
        /// </summary>
        public Boolean IsAbsolutePositionSupported
        {
            get { return m_absolutePanTiltPositionSpace != null && m_absoluteZoomPositionSpace != null; }
        }

        /// <summary>
        /// Same rule for relative moves: both translation spaces must have been found.
        /// </summary>
        public Boolean IsRelativePositionSupported
        {
            get { return m_relativePanTiltTranslationSpace != null && m_relativeZoomTranslationSpace != null; }
        }

        /// <summary>
        /// Whether spherical space is supported or not
        /// </summary>
        public Boolean IsSphericalSpaceSupported { get; private set; }

        /// <summary>
        /// Whether zoom factor space is supported or not
        /// </summary>
        public Boolean IsZoomFactorSpaceSupported { get; private set; }

        /// <summary>
        /// Whether unknown pan/tilt space is supported or not
        /// </summary>
        public Boolean IsUnknownSpacePanTiltSupported { get; private set; }

        /// <summary>
        /// Whether unknown zoom space is supported or not
        /// </summary>
        public Boolean IsUnknownSpaceZoomSupported { get; private set; }

        /// <summary>
        /// Actual max pan value
        /// </summary>
        public float MaxPan { get; set; }

        /// <summary>
        /// Actual min pan value
        /// </summary>
        public float MinPan { get; set; }

        /// <summary>
        /// Actual max tilt value
        /// </summary>
        public float MaxTilt { get; set; }

        /// <summary>
        /// Actual min tilt value
        /// </summary>
        public float MinTilt { get; set; }

        /// <summary>
        /// Actual max zoom value
        /// </summary>
        public float MaxZoomFactor { get; set; }

        /// <summary>
        /// Spherical space max pan value
        /// </summary>
        public float SphericalSpacePanMax { get; private set; }

        /// <summary>
        /// Spherical space min pan value
        /// </summary>
        public float SphericalSpacePanMin { get; private set; }

        /// <summary>
        /// Spherical space max tilt value
        /// </summary>
        public float SphericalSpaceTiltMax { get; private set; }

        /// <summary>
        /// Spherical space min tilt value
        /// </summary>
        public float SphericalSpaceTiltMin { get; private set; }

        /// <summary>
        /// Zoom factor space max zoom
        /// </summary>
        public float ZoomFactorSpaceMax { get; private set; }

        /// <summary>
        /// Zoom factor space min zoom
        /// </summary>
        public float ZoomFactorSpaceMin { get; private set; }

        /// <summary>
        /// Unknown space max pan value
        /// </summary>
        public float UnknownSpacePanMax { get; private set; }

        /// <summary>
        /// Unknown space min pan value
        /// </summary>
        public float UnknownSpacePanMin { get; private set; }

        /// <summary>
        /// Unknown space max tilt value
        /// </summary>
        public float UnknownSpaceTiltMax { get; private set; }

        /// <summary>
        /// Unknown space min tilt value
        /// </summary>
        public float UnknownSpaceTiltMin { get; private set; }

        /// <summary>
        /// Unknown space max zoom
        /// </summary>
        public float UnknownSpaceZoomMax { get; private set; }

        /// <summary>
        /// Unknown space min zoom
        /// </summary>
        public float UnknownSpaceZoomMin { get; private set; }

        /// <summary>
        /// Chooses the absolute spaces and, as a side effect, sets MinPan/MaxPan, MinTilt/MaxTilt
        /// and MaxZoomFactor; with no node or no space list nothing is assigned and
        /// IsAbsolutePositionSupported stays false.
        /// </summary>
        public void InitializePositions()
        {
            if (PtzNode != null && PtzNode.SupportedPTZSpaces != null)
            {
                if (PtzNode.SupportedPTZSpaces.AbsolutePanTiltPositionSpace != null)
                {
                    // FindBestAbsolutePanTiltSpace configure GetPanTiltPosition delegate
                    m_absolutePanTiltPositionSpace = FindBestAbsolutePanTiltSpace(PtzNode.SupportedPTZSpaces.AbsolutePanTiltPositionSpace);
                }

                if (PtzNode.SupportedPTZSpaces.AbsoluteZoomPositionSpace != null)
                {
                    // FindBestAbsoluteZoomSpace configure GetZoomPosition delegate
                    m_absoluteZoomPositionSpace = FindBestAbsoluteZoomSpace(PtzNode.SupportedPTZSpaces.AbsoluteZoomPositionSpace);
                }
            }
        }

        /// <summary>
        /// Run after InitializePositions: FindBestRelativeZoomSpace only takes the millimeter
        /// translation space when the absolute zoom space is already the millimeter one, and
        /// relative conversion reuses the ranges InitializePositions set.
        /// </summary>
        public void InitializeTranslations()
        {
            if (PtzNode != null && PtzNode.SupportedPTZSpaces != null)
            {
                if (PtzNode.SupportedPTZSpaces.RelativePanTiltTranslationSpace != null)
                {
                    // FindBestRelativePanTiltSpace configure GetPanTiltTranslation delegate
                    m_relativePanTiltTranslationSpace = FindBestRelativePanTiltSpace(
                        PtzNode.SupportedPTZSpaces.RelativePanTiltTranslationSpace);
                }

                if (PtzNode.SupportedPTZSpaces.RelativeZoomTranslationSpace != null)
                {
                    // FindBestRelativeZoomSpace configure GetZoomTranslation delegate
                    m_relativeZoomTranslationSpace = FindBestRelativeZoomSpace(PtzNode.SupportedPTZSpaces.RelativeZoomTranslationSpace);
                }
            }
        }

        /// <summary>
        /// Inputs are hundredths of a degree or of a zoom factor, so a pan of 4550 becomes 45.5
        /// before conversion.
        /// </summary>
        public PTZVector CalculateAbsolutePosition(int panPosition, int tiltPosition, int zoomPosition)
        {
            PTZVector position = new PTZVector();

            // We can't use SharedUnitDriver functions because the input values
            // range from -360 to 360 that do not correspond to pan/tilt min and max
            position.PanTilt = GetPanTiltPosition(m_absolutePanTiltPositionSpace,
                                                  (float)(panPosition / 100f),
                                                  (float)(tiltPosition / 100f),
                                                  MinPan,
                                                  MinTilt,
                                                  MaxPan,
                                                  MaxTilt);
            // A minimum factor of 1 gives the driver zoom range 1..MaxZoomFactor, so a
            // zoomPosition of 1000 asks for factor 10.
            position.Zoom = GetZoomPosition(m_absoluteZoomPositionSpace, (float)(zoomPosition / 100f), 1);

            return position;
        }

        /// <summary>
        /// Replays a stored record; either part of the result is null when the record lacks the
        /// values for the bound space.
        /// </summary>
        public PTZVector CalculateAbsolutePosition(PtzNormalizedCoordinates normalizedCoordinates)
        {
            PTZVector position = new PTZVector();

            position.PanTilt = GetNormalizedPanTiltPosition(normalizedCoordinates);

            position.Zoom = GetNormalizedZoomPosition(normalizedCoordinates);

            return position;
        }

        public PTZVector CalculateRelativePosition(int panPosition, int tiltPosition, int zoomPosition)
        {
            PTZVector position = new PTZVector();
            // A relative move can go either way, so the driver range is made symmetric around zero
            // from the larger pan magnitude: MinPan 0 and MaxPan 360 give -360..360, and tilt
            // 0..180 gives -180..180.
            float actualMinPan = Math.Max(Math.Abs(MinPan), Math.Abs(MaxPan));
            float actualMinTilt = Math.Max(Math.Abs(MinTilt), Math.Abs(MaxTilt));
            // We can't use SharedUnitDriver functions because the input values
            // range from -360 to 360 that do not correspond to pan/tilt min and max
            position.PanTilt = GetPanTiltTranslation(m_relativePanTiltTranslationSpace,
                                                     (float)(panPosition / 100f),
                                                     (float)(tiltPosition / 100f),
                                                     -actualMinPan,
                                                     -actualMinTilt,
                                                     actualMinPan,
                                                     actualMinTilt);

            // The zoom translation range runs from -MaxZoomFactor to MaxZoomFactor, so zoom can
            // shrink as well as grow; the millimeter converter ignores this bound.
            position.Zoom = GetZoomTranslation(m_relativeZoomTranslationSpace, (float)(zoomPosition / 100f), -MaxZoomFactor);

            return position;
        }

        /// <summary>
        /// Records a position in every form it can be replayed from: the legacy driver values plus
        /// the raw camera coordinates for whichever space was chosen at initialization. A null
        /// record is ignored.
        /// </summary>
        public void NormalizePtzPosition(PTZVector position, int panPosition, int tiltPosition, int zoomFactor, PtzNormalizedCoordinates normalizedPosition)
        {
            if (normalizedPosition == null)
            {
                return;
            }

            //write legacy pan/tilt/zoom values
            normalizedPosition.LegacyPanValue = panPosition / 100f;
            // Legacy values are stored back in whole units, so 4550 becomes 45.5.
            normalizedPosition.LegacyTiltValue = tiltPosition / 100f;
            normalizedPosition.LegacyZoomValue = zoomFactor / 100f;
            // Unused but neccessary field that must be set to -1 to save it to DB
            normalizedPosition.ContextDataValue = -1;

            // Spherical takes precedence, so the unknown-space fields are filled only when the
            // spherical space was not chosen, which matches the normalized converter bound at
            // initialization.
            if (IsSphericalSpaceSupported)
            {
                // Store spherical space pan/tilt
                normalizedPosition.SphericalSpacePanValue = position.PanTilt.x;
                normalizedPosition.SphericalSpaceTiltValue = position.PanTilt.y;
            }
            else if (IsUnknownSpacePanTiltSupported)
            {
                normalizedPosition.UnknownSpacePanValue = position.PanTilt.x;
                normalizedPosition.UnknownSpaceTiltValue = position.PanTilt.y;
            }

            // Zoom factor space is flagged only when the millimeter space was chosen;
            // position.Zoom.x is stored as given, and GetNormalizedZoomFactor later clamps it to
            // the absolute zoom space range.
            if (IsZoomFactorSpaceSupported)
            {
                // Store zoom factor
                normalizedPosition.ZoomFactorValue = position.Zoom.x;
            }
            else if (IsUnknownSpaceZoomSupported)
            {
                normalizedPosition.UnknownSpaceZoomValue = position.Zoom.x;
            }
        }

        /// <summary>
        /// Converts a camera vector into driver hundredths and fills normalizedPosition. PtzNode
        /// and both absolute space arrays must be non-null because FirstOrDefault is called on them
        /// directly. Pan, tilt or zoom stay 0 when the vector's URI is not in the node's lists or
        /// the switch does not handle that space.
        /// </summary>
        public void CalculatePosition(PTZVector position, out int panPosition, out int tiltPosition, out int zoomFactor, PtzNormalizedCoordinates normalizedPosition)
        {
            Single calculatedPan = 0;
            Single calculatedTilt = 0;

            // Find in which space pan/tilt has been expressed
            Space2DDescription pansDescription = PtzNode.SupportedPTZSpaces.AbsolutePanTiltPositionSpace.FirstOrDefault(space => space.URI == position.PanTilt.space);

            if (pansDescription != null)
            {
                switch (pansDescription.URI)
                {
                    // Is it normalized pan and tilt space
                    case "http://www.onvif.org/ver10/tptz/PanTiltSpaces/PositionGenericSpace":
                        // Generic coordinates are mapped back onto the driver range MinPan..MaxPan
                        // set at initialization, the reverse direction of GetPanTiltGeneric.
                        calculatedPan = MsgHelpers.ConvertDriverRangeToExtensionRangeValue(
                            pansDescription.XRange.Min,
                            pansDescription.XRange.Max,
                            MinPan,
                            MaxPan,
                            position.PanTilt.x);

                        calculatedTilt = MsgHelpers.ConvertDriverRangeToExtensionRangeValue(
                            pansDescription.YRange.Min,
                            pansDescription.YRange.Max,
                            MinTilt,
                            MaxTilt,
                            position.PanTilt.y);

                        break;

                    // Is it spherical spaces (Degree units)
                    case "http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalPositionSpaceDegrees":
                        // Spherical values are already degrees and pass through unchanged.
                        calculatedPan = position.PanTilt.x;
                        calculatedTilt = position.PanTilt.y;
                        break;
                }
            }

            // Find in which space zoom has been expressed
            Single calculatedZoom = 0;
            // Same lookup for zoom, against the node's absolute zoom spaces.
            Space1DDescription zoomDescription =
                PtzNode.SupportedPTZSpaces.AbsoluteZoomPositionSpace.FirstOrDefault(space => space.URI == position.Zoom.space);

            if (zoomDescription != null)
            {
                switch (zoomDescription.URI)
                {
                    // Is it normalized spaces
                    case "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionGenericSpace":
                        // Only the generic zoom space is mapped back, onto 1..MaxZoomFactor; a
                        // millimeter reading leaves calculatedZoom at 0 here, though
                        // NormalizePtzPosition still stores it raw.
                        calculatedZoom = MsgHelpers.ConvertDriverRangeToExtensionRangeValue(
                            zoomDescription.XRange.Min,
                            zoomDescription.XRange.Max,
                            1,
                            MaxZoomFactor,
                            position.Zoom.x);
                        break;
                }
            }

            // Casting truncates toward zero: 45.678 degrees becomes 4567, and -0.009 becomes 0.
            panPosition = (Int32)(calculatedPan * 100f);
            tiltPosition = (Int32)(calculatedTilt * 100f);
            zoomFactor = (Int32)(calculatedZoom * 100f);

            // The record receives both the truncated driver values and the untouched camera
            // coordinates.
            NormalizePtzPosition(position, panPosition, tiltPosition, zoomFactor, normalizedPosition);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Prefers the spherical degree space when its four bounds are finite, copying them into
        /// the driver range and the spherical range. Otherwise the generic space is searched, the
        /// driver range is fixed at pan 0..360 and tilt 0..180, and the result may be null, leaving
        /// absolute moves unsupported.
        /// </summary>
        private Space2DDescription FindBestAbsolutePanTiltSpace(Space2DDescription[] spaces)
        {
            Space2DDescription workSpace = null;

            // Try spherical space
            workSpace = spaces.FirstOrDefault(spaceDescription => (String.Compare(spaceDescription.URI, "http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalPositionSpaceDegrees", StringComparison.InvariantCultureIgnoreCase) == 0));
            // Infinite bounds are rejected because the driver range is copied from them and the
            // spherical converter clamps to them.
            if (workSpace != null
                && !Single.IsInfinity(workSpace.XRange.Max)
                && !Single.IsInfinity(workSpace.XRange.Min)
                && !Single.IsInfinity(workSpace.YRange.Max)
                && !Single.IsInfinity(workSpace.YRange.Min))
            {
                // Configure positioning delegates                    
                SetPanTiltRange(workSpace.XRange.Min, workSpace.XRange.Max, workSpace.YRange.Min, workSpace.YRange.Max);
                SetSphericalSpacePanTiltRange(workSpace.XRange.Min, workSpace.XRange.Max, workSpace.YRange.Min, workSpace.YRange.Max);
                GetPanTiltPosition = GetPanTiltSpherical;
                GetNormalizedPanTiltPosition = GetNormalizedPanTiltSpherical;
            }
            else
            {
                // Try generic space
                workSpace = spaces.FirstOrDefault(spaceDescription => spaceDescription.URI == "http://www.onvif.org/ver10/tptz/PanTiltSpaces/PositionGenericSpace");

                // Set default pan/tilt range
                SetPanTiltRange(0, 360, 0, 180);

                //Configure positioning delegates common part
                GetPanTiltPosition = GetPanTiltGeneric;

                // Configure positioning delegates for unknown space
                if (workSpace != null)
                {
                    // The generic bounds become the unknown-space range;
                    // GetNormalizedPanTiltPosition stays unassigned when no generic space exists.
                    SetUnknownSpacePanTiltRange(workSpace.XRange.Min, workSpace.XRange.Max, workSpace.YRange.Min, workSpace.YRange.Max);
                    GetNormalizedPanTiltPosition = GetNormalizedPanTiltUnknown;
                }
            }

            return workSpace;
        }

        /// <summary>
        /// Same preference for relative moves using the spherical translation space; no ranges or
        /// flags are set here, and the generic fallback binds its converter even when no generic
        /// space is found, in which case null is returned.
        /// </summary>
        private Space2DDescription FindBestRelativePanTiltSpace(Space2DDescription[] spaces)
        {
            // Try spherical space
            Space2DDescription workSpace = spaces.FirstOrDefault(spaceDescription => (String.Compare(spaceDescription.URI, "http://www.onvif.org/ver10/tptz/PanTiltSpaces/SphericalTranslationSpaceDegrees", StringComparison.InvariantCultureIgnoreCase) == 0));
            if (workSpace != null
                && !Single.IsInfinity(workSpace.XRange.Max)
                && !Single.IsInfinity(workSpace.XRange.Min)
                && !Single.IsInfinity(workSpace.YRange.Max)
                && !Single.IsInfinity(workSpace.YRange.Min))
            {

                GetPanTiltTranslation = GetPanTiltSpherical;
            }
            else
            {
                // Try generic space
                workSpace = spaces.FirstOrDefault(spaceDescription => spaceDescription.URI == "http://www.onvif.org/ver10/tptz/PanTiltSpaces/TranslationGenericSpace");

                // Configure positioning delegates
                GetPanTiltTranslation = GetPanTiltGeneric;
            }

            return workSpace;
        }

        /// <summary>
        /// Prefers the millimeter space when its maximum is finite and its minimum is above zero;
        /// the minimum must be positive because it divides into MaxZoomFactor and scales every
        /// factor in GetZoomMillimeter.
        /// </summary>
        private Space1DDescription FindBestAbsoluteZoomSpace(Space1DDescription[] spaces)
        {
            Space1DDescription workSpace = null;

            // Try millimeter space
            workSpace = spaces.FirstOrDefault(spaceDescription => (String.Compare(spaceDescription.URI, "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionSpaceMillimeter", StringComparison.InvariantCultureIgnoreCase) == 0));
            if (workSpace != null
                && !Single.IsInfinity(workSpace.XRange.Max)
                && workSpace.XRange.Min > 0)
            {
                // Configure positioning delegates
                GetZoomPosition = GetZoomMillimeter;
                GetNormalizedZoomPosition = GetNormalizedZoomFactor;

                // The zoom factor is the ratio of the longest to the shortest focal length: a 4.3
                // to 129 mm range gives MaxZoomFactor 30, and the zoom factor space becomes 1..30.
                SetZoomMax(workSpace.XRange.Max / workSpace.XRange.Min);
                SetZoomFactorSpaceRange(1, MaxZoomFactor);
            }
            else
            {
                // Try generic space
                workSpace = spaces.FirstOrDefault(spaceDescription => spaceDescription.URI == "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionGenericSpace");

                // Configure positioning delegates
                GetZoomPosition = GetZoomGeneric;

                // Set default max zoom
                SetZoomMax(29);

                // Without a usable millimeter space MaxZoomFactor falls back to the fixed 29, and
                // the generic bounds are recorded as the unknown zoom range only when a generic
                // space exists.
                if (workSpace != null)
                {
                    SetUnknownSpaceZoomRange(workSpace.XRange.Min, workSpace.XRange.Max);
                    GetNormalizedZoomPosition = GetNormalizedZoomUnknown;
                }
            }

            return workSpace;
        }

        /// <summary>
        /// Takes the millimeter translation space only when its bounds are finite and straddle
        /// zero, so both directions are possible, and when the absolute zoom space is millimeter
        /// too, because GetZoomMillimeter scales by that space's minimum focal length.
        /// </summary>
        private Space1DDescription FindBestRelativeZoomSpace(Space1DDescription[] spaces)
        {
            // Try zoom millimeter space
            Space1DDescription workSpace = spaces.FirstOrDefault(spaceDescription => (String.Compare(spaceDescription.URI, "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationSpaceMillimeter", StringComparison.InvariantCultureIgnoreCase) == 0));
            if (workSpace != null
                && !Single.IsInfinity(workSpace.XRange.Max) && !Single.IsInfinity(workSpace.XRange.Min)
                && workSpace.XRange.Min < 0 && workSpace.XRange.Max > 0
                && m_absoluteZoomPositionSpace != null
                && m_absoluteZoomPositionSpace.URI == "http://www.onvif.org/ver10/tptz/ZoomSpaces/PositionSpaceMillimeter")
            {
                // Configure positioning delegates
                GetZoomTranslation = GetZoomMillimeter;
            }
            else
            {
                // Try generic space
                workSpace = spaces.FirstOrDefault(spaceDescription => spaceDescription.URI == "http://www.onvif.org/ver10/tptz/ZoomSpaces/TranslationGenericSpace");

                // Configure positioning delegates
                GetZoomTranslation = GetZoomGeneric;
            }

            return workSpace;
        }

        /// <summary>
        /// Passes pan and tilt to MsgHelpers together with the caller's driver range and the
        /// space's X and Y ranges; space2D must be non-null since its URI and ranges are read
        /// directly.
        /// </summary>
        private Vector2D GetPanTiltGeneric(Space2DDescription space2D, float pan, float tilt, float minPan, float minTilt, float maxPan, float maxTilt)
        {
            Vector2D panTilt = new Vector2D();

            panTilt.space = space2D.URI;
            panTilt.x = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(minPan, maxPan, space2D.XRange.Min, space2D.XRange.Max, pan);
            panTilt.y = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(minTilt, maxTilt, space2D.YRange.Min, space2D.YRange.Max, tilt);

            return panTilt;
        }

        /// <summary>
        /// Works in degrees: each value is first shifted by whole turns toward the range and then
        /// clamped to it. With a pan range of -170..170, 350 becomes -10. The min/max arguments are
        /// not used.
        /// </summary>
        private Vector2D GetPanTiltSpherical(Space2DDescription space2D, float pan, float tilt, float minPan, float minTilt, float maxPan, float maxTilt)
        {
            Vector2D panTilt = new Vector2D();

            pan = AdaptSphericalValueToRange(pan, space2D.XRange.Min, space2D.XRange.Max);
            tilt = AdaptSphericalValueToRange(tilt, space2D.YRange.Min, space2D.YRange.Max);

            panTilt.space = space2D.URI;
            // The clamp catches values the turn shift could not bring inside: in a 0..350 range,
            // 355 is left unshifted and then clamped to 350.
            panTilt.x = Math.Min(Math.Max(pan, space2D.XRange.Min), space2D.XRange.Max);
            panTilt.y = Math.Min(Math.Max(tilt, space2D.YRange.Min), space2D.YRange.Max);

            return panTilt;
        }

        /// <summary>
        /// Shifts a degree value by whole 360 turns so it lands in [min, max] or as close as it
        /// can; values already in range are returned unchanged.
        /// </summary>
        private Single AdaptSphericalValueToRange(Single value, Single min, Single max)
        {
            Single adaptedValue = value;

            if (value > max)
            {
                // Check if adapting spherical value doesn't oultpass given range
                // Compute the delta between max range and value
                Single rest = value - max;

                // Extract from value the max turn count (360 is spherical turn):
                // -> value = max + 360 * n + rest and we want value - 360 * n (find n and apply)
                // 360 * n = 360 * (rest / 360 + 1) --> NOTE: Int cut is important
                Single newValue = value - 360 * (Int32)((rest / 360f) + 1);
                // Truncating rest / 360 + 1 gives the smallest turn count that puts the value
                // below max. With range -170..170, 570 gives rest 400, two turns and newValue
                // -150, which is inside. If newValue drops below min, it is kept only when it
                // overshoots min by less than the original overshot max; a tie keeps the original.
                if (newValue < min)
                {
                    // The new value is on the right side of range
                    // Check if the number of turn is enought to work on the left side
                    adaptedValue = (min - newValue) < rest ? newValue : value;
                }
                else
                {
                    // By the choice of turn count, newValue here is below max and at least min.
                    adaptedValue = newValue;
                }
            }
            else if (value < min)
            {
                // Check if adapting spherical value doesn't oultpass given range
                // Compute the delta between min range and value
                Single rest = min - value;
                // Idem as two lines upper
                Single newValue = value + 360 * (Int32)((rest / 360f) + 1);
                // Mirror case for values below min: with range -170..170, -200 gives rest 30, one
                // turn and newValue 160. A shifted value above max is kept only when it overshoots
                // max by less than the original fell short of min.
                if (newValue > max)
                {
                    // The new value is on the left side of range
                    // Check if the number of turn is enought to work on the right side
                    adaptedValue = ((newValue - max) < rest) ? newValue : value;
                }
                else
                {
                    adaptedValue = newValue;
                }
            }

            return adaptedValue;
        }

        /// <summary>
        /// Rebuilds the spherical vector from stored degrees, clamped to the current absolute space
        /// bounds so a record saved under wider bounds still gives a reachable position; returns
        /// null when either value is missing.
        /// </summary>
        private Vector2D GetNormalizedPanTiltSpherical(
            PtzNormalizedCoordinates normalizedCoordinates)
        {
            Vector2D panTilt = null;

            if (normalizedCoordinates.ContainsSphericalSpacePanValue && normalizedCoordinates.ContainsSphericalSpaceTiltValue)
            {
                panTilt = new Vector2D();
                panTilt.space = m_absolutePanTiltPositionSpace.URI;
                panTilt.x = Math.Min(Math.Max((Single)normalizedCoordinates.SphericalSpacePanValue,
                    m_absolutePanTiltPositionSpace.XRange.Min),
                    m_absolutePanTiltPositionSpace.XRange.Max);
                panTilt.y = Math.Min(Math.Max((Single)normalizedCoordinates.SphericalSpaceTiltValue,
                    m_absolutePanTiltPositionSpace.YRange.Min),
                    m_absolutePanTiltPositionSpace.YRange.Max);
            }

            return panTilt;
        }

        /// <summary>
        /// Same for the generic space. Values are clamped to its raw bounds, not MinPan..MaxPan,
        /// because the stored values are camera coordinates rather than driver values.
        /// </summary>
        private Vector2D GetNormalizedPanTiltUnknown(
            PtzNormalizedCoordinates normalizedCoordinates)
        {
            Vector2D panTilt = null;

            if (normalizedCoordinates.ContainsUnknownSpacePanValue && normalizedCoordinates.ContainsUnknownSpaceTiltValue)
            {
                panTilt = new Vector2D();
                panTilt.space = m_absolutePanTiltPositionSpace.URI;
                panTilt.x = Math.Min(Math.Max((Single)normalizedCoordinates.UnknownSpacePanValue,
                    m_absolutePanTiltPositionSpace.XRange.Min),
                    m_absolutePanTiltPositionSpace.XRange.Max);
                panTilt.y = Math.Min(Math.Max((Single)normalizedCoordinates.UnknownSpaceTiltValue,
                    m_absolutePanTiltPositionSpace.YRange.Min),
                    m_absolutePanTiltPositionSpace.YRange.Max);
            }

            return panTilt;
        }

        /// <summary>
        /// Passes the factor to MsgHelpers with the range minZoomFactor..MaxZoomFactor and the
        /// space's range; absolute calls pass 1 and relative calls pass -MaxZoomFactor.
        /// </summary>
        private Vector1D GetZoomGeneric(Space1DDescription space1D, Single zoom, Single minZoomFactor)
        {
            Vector1D zoomV = new Vector1D();

            zoomV.space = space1D.URI;
            zoomV.x = MsgHelpers.ConvertExtensionRangeToDriverRangeValue(minZoomFactor, MaxZoomFactor, space1D.XRange.Min, space1D.XRange.Max, zoom);

            return zoomV;
        }

        /// <summary>
        /// Turns a factor into a focal length by multiplying it by the absolute space's minimum:
        /// factor 10 with a 4.3 mm minimum gives 43 mm, then clamped to space1D. For relative moves
        /// space1D is the translation space, so a delta of 2 gives an 8.6 mm step.
        /// </summary>
        private Vector1D GetZoomMillimeter(Space1DDescription space1D, Single zoom, Single minZoomFactor)
        {
            Vector1D zoomV = new Vector1D();

            zoomV.space = space1D.URI;
            zoomV.x = Math.Min(Math.Max(zoom * m_absoluteZoomPositionSpace.XRange.Min, space1D.XRange.Min), space1D.XRange.Max);

            return zoomV;
        }

        /// <summary>
        /// Rebuilds the millimeter zoom from the value NormalizePtzPosition copied from
        /// position.Zoom.x, clamped to the absolute millimeter range; returns null when no value
        /// was stored.
        /// </summary>
        private Vector1D GetNormalizedZoomFactor(
            PtzNormalizedCoordinates normalizedCoordinates)
        {
            Vector1D zoomV = null;

            if (normalizedCoordinates.ContainsZoomFactorValue)
            {
                zoomV = new Vector1D();
                zoomV.space = m_absoluteZoomPositionSpace.URI;
                zoomV.x = Math.Min(Math.Max((Single)normalizedCoordinates.ZoomFactorValue,
                    m_absoluteZoomPositionSpace.XRange.Min),
                    m_absoluteZoomPositionSpace.XRange.Max);
            }

            return zoomV;
        }

        /// <summary>
        /// Same for the generic zoom space, clamped to its raw bounds; returns null when the record
        /// lacks the value.
        /// </summary>
        private Vector1D GetNormalizedZoomUnknown(
            PtzNormalizedCoordinates normalizedCoordinates)
        {
            Vector1D zoomV = null;

            if (normalizedCoordinates.ContainsUnknownSpaceZoomValue)
            {
                zoomV = new Vector1D();
                zoomV.space = m_absoluteZoomPositionSpace.URI;
                zoomV.x = Math.Min(Math.Max((Single)normalizedCoordinates.UnknownSpaceZoomValue,
                    m_absoluteZoomPositionSpace.XRange.Min),
                    m_absoluteZoomPositionSpace.XRange.Max);
            }

            return zoomV;
        }

        /// <summary>
        /// Sets the driver-side pan/tilt range that generic conversion, relative conversion and
        /// CalculatePosition work against; no support flag changes.
        /// </summary>
        private void SetPanTiltRange(Single newMinPan, Single newMaxPan, Single newMinTilt, Single newMaxTilt)
        {
            MaxPan = newMaxPan;
            MinPan = newMinPan;
            MaxTilt = newMaxTilt;
            MinTilt = newMinTilt;
        }

        /// <summary>
        /// MaxZoomFactor is the top of the driver zoom range for absolute, relative and reverse
        /// conversion.
        /// </summary>
        private void SetZoomMax(Single newMaxZoomFactor)
        {
            MaxZoomFactor = newMaxZoomFactor;
        }

        /// <summary>
        /// Besides storing the bounds, raises IsSphericalSpaceSupported, which steers
        /// NormalizePtzPosition; nothing in this class clears the flag.
        /// </summary>
        private void SetSphericalSpacePanTiltRange(Single newMinPan, Single newMaxPan, Single newMinTilt, Single newMaxTilt)
        {
            SphericalSpacePanMax = newMaxPan;
            SphericalSpacePanMin = newMinPan;
            SphericalSpaceTiltMax = newMaxTilt;
            SphericalSpaceTiltMin = newMinTilt;
            IsSphericalSpaceSupported = true;
        }

        /// <summary>
        /// Raises IsZoomFactorSpaceSupported, so NormalizePtzPosition stores zoom in the factor
        /// field.
        /// </summary>
        private void SetZoomFactorSpaceRange(Single newZoomMin, Single newZoomMax)
        {
            ZoomFactorSpaceMin = newZoomMin;
            ZoomFactorSpaceMax = newZoomMax;
            IsZoomFactorSpaceSupported = true;
        }

        /// <summary>
        /// Raises IsUnknownSpacePanTiltSupported, used by NormalizePtzPosition only when spherical
        /// support is absent.
        /// </summary>
        private void SetUnknownSpacePanTiltRange(Single newMinPan, Single newMaxPan, Single newMinTilt, Single newMaxTilt)
        {
            UnknownSpacePanMax = newMaxPan;
            UnknownSpacePanMin = newMinPan;
            UnknownSpaceTiltMax = newMaxTilt;
            UnknownSpaceTiltMin = newMinTilt;
            IsUnknownSpacePanTiltSupported = true;
        }

        /// <summary>
        /// Raises IsUnknownSpaceZoomSupported, used by NormalizePtzPosition only when the zoom
        /// factor space is absent.
        /// </summary>
        private void SetUnknownSpaceZoomRange(Single newZoomMin, Single newZoomMax)
        {
            UnknownSpaceZoomMin = newZoomMin;
            UnknownSpaceZoomMax = newZoomMax;
            IsUnknownSpaceZoomSupported = true;
        }

        #endregion
    }
}
