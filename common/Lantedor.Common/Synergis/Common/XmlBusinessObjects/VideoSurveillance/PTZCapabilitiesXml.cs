// Written from its callers in 054 (the camera hardware page reads the capabilities a PTZ protocol builder gives as
// XML, the PTZ widget and the tile's PTZ commands ask which commands a camera supports and how its presets,
// patterns, preset tours and auxiliaries are numbered).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>What a camera's PTZ can do: its commands, the numbering of its items, and the settings users may change.</summary>
    [Serializable]
    public class PTZCapabilitiesXml : XmlBusinessObjectBase
    {
        public List<PtzCommandType> SupportedCommands { get; set; } = new List<PtzCommandType>();

        public int ProductCode { get; set; }
        public int NumberOfPresets { get; set; }
        public int PresetBase { get; set; }
        public int NumberOfPattern { get; set; }
        public int PatternBase { get; set; }
        public int NumberOfPresetTours { get; set; }
        public int PresetTourBase { get; set; }
        public int NumberOfAux { get; set; }
        public int AuxBase { get; set; }
        public bool PtzSpeedControlSupported { get; set; }
        public bool ProtocolChangeSupported { get; set; }
        public bool CameraLinkChangeSupported { get; set; }
        public bool PtzNumberChangeSupported { get; set; }
        public bool DeletionSupported { get; set; }
        public bool IdleDelayChangeSupported { get; set; }
        public bool LockDelayChangeSupported { get; set; }

        public bool IsSupportedCommand(PtzCommandType command)
        {
            return SupportedCommands.Contains(command);
        }

        /// <summary>The capabilities the XML holds; none supported when it is empty.</summary>
        public static PTZCapabilitiesXml Deserialize(string xml)
        {
            return string.IsNullOrEmpty(xml) ? new PTZCapabilitiesXml() : Deserialize<PTZCapabilitiesXml>(xml);
        }
    }
}
