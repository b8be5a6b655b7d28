using System.Collections.Generic;
using Lantedor.VideoSurveillance.Common.WeightedGraph.Weight;

namespace Lantedor.VideoSurveillance.Common.WeightedGraph
{
    /// <summary>A node of a weighted graph: what it stands for, and its edges to the nodes it leads to.</summary>
    public class Node<TContext, TWeight>
    {
        private readonly List<KeyValuePair<Node<TContext, TWeight>, IWeight<TWeight>>> m_connectedNodes = new List<KeyValuePair<Node<TContext, TWeight>, IWeight<TWeight>>>();

        public Node(TContext context)
        {
            Context = context;
        }

        public TContext Context { get; private set; }

        /// <summary>The edges leaving this node, with their weights.</summary>
        public IEnumerable<KeyValuePair<Node<TContext, TWeight>, IWeight<TWeight>>> ConnectedNodes
        {
            get { return m_connectedNodes; }
        }

        /// <summary>Adds an edge from this node to the other.</summary>
        public void AddConnectedNode(Node<TContext, TWeight> node, IWeight<TWeight> weight)
        {
            m_connectedNodes.Add(new KeyValuePair<Node<TContext, TWeight>, IWeight<TWeight>>(node, weight));
        }

        public override string ToString()
        {
            return Context == null ? string.Empty : Context.ToString();
        }
    }
}
