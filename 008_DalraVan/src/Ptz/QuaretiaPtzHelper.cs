/*
 * Static helpers read PTZ move parameters out of a parameter container: pan, tilt and zoom
 * positions, their speeds, and the zoom direction. Positions are read as doubles and speeds as
 * ints, each through the pair's own converter. Every getter returns false on a null container or a
 * missing key, and the out value then keeps its default.
 */
namespace DalraVan.Ptz
{
    using Cameras.Common.Parameters;
    using UnitDriverCommon;

    internal class QuaretiaPtzHelper
    {
        #region Move
        internal static bool TryGetPan(ParamValuePairContainer container, out double pan)
        {
            // The default is set before the null check because an out parameter must be assigned
            // on every return path.
            pan = 0;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            // The && short-circuits, so a conversion is attempted only when the key exists; a
            // present but unconvertible value still yields false.
            return container.TryGetValue(ParameterType.Pan, out paramValuePair) && paramValuePair.TryGetDoubleValue(ref pan);
        }

        internal static bool TryGetPanSpeed(ParamValuePairContainer container, out int panSpeed)
        {
            panSpeed = 0;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            // Speed is looked up under its own motor-speed key, not the Pan key, so a container
            // can carry a position without a speed.
            return container.TryGetValue(ParameterType.PTZMotor_PanSpeed, out paramValuePair) && paramValuePair.TryGetIntValue(ref panSpeed);
        }

        internal static bool TryGetTilt(ParamValuePairContainer container, out double tilt)
        {
            tilt = 0;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            return container.TryGetValue(ParameterType.Tilt, out paramValuePair) && paramValuePair.TryGetDoubleValue(ref tilt);
        }

        internal static bool TryGetTiltSpeed(ParamValuePairContainer container, out int tiltSpeed)
        {
            tiltSpeed = 0;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            return container.TryGetValue(ParameterType.PTZMotor_TiltSpeed, out paramValuePair) && paramValuePair.TryGetIntValue(ref tiltSpeed);
        }

        internal static bool TryGetZoom(ParamValuePairContainer container, out double zoom)
        {
            zoom = 0;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            return container.TryGetValue(ParameterType.Zoom, out paramValuePair) && paramValuePair.TryGetDoubleValue(ref zoom);
        }

        internal static bool TryGetZoomDir(ParamValuePairContainer container, out int zoomDir)
        {
            // The default is 1 (tele), not 0, so a caller that ignores the false result still gets
            // a usable direction.
            zoomDir = 1;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            bool result = false;
            // No conversion step is needed here, so any present value returns true.
            if (container.TryGetValue(ParameterType.ZoomDir, out paramValuePair))
            {
                // there is more value then "wide" or "tele", everything what is not "wide" counts as "tele"
                zoomDir = ("wide".Equals(paramValuePair.Value) ? -1 : 1);
                result = true;
            }

            return result;
        }


        internal static bool TryGetZoomSpeed(ParamValuePairContainer container, out int zoomSpeed)
        {
            zoomSpeed = 0;
            if (container == null)
            {
                return false;
            }

            ParamValuePair paramValuePair;
            return container.TryGetValue(ParameterType.PTZMotor_ZoomSpeed, out paramValuePair) && paramValuePair.TryGetIntValue(ref zoomSpeed);
        }
        #endregion
    }
}
