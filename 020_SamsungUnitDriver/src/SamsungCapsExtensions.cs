using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
    /// <summary>Written from SamsungUnit's call for the SPE-101 PTZ.</summary>
    internal static class SamsungCapsExtensions
    {
        /// <summary>
        /// Marks the focus and iris moves the unit's ONVIF lens control offers in these PTZ caps;
        /// without a lens control the caps stay as they are.
        /// </summary>
        internal static IEnumerator<ITask> UpdateLensCapabilities(this EntityCapsConfiguration caps, ResponseMsg responseMsg, SamsungUnit unit)
        {
            var lens = unit.LensControl;
            if (lens == null)
                yield break;

            yield return new SafeIterativeTask(() => lens.CapabilitiesInitialization(responseMsg));
            if (!responseMsg.IsOk())
                yield break;

            caps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeFocusSupported, lens.IsFocusSupported());
            caps.Capabilities.UpdateOrAdd(ParameterType.PtzAbsoluteFocusSupported, lens.IsAbsoluteFocusSupported());
            caps.Capabilities.UpdateOrAdd(ParameterType.PtzFocusAutoModeSupported, lens.IsFocusAutoSupported());
            caps.Capabilities.UpdateOrAdd(ParameterType.PtzRelativeIrisSupported, lens.IsIrisSupported());
            caps.Capabilities.UpdateOrAdd(ParameterType.PtzIrisAutoModeSupported, lens.IsIrisAutoSupported());
        }
    }
}
