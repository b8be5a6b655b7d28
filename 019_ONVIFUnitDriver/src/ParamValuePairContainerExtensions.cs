using UnitDriverCommon;

namespace ONVIFUnitDriver
{
    /// <summary>
    /// Reads a parameter's value as the type the caller wants; false when it is absent (or, for a
    /// bool, not a boolean).
    /// </summary>
    internal static class ParamValuePairContainerExtensions
    {
        public static bool TryGetValue(this ParamValuePairContainer container, ParameterType type, out string value)
        {
            ParamValuePair pair;
            value = container.TryGetValue(type, out pair) ? pair.Value : null;
            return pair != null;
        }

        public static bool TryGetValue(this ParamValuePairContainer container, ParameterType type, out bool value)
        {
            ParamValuePair pair;
            value = false;
            return container.TryGetValue(type, out pair) && pair.TryGetBoolValue(ref value);
        }
    }
}
