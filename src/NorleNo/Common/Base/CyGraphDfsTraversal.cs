/*
 * Runs a depth-first search over a CyGraph with an explicit stack instead of recursion. It reports
 * progress through events: VisitNode when a node is first reached, FinishNode once everything
 * pushed from it is done, and VisitEdge with each edge classed as tree, back or forward/cross.
 * Both Traverse overloads reset the abort flag, build a colour array indexed by node Id and hand a
 * seeded stack to DfsVisit. An event handler may call AbortTraversal to stop the loop at its next
 * pop.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

#endregion

namespace NorleNo.Common.Base
{
    public class CyGraphDfsTraversal<N, E>
    {
        public event EventHandler<CyGraphNodeEventArg<N, E>> VisitNode;
        protected virtual void OnVisitNode(CyGraphNodeEventArg<N, E> e)
        {
            CyBasic.RaiseEvent(VisitNode, this, e);
        }

        public event EventHandler<CyGraphNodeEventArg<N, E>> FinishNode;
        protected virtual void OnFinishNode(CyGraphNodeEventArg<N, E> e)
        {
            CyBasic.RaiseEvent(FinishNode, this, e);
        }

        internal event EventHandler<CyGraphEdgeEventArg> VisitEdge;
        private void OnVisitEdge(CyGraphEdgeEventArg e)
        {
            CyBasic.RaiseEvent(VisitEdge, this, e);
        }

        #region Fields, Constructors, and Methods
        private CyGraph<N, E> m_graph;

        public CyGraphDfsTraversal(CyGraph<N, E> g)
        {
            m_graph = g;
        }

        private bool m_halted;

        public void AbortTraversal()
        {
            m_halted = true;
        }

        /// <summary>
        /// Only nodes reachable from start along OutEdges are visited; start itself has no tree
        /// edge.
        /// </summary>
        public void Traverse(CyGraphNode<N, E> start)
        {
            // Reset here so an abort left over from an earlier run does not end this one.
            m_halted = false;

            LinkedList<CyGraphNode<N, E>> nodeStack = new LinkedList<CyGraphNode<N, E>>();
            nodeStack.AddFirst(start);
            // Node Ids index this array directly, so each Id must lie in 0 to Count-1.
            Color[] color = new Color[m_graph.Nodes.Count];

            for (int i = 0; i < color.Length; i++)
            {
                color[i] = Color.WHITE;
            }

            DfsVisit(nodeStack, color);
        }

        public void Traverse()
        {
            m_halted = false;

            Color[] color = new Color[m_graph.Nodes.Count];
            for (int i = 0; i < color.Length; i++)
            {
                color[i] = Color.WHITE;
            }

            LinkedList<CyGraphNode<N, E>> nodeStack;

            // Roots are tried in Nodes order; a node already reached from an earlier root is no
            // longer WHITE and is skipped, so each node is visited once.
            foreach (CyGraphNode<N, E> n in m_graph.Nodes)
            {
                if (color[n.Id] == Color.WHITE)
                {
                    nodeStack = new LinkedList<CyGraphNode<N, E>>();
                    nodeStack.AddFirst(n);
                    // After an abort m_halted stays true, so each further call returns at once.
                    DfsVisit(nodeStack, color);
                }
            }
        }

        /// <summary>
        /// The list head is the stack top. A node popped WHITE is visited, turned GREY and pushed
        /// back beneath its white neighbours, so it pops again only after they finish; that GREY
        /// pop finishes it. BLACK pops are stale duplicates and are dropped.
        /// </summary>
        private void DfsVisit(LinkedList<CyGraphNode<N, E>> nodeStack, Color[] color)
        {
            // The edge that last pushed each WHITE node; it becomes the tree edge when the node is visited.
            Dictionary<int, CyGraphEdge<N, E>> treeEdge = new Dictionary<int, CyGraphEdge<N, E>>();
            // Checked on each pop; nodes still GREY when the traversal is aborted never get
            // FinishNode.
            while (!m_halted && nodeStack.Count > 0)
            {
                CyGraphNode<N, E> n = nodeStack.First.Value;
                nodeStack.RemoveFirst();

                if (color[n.Id] == Color.WHITE)
                {
                    CyGraphEdge<N, E> parentEdge;
                    if (treeEdge.TryGetValue(n.Id, out parentEdge))
                    {
                        OnVisitEdge(new CyGraphEdgeEventArg(parentEdge, EdgeType.TREE));
                        treeEdge.Remove(n.Id);
                    }

                    //visit the node
                    OnVisitNode(new CyGraphNodeEventArg<N, E>(n));

                    color[n.Id] = Color.GREY;
                    nodeStack.AddFirst(n);

                    CyGraphNode<N, E> adjNode;
                    // Neighbours are pushed in OutEdges order, so the last is visited first: with
                    // edges to B then C, C is visited before B.
                    foreach (CyGraphEdge<N, E> e in n.OutEdges)
                    {
                        adjNode = e.GetAdjacentNode(n);

                        // A GREY neighbour is still on the current path, so the edge closes a
                        // cycle and is BACK; a self-loop lands there too, since n is already GREY.
                        // A BLACK neighbour is finished, so the edge is FORWARD_CROSS.
                        if (color[adjNode.Id] == Color.WHITE)
                        {
                            // An edge that pushed this node earlier is superseded; the node will be
                            // visited below the newer pusher, so the earlier edge is a forward edge.
                            CyGraphEdge<N, E> earlierEdge;
                            if (treeEdge.TryGetValue(adjNode.Id, out earlierEdge))
                            {
                                OnVisitEdge(new CyGraphEdgeEventArg(earlierEdge, EdgeType.FORWARD_CROSS));
                            }
                            // The newest pusher wins, since its stack entry sits above any earlier
                            // one and is popped first.
                            treeEdge[adjNode.Id] = e;
                            nodeStack.AddFirst(adjNode);
                        }
                        else if (color[adjNode.Id] == Color.GREY)
                        {
                            //visit the edge
                            OnVisitEdge(new CyGraphEdgeEventArg(e, EdgeType.BACK));
                        }
                        else if (color[adjNode.Id] == Color.BLACK)
                        {
                            //visit the edge
                            OnVisitEdge(new CyGraphEdgeEventArg(e, EdgeType.FORWARD_CROSS));
                        }
                    }
                }
                else if (color[n.Id] == Color.GREY)
                {
                    // Each node turns BLACK once, because it is pushed back as GREY only once.
                    color[n.Id] = Color.BLACK;

                    //finish the node
                    OnFinishNode(new CyGraphNodeEventArg<N, E>(n));
                }
            }
        }
        #endregion Fields, Constructors, and Methods

        #region Nested Types
        /// <summary>
        /// FORWARD_CROSS does not tell forward edges apart from cross edges.
        /// </summary>
        internal enum EdgeType
        {
            TREE, BACK, FORWARD_CROSS
        }
        private enum Color
        {
            WHITE, GREY, BLACK
        }
        internal class CyGraphEdgeEventArg : System.EventArgs
        {
            public readonly CyGraphEdge<N, E> VisitedEdge;

            public readonly CyGraphDfsTraversal<N, E>.EdgeType EdgeType;

            public CyGraphEdgeEventArg(CyGraphEdge<N, E> edge, CyGraphDfsTraversal<N, E>.EdgeType edgeType)
            {
                VisitedEdge = edge;
                EdgeType = edgeType;
            }
        }
        #endregion Nested Types
    }
}
