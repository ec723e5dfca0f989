using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Performs a depth first traverse of a CyHyperGraph
    /// </summary>
    /// <remarks>
    /// Since a HyperGraph of
    /// two nodes define edges can be thought of as a tree graph, it is possible
    /// to traverse a HyperGraph one edge at a time.
    /// 
    /// This can be done by calling:
    /// Traverse((CyHGraphNode<N,E>)startNode);
    /// </remarks>
    /// <typeparam name="N">Node type</typeparam>
    /// <typeparam name="E">Edge Type</typeparam>
    public class CyHGraphDfsTraversal<N,E>
    {
        /// <summary>
        /// Event handler called everytime a Node is visited
        /// </summary>
        public event EventHandler<CyHGraphVisitEventArgs<N,E>> VisitNode;
        protected virtual void OnVisitNode(CyHGraphVisitEventArgs<N,E> e)
        {
            VisitNode.RaiseEvent(this, e);
        }

        /// <summary>
        /// Construct a DFS traversal of this hgraph
        /// </summary>
        /// <param name="hgraph">CyHyperGraph on which to perform a traverse</param>
        public CyHGraphDfsTraversal(CyHyperGraph<N,E> hgraph)
        {
            m_graph = hgraph;
        }

        /// <summary>
        /// Perform a DFS search starting from a single node
        /// </summary>
        /// <param name="start">Node to start the search from</param>
        public void Traverse(CyHGraphNode<N, E> start)
        {
            CyLinkedList<CyHGraphNode<N, E>> stack = new CyLinkedList<CyHGraphNode<N, E>>();
            // With one start node the walk covers only what that node can reach.
            stack.AddLast(start);

            Traverse(stack);
        }

        /// <summary>
        /// Perform a DFS search starting from a list of nodes
        /// </summary>
        /// <param name="startSet">list of nodes to start the search with</param>
        public void Traverse(IEnumerable<CyHGraphNode<N, E>> startSet)
        {
            CyLinkedList<CyHGraphNode<N, E>> stack = new CyLinkedList<CyHGraphNode<N, E>>();
            foreach (CyHGraphNode<N, E> node in startSet)
            {
                // Start nodes are appended in order, so the first one listed is popped and visited
                // first.
                stack.AddLast(node);
            }

            Traverse(stack);
        }

        /// <summary>
        /// This function does the actual DFS search. 
        /// </summary>
        /// <param name="nodeStack">The current node stack that will be added to.</param>
        private void Traverse(CyLinkedList<CyHGraphNode<N, E>> nodeStack)
        {
            // Indexed by node Id, so every Id must lie below the graph's node count taken here;
            // nodes added after this point would index past it.
            CyBitSet visitedNodes = new CyBitSet(m_graph.Nodes.Count);
            while (nodeStack.Count > 0)
            {
                CyHGraphNode<N, E> curr = nodeStack.First.Value;
                nodeStack.RemoveFirst();

                // A node can be on the stack more than once, pushed by several neighbours before
                // it is first popped; this check keeps the notification to one per node.
                if (!visitedNodes[curr.Id])
                {
                    OnVisitNode(new CyHGraphVisitEventArgs<N, E>(this, curr));
                    visitedNodes[curr.Id] = true;
                }

                // Edges are expanded even for a node already visited, so duplicates cost extra
                // work but no extra notifications.
                foreach (CyHGraphEdge<N, E> edge in curr.Edges)
                {
                    foreach (CyHGraphNode<N, E> node in edge.Nodes)
                    {
                        // Reference comparison skips the current node without relying on any
                        // overloaded equality on node types.
                        if (node != curr && !visitedNodes[node.Id])
                        {
                            // Pushing at the front makes the list act as a stack, so the most
                            // recently found neighbour is explored next, giving depth-first order.
                            nodeStack.AddFirst(node);
                        }
                    }
                }
            }
        }

        CyHyperGraph<N, E> m_graph;
    }
}
