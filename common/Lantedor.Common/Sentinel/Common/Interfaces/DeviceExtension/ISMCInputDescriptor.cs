// Written from 039's callers (the SMC input editor and its Mercury settings): an input of an SMC unit, with the
// interface-specific XML of its settings and the supervision it can take.
namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    public interface ISMCInputDescriptor : IInput, IDeviceSpecificXMLFormatter
    {
        /// <summary>The interface-specific settings of the input (contact type, debounce), as XML.</summary>
        string SpecificXmlInfo { get; set; }

        ESupervisedInput SupervisedCapability { get; }

        /// <summary>Whether the input's normally open/closed setting may be changed (039's input settings lock it otherwise).</summary>
        bool CanChangeNONC { get; }
    }
}
