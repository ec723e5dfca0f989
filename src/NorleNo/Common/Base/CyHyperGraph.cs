using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Represents a directed Hypergraph using nodes and edges.
	/// 
	/// Each node can have an arbitrary number of edges, and each
	/// edge can have an arbitrary number of nodes.
	/// 
	/// This class provides a generic implementation, which requires you to
	/// specify two data types in the template: N is the node data (eg, your node structures)
	/// and E is the edge data.
	/// </summary>
	public class CyHyperGraph<N, E>
	{
		/// <summary>
		/// Ids are handed out by these counters and never reused, so an id is also the element's
		/// index in m_nodes or m_edges until OrderNodesEdges sorts them; the lookups and removals
		/// below go through IndexOfId, which also finds an element that the sort has moved.
		/// </summary>
		int m_nodeAllocId, m_edgeAllocId;
		CyVector<CyHGraphNode<N, E>> m_nodes = new CyVector<CyHGraphNode<N, E>>();
		CyVector<CyHGraphEdge<N, E>> m_edges = new CyVector<CyHGraphEdge<N, E>>();

		/// <summary>
		/// Interface that may be implemented by data structure (N or E) that provides print output.
		/// 
		/// Implement Print() such that it just outputs the given data to the
		/// stream, of course omitting () - [] - tags if desired.
		/// 
		/// Do not terminate the output with any trailing characters (like \n).
		/// </summary>
		public interface PrintData
		{
			void Print(TextWriter dst, Object auxInfo);
		}

		/// <summary>
		/// Initializes a new instance of the CyHyperGraph class.
		/// </summary>
		public CyHyperGraph()
		{
		}

		/// <summary>
		/// Create a new node and returns it.  
		/// </summary>
		public CyHGraphNode<N, E> AddNode(N nodeData)
		{
			// The id is the current count before the increment, which keeps node id equal to its
			// position in m_nodes.
			CyHGraphNode<N, E> node = new CyHGraphNode<N, E>(nodeData, m_nodeAllocId++);
			m_nodes.Add(node);
			return node;
		}

		/// <summary>
		/// Create a new edge and returns it.
		/// </summary>
		/// <param name="edgeData">edge's data structure</param>
		/// <param name="n1">edge's start node</param>
		/// <param name="n2">edge's end node</param>
		/// <param name="nodeList">edge's nodes in case your connecting more than two nodes</param>
		public CyHGraphEdge<N, E> AddEdge(E edgeData,
			CyHGraphNode<N, E> n1,
			CyHGraphNode<N, E> n2, params CyHGraphNode<N, E>[] nodeList)
		{
			// The edge is registered before its nodes are attached, so its id matches its index in
			// m_edges.
			CyHGraphEdge<N, E> newEdge = new CyHGraphEdge<N, E>(edgeData, m_edgeAllocId++);
			m_edges.Add(newEdge);
			newEdge.Nodes.Add(n1);
			newEdge.Nodes.Add(n2);
			newEdge.AddNodes(nodeList);

			// Each member node must also list the edge; the removal methods rely on both sides
			// staying in step.
			n1.Edges.Add(newEdge);
			n2.Edges.Add(newEdge);

			foreach (CyHGraphNode<N, E> n in nodeList)
			{
				n.Edges.Add(newEdge);
			}

			return newEdge;
		}

		/// <summary>
		/// Create a new edge and returns it.
		/// </summary>
		/// <param name="edgeData">edge's data structure</param>
		/// <param name="nodeList">edge's nodes</param>
		public CyHGraphEdge<N, E> AddEdge(E edgeData, List<CyHGraphNode<N, E>> nodeList)
		{
			// An edge with fewer than two nodes is not created; no id is consumed and the caller
			// gets null.
			if(nodeList.Count > 1)
			{
				CyHGraphEdge<N, E> newEdge = new CyHGraphEdge<N, E>(edgeData, m_edgeAllocId++);
				newEdge.AddNodes(nodeList.ToArray());
				m_edges.Add(newEdge);

				foreach (CyHGraphNode<N, E> n in nodeList)
				{
					n.Edges.Add(newEdge);
				}

				return newEdge;
			}
			return null;
		}
		/// <summary>
		/// Create a new edge and returns it.
		/// </summary>
		/// <param name="edgeData">edge's data structure</param>
		/// <param name="nodeIds">edge's node ids.</param>
		public CyHGraphEdge<N, E> AddEdge(E edgeData, CyBitSet nodeIds)
		{
			CyHGraphEdge<N, E> newEdge = new CyHGraphEdge<N, E>(edgeData, m_edgeAllocId++);
			m_edges.Add(newEdge);

			// Each set bit is a node id, so every bit must name an existing node.
			foreach (int nodeId in nodeIds)
			{
				CyHGraphNode<N, E> node = m_nodes[IndexOfId(m_nodes, nodeId)];
				newEdge.Nodes.Add(node);
				node.Edges.Add(newEdge);
			}
			return newEdge;
		}

		/// <summary>
		/// Remove an edge from an id.
		/// </summary>
		/// <param name="edgeId">id of edge</param>
		public void RemoveEdgeById(int edgeId)
		{
			// The slot is set to null rather than removed, so later ids still match their indexes;
			// a second call on the same id does nothing.
			int index = IndexOfId(m_edges, edgeId);
			CyHGraphEdge<N, E> edge = index < 0 ? null : m_edges[index];
			if (edge != null)
			{
				// Only live nodes are walked; each one drops the edge so no node keeps a reference
				// to a removed edge.
				foreach (CyHGraphNode<N, E> node in edge.Nodes.NonNull)
				{
					node.Edges.Remove(edge);
				}
				m_edges[index] = null;
			}
		}

		/// <summary>
		/// Remove a node from an id.
		/// </summary>
		/// <param name="nodeId">id of node</param>
		public void RemoveNodeById(int nodeId)
		{
			// A node already removed is not found and the call does nothing.
			int index = IndexOfId(m_nodes, nodeId);
			CyHGraphNode<N, E> node = index < 0 ? null : m_nodes[index];
			if (node != null)
			{
				// Edge ids are collected and removed after the loop, because RemoveEdgeById
				// changes node.Edges, which is being enumerated here.
				List<int> delEdgeList = new List<int>();
				List<CyHGraphEdge<N, E>> detachEdgeList = new List<CyHGraphEdge<N, E>>();
				foreach (CyHGraphEdge<N, E> edge in node.Edges)
				{
					// we can only delete an edge if this node is one of the node's,
					// else we will end with singleton edges.
					if(edge.Nodes.Count <= 2)
					{
						delEdgeList.Add(edge.Id);
					}
					else
					{
						// Removal from node.Edges is done after the loop.
						edge.Nodes.Remove(node);
						detachEdgeList.Add(edge);
					}
				}

				foreach (CyHGraphEdge<N, E> edge in detachEdgeList)
				{
					node.Edges.Remove(edge);
				}

				foreach(int edgeId in delEdgeList)
				{
					RemoveEdgeById(edgeId);
				}

				// Nulled rather than removed, so the ids of the other nodes still match their
				// indexes.
				m_nodes[index] = null;
			}
		}

		/// <summary>
		/// The list of nodes in the hyper-graph.
		/// </summary>
		public CyVector<CyHGraphNode<N, E>> Nodes
		{
			get { return m_nodes; }
		}

		/// <summary>
		/// The list of edges in the hyper-graph.
		/// </summary>
		public CyVector<CyHGraphEdge<N, E>> Edges
		{
			get { return m_edges; }
		}


		/// <summary>
		/// Returns the node given its id
		/// </summary>
		public CyHGraphNode<N, E> GetNodeById(int nodeId)
		{
			// Returns null for a removed node, since its slot is kept.
			int index = IndexOfId(m_nodes, nodeId);
			return index < 0 ? null : m_nodes[index];
		}

		/// <summary>
		/// Returns the edge given its id
		/// </summary>
		public CyHGraphEdge<N, E> GetEdgeById(int edgeId)
		{
			int index = IndexOfId(m_edges, edgeId);
			return index < 0 ? null : m_edges[index];
		}

		/// <summary>
		/// Index of the element with the given id, or -1 once it is removed. It is the id itself
		/// unless OrderNodesEdges has moved the element.
		/// </summary>
		static int IndexOfId<T>(CyVector<T> list, int id) where T : CyGraphComponent
		{
			return list[id] != null && list[id].Id == id ? id : list.FindIndex(c => c != null && c.Id == id);
		}

		/// <summary>
		/// Prints the rendering, optionally handing along data for use by the printer for the nodes and edges.
		/// </summary>
		public void Print(TextWriter dst, Object auxInfo)
		{
			dst.WriteLine("=== Begin Hypergraph ===");
			dst.WriteLine();
			dst.WriteLine(" ## NB: To enable easy text search, we print (NodeId) and [EdgeId].");
			dst.WriteLine();

			dst.WriteLine("Nodes:");
			dst.WriteLine();
			foreach (CyHGraphNode<N, E> node in Nodes.NonNull)
			{
				// D3 pads ids to three digits, for example id 7 prints as 007, so a search for
				// (007) or [007] matches one element.
				dst.Write("NodeId=({0:D3}) has {1} edges: ", node.Id, node.Edges.Count);
				foreach (CyHGraphEdge<N, E> edge in node.Edges)
				{
					dst.Write("[{0:D3}] ", edge.Id);
				}
				dst.WriteLine();
				// Data that does not implement PrintData is left out; only the ids are printed.
				if (node.Data is PrintData)
				{
					dst.Write("   and data {");
					(node.Data as PrintData).Print(dst, auxInfo);
					dst.WriteLine("}");
				}
			}
			dst.WriteLine();

			dst.WriteLine("Edges:");
			dst.WriteLine();
			foreach (CyHGraphEdge<N, E> edge in Edges.NonNull)
			{
				dst.Write("EdgeId=[{0:D3}] has {1} nodes: ", edge.Id, edge.Nodes.Count);
				foreach (CyHGraphNode<N, E> node in edge.Nodes)
				{
					dst.Write("({0:D3}) ", node.Id);
				}
				dst.WriteLine();
				if (edge.Data is PrintData)
				{
					dst.Write("   and data {");
					(edge.Data as PrintData).Print(dst, auxInfo);
					dst.WriteLine("}");
				}
			}
			dst.WriteLine();

			dst.WriteLine("=== End Hypergraph ===");
		}

		/// <summary>
		/// Orders the nodes and edges of the CyHyperGraph.
		/// </summary>
		public void OrderNodesEdges(Comparison<CyHGraphEdge<N, E>> edgeComparison, Comparison<CyHGraphNode<N, E>> nodeComparision)
		{
			// Each node's edge list and each edge's node list are sorted first, then the
			// graph-level lists.
			foreach (CyHGraphNode<N, E> node in Nodes)
			{
				node.Edges.Sort(edgeComparison);
			}
			foreach (CyHGraphEdge<N, E> edge in Edges)
			{
				edge.Nodes.Sort(nodeComparision);
			}

			// After this sort an id no longer matches its index, so GetNodeById, GetEdgeById and
			// the RemoveById methods find the element by its id through IndexOfId.
			Nodes.Sort(nodeComparision);
			Edges.Sort(edgeComparison);
		}
	}
}
