using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph
{
    public class WeightedGraph<TContext, TWeight>
    {
    }
}
