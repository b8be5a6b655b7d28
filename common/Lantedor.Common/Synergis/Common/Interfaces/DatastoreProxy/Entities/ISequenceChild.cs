// Written from its callers in 054 (the sequence dialog, tile viewer and drill-down read a sequence's entries).
using System;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>One entry of a camera sequence: the entity shown, for how long, and the PTZ and auxiliary commands run
    /// when it shows.</summary>
    public interface ISequenceChild
    {
        Guid Entity { get; }

        /// <summary>How long the entity shows, in seconds.</summary>
        int Dwell { get; }

        PatternPresetCommand Command { get; }
        int CommandNumber { get; }
        AuxiliaryCommand Auxiliary { get; }
        int AuxiliaryNumber { get; }
    }
}
