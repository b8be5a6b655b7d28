using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph
{
    public class Node<TContext, TWeight>
    {
    }
}
