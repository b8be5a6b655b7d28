using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph.Weight
{
    public interface IWeight<TWeight> : ICloneable
    {
    }
}
