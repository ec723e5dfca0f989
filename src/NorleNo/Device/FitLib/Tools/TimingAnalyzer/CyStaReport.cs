using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;

namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer
{
    /// <summary>
    /// Uses a CyStaGraph to run a static timing analysis
    /// </summary>
    public sealed class CyStaReport
    {
        /// <summary>
        /// Optional output file for writing a report
        /// </summary>
        /// <remarks>
        /// May be TextWriter.Null if the writer does not write out anything.
        /// </remarks>
        private TextWriter m_rptFile = null;

        /// <summary>
        /// Object capable of plugging into the <see cref="ICyStaClockFinder"/> interface and finding
        /// the clock-net for a given port.
        /// </summary>
        private ICyStaClockFinder m_clkFinder;

        /// <summary>
        /// The default clock if analysis for a clock fails
        /// </summary>
        private CyGraphNode<CyStaNode, CyStaEdge> m_defaultClock;

        /// <summary>
        /// Maps each clock node that feeds SinkClock to the clock sources that reach it, with the
        /// early and late arrival of each. CreateClockArrivalMap fills it, and it must run before
        /// any method that calls GetClockSources.
        /// </summary>
        private IDictionary<CyGraphNode<CyStaNode, CyStaEdge>, IDictionary<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>> m_clockArrivalMap;

        /// <summary>
        /// Early and late arrival time of a clock source at a clock node.
        /// </summary>
        private class CyClockArrivalTime
        {
            public double Early
            {
                get;
                set;
            }

            public double Late
            {
                get;
                set;
            }

            public CyClockArrivalTime(double early, double late)
            {
                Early = early;
                Late = late;
            }
        }

        public CyGraphNode<CyStaNode, CyStaEdge> SinkClock { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SourcePi { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SinkPo { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SinkRst { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SinkRegD { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SourceRegQ { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SinkTco { get; private set; }
        public CyGraphNode<CyStaNode, CyStaEdge> SinkOe { get; private set; }
        public CyBitSet SetAllExceptOe { get; private set; }

        private CyStaGraph Graph { get; set; }
        public ReadOnlyCollection<CyGraphNode<CyStaNode, CyStaEdge>> AllClocks
        {
            get;
            private set;
        }

        public CyStaReport(
            CyStaGraph graph,
            ICyStaClockFinder clkFinder,
            CyGraphNode<CyStaNode, CyStaEdge> defaultClock,
            TextWriter rptFile)
        {
            Graph = graph;
            m_rptFile = rptFile;
            m_clkFinder = clkFinder;

            m_defaultClock = defaultClock;

            // Each construction adds eight virtual nodes and their zero-delay edges to the graph.
            // Building a second report on the same graph adds another set of nodes and hooks.
            CreateSourcesAndSinks();
        }

        /// <summary>
        /// Uses a clock finder whose CombineClocks always returns null. With it, every
        /// clock-to-clock skew path becomes ASYNC, and so does each setup/hold path that starts at
        /// a GCLK node with a signal. The report is discarded.
        /// </summary>
        public CyStaReport(CyStaGraph graph, CyGraphNode<CyStaNode, CyStaEdge> defaultClock)
            : this(graph, new CyNoopClockFinder(), defaultClock, TextWriter.Null)
        {
        }

        /// <summary>
        /// Answers every query with false or null, so no two clocks are ever treated as related.
        /// </summary>
        private class CyNoopClockFinder : ICyStaClockFinder
        {
            public bool IsClockedBy(NorleNo.Common.Db.DeviceDb.Arch.CyPort port, NorleNo.Common.Db.DeviceDb.Arch.CySignal clock)
            {
                return false;
            }

            public NorleNo.Common.Db.DeviceDb.Arch.CySignal CommonClock(NorleNo.Common.Db.DeviceDb.Arch.CyPort port)
            {
                return null;
            }

            public NorleNo.Common.Db.DeviceDb.Arch.CySignal CombineClocks(bool allowSync, params NorleNo.Common.Db.DeviceDb.Arch.CySignal[] srcClocks)
            {
                return null;
            }

            public NorleNo.Common.Db.DeviceDb.Arch.CySignal CombineClocks(bool allowSync, IEnumerable<NorleNo.Common.Db.DeviceDb.Arch.CySignal> srcClocks)
            {
                return null;
            }

            public CyStaSignal CombineClocks(bool allowSync, IEnumerable<CyStaSignal> srcClocks, CyStaDesign design)
            {
                return null;
            }
        }

        /// <summary>
        /// Create clock, input and output source and sink nodes
        /// </summary>
        private void CreateSourcesAndSinks()
        {
            // create a clock, PI and PO hook-ups
            // Create a special node named SINK and hook up all the clock Nodes to it
            SinkClock = Graph.CreateNode();
            // Every virtual node carries only "SINK" or "SOURCE" as its extension, so names do not
            // tell the sinks apart. Code must use the properties instead.
            SinkClock.Data.Extension = "SINK";
            SinkClock.Data.Kind = CyStaNodeKind.VIRTUAL;

            // Create a special node named SOURCE and hook up all the PiNodes to it
            SourcePi = Graph.CreateNode();
            SourcePi.Data.Extension = "SOURCE";
            SourcePi.Data.Kind = CyStaNodeKind.VIRTUAL;

            SinkPo = Graph.CreateNode();
            SinkPo.Data.Extension = "SINK";
            SinkPo.Data.Kind = CyStaNodeKind.VIRTUAL;
            SinkRst = Graph.CreateNode();
            SinkRst.Data.Extension = "SINK";
            SinkRst.Data.Kind = CyStaNodeKind.VIRTUAL;
            SinkRegD = Graph.CreateNode();
            SinkRegD.Data.Extension = "SINK";
            SinkRegD.Data.Kind = CyStaNodeKind.VIRTUAL;
            SourceRegQ = Graph.CreateNode();
            SourceRegQ.Data.Extension = "SOURCE";
            SourceRegQ.Data.Kind = CyStaNodeKind.VIRTUAL;
            SinkTco = Graph.CreateNode();
            SinkTco.Data.Extension = "SINK";
            SinkTco.Data.Kind = CyStaNodeKind.VIRTUAL;
            SinkOe = Graph.CreateNode();
            SinkOe.Data.Extension = "SINK";
            SinkOe.Data.Kind = CyStaNodeKind.VIRTUAL;

            // hook up each node to the matching source or sink by its kind
            foreach (CyGraphNode<CyStaNode, CyStaEdge> node in Graph.Nodes)
            {
                switch (node.Data.Kind)
                {
                    case CyStaNodeKind.PI:
                        // All hook-up edges have zero delay, so the virtual nodes add no time to
                        // any arrival.
                        Graph.CreateEdge(SourcePi, node, 0);
                        break;
                    case CyStaNodeKind.REGQ:
                        Graph.CreateEdge(SourceRegQ, node, 0);
                        break;
                    case CyStaNodeKind.GCLK: // A special case of a clock that can go ANYWHERE
                        // A GCLK node hangs off the same source as the primary inputs. That makes
                        // it both a data source and a possible clock source in
                        // CreateClockArrivalMap.
                        Graph.CreateEdge(SourcePi, node, 0);
                        break;
                    case CyStaNodeKind.CLK:
                        Graph.CreateEdge(node, SinkClock, 0);
                        break;
                    case CyStaNodeKind.CTL:
                        Graph.CreateEdge(node, SinkRst, 0);
                        break;
                    case CyStaNodeKind.PO:
                        Graph.CreateEdge(node, SinkPo, 0);
                        // A PO feeds both SinkPo and SinkTco, so the same output appears in plain
                        // input-to-output paths and in clock-to-output paths.
                        Graph.CreateEdge(node, SinkTco, 0);
                        break;
                    case CyStaNodeKind.REGD:
                        Graph.CreateEdge(node, SinkRegD, 0);
                        break;
                    case CyStaNodeKind.OE_TURNON:
                    case CyStaNodeKind.OE_TURNOFF:
                        Graph.CreateEdge(node, SinkOe, 0);
                        break;
                }
            }

            // Holds every node except output-enable nodes. It keeps the clock-arrival walk from
            // running through OE nodes.
            SetAllExceptOe = Graph.GetNodeSet(n => n.Data.Kind != CyStaNodeKind.OE_TURNON && n.Data.Kind != CyStaNodeKind.OE_TURNOFF);
        }

        public void CreateClockArrivalMap(bool verbose)
        {
            Dictionary<CyGraphNode<CyStaNode, CyStaEdge>, bool> clocksWithArrivalTimes = new Dictionary<CyGraphNode<CyStaNode, CyStaEdge>, bool>();
            // compute fanin of the sink clock node  
            CyBitSet fiSinkClock = Graph.ComputeFanin(SinkClock, true);
            fiSinkClock.And(SetAllExceptOe);

            m_clockArrivalMap = new Dictionary<CyGraphNode<CyStaNode, CyStaEdge>, IDictionary<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>>();
            // Gives every clock node an inner map, even one that no source reaches.
            // GetClockSources then sees an empty map, not a missing key, and falls back to the
            // default clock.
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in SinkClock.InEdges)
            {
                m_clockArrivalMap[edge.Source] = new CyDictionary<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>();
            }

            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in SourcePi.OutEdges)
            {
                // For every distinct clock input, recompute the arrival-times
                // for nodes with non-zero fanout.
                CyGraphNode<CyStaNode, CyStaEdge> clkPi = edge.Sink;
                // Skips inputs that drive no clock. Their arrivals would all be infinite and would
                // add nothing to the map.
                if (fiSinkClock[clkPi.Id])
                {
                    // The late pass runs first and stores its value as both Early and Late. The
                    // early pass below then overwrites only Early. An infinite ArrivalTime means
                    // the walk did not reach that clock node.
                    Graph.ComputeLateArrivals(fiSinkClock, clkPi, true);

                    // Save late arrivals
                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> clkEdge in SinkClock.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> clkId = clkEdge.Source;
                        if (!double.IsInfinity(clkId.Data.ArrivalTime))
                        {
                            m_clockArrivalMap[clkId][clkPi] = new CyClockArrivalTime(clkId.Data.ArrivalTime, clkId.Data.ArrivalTime);
                            clocksWithArrivalTimes[clkPi] = true;
                            // Output goes to m_rptFile only in verbose mode. With TextWriter.Null
                            // it is dropped.
                            if (verbose) m_rptFile.WriteLine("{0,7:##0.000} \"{1}\" => \"{2}\"", clkId.Data.ArrivalTime,
                                clkPi.Data.FullName, clkId.Data.FullName);
                        }
                    }

                    Graph.ComputeEarlyArrivals(fiSinkClock, clkPi, true);

                    // Save early arrivals
                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> clkEdge in SinkClock.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> clkId = clkEdge.Source;
                        if (!double.IsInfinity(clkId.Data.ArrivalTime))
                        {
                            CyClockArrivalTime arrival;
                            // This branch covers a clock node that the early pass reached but the
                            // late pass did not. It starts an entry with both bounds set from the
                            // early arrival.
                            if (!m_clockArrivalMap[clkId].TryGetValue(clkPi, out arrival))
                            {
                                m_clockArrivalMap[clkId][clkPi] = new CyClockArrivalTime(clkId.Data.ArrivalTime, clkId.Data.ArrivalTime);
                            }
                            else
                            {
                                arrival.Early = clkId.Data.ArrivalTime;
                            }

                            clocksWithArrivalTimes[clkPi] = true;
                            if (verbose) m_rptFile.WriteLine("max {0,7:##0.000} \"{1}\" => \"{2}\"", clkId.Data.ArrivalTime,
                                clkPi.Data.FullName, clkId.Data.FullName);
                        }
                    }

                }

                // save the sorted list of clock sources
                List<CyGraphNode<CyStaNode, CyStaEdge>> allClockSource = new List<CyGraphNode<CyStaNode, CyStaEdge>>(clocksWithArrivalTimes.Keys);
                // Ordinal comparison keeps the order fixed across cultures and independent of
                // dictionary order. AllClocks is rebuilt on every pass and ends holding every
                // source found so far.
                allClockSource.Sort((a, b) => String.CompareOrdinal(a.Data.FullName, b.Data.FullName));

                AllClocks = new ReadOnlyCollection<CyGraphNode<CyStaNode, CyStaEdge>>(allClockSource);
            }
        }

        #region methods 

        /// <summary>
        /// The longest path between the source node and the sink node is
        /// traversed (assuming that the walk through the graph has occured).
        /// </summary>
        /// <remarks>
        /// A walk is a traversal path of the graph from source to destination
        /// following only preditced and successor pairs starting from the source
        /// going in a forward direction, returinng the longest path given it has
        /// occured in the graph.
        /// </remarks>
        /// <param name="source">
        /// A <see cref="CyGraphNode{CyStaNode, CyStaEdge}"/>
        /// </param>
        /// <param name="sink">
        /// A <see cref="CyGraphNode{CyStaNode, CyStaEdge}"/>
        /// </param>
        /// <returns>
        /// A <see cref="CyStaPath"/>
        /// </returns>
        public static CyStaPath FindLongestPath(CyGraphNode<CyStaNode, CyStaEdge> source,
            CyGraphNode<CyStaNode, CyStaEdge> sink)
        {
            return FindPath(source, sink);
        }

        public static CyStaPath FindPath(CyGraphNode<CyStaNode, CyStaEdge> source,
            CyGraphNode<CyStaNode, CyStaEdge> sink)
        {
            CyStaPath path = new CyStaPath();

            // When source and sink are the same node, the path has one node and no incoming edge.
            if (source == sink)
            {
                path.Add(source, null);
                return path;
            }

            // A null predecessor on the sink means the last arrival walk never reached it.
            if (sink.Data.Predecessor == null)
                // no path -- can not trace
                return null;

            // Trace back to the source using tortoise and hare algorithm 
            // for cycle detection.
            List<CyGraphNode<CyStaNode, CyStaEdge>> nodeList = new List<CyGraphNode<CyStaNode, CyStaEdge>>();
            // u walks the predecessor chain one step at a time and v walks two steps. If they ever
            // meet, the chain loops, and null is returned rather than spinning forever.
            CyGraphNode<CyStaNode, CyStaEdge> u = sink;
            CyGraphNode<CyStaNode, CyStaEdge> v = sink.Data.Predecessor.Source;
            bool foundPath = false;
            do
            {
                if (u == v)
                {
                    return null;
                }

                nodeList.Add(u);
                // The loop stops on the source. If the chain ends (u becomes null) without passing
                // the source, the last arrival walk started elsewhere, and null is returned.
                if (u == source)
                {
                    foundPath = true;
                }

                u = u.Data.Predecessor != null ? u.Data.Predecessor.Source : null;
                v = v != null && v.Data.Predecessor != null ? v.Data.Predecessor.Source : null;
                v = v != null && v.Data.Predecessor != null ? v.Data.Predecessor.Source : null;
            } while (u != null && !foundPath);

            if (foundPath)
            {
                // Nodes were collected from the sink back toward the source, so they are added in
                // reverse. Each node is added with the edge that reached it.
                for (int i = nodeList.Count - 1; i >= 0; i--)
                {
                    // Predecessors are read from node data left by the most recent arrival
                    // computation. A path must therefore be traced before the next
                    // Compute*Arrivals call overwrites them.
                    path.Add(nodeList[i], nodeList[i].Data.Predecessor);
                }

                return path;
            }
            else
            {
                return null;
            }
        }

        #endregion  // methods

        #region simple path tracing

        /// <summary>
        /// Fetch simple paths between registers, inputs and outputs.
        /// </summary>
        /// <remarks>
        /// This just computes early or late arrivals and then finds
        /// a path.
        /// </remarks>
        public void FetchSimple(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, bool throughClocks,
            ICollection<CyStaPath> pathList)
        {
            FetchSimple(nodeSet, sourceNode, sinkNode, throughClocks, false, pathList);
        }

        /// <summary>
        /// Fetch simple paths between registers, inputs and outputs.
        /// </summary>
        /// <remarks>
        /// This just computes early or late arrivals and then finds
        /// a path.
        /// </remarks>
        public void FetchSimple(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, bool throughClocks,
            bool shortest, ICollection<CyStaPath> pathList)
        {
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in sourceNode.OutEdges)
            {
                CyGraphNode<CyStaNode, CyStaEdge> source = edge.Sink;
                // Sources outside the node set are skipped. The arrival walk is also limited to
                // that set.
                if (nodeSet[source.Id])
                {
                    // compute the arrival of signals towards the sink node

                    if (shortest)
                    {
                        // Early arrivals give the shortest paths and late arrivals the longest.
                        // Each source gets its own walk, and any earlier arrival data is lost.
                        Graph.ComputeEarlyArrivals(nodeSet, source, throughClocks);
                    }
                    else
                    {
                        Graph.ComputeLateArrivals(nodeSet, source, throughClocks);
                    }

                    // see when those signals arrive on the nodes that feed the sink node.

                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge1 in sinkNode.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> sink = edge1.Source;
                        // Only sinks that are both in the set and reached (finite arrival) are
                        // traced.
                        if (nodeSet[sink.Id] && !double.IsInfinity(sink.Data.ArrivalTime))
                        {
                            // If this can be reached, then find the path from the source to
                            // the node, which will kill any path within the sink region.

                            CyStaPath path = FindPath(source, sink);
                            if (path != null)
                            {
                                pathList.Add(path);
                            }
                        }
                    }
                }
            }
        }

        #endregion  // simple path tracing

        #region evaluate clock to output details

        #region evaluate Setup Path slack

        /// <summary>
        /// Fetch paths through an external road from source to a tSU path
        /// </summary>
        /// <remarks>
        /// For every reachable sink register the path is extended with the setup
        /// (or hold) check of that register and with the arrival of each clock
        /// source that drives the register.
        /// </remarks>
        public IEnumerable<CyStaPath> FetchTSU(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode, CyGraphNode<CyStaNode, CyStaEdge> sinkNode)
        {
            return FetchTSU(nodeSet, sourceNode, sinkNode, false);
        }

        /// <summary>
        /// This method is a lazy iterator. The arrival walks run while the caller enumerates, and
        /// each one replaces the arrival and predecessor data in the graph. If the caller computes
        /// arrivals between items, the paths traced for later sinks are affected.
        /// </summary>
        public IEnumerable<CyStaPath> FetchTSU(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode, CyGraphNode<CyStaNode, CyStaEdge> sinkNode, bool shortest)
        {
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> sourceEdge in sourceNode.OutEdges)
            {
                CyGraphNode<CyStaNode, CyStaEdge> source = sourceEdge.Sink;
                if (nodeSet[source.Id])
                {
                    // compute the arrival of signals towards the sink node

                    if (shortest)
                    {
                        Graph.ComputeEarlyArrivals(nodeSet, source, false);
                    }
                    else
                    {
                        Graph.ComputeLateArrivals(nodeSet, source, false);
                    }

                    // see when those signals arrive on the nodes that feed the sink node.

                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> sinkEdge in sinkNode.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> sink = sinkEdge.Source;
                        if (nodeSet[sink.Id] && !double.IsInfinity(sink.Data.ArrivalTime))
                        {
                            // If this can be reached, then find the path from the source to
                            // the node, which will kill any path within the sink region.

                            CyStaPath path = FindPath(source, sink);
                            if (path != null)
                            {
                                // Given the register that has a setup/hold time that we are trying
                                // to meet, get the signal all the way back to it source.

                                foreach (KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime> pair in GetClockSources(sink.Data.AssociatedClock))
                                {
                                    CyGraphNode<CyStaNode, CyStaEdge> clkPI = pair.Key;
                                    CyClockArrivalTime clockArrival = pair.Value;

                                    CyStaPathTsu pathTsu = new CyStaPathTsu(path);
                                    pathTsu.SinkClock = clkPI;
                                    pathTsu.IsSinkClockInverted = sink.Data.AssociatedClock.Data.IsClockInverted;

                                    string baseName = string.Empty;
                                    if (sink.Data.Comp != null)
                                    {
                                        baseName = sink.Data.Comp.Name + ":" + sink.Data.Comp.CompDefName;
                                    }
                                    if (shortest)
                                    {
                                        // For hold, the required time is the data arrival minus
                                        // the register hold. For setup, it is the arrival plus
                                        // setup: data at 5.2 with setup 0.8 gives 6.0.
                                        pathTsu.NodeList.Add(new CyStaPathNode(baseName, ".hold", path.NodeList[path.NodeList.Count - 1].ArrivalTime - sink.Data.Hold, CyStaNodeKind.SEPARATOR));
                                    }
                                    else
                                    {
                                        pathTsu.NodeList.Add(new CyStaPathNode(
                                            baseName, ".setup", path.NodeList[path.NodeList.Count - 1].ArrivalTime + sink.Data.Setup, CyStaNodeKind.SEPARATOR));
                                    }
                                    // The clock uses the opposite bound to the data. Hold compares
                                    // against the late clock arrival and setup against the early
                                    // one, which gives the worst case for each check.
                                    pathTsu.NodeList.Add(new CyStaPathNode(baseName, ".clock", shortest ? clockArrival.Late : clockArrival.Early, CyStaNodeKind.CLK));
                                    // A path launched from a GCLK node into a register that is not
                                    // SYNC is marked ASYNC when the clock finder cannot combine
                                    // the two clocks. Paths without signals on either clock are
                                    // not checked.
                                    if (path.NodeList[0].Kind == CyStaNodeKind.GCLK && path.NodeList[0].StaNode.Data.Signal != null
                                        && sink.Data.Kind != CyStaNodeKind.SYNC && clkPI.Data.Signal != null)
                                    {
                                        if (m_clkFinder.CombineClocks(false, new CyStaSignal[] { path.NodeList[0].StaNode.Data.Signal, clkPI.Data.Signal }, Graph.StaDesign) == null)
                                        {
                                            pathTsu.Violation = CyStaViolationType.ASYNC;
                                        }
                                    }
                                    // This yield suspends the method. The arrival data for the
                                    // current source must stay untouched until enumeration
                                    // resumes.
                                    yield return pathTsu;
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region evaluate recovery / removal path

        /// <summary>
        /// Fetch paths through an external road from source to a tSU path
        /// </summary>
        /// <remarks>
        /// Ctl ==> Reg_rst/sync_rst ==> Reg
        ///
        /// This adds the path to a sink_node
        /// </remarks>
        public void FetchRecoveryOrRemoval(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, bool shortest, ICollection<CyStaPath> pathList)
        {
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in sourceNode.OutEdges)
            {
                CyGraphNode<CyStaNode, CyStaEdge> source = edge.Sink;
                if (nodeSet[source.Id])
                {
                    // compute the arrival of signals towards the sink node
                    if (shortest)
                    {
                        Graph.ComputeEarlyArrivals(nodeSet, source, false);
                    }
                    else
                    {
                        Graph.ComputeLateArrivals(nodeSet, source, false);
                    }

                    // see when those signals arrive on the nodes that feed the sink node

                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge1 in sinkNode.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> sink = edge1.Source;
                        // The map is keyed by node Id, so a clock shared by several children is
                        // checked only once.
                        IDictionary<int, CyGraphNode<CyStaNode, CyStaEdge>> clocks = new Dictionary<int, CyGraphNode<CyStaNode, CyStaEdge>>();

                        switch (sink.Data.Kind)
                        {
                            case CyStaNodeKind.SYNC:
                            case CyStaNodeKind.REGD:
                                // A SYNC or REGD sink has no clock checked when it has no
                                // associated clock, and then it adds no paths.
                                if (sink.Data.AssociatedClock != null)
                                {
                                    clocks[sink.Data.AssociatedClock.Id] = sink.Data.AssociatedClock;
                                }
                                break;
                            case CyStaNodeKind.CTL:
                                foreach (CyGraphEdge<CyStaNode, CyStaEdge> outEdge in sink.OutEdges)
                                {
                                    CyGraphNode<CyStaNode, CyStaEdge> child = outEdge.Sink;
                                    // A CTL sink collects the clocks of the registers it drives.
                                    // The virtual SinkRst hook is skipped, along with children
                                    // that have no clock.
                                    if (child.Data.Kind != CyStaNodeKind.VIRTUAL && null != child.Data.AssociatedClock)
                                    {
                                        clocks[child.Data.AssociatedClock.Id] = child.Data.AssociatedClock;
                                    }
                                }
                                break;
                        }
                        if (nodeSet[sink.Id] && !double.IsInfinity(sink.Data.ArrivalTime))
                        {
                            // If this can be reached, then find the path from the source to
                            // the node.

                            CyStaPath path = FindPath(source, sink);
                            if (path != null)
                            {
                                foreach (CyGraphNode<CyStaNode, CyStaEdge> clock in clocks.Values)
                                {
                                    foreach (KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime> pair in GetClockSources(clock))
                                    {
                                        CyGraphNode<CyStaNode, CyStaEdge> clkPI = pair.Key;
                                        CyClockArrivalTime clockArrival = pair.Value;

                                        CyStaPathTsu pathTsu = new CyStaPathTsu(path);
                                        pathTsu.SinkClock = clkPI;
                                        string baseName = string.Empty;
                                        if (sink.Data.Comp != null)
                                        {
                                            baseName = sink.Data.Comp.Name + ":" + sink.Data.Comp.CompDefName;
                                        }
                                        if (shortest)
                                        {
                                            // In shortest mode the sink register's removal value
                                            // is subtracted from the data arrival, and the node is
                                            // labelled ".removal". In longest mode its recovery
                                            // value is added, and the node is labelled ".recovery".
                                            pathTsu.NodeList.Add(new CyStaPathNode(
                                                baseName,
                                                ".removal", path.NodeList[path.NodeList.Count - 1].ArrivalTime - sink.Data.Removal, CyStaNodeKind.SEPARATOR));

                                        }
                                        else
                                        {
                                            pathTsu.NodeList.Add(new CyStaPathNode(
                                                baseName, ".recovery", path.NodeList[path.NodeList.Count - 1].ArrivalTime + sink.Data.Recovery, CyStaNodeKind.SEPARATOR));
                                        }
                                        // As in setup/hold, the clock bound is the opposite of the
                                        // data bound.
                                        pathTsu.NodeList.Add(new CyStaPathNode(baseName, ".clock", shortest ? clockArrival.Late : clockArrival.Early, CyStaNodeKind.CLK));
                                        pathList.Add(pathTsu);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region evaluate Clock to Output Path

        /// <summary>
        /// Fetch path through an external route from source to a TCO path
        /// </summary>
        /// <remarks>
        /// REGQ  ==========> PO path + TCO
        ///                      ^
        /// CLK ==================
        /// </remarks> 
        public void FetchTCO(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, ICollection<CyStaPath> pathList)
        {
            FetchTCO(nodeSet, sourceNode, sinkNode, false, pathList);
        }

        /// <summary>
        /// Fetch path through an external route from source to a TCO path
        /// </summary>
        /// <remarks>
        /// REGQ  ==========> PO path + TCO
        ///                      ^
        /// CLK ==================
        /// </remarks> 
        public void FetchTCO(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, bool shortest, ICollection<CyStaPath> pathList)
        {
            // find all nodes with arrivals from the clocks

            CyBitSet fiSinkClock = Graph.ComputeFanin(SinkClock, false);
            // Limits the clock walk to nodes inside the caller's set.
            fiSinkClock.And(nodeSet);

            // If the source node does not reach any clock, there is no path to compute
            if (!fiSinkClock[sourceNode.Id])
            {
                return;
            }

            // compute clock source to register latency

            if (shortest)
            {
                Graph.ComputeEarlyArrivals(fiSinkClock, sourceNode, false);
            }
            else
            {
                Graph.ComputeLateArrivals(fiSinkClock, sourceNode, false);
            }

            // Clock-node Id maps to every traced path from a clock input to that clock node.
            Dictionary<int, List<CyStaPath>> clockPaths = new Dictionary<int, List<CyStaPath>>();
            // Augment clock path with clock input pin latency.
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in SinkClock.InEdges)
            {
                CyGraphNode<CyStaNode, CyStaEdge> clkNode = edge.Source;
                if (!double.IsInfinity(clkNode.Data.ArrivalTime))
                {
                    List<CyStaPath> pathBound = new List<CyStaPath>();
                    clockPaths.Add(clkNode.Id, pathBound);
                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> outEdge in sourceNode.OutEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> source = outEdge.Sink;
                        if (!double.IsInfinity(source.Data.ArrivalTime))
                        {
                            CyStaPath path = FindPath(source, clkNode);
                            // The assertion fires only in debug builds. Release builds skip a null
                            // path silently.
                            Debug.Assert(path != null);
                            if (path != null)
                            {
                                pathBound.Add(path);
                            }
                        }
                    }
                }
            }

            foreach (KeyValuePair<int, List<CyStaPath>> pair in clockPaths)
            {
                // This lookup relies on a node's Id being its index in Graph.Nodes.
                CyGraphNode<CyStaNode, CyStaEdge> clkNode = Graph.Nodes[pair.Key];
                List<CyStaPath> paths = pair.Value;

                // next limit my scope of the search to the graph that feeds the output
                // required to compute the tco paths for this particular po
                List<CyGraphNode<CyStaNode, CyStaEdge>> regQNodes = new List<CyGraphNode<CyStaNode, CyStaEdge>>();
                List<CyGraphEdge<CyStaNode, CyStaEdge>> regQEdges = new List<CyGraphEdge<CyStaNode, CyStaEdge>>();
                foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge2 in clkNode.OutEdges)
                {
                    if (edge2.Sink.Data.Kind == CyStaNodeKind.REGQ)
                    {
                        regQNodes.Add(edge2.Sink);
                        regQEdges.Add(edge2);
                    }
                }

                // Only nodes between this clock's registers and the sink are kept: the fanout of
                // the REGQ nodes intersected with the fanin of the sink.
                CyBitSet fo = Graph.ComputeFanout(regQNodes, true);
                CyBitSet fi = Graph.ComputeFanin(sinkNode, true);
                fi.And(nodeSet);

                fo.And(fi);

                // make sure that the starting nodes are present
                foreach (CyGraphNode<CyStaNode, CyStaEdge> regQ in regQNodes)
                {
                    // The REGQ start nodes are forced into the set, whatever ComputeFanout
                    // returned, so that each walk below can begin at them.
                    fo[regQ.Id] = true;
                }

                // next, compute the paths from these psuedo source nodes
                // to the sink node (typically a PO or GIO)

                foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge2 in regQEdges)
                {
                    CyGraphNode<CyStaNode, CyStaEdge> regQ = edge2.Sink;

                    // compute the path length from regq to a given PO

                    if (shortest)
                    {
                        // Each REGQ walk overwrites the arrival data used by the clock-path
                        // tracing above. That is why the clock paths were all traced and stored
                        // first.
                        Graph.ComputeEarlyArrivals(fo, regQ, true);
                    }
                    else
                    {
                        Graph.ComputeLateArrivals(fo, regQ, true);
                    }

                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge1 in sinkNode.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> sink = edge1.Source;
                        if (!double.IsInfinity(sink.Data.ArrivalTime))
                        {
                            CyStaPath path = FindPath(regQ, sink);
                            if (path != null)
                            {
                                // Augment the register to output path with the clock path
                                // and the delay between the clock and the register.
                                foreach (CyStaPath clockPath in paths)
                                {
                                    // A TCO path is built once for every pairing of a clock path
                                    // with a register-to-output path.
                                    CyStaPathTco pathTco = new CyStaPathTco(clockPath);

                                    pathTco.Concat(path);

                                    int len = pathTco.NodeList.Count;

                                    // now add the clock to regq delay to each node of the
                                    // register to output part of the path.
                                    for (int i = len - path.NodeList.Count /* the point where we start */;
                                        i < len; ++i)
                                    {
                                        // The clock-to-Q edge delay is added as MinDelay in
                                        // shortest mode and MaxDelay otherwise. For example, 1.5
                                        // at a node plus a 0.6 edge gives 2.1.
                                        double arrivalTime = pathTco.NodeList[i].ArrivalTime + (shortest ? edge2.Data.MinDelay : edge2.Data.MaxDelay);

                                        pathTco.NodeList[i] = new CyStaPathNode(
                                            pathTco.NodeList[i],
                                            arrivalTime
                                        );
                                    }

                                    // The source clock is the first node of the clock path, which
                                    // is the clock input, not the register's clock node.
                                    pathTco.SourceClock = clockPath.NodeList[0].StaNode;
                                    pathTco.IsSourceClockInverted = clkNode.Data.IsClockInverted;
                                    pathList.Add(pathTco);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region evaluate clock to clock skew

        /// <summary>
        /// Fetch path through an external route from source to a TSCS path
        /// </summary>
        /// <remarks>
        /// Usually a path between PI,REGQ ...
        ///
        /// PI ===================> CLOCK path + TSCS
        ///                                ^
        /// CLK =-======= CLK + external RO path
        /// </remarks>
        public void FetchTSCS(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, ICollection<CyStaPath> pathList)
        {
            FetchTSCS(nodeSet, sourceNode, sinkNode, false, pathList);
        }

        /// <summary>
        /// Fetch path through an external route from source to a TSCS path
        /// </summary>
        /// <remarks>
        /// Usually a path between PI,REGQ ...
        ///
        /// PI ===================> CLOCK path + TSCS
        ///                                ^
        /// CLK =-======= CLK + external RO path
        /// </remarks>
        public void FetchTSCS(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, bool shortest, ICollection<CyStaPath> pathList)
        {
            foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in sourceNode.OutEdges)
            {
                CyGraphNode<CyStaNode, CyStaEdge> source = edge.Sink;
                // Both AssociatedClock values are read further down for the inversion flags.
                CyGraphNode<CyStaNode, CyStaEdge> sourceClk = source.Data.AssociatedClock;
                if (nodeSet[source.Id])
                {
                    // compute the arrival of signals towards the sink node

                    if (shortest)
                    {
                        Graph.ComputeEarlyArrivals(nodeSet, source, false);
                    }
                    else
                    {
                        Graph.ComputeLateArrivals(nodeSet, source, false);
                    }

                    // see when those signals arrive on the nodes that feed the sink node.

                    foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge1 in sinkNode.InEdges)
                    {
                        CyGraphNode<CyStaNode, CyStaEdge> sink = edge1.Source;
                        CyGraphNode<CyStaNode, CyStaEdge> sinkClk = sink.Data.AssociatedClock;
                        if (nodeSet[sink.Id] && !double.IsInfinity(sink.Data.ArrivalTime))
                        {
                            // find the path by tracing back the predecessors
                            CyStaPath path = FindPath(source, sink);
                            if (path != null)
                            {
                                // find the clock edges that feed the source
                                List<CyGraphEdge<CyStaNode, CyStaEdge>> clkEdges =
                                    source.InEdges.FindAll(e => e.Source.Data.Kind == CyStaNodeKind.CLK);

                                // The MinDelay bound is used for hold and the MaxDelay bound for
                                // setup.
                                double minDelay = (shortest) ? clkEdges[0].Data.MinDelay : clkEdges[0].Data.MaxDelay;

                                // put the source clock node to the path
                                path.NodeList.Insert(0, new CyStaPathNode(clkEdges[0].Source, 0));

                                // put the edge clock node (the latency to clock in)
                                for (int i = 1; i < path.NodeList.Count; ++i)
                                {
                                    double arrivalTime = path.NodeList[i].ArrivalTime + minDelay;
                                    path.NodeList[i] = new CyStaPathNode(path.NodeList[i], arrivalTime);
                                }

                                // now add the TSCS path to this....
                                if (shortest)
                                {
                                    // Here the label is only the component name, unlike the
                                    // "name:def" label used for the skew node below.
                                    path.NodeList.Add(new CyStaPathNode(sink.Data.Comp != null ? sink.Data.Comp.Name : string.Empty,
                                        ".hold", path.NodeList[path.NodeList.Count - 1].ArrivalTime - sink.Data.Hold, CyStaNodeKind.SEPARATOR));
                                }
                                else
                                {
                                    path.NodeList.Add(new CyStaPathNode(sink.Data.Comp != null ? sink.Data.Comp.Name : string.Empty,
                                        ".setup", path.NodeList[path.NodeList.Count - 1].ArrivalTime + sink.Data.Setup, CyStaNodeKind.SEPARATOR));
                                }

                                // The earliest clock we can get to drive the source is by definition
                                // launching something into a path.
                                foreach (KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime> pair in GetClockSources(source.Data.AssociatedClock))
                                {
                                    CyGraphNode<CyStaNode, CyStaEdge> sourcePI = pair.Key;
                                    CyClockArrivalTime sourceClockArrival = pair.Value;

                                    // For every possible path to the source, find the associated clock sink.
                                    // See if that clock can be hit.
                                    IEnumerable<KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>> clockArrivalTimes = GetClockSources(sink.Data.AssociatedClock);
                                    foreach (KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime> pair1 in clockArrivalTimes)
                                    {
                                        CyGraphNode<CyStaNode, CyStaEdge> sinkPI = pair1.Key;
                                        CyClockArrivalTime sinkClockArrival = pair1.Value;

                                        CyStaPathTscs pathTscs = new CyStaPathTscs(path);

                                        pathTscs.SourceClock = sourcePI;
                                        pathTscs.SinkClock = sinkPI;

                                        pathTscs.IsSourceClockInverted = sourceClk.Data.IsClockInverted;
                                        pathTscs.IsSinkClockInverted = sinkClk.Data.IsClockInverted;

                                        // ClockToD is the arrival at the setup/hold node just
                                        // added. It is read before the skew node is appended.
                                        pathTscs.ClockToD = pathTscs.NodeList[pathTscs.NodeList.Count - 1].ArrivalTime;

                                        // skew between the source and the sink clock arrivals
                                        pathTscs.Skew = shortest ? sourceClockArrival.Early - sinkClockArrival.Late : sourceClockArrival.Late - sinkClockArrival.Early;

                                        string baseName = string.Empty;
                                        if (sink.Data.Comp != null)
                                        {
                                            baseName = sink.Data.Comp.Name + ":" + sink.Data.Comp.CompDefName;
                                        }
                                        CyStaPathNode pathNode = new CyStaPathNode(baseName, ".skew",
                                            pathTscs.NodeList[pathTscs.NodeList.Count - 1].ArrivalTime + pathTscs.Skew, CyStaNodeKind.SEPARATOR);

                                        pathTscs.NodeList.Add(pathNode);

                                        // Violations are set before the path is added, and only
                                        // skew paths get this classification.
                                        FindViolations(pathTscs, shortest);

                                        pathList.Add(pathTscs);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the clock sources that reach a clock node. If there are none, it returns the
        /// default clock arriving at 0, and a warning is issued.
        /// </summary>
        private IEnumerable<KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>> GetClockSources(CyGraphNode<CyStaNode, CyStaEdge> clockNode)
        {
            // The indexer throws KeyNotFoundException for a node that CreateClockArrivalMap never
            // registered as a clock node.
            ICollection<KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>> clockArrivalTimes = m_clockArrivalMap[clockNode];
            // With no default clock, the empty collection is returned, and callers produce no
            // paths for this clock.
            if (clockArrivalTimes.Count == 0 && m_defaultClock != null)
            {
                CyApp app = CyApp.GetCurrentApp();
                sta.InternalWarning(
                    EvreRen.DsFitMsgMgr,
                    app.ExecutableName,
                    string.Format(cystares.NoSourcesForClock, clockNode.Data.FullName, m_defaultClock.Data.FullName));
                clockArrivalTimes = new List<KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>>();
                clockArrivalTimes.Add(
                    new KeyValuePair<CyGraphNode<CyStaNode, CyStaEdge>, CyClockArrivalTime>(
                    m_defaultClock,
                    new CyClockArrivalTime(
                        0,
                        0
                    ))
                );
            }

            return clockArrivalTimes;
        }

        private void FindViolations(CyStaPathTscs path, bool shortest)
        {
            CyGraphNode<CyStaNode, CyStaEdge> sourceClkPin = path.SourceClock;
            CyStaSignal sourceClkSignal = sourceClkPin.Data.Signal;

            CyGraphNode<CyStaNode, CyStaEdge> sinkClkPin = path.SinkClock;
            CyStaSignal sinkClkSignal = sinkClkPin.Data.Signal;

            // The two clocks are related only when the finder can combine them into one signal. A
            // null result means they are asynchronous.
            CyStaSignal effectiveClock = m_clkFinder.CombineClocks(false,
                new List<CyStaSignal>() { sourceClkSignal, sinkClkSignal }, 
                Graph.StaDesign);

            ICyClockInfoQuery info = null;
            if (effectiveClock != null)
            {
                path.EffectiveClock = effectiveClock.Source.Node;
                info = path.EffectiveClock.Data.ClockInfo;
            }
            double actualPeriodNs = -1;
            if (info != null)
            {
                // Multiplying by 1e-6 converts the period to the unit used by the path times. An
                // ActualPeriod of 20,000,000 gives 20.
                actualPeriodNs = info.ActualPeriod * 1e-6;
            }

            // An ASYNC result ends the checks, so such a path never gets a SETUP, HOLD or SKEW
            // mark.
            if (effectiveClock == null)
            {
                path.Violation = CyStaViolationType.ASYNC;
                return;
            }

            // The checks are skipped when the period is unknown (-1) or no more than 1e-6. The
            // path then keeps no violation.
            if (actualPeriodNs > 1e-6)
            {
                // When exactly one clock is inverted, data crosses opposite edges, so half the
                // period is allowed: 20 becomes 10.
                double period = (path.IsSourceClockInverted == path.IsSinkClockInverted) ?
                    actualPeriodNs :
                    (actualPeriodNs / 2d);
                if (shortest)
                {
                    // Hold holds when the data arrival plus skew stays at or above zero. For
                    // example, 0.3 with a skew of -0.4 gives -0.1, which is a violation.
                    double toD = path.ClockToD + path.Skew;
                    // Hold Constraint [CHP+DSkew > 0]
                    if (CyBasic.CompareDoubles(toD, 0) < 0)
                    {
                        path.Violation = CyStaViolationType.HOLD;
                    }
                }
                else
                {
                    // A negative arrival counts as 0 against the period.
                    double arrivTime = Math.Max(0, path.ArrivalTime);
                    if (period < arrivTime)
                    {
                        path.Violation = CyStaViolationType.SETUP;
                    }
                }

                // The skew check runs last, so a skew larger than the period replaces any SETUP or
                // HOLD mark already set.
                if (CyBasic.CompareDoubles(Math.Abs(path.Skew), period) > 0)
                {
                    path.Violation = CyStaViolationType.SKEW;
                }
            }
        }

        #endregion

        #region evaluate OE to output enable/disable path

        /// <summary>
        /// Find all comb paths that are senstive to a particular OE bit.
        /// </summary>
        /// <remarks>
        /// The source clock is used to determine the clock used to sink the path
        /// </remarks>
        public void FetchTCOE(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, ICollection<CyStaPath> pathList)
        {
            // first grab all the simple paths between this oe and destination TCO nodes
            FetchTCO(nodeSet, sourceNode, sinkNode, pathList);
            // second, transform the recovered list of paths
            ConvertPathsForToe(nodeSet, pathList);
        }

        /// <summary>
        /// Find all comb paths that are senstive to a particular OE bit.
        /// </summary>
        /// <remarks>
        /// This just looks for simple paths through the graph!!!
        /// </remarks>
        public void FetchToe(CyBitSet nodeSet, CyGraphNode<CyStaNode, CyStaEdge> sourceNode,
            CyGraphNode<CyStaNode, CyStaEdge> sinkNode, ICollection<CyStaPath> pathList)
        {
            // first grab all the simple paths between this oe and destination PO nodes
            FetchSimple(nodeSet, sourceNode, sinkNode, false, pathList);
            // second, transform the recovered list of paths
            ConvertPathsForToe(nodeSet, pathList);
        }

        /// <summary>
        /// Extends each path to the PO nodes that its last node drives and removes
        /// the paths that do not reach any PO node in the node set.
        /// </summary>
        private static void ConvertPathsForToe(CyBitSet nodeSet, ICollection<CyStaPath> pathList)
        {
            // Failed paths are collected and removed after the loop, because the collection cannot
            // change while it is being enumerated.
            List<CyStaPath> badpaths = new List<CyStaPath>();
            foreach (CyStaPath path in pathList)
            {
                // sanity check!
                if (path.NodeList.Count < 1)
                {
                    continue;
                }

                // get the last node is 'get the arrival time for this path'
                CyStaPathNode lastNode = path.NodeList[path.NodeList.Count - 1];
                bool foundGoodNode = false;
                // Every PO in the set that the last node drives is appended to the same path. Two
                // such outputs add two nodes.
                foreach (CyGraphEdge<CyStaNode, CyStaEdge> edge in lastNode.StaNode.OutEdges)
                {
                    CyGraphNode<CyStaNode, CyStaEdge> dest = edge.Sink;
                    if (dest.Data.Kind == CyStaNodeKind.PO && nodeSet[dest.Id])
                    {
                        // found at least one good path
                        // convert path type
                        foundGoodNode = true;

                        // the data node is the one whose annotated time arrive is
                        // arrival time of OE + combinational delay
                        CyStaPathNode node = new CyStaPathNode(dest, lastNode.ArrivalTime + edge.Data.MaxDelay);
                        // The output node's time is the last arrival plus that edge's MaxDelay:
                        // 4.0 plus 1.2 gives 5.2.
                        path.Add(node);
                    }
                }

                // A path whose last node drives no PO in the set is dropped from the caller's
                // list.
                if (!foundGoodNode)
                {
                    // schedule this path for deletion
                    badpaths.Add(path);
                }
            }

            // delete paths scheduled to go away
            foreach (CyStaPath path in badpaths)
            {
                pathList.Remove(path);
            }
        }

        #endregion

        #endregion
    }
}
