using System;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Event args for graph visitors.
	/// </summary>
	public class CyHGraphVisitEventArgs<N, E> : EventArgs
	{
		/// <summary>
		/// The traversal that visited the node.
		/// </summary>
		public readonly CyHGraphDfsTraversal<N,E> Traversal;

		/// <summary>
		/// The node being visited.
		/// </summary>
		public readonly CyHGraphNode<N, E> VisitedNode;

		/// <summary>
		/// Initializes a new instance of the CyHGraphVisitEventArgs class.
		/// </summary>
		public CyHGraphVisitEventArgs(CyHGraphDfsTraversal<N, E> traversal, CyHGraphNode<N, E> visitedNode)
		{
			Traversal = traversal;
			VisitedNode = visitedNode;
		}
	}
}
