
namespace NorleNo.Common.Base
{
	/// <summary>
	/// A node in a hypergraph, containing the edges.  The node also contains the node data.
	/// </summary>
	public sealed class CyHGraphNode<N, E> : CyGraphComponent<N>
	{
		CyVector<CyHGraphEdge<N, E>> m_edges;
		public CyHGraphNode(N nodeData, int id)
			: base(nodeData, id)
		{
			m_edges = new CyVector<CyHGraphEdge<N,E>>();
		}

		/// <summary>
		/// The collection of edges for this node.  An edge will appear in this collection
		/// for each node that the edge lists in its node collection.
		/// </summary>
		public CyVector<CyHGraphEdge<N, E>> Edges
		{
			get { return m_edges; }
		}

	}
}
