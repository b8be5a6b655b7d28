// Written from its callers in 054 (sequence contents, drill-downs and the sequence wizard) and 047 (the
// sequence map item, which runs each camera's preset).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A camera sequence, an entity of the Directory.</summary>
    public interface IBOSequence : IBOEntity
    {
        /// <summary>The entities shown one after the other, each with the PTZ command run when it shows.</summary>
        List<SequenceChild> SequenceChildList { get; }
    }

    /// <summary>One entity of a sequence and its PTZ command.</summary>
    public class SequenceChild : ISequenceChild
    {
        public SequenceChild()
        {
        }

        public SequenceChild(Guid entity, int dwell, PatternPresetCommand command, Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.AuxiliaryCommand auxiliary, int commandNumber, int auxiliaryNumber)
        {
            Entity = entity;
            Dwell = dwell;
            Command = command;
            Auxiliary = auxiliary;
            CommandNumber = commandNumber;
            AuxiliaryNumber = auxiliaryNumber;
        }

        public Guid Entity { get; set; }

        public PatternPresetCommand Command { get; set; }

        /// <summary>The preset or pattern number of the command.</summary>
        public int CommandNumber { get; set; }

        /// <summary>The seconds the entity shows before the next (054's sequence content).</summary>
        public int Dwell { get; set; }

        /// <summary>The auxiliary switched when the entity shows, and its number.</summary>
        public Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.AuxiliaryCommand Auxiliary { get; set; }
        public int AuxiliaryNumber { get; set; }
    }
}
