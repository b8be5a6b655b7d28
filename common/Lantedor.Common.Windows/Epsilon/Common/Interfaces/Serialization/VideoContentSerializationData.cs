// Written from its callers in 054 (the video tile content's FillSerializationData/ApplySerializationData): what a
// video tile content is saved as with the tile layout.
using System;
using System.Runtime.Serialization;
using System.Windows;
using Lantedor.Codec.Dewarping.LensProperties;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    /// <summary>
    /// The contract name "VideoContent" and its namespace, not the class name, decide how this data
    /// is written with a saved layout. Changing either string stops earlier saved layouts from
    /// being read back. Title comes from the base contract.
    /// </summary>
    [DataContract(Name = "VideoContent", Namespace = "Lantedor.Synergis.Tiles.Contents")]
    public class VideoContentSerializationData : TileContentSerializationData
    {
        /// <summary>
        /// Each DataMember Name fixes the element name in the stored data. A property can be
        /// renamed freely, but its Name string must stay the same.
        /// </summary>
        [DataMember(Name = "Camera")]
        public Guid Camera { get; set; }

        [DataMember(Name = "VideoMode")]
        public VideoMode VideoMode { get; set; }

        /// <summary>
        /// DataContractSerializer does not run constructors, so a member missing from stored data
        /// keeps its type's default: DateTime.MinValue for the times here.
        /// </summary>
        [DataMember(Name = "VideoTime")]
        public DateTime VideoTime { get; set; }

        [DataMember(Name = "BeginTime")]
        public DateTime BeginTime { get; set; }

        [DataMember(Name = "EndTime")]
        public DateTime EndTime { get; set; }

        [DataMember(Name = "IsListening")]
        public bool IsListening { get; set; }

        [DataMember(Name = "IsLooping")]
        public bool IsLooping { get; set; }

        [DataMember(Name = "IsPaused")]
        public bool IsPaused { get; set; }

        [DataMember(Name = "DwellTime")]
        public TimeSpan DwellTime { get; set; }

        [DataMember(Name = "SelectionStart")]
        public DateTime SelectionStart { get; set; }

        [DataMember(Name = "SelectionEnd")]
        public DateTime SelectionEnd { get; set; }

        /// <summary>
        /// This is a reference type, so it is null after reading data that lacks it.
        /// </summary>
        [DataMember(Name = "SequenceData")]
        public SequenceChild SequenceData { get; set; }

        /// <summary>
        /// Like the preset, pattern and tour ids below, a missing value reads as 0, not -1.
        /// </summary>
        [DataMember(Name = "AuxiliaryId")]
        public int AuxiliaryId { get; set; }

        [DataMember(Name = "PresetId")]
        public int PresetId { get; set; }

        [DataMember(Name = "PatternId")]
        public int PatternId { get; set; }

        [DataMember(Name = "PresetTourId")]
        public int PresetTourId { get; set; }

        [DataMember(Name = "ViewingMode")]
        public ViewingMode ViewingMode { get; set; }

        /// <summary>The view window in fractions of the rendered picture (Rect.Empty: none).</summary>
        [DataMember(Name = "ViewWindow")]
        public Rect ViewWindow { get; set; }

        /// <summary>
        /// Pan, Tilt and Zoom are stored as plain doubles with no range check here.
        /// </summary>
        [DataMember(Name = "Pan")]
        public double Pan { get; set; }

        [DataMember(Name = "Tilt")]
        public double Tilt { get; set; }

        [DataMember(Name = "Zoom")]
        public double Zoom { get; set; }
    }
}
