
namespace NorleNo.Common.Base
{
	/// <summary>
	/// An edge in a hypergraph, containing the nodes.  The edge also contains the edge data as well.
	/// </summary>
	public sealed class CyHGraphEdge<N, E> : CyGraphComponent<E>
	{
		CyVector<CyHGraphNode<N, E>> m_nodes;
		int m_weight;

		public CyHGraphEdge(E edgeData, int id)
			: base(edgeData, id)
		{
			m_nodes = new CyVector<CyHGraphNode<N,E>>();
		}

		/// <summary>
		/// Add nodes to the node list
		/// </summary>
		/// <param name="nodeList">nodes to add</param>
		public void AddNodes(params CyHGraphNode<N, E>[] nodeList)
		{
			foreach (CyHGraphNode<N, E> n in nodeList)
			{
				m_nodes.Add(n);
			}
		}

		/// <summary>
		/// Returns the collection of nodes.  
		/// </summary>
		public CyVector<CyHGraphNode<N, E>> Nodes
		{
			get { return m_nodes; }
		}

		/// <summary>
		/// Returns the weight of the edge.
		/// </summary>
		public int Weight
		{
			get { return m_weight; }
			set { m_weight = value; }
		}
	}
}
