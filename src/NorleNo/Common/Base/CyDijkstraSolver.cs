using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Cheapest-route search over a hypergraph from one source to several sinks. Setup must be
    /// called before any routing. Id-indexed arrays keep the state between calls.
    /// </summary>
    public class CyDijkstraSolver<N,E>
    {
        const int NULL_ID = -1;
        /// <summary>
        /// Edges at this weight or above are never crossed.
        /// </summary>
        public const int EDGE_BARRIER_WEIGHT = Int32.MaxValue;

        CyHyperGraph<N,E> m_graph;

        /// <summary>
        /// These are the back-pointers. m_nodeArray maps a node to the edge it was reached by, and
        /// m_edgeArray maps an edge to the node it was entered from.
        /// </summary>
        int[] m_nodeArray;
        int[] m_edgeArray;
        double[] m_costArray;

        /// <summary>
        /// A locked node is final for this search. Locking also marks the nodes walked during a
        /// backtrack.
        /// </summary>
        bool[] m_lockArray;

        bool m_are_dups_allowed;
        ICyMinQueue<double, NodeEdgeNodeById> m_minQueue;

        ProcessThisNode m_processThisNode;

        public delegate bool ProcessThisNode(CyHGraphNode<N,E> node, CyHGraphEdge<N,E> edge);

        public CyDijkstraSolver(ICyMinQueue<double, NodeEdgeNodeById> queue, bool are_dups_allowed, ProcessThisNode ptn)
        {
            m_are_dups_allowed = are_dups_allowed;
            m_minQueue = queue;
            m_minQueue.Clear();
            // With no callback, every node and edge is accepted.
            m_processThisNode = ptn ?? ((CyHGraphNode<N, E> n1, CyHGraphEdge<N, E> n2) => { return true; });
            if (ptn != null)
            {
                m_processThisNode = ptn;
            }
        }

        public CyDijkstraSolver(ICyMinQueue<double, NodeEdgeNodeById> queue, bool are_dups_allowed)
            : this(queue, are_dups_allowed, null)
        { }

        public CyDijkstraSolver(ICyMinQueue<double, NodeEdgeNodeById> queue)
            : this(queue, false, null)
        { }

        public void Setup(CyHyperGraph<N,E> graph)
        {
            // Set-up our long array for reference
            m_nodeArray = new int[graph.Nodes.MaxIndex + 1];
            m_edgeArray = new int[graph.Edges.MaxIndex + 1];
            m_costArray = new double[graph.Nodes.MaxIndex + 1];
            m_lockArray = new bool[graph.Nodes.MaxIndex + 1];
            m_graph = graph;
            Reset();
        }

        void Reset()
        {
            // Locks are cleared, costs are reset to "unreached" and edge entry points to unset.
            Array.Clear(m_lockArray, 0, m_lockArray.Length);
            for (var i = 0; i < m_costArray.Length; i++)
            {
                m_costArray[i] = double.MaxValue;
            }
            for (var i = 0; i < m_edgeArray.Length; i++)
            {
                m_edgeArray[i] = NULL_ID;
            }
        }

        public IEnumerable<CyGraphComponent> Route(CyHGraphNode<N,E> source, IEnumerable<CyHGraphNode<N, E>> sinks)
        {
            int curNodeID;
            CyVector<CyHGraphNode<N,E>> trackback;
            // An earlier search, failed or not, leaves its locks and costs behind.
            Reset();
            RouteInternal(source, sinks, out curNodeID, out trackback);
            // The source is unlocked so that each backtrack stops on reaching it.
            m_lockArray[source.Id] = false;
            // A null result means at least one sink could not be reached.
            return curNodeID == NULL_ID ? null : BackTrackWReset(trackback);
        }
        private void RouteInternal(CyHGraphNode<N,E> source, IEnumerable<CyHGraphNode<N, E>> sinks, out int curNodeID, out CyVector<CyHGraphNode<N,E>> trackback)
        {
            // The first pass has no incoming edge: the source is locked and expanded at cost 0.
            var minCost = 0.0;

            var minEdgeID = NULL_ID;
            var minNode = NULL_ID;

            curNodeID = source.Id;
            // Trackback starts as the list of sinks. With duplicates allowed, a slot can later be
            // replaced by the node that reached that sink.
            trackback = new CyVector<CyHGraphNode<N, E>>(sinks);

            var sinksLeft = new CyVector<CyHGraphNode<N,E>>(sinks);

            while ((sinksLeft.Count > 0) && (curNodeID != NULL_ID))
            {
                var curNode = m_graph.Nodes[curNodeID];

                // Check for duplicate sink locations and record:
                if (m_are_dups_allowed && m_lockArray[curNodeID] && sinksLeft.Contains(curNode) && minNode != NULL_ID && !trackback.Contains(m_graph.Nodes[minNode]))
                {
                    sinksLeft.Remove(curNode);
                    trackback[trackback.IndexOf(curNode)] = m_graph.Nodes[minNode];
                }

                // If Node hasn't been locked, do the work...
                if (!m_lockArray[curNodeID])
                {
                    // Test the edge we came from:
                    if (minEdgeID != NULL_ID)
                    {
                        var edge = m_graph.Edges[minEdgeID];
                        // Record everything necessary to reconstruct route later, if user allows:
                        if (m_processThisNode(curNode, edge))
                        {
                            // NULL_ID means unset here, so an edge keeps the first node it was
                            // entered from during this search.
                            if (m_edgeArray[minEdgeID] == NULL_ID)
                            {
                                m_edgeArray[minEdgeID] = minNode;
                            }
                            m_nodeArray[curNodeID] = minEdgeID;
                            m_lockArray[curNodeID] = true;
                            sinksLeft.Remove(curNode);
                        }
                    }
                    else
                    {
                        m_lockArray[curNodeID] = true;
                    }

                    // If we succeeded or the edge is null, then do a BreadthFirstExpansion:
                    if (minEdgeID == NULL_ID || m_processThisNode(curNode, m_graph.Edges[minEdgeID]))
                    {
                        BreadthFirstExpansion(curNode, minCost, trackback, sinksLeft, source);
                    }
                }

                // Go onto the next known, least cost node...
                if (m_minQueue.IsEmpty())
                {
                    // An empty queue with sinks still unreached ends the search as a failure.
                    if (sinksLeft.Count > 0)
                        curNodeID = NULL_ID;
                }
                else
                {
                    // Entries can be stale if a cheaper path was found later. Those are dropped by
                    // the lock check on the next pass.
                    var kvp = m_minQueue.RemoveFirst();
                    minCost = kvp.Value;
                    minNode = kvp.Key.Node1;
                    minEdgeID = kvp.Key.Edge;
                    curNodeID = kvp.Key.Node2;
                }
            }
            m_minQueue.Clear();
        }

        /// <summary>
        /// Starts from an existing route, laid out as node, edge, node, and so on. Every node on it
        /// costs 0, and routing continues from all of them.
        /// </summary>
        public CyDictionary<CyHGraphNode<N, E>, IEnumerable<CyGraphComponent>> RouteWithInfo(List<CyGraphComponent> sourceItems, IEnumerable<CyHGraphNode<N, E>> sinks, out List<CyHGraphNode<N, E>> realSinks, out List<double> trackbackCosts)
        {
            var table = new CyDictionary<CyHGraphNode<N, E>, IEnumerable<CyGraphComponent>>();
            trackbackCosts = new List<double>();
            // An earlier search, failed or not, leaves its locks and costs behind.
            Reset();

            // Input edges can only be located on the input node, if there is more than one node, add edges.
            CyVector<CyHGraphNode<N, E>> trackback;
            int curNodeID;

            List<CyHGraphNode<N, E>> sinksL = new List<CyHGraphNode<N, E>>(sinks);
            //this only works on the sim file.  If we want dup ignoring to be more general, we will have to pass in how we're knocking false equality in this algo.
            for (int i = 0; i < sinksL.Count - 1; i++)
            {
                for (int j = i + 1; j < sinksL.Count; j++)
                {
                    if ((sinksL[i] == sinksL[j]))
                        m_lockArray[sinksL[i].Id] = true;
                }
            }

            if (sourceItems.Count > 1)
            {
                // Create a list of the nodes on the source route
                var nodeList = new List<CyHGraphNode<N, E>>();

                // Add edges to complete the route
                var firstNodeID = ((CyHGraphNode<N, E>)sourceItems[0]).Id;
                var firstEdgeID = -1;
                m_costArray[firstNodeID] = 0;
                m_lockArray[firstNodeID] = true;

                nodeList.Add((CyHGraphNode<N, E>)sourceItems[0]);

                for (var curCompIndex = 1; curCompIndex < sourceItems.Count; curCompIndex++)
                {
                    // Every other is a node
                    if (curCompIndex % 2 == 0)
                    {
                        var curNode = (CyHGraphNode<N, E>)sourceItems[curCompIndex];

                        // Rebuilds the back-pointers along the given route so that backtracking
                        // from a sink can walk onto it.
                        m_edgeArray[firstEdgeID] = firstNodeID;
                        m_nodeArray[curNode.Id] = firstEdgeID;

                        m_costArray[curNode.Id] = 0;
                        m_lockArray[curNode.Id] = true;

                        firstNodeID = curNode.Id;
                        nodeList.Add(curNode);
                    }
                    else // Every other is an edge
                    {
                        var curEdge = (CyHGraphEdge<N, E>)sourceItems[curCompIndex];
                        firstEdgeID = curEdge.Id;
                    }
                }

                foreach (var curNode in nodeList)
                {
                    foreach (var curEdge in curNode.Edges)
                    {
                        foreach (var neighbor in curEdge.Nodes)
                        {
                            // Unlocked neighbours of the route across non-barrier edges are queued
                            // at the bare edge weight, which is also kept as their cost.
                            if ((m_lockArray[neighbor.Id] == false) && curEdge.Weight < EDGE_BARRIER_WEIGHT)
                            {
                                m_costArray[neighbor.Id] = Math.Min(m_costArray[neighbor.Id], curEdge.Weight);
                                m_minQueue.Add(curEdge.Weight
                                    , new NodeEdgeNodeById(curNode.Id, curEdge.Id, neighbor.Id));
                            }

                        }

                    }
                }
            }
            else
            {
                // A single-node source is unlocked so RouteInternal locks and expands it itself.
                m_lockArray[((CyHGraphNode<N, E>)sourceItems[0]).Id] = false;
            }
            RouteInternal((CyHGraphNode<N, E>)sourceItems[0], sinks, out curNodeID, out trackback);

            realSinks = trackback;
            foreach (var sink in realSinks)
            {
                // Each cost is read before the failure check, so an unreached sink reports
                // double.MaxValue.
                trackbackCosts.Add(m_costArray[sink.Id]);
            }
            if (curNodeID == NULL_ID)
            {
                return null;
            }

            foreach (var sink in trackback)
            {
                table.Add(sink, BackTrackWoReset(sink, (CyHGraphNode<N, E>)sourceItems[0]));
            }
            
            return table;
        }

        void BreadthFirstExpansion(CyHGraphNode<N, E> cur, double cost, CyVector<CyHGraphNode<N, E>> trackback, CyVector<CyHGraphNode<N, E>> sinksLeft, CyHGraphNode<N, E> source)
        {

            // test all possible routes:
            foreach (var curEdge in cur.Edges)
            {
                if (curEdge.Weight >= EDGE_BARRIER_WEIGHT)
                    continue;

                // Calculate cost to pass through this hyperedge (note that curCost is only relevent from source to the above node)
                var curCost = cost + curEdge.Weight;

                foreach (var neighbor in curEdge.Nodes)
                {
                    // verifiy node state
                    // path isn't allowed through any nodes it's processing, it doesn't already have a path through it, and / or it's not worse than any known path through here
                    if (m_lockArray[neighbor.Id] || m_costArray[neighbor.Id] <= curCost || neighbor == cur)
                    {
                        if (neighbor != cur)
                        {
                            if (m_lockArray[neighbor.Id] && (m_are_dups_allowed) && sinksLeft.Contains(neighbor) && !trackback.Contains(cur))
                            {
                                sinksLeft.Remove(neighbor);
                                trackback[trackback.IndexOf(neighbor)] = cur;
                            }
                        }
                        continue;
                    }

                    // if provisionally ok (ie source shouldn't fail), then keep on going
                    if (m_processThisNode(neighbor, curEdge))
                    {

                        m_costArray[neighbor.Id] = curCost;
                        // The queue holds from-node, edge, to-node, so the back-pointers can be
                        // set once the entry is dequeued.
                        m_minQueue.Add(curCost, new NodeEdgeNodeById(cur.Id, curEdge.Id, neighbor.Id));
                    }
                }
            }
        }

        /// <summary>
        /// Unlocking as it walks stops the loop at the first unlocked node, so the source must be
        /// unlocked beforehand and every other node on the path must be locked.
        /// </summary>
        IEnumerable<CyGraphComponent> BackTrackWReset(IEnumerable<CyHGraphNode<N, E>> sinks)
        {
            var route = new CyVector<CyGraphComponent>();
            // Backtrace to starting point...
            foreach (var sink in sinks)
            {
                var curNode = sink;

                var curEdge = m_graph.Edges[m_nodeArray[sink.Id]];

                do
                {
                    // Clear the marker so we can work on this again (very important in some cases)
                    m_lockArray[curNode.Id] = false;

                    // Output the data
                    route.Add(curNode);
                    route.Add(curEdge);

                    // Get the next node and edge
                    curNode = m_graph.Nodes[m_edgeArray[curEdge.Id]];
                    curEdge = m_graph.Edges[m_nodeArray[curNode.Id]];
                } while (m_lockArray[curNode.Id]);
            }

            // Costs, locks and edge entry points are cleared so the solver can be reused.
            Reset();
            return route;
        }

        //We're going to pass in a copy of the source node as a way of breaking out of our backtrack loop.
        IEnumerable<CyGraphComponent> BackTrackWoReset(CyHGraphNode<N, E> node, CyHGraphNode<N, E> source)
        {
            var route = new CyVector<CyGraphComponent>();
            // Visited set with node ids stored as they are and edge ids stored as -(id+1); for
            // example, edge 0 becomes key -1. This stops loops in the back-pointers.
            CyDictionary<int, int> badNoNo = new CyDictionary<int, int>();
            var curNode = node;

            var curEdge = m_graph.Edges[m_nodeArray[node.Id]];

            do
            {

                // Output the data
                route.Add(curNode);
                // The source is always written last, with no edge after it.
                if (curNode == source)
                    break;

                route.Add(curEdge);

                badNoNo.Add(curNode.Id, 0);
                badNoNo.Add((-1 * (curEdge.Id + 1)), 0);
                // Get the next node and edge
                curNode = m_graph.Nodes[m_edgeArray[curEdge.Id]];
                curEdge = m_graph.Edges[m_nodeArray[curNode.Id]];
            } while (!badNoNo.ContainsKey(curNode.Id) && !badNoNo.ContainsKey((-1 * (curEdge.Id + 1))));

            return route;
        }
    }

	public class NodeEdgeNodeById
    {
		private int m_Node1;
		private int m_Edge;
		private int m_Node2;

        public int Node1 { get { return m_Node1; } set { m_Node1 = value; } }
        public int Node2 { get { return m_Node2; } set { m_Node2 = value; } }
        public int Edge { get { return m_Edge; } set { m_Edge = value; } }

        public NodeEdgeNodeById(int node1, int edge, int node2)
        {
            m_Node1 = node1;
            m_Edge = edge;
            m_Node2 = node2;
        }
    }
}
