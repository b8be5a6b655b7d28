/*
 * Converts ONVIF device I/O data into driver values: a relay pin state string becomes a logical
 * state, and relay outputs or digital inputs become entity capability configurations. Both caps
 * builders pass a type and name pattern to one generic routine that numbers entities and records
 * each one's ONVIF token.
 */
using System.Collections.Generic;
using Cameras.Common.Parameters;
using OnvifServicesLatest;
using UnitDriverCommon;
using static UnitDriverCommon.ParameterType;
using ParamValuePair = UnitDriverCommon.ParamValuePair;

namespace OnvifCommon
{
    public static class OnvifDeviceIOHelpers
    {
        public static RelayLogicalState ConvertOutputPinState(string value)
        {
            switch (value)
            {
                // "close" maps to active, while "open", any other string and null fall through to
                // inactive.
                case "close":
                    return RelayLogicalState.active;
                case "open":
                default:
                    return RelayLogicalState.inactive;
            }
        }

        public static IEnumerable<EntityCapsConfiguration> BuildDigitalOutputsCaps(
            IEnumerable<RelayOutput> relayOutputsToCreate)
        {
            return BuildGenericCaps(relayOutputsToCreate, UnitDriverCommon.EntityType.OutputPin, "Output Pin {0}");
        }

        public static IEnumerable<EntityCapsConfiguration> BuildDigitalInputsCaps(
            IEnumerable<DigitalInput> digitalInputsToCreate)
        {
            return BuildGenericCaps(digitalInputsToCreate, UnitDriverCommon.EntityType.InputPin, "Input Pin {0}");
        }

        public static IEnumerable<EntityCapsConfiguration> BuildGenericCaps<Entity>(
            IEnumerable<Entity> entitiesToCreate, EntityType type, string nameFormat)
            where Entity : DeviceEntity
        {
            var caps = new List<EntityCapsConfiguration>();

            // The counter increments before use, so names start at 1 in enumeration order; the
            // third relay becomes "Output Pin 3".
            var io = 0;
            foreach (var entity in entitiesToCreate)
            {
                io++;
                var cap = new EntityCapsConfiguration
                {
                    Type = type,
                    Name = string.Format(nameFormat, io)
                };

                // The token links each capability back to its device entity.
                cap.InternalCapabilities.UpdateOrAdd(Internal_ONVIF_EntityToken, entity.token);
                caps.Add(cap);
            }

            // Empty input yields an empty list.
            return caps;
        }
    }
}
