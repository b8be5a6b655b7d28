using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Common.WeightedGraph.Weight;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph
{
    /// <summary>
    /// The lightest path between two nodes of a graph whose edge weights add up along a path
    /// (Dijkstra's algorithm: the nearest node not yet settled is settled next).
    /// </summary>
    public class DijkstraAlgorithm<TContext, TWeight>
    {
        private readonly ILogger m_logger;

        public DijkstraAlgorithm(ILogger logger)
        {
            m_logger = logger;
        }

        public WeightedGraph<TContext, TWeight> Graph { get; set; }

        /// <summary>The nodes from the start to the end, both included; empty when the end cannot be reached.</summary>
        public IList<Node<TContext, TWeight>> FindOptimalPath(TContext start, TContext end)
        {
            var path = new List<Node<TContext, TWeight>>();
            var startNode = Graph == null ? null : Graph.GetNode(start);
            var endNode = Graph == null ? null : Graph.GetNode(end);
            if (startNode == null || endNode == null)
                return path;

            // The start's distance is the empty path (no weight yet).
            var distances = new Dictionary<Node<TContext, TWeight>, IWeight<TWeight>> { { startNode, null } };
            var previous = new Dictionary<Node<TContext, TWeight>, Node<TContext, TWeight>>();
            var settled = new HashSet<Node<TContext, TWeight>>();

            while (true)
            {
                Node<TContext, TWeight> current = null;
                IWeight<TWeight> currentDistance = null;
                foreach (var candidate in distances.Where(d => !settled.Contains(d.Key)))
                {
                    if (current == null || IsLighter(candidate.Value, currentDistance))
                    {
                        current = candidate.Key;
                        currentDistance = candidate.Value;
                    }
                }
                if (current == null || current == endNode)
                    break;
                settled.Add(current);

                foreach (var edge in current.ConnectedNodes)
                {
                    if (settled.Contains(edge.Key) || edge.Value == null || edge.Value.IsInfinite)
                        continue;
                    var distance = currentDistance == null ? (IWeight<TWeight>)edge.Value.Clone() : currentDistance.AddWeight(edge.Value);
                    IWeight<TWeight> known;
                    if (!distances.TryGetValue(edge.Key, out known) || IsLighter(distance, known))
                    {
                        distances[edge.Key] = distance;
                        previous[edge.Key] = current;
                    }
                }
            }

            if (!distances.ContainsKey(endNode))
            {
                m_logger?.TraceDebug("No path from {0} to {1}.", start, end);
                return path;
            }
            for (var node = endNode; node != null; node = previous.TryGetValue(node, out var before) ? before : null)
                path.Insert(0, node);
            return path;
        }

        /// <summary>Whether the first distance is lighter than the second (the empty path is the lightest).</summary>
        private static bool IsLighter(IWeight<TWeight> first, IWeight<TWeight> second)
        {
            if (first == null)
                return second != null;
            if (second == null)
                return false;
            return first.CompareTo(second) < 0;
        }
    }
}
