/*
 * Wraps a RouteWeight so that graph code can use a route as an edge or path weight. Adding two
 * weights extends the wrapped route, and comparing them ranks routes, where a positive result
 * means this route ranks worse. Instances are never infinite or null themselves, but they handle
 * other weights that are.
 */
using System;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.VideoSurveillance.Common.WeightedGraph.Weight;

namespace Lantedor.StreamManagement.Role.RouteResolving.NetworkWeightedGraph.Weight
{
    internal class RouteGraphWeight : IWeight<RouteWeight>
    {
        public RouteWeight ActualWeight { get; private set; }

        public bool IsInfinite { get { return false; } }
        public bool IsNull { get { return false; } }


        public RouteGraphWeight(NetworkTransports transport)
            : this(transport, true, false, true, false)
        {
        }

        public RouteGraphWeight(NetworkTransports transport, bool rootSupportRedirection, bool rootIsDefault, bool targetSupportRedirection, bool targetIsDefault)
            : this(new RouteWeight(transport, rootSupportRedirection, rootIsDefault, targetSupportRedirection, targetIsDefault))
        {
        }

        public RouteGraphWeight(RouteGraphWeight copy) : this(new RouteWeight(copy.ActualWeight)) { }

        public RouteGraphWeight(RouteWeight actualRouteWeight)
        {
            ActualWeight = actualRouteWeight;
        }

        /// <summary>
        /// An infinite operand is returned as it is, and a null operand yields a copy of this
        /// weight. Otherwise a new wrapper holds the extended route, so no new weight shares this
        /// wrapper.
        /// </summary>
        public IWeight<RouteWeight> AddWeight(IWeight<RouteWeight> toAdd)
        {
            if (toAdd.IsInfinite)
                return toAdd;
            if (toAdd.IsNull)
                return new RouteGraphWeight(this);

            return new RouteGraphWeight(ActualWeight.Add(toAdd.ActualWeight));
        }

        public object Clone()
        {
            return new RouteGraphWeight(this);
        }

        /// <summary>
        /// A finite route ranks ahead of an infinite weight and behind a null weight. All other
        /// cases are passed to RouteWeight.CompareTo.
        /// </summary>
        public int CompareTo(IWeight<RouteWeight> other)
        {
            if (other.IsInfinite)
                return int.MinValue + 1; // To avoid Overflow exception when negating value;
            if (other.IsNull)
                return int.MaxValue;

            return ActualWeight.CompareTo(other.ActualWeight);
        }

        public override string ToString()
        {
            return ActualWeight.ToString();
        }
    }
}
