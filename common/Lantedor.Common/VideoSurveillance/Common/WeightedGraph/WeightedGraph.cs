/*
 * Keeps nodes in insertion order and finds one by its context, using TContext's default equality.
 * GetNode returns the first match or the default value, so a node added later with an equal
 * context is never found by GetNode.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph
{
    /// <summary>The nodes of a weighted graph, found by what they stand for.</summary>
    public class WeightedGraph<TContext, TWeight>
    {
        private readonly List<Node<TContext, TWeight>> m_nodes = new List<Node<TContext, TWeight>>();

        public IEnumerable<Node<TContext, TWeight>> Nodes
        {
            get { return m_nodes; }
        }

        public void AddNodeToGraph(Node<TContext, TWeight> node)
        {
            m_nodes.Add(node);
        }

        public Node<TContext, TWeight> GetNode(TContext context)
        {
            var comparer = EqualityComparer<TContext>.Default;
            return m_nodes.FirstOrDefault(n => comparer.Equals(n.Context, context));
        }
    }
}
