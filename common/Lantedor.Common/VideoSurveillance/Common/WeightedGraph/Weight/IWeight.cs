using System;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph.Weight
{
    /// <summary>
    /// The weight of a path through a graph: weights add up along a path and compare, the lighter
    /// path first. An infinite weight stands for no path; a null weight for the empty path.
    /// </summary>
    public interface IWeight<TWeight> : ICloneable
    {
        TWeight ActualWeight { get; }

        bool IsInfinite { get; }

        bool IsNull { get; }

        IWeight<TWeight> AddWeight(IWeight<TWeight> toAdd);

        int CompareTo(IWeight<TWeight> other);
    }
}
