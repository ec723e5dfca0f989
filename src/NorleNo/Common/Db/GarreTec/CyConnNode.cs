/*
 * Represents one item in a schematic's connectivity graph: each node wraps an ICyConnectable,
 * forwards its shape queries to it, and keeps a list of edges to the nodes it touches. The static
 * ProcessNodes compares two nodes' geometry and, when they touch, adds an edge on both sides that
 * carries touch bits for each endpoint. SetDots and SetConnectStatus later read those bits to set
 * junction dots and the connected flag. Assigning State hands the node to the manager's matching
 * Insert method; the CLEAN and SCRUM transitions first tear down the node's name segment and
 * auto-created signal, and CLEAN also removes all edges. GetScrumEnumerator walks the whole
 * connected group breadth-first.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [System.Diagnostics.DebuggerDisplay("CN: Type={ConnType} Name={ShapeName} Next={m_next.ShapeName}")]
    internal class CyConnNode
    {
        /// <summary>
        /// Owner of the state lists the Insert calls target, and the source of Schematic.
        /// </summary>
        private CyConnMgr m_mgr = null;

        internal CyConnState m_pvt_state;

        /// <summary>
        /// Circular links; an anchor starts with both pointing at itself, which is what IsEmpty
        /// tests.
        /// </summary>
        internal CyConnNode m_prev;
        internal CyConnNode m_next;

        /// <summary>
        /// The anchor constructor never creates this list, so it is null on anchors and only
        /// regular nodes carry edges.
        /// </summary>
        internal System.Collections.Generic.List<CyConnEdge> m_edges;

        private readonly ICyConnectable m_connectable = null;
        /// <summary>
        /// One shared instance backs every anchor node, since it holds no per-node data.
        /// </summary>
        private static readonly CyConnAnchorLump m_connAnchorLump = new CyConnAnchorLump();
        /// <summary>
        /// Name segment this node's connectable is registered in; set by SetEffectiveName and
        /// cleared by DropSigSeg or pvt_NukeSigSeg.
        /// </summary>
        private CySigSeg m_sigSeg = null;

        /// <summary>
        /// Signal acquired by CreateSignal under WIRE_BY_AUTO_NAME; CancelSignal releases it under
        /// the same creator and clears this field.
        /// </summary>
        internal CySignal m_created;

        #region Constructors

        /// <summary>
        /// Builds an anchor: state ANCHOR, linked only to itself, no edge list, backed by the
        /// shared lump.
        /// </summary>
        internal CyConnNode(CyConnMgr mgr)
        {
            this.m_mgr = mgr;
            this.m_pvt_state = CyConnState.ANCHOR;
            this.m_prev = this;
            this.m_next = this;
            this.m_connectable = m_connAnchorLump;
        }
        /// <summary>
        /// Builds a regular node in state CLEAN with an empty edge list and registers it on the
        /// manager's clean list.
        /// </summary>
        internal CyConnNode(CyConnMgr mgr, ICyConnectable connectable)
        {
            this.m_mgr = mgr;
            this.m_pvt_state = CyConnState.CLEAN;
            this.m_edges = new System.Collections.Generic.List<CyConnEdge>();
            mgr.InsertClean(this);
            this.m_connectable = connectable;
        }

        #endregion

        #region ICyConnectable Members

        public CySchematic Schematic
        {
            get{return this.m_mgr.Schematic;}
        }
        public ICyConnectable Connectable
        {
            get{return this.m_connectable;}
        }
        public CyConnType ConnType
        {
            get{return Connectable.ConnType;}
        }
        public bool IsConnectable
        {
            get{return Connectable.IsConnectable;}
        }
        public CyTermDir TermDir
        {
            get{return Connectable.TermDir;}
        }
        public CyTermType TermType
        {
            get{return Connectable.TermType;}
        }
        public bool IsTerminal
        {
            get{return Connectable.IsTerminal;}
        }
        public bool IsWire
        {
            get{return Connectable.IsWire;}
        }
        public bool IsSheetConn
        {
            get{return Connectable.IsSheetConn;}
        }
        public bool IsConnPoint
        {
            get{return ConnType == CyConnType.POINT;}
        }
        public bool IsConnLine
        {
            get{return ConnType == CyConnType.LINE;}
        }
        public bool IsInstTerm
        {
            get{return Connectable.IsInstTerm;}
        }
        public bool IsSchematicTerm
        {
            get{return Connectable.IsSchematicTerm;}
        }
        public bool IsOutputTerm
        {
            get{return Connectable.TermDir == CyTermDir.OUTPUT;}
        }
        public bool IsInputTerm
        {
            get{return Connectable.TermDir == CyTermDir.INPUT;}
        }
        public bool IsAnalogTerm
        {
            get{return Connectable.TermType == CyTermType.ANALOG;}
        }
        public bool IsAnnotationTerm
        {
            get{return Connectable.TermType == CyTermType.ANNOTATION;}
        }
        public string ShapeName
        {
            get{return Connectable.ShapeName;}
        }
        public CySheet Sheet
        {
            get{return Connectable.Sheet;}
        }
        public System.Drawing.PointF Point1
        {
            get{return Connectable.Point1;}
        }
        public System.Drawing.PointF Point2
        {
            get{return Connectable.Point2;}
        }
        public CyBox Box
        {
            get{return Connectable.Box;}
        }
        public string EffectiveName
        {
            get{return Connectable.EffectiveName;}
        }
        /// <summary>
        /// Pushes the name into the connectable, then keeps m_sigSeg in step with it. A null name
        /// only drops the segment. A new name swaps the segment: if the node sits in "A" and value
        /// is "B", it leaves "A" and joins "B". If value is "A" again, nothing changes.
        /// </summary>
        public void SetEffectiveName(string value, string autoBaseName)
        {
            Connectable.pvt_SetEffectiveName(value);
            // A null autoBaseName leaves the sticky auto name as it was.
            if (autoBaseName != null)
            {
                LastAutoName = autoBaseName;
            }

            if (value == null)
            {
                DropSigSeg();
            }
            else
            {
                if (this.m_sigSeg != null && this.m_sigSeg.Name != value)
                {
                    DropSigSeg();
                }
                if (this.m_sigSeg == null)
                {
                    this.m_sigSeg = Schematic.GrabSigSeg(value);
                    // Terminals are registered twice: as a connectable and as a terminal, matching
                    // the two removals in DropSigSeg.
                    this.m_sigSeg.pvt_InsertConnectable(Connectable);
                    if (IsTerminal)
                    {
                        this.m_sigSeg.pvt_InsertTerminal(Connectable.AsTerminal);
                    }
                }
            }
        }
        public string LastAutoName
        {
            get {return Connectable.StickyAutoName;}
            set {Connectable.StickyAutoName = value;}
        }
        public CySigSeg SigSeg
        {
            get{return this.m_sigSeg;}
        }
        public GarreTecName UserName
        {
            get{return Connectable.UserName;}
        }

        #endregion

        #region Lump Support

        public CyConnState State
        {
            get{return this.m_pvt_state;}
            // The setter never writes m_pvt_state itself; it only calls the manager's Insert
            // method for the target state. Values without a case, such as ANCHOR, do nothing.
            internal set
            {
                switch (value)
                {
                default:
                    break;
                case CyConnState.DIRTY:
                    {
                        this.m_mgr.InsertDirty(this);
                    } break;
                case CyConnState.CLEAN:
                    {
                        // Cleaning drops the name segment, releases any auto signal and
                        // disconnects every edge before the node is listed as clean.
                        CleanOut();
                        this.m_mgr.InsertClean(this);
                    } break;
                case CyConnState.CREEL:
                    {
                        this.m_mgr.InsertCreel(this);
                    } break;
                case CyConnState.READY:
                    {
                        this.m_mgr.InsertReady(this);
                    } break;
                case CyConnState.SCRUM:
                    {
                        // remove this since it is going to change name
                        SetEffectiveName(null, null);
                        // Releases the signal this node auto-created, so it can be named afresh.
                        CancelSignal();
                        this.m_mgr.InsertScrum(this);
                    } break;
                case CyConnState.WHOLE:
                    {
                        this.m_mgr.InsertWhole(this);
                    } break;
                case CyConnState.TOAST:
                    {
                        this.m_mgr.InsertToast(this);
                    } break;
                }
            }
        }

        #endregion Lump Support

        #region MiscHelpers

        public bool IsEmpty
        {
            // True only while the node is linked to itself, as an anchor is right after
            // construction.
            get{return (this == this.m_prev && this == this.m_next);}
        }
        public bool IsAnchor
        {
            get{return State == CyConnState.ANCHOR;}
        }
        public bool IsNotAnchor
        {
            get{return State != CyConnState.ANCHOR;}
        }
        public bool IsScrum
        {
            get{return State == CyConnState.SCRUM;}
        }
        public bool IsNotScrum
        {
            get{return State != CyConnState.SCRUM;}
        }
        /// <summary>
        /// The checks run in order, so a connectable reporting more than one kind is labelled by
        /// the first match.
        /// </summary>
        public string ReadableName
        {
            get
            {
                if (IsTerminal)
                {
                    return "<term>";
                }
                if (IsWire)
                {
                    return "<wire>";
                }
                if (IsSheetConn)
                {
                    return "<sheet connector>";
                }
                return "<unknown>";
            }
        }

        #endregion MiscHelpers

        #region Internal Name Support

        /// <summary>
        /// Undoes both registrations SetEffectiveName made, then forgets the segment; it does
        /// nothing when there is no segment.
        /// </summary>
        private void DropSigSeg()
        {
            if (this.m_sigSeg != null)
            {
                this.m_sigSeg.pvt_RemoveConnectable(Connectable);
                if (IsTerminal)
                {
                    this.m_sigSeg.pvt_RemoveTerminal(Connectable.AsTerminal);
                }
                this.m_sigSeg = null;
            }
        }
        /// <summary>
        /// For a terminal, it removes the connectable and terminal from the segment the terminal
        /// itself reports, not from m_sigSeg. For other nodes it uses m_sigSeg. It always clears
        /// m_sigSeg.
        /// </summary>
        public void pvt_NukeSigSeg()
        {
            if (IsTerminal && Connectable.AsTerminal.SigSeg != null)
            {
                CySigSeg sigSeg = Connectable.AsTerminal.SigSeg;
                sigSeg.pvt_RemoveConnectable(Connectable);
                sigSeg.pvt_RemoveTerminal(Connectable.AsTerminal);
            }
            else if (this.m_sigSeg != null)
            {
                this.m_sigSeg.pvt_RemoveConnectable(Connectable);
            }
            this.m_sigSeg = null;
        }

        #endregion Internal Name Support

        #region Internal Signal Support

        /// <summary>
        /// An empty name asks the schematic for an available net name. The signal is acquired under
        /// WIRE_BY_AUTO_NAME and stored in m_created, and the name used is returned.
        /// </summary>
        public string CreateSignal(string name)
        {
            string newName;
            if (name != "")
            {
                newName = name;
            }
            else
            {
                newName = Schematic.GetAvailableNetName();
            }
            CySignal sig = Schematic.GrabSignal(newName);
            sig.pvt_Acquire(CySignalCreator.WIRE_BY_AUTO_NAME);
            this.m_created = sig;
            return newName;
        }

        private void CancelSignal()
        {
            if (this.m_created != null)
            {
                this.m_created.Release(CySignalCreator.WIRE_BY_AUTO_NAME);
                this.m_created = null;
            }
        }

        #endregion Internal Signal Support

        #region Internal Connectivity Stuff

        private void RemoveIndex(int index)
        {
            CyConnEdge edge = this.m_edges[index];
            this.m_edges.RemoveAt(index);
        }

        /// <summary>
        /// Removes both halves of an edge: first this node's entry at index, then the neighbor's
        /// entry pointing back here.
        /// </summary>
        private void DisconnectIndex(int index)
        {
            CyConnNode node = this.m_edges[index].m_node;
            RemoveIndex(index);
            // Losing an edge moves a WHOLE neighbor back to READY.
            if (node.State == CyConnState.WHOLE)
            {
                node.State = CyConnState.READY;
            }
            // A probe edge aimed at this node is used with List.IndexOf to find the neighbor's
            // back edge.
            CyConnEdge anEdge = new CyConnEdge(CyTouchInfo.NONE, this);
            index = node.m_edges.IndexOf(anEdge);
            node.RemoveIndex(index);
        }

        internal void CleanOut()
        {
            DropSigSeg();
            CancelSignal();
            // Walks from the end because each pass removes the entry at i, which would shift later
            // indexes on a forward walk.
            for (int i = this.m_edges.Count - 1; i >= 0; i--)
            {
                DisconnectIndex(i);
            }
        }

        /// <summary>
        /// Records one direction only; every caller adds the matching reverse edge on the other
        /// node.
        /// </summary>
        private void Connect(CyTouchInfo touchInfo, CyConnNode node)
        {
            CyConnEdge edge = new CyConnEdge(touchInfo, node);
            this.m_edges.Add(edge);
        }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyConnNode BackLink
        {
            // Reads the node stored on the connectable; on an anchor the lump returns null.
            get
            {
                // Do not assert
                return (CyConnNode)this.m_connectable.pvt_ConnNode;
            }
        }

        /// <summary>
        /// For each edge, looks up the probe edge pointing back at this node in the neighbor's
        /// list.
        /// </summary>
        internal void AssertValid()
        {
            CyConnEdge anEdge = new CyConnEdge(CyTouchInfo.NONE, this);
            foreach (CyConnEdge edge in this.m_edges)
            {
                CyConnNode node = edge.m_node;
                node.m_edges.IndexOf(anEdge);
            }
        }

        /// <summary>
        /// Picks a handler from the pair of types, using 2 × c1 + c2. For a point c1 and a line c2,
        /// the case comments give 2 × 0 + 1 = 1, which calls ProcessPointToLine(c1, c2). Case 2
        /// swaps the arguments so the point always comes first.
        /// </summary>
        internal static void ProcessNodes(CyConnNode c1, CyConnNode c2)
        {
            // oversimplification :-)
            switch ((2 * (int)c1.ConnType) + (int)c2.ConnType)
            {
            default:
                {
                    break;
                }
            case 0:
                {
                    // PT2PT
                    ProcessPointToPoint(c1, c2);
                } break;
            case 1:
                {
                    // PT2LN
                    ProcessPointToLine(c1, c2);
                } break;
            case 2:
                {
                    // LN2PT
                    ProcessPointToLine(c2, c1);
                } break;
            case 3:
                {
                    // LN2LN
                    ProcessLineToLine(c1, c2);
                } break;
            }
        }

        /// <summary>
        /// Points that are compared always get a PT2PT edge on both sides; no geometry is checked.
        /// </summary>
        private static void ProcessPointToPoint(CyConnNode c1, CyConnNode c2)
        {
            c1.Connect(CyTouchInfo.PT2PT, c2);
            c2.Connect(CyTouchInfo.PT2PT, c1);
        }

        /// <summary>
        /// Tests inclusive containment. For box L=0, T=0, R=10, B=0, point (5,0) gives PT1_TEE,
        /// while (0,0) and (10,0) sit on a listed corner and give PT1_ELL. Any point outside the
        /// box gives NONE.
        /// </summary>
        private static CyTouchInfo CheckPointToBox(System.Drawing.PointF pt, CyBox box)
        {
            CyTouchInfo result = CyTouchInfo.NONE;
            if (box.L <= pt.X && pt.X <= box.R && box.T <= pt.Y && pt.Y <= box.B)
            {
                result = CyTouchInfo.PT1_TEE;
                // Only the top-left (L,T) and bottom-right (R,B) corners count as end-to-end
                // contacts.
                if ((box.L == pt.X && pt.Y == box.T) ||
                    (box.R == pt.X && pt.Y == box.B))
                {
                    result = CyTouchInfo.PT1_ELL;
                }
            }
            return result;
        }
        /// <summary>
        /// Links a point to a line only when the point lies on the line's box. The point records
        /// TEE or ELL at its Point1.
        /// </summary>
        private static void ProcessPointToLine(CyConnNode c1, CyConnNode c2)
        {
            System.Drawing.PointF pt = c1.Point1;
            CyBox box = c2.Box;

            CyTouchInfo n12 = CheckPointToBox(pt, box);
            if (n12 == CyTouchInfo.NONE)
            {
                return;
            }

            c1.Connect(n12, c2);

            // filter ELL, figure out actual connection index
            CyTouchInfo n2 = CyTouchInfo.NONE;
            // Only an ELL touch marks the line's own endpoint. A TEE lands mid-line, so the line
            // side keeps NONE.
            if (n12 == CyTouchInfo.PT1_ELL)
            {
                if (pt == c2.Point1)
                {
                    n2 = CyTouchInfo.PT1_ELL;
                }
                if (pt == c2.Point2)
                {
                    // A match on Point2 is packed into the second-endpoint bits; if both endpoints
                    // equal the point, both slots are set.
                    n2 = CombineTouchInfo(n2, CyTouchInfo.PT1_ELL);
                }
            }

            // The reverse edge is added even when n2 is NONE, so the pair stays symmetric.
            c2.Connect(n2, c1);
        }

        /// <summary>
        /// Each line checks both of its endpoints against the other's box. If any of the four
        /// checks hits, both sides get an edge, even a side whose own endpoints touch nothing.
        /// </summary>
        private static void ProcessLineToLine(CyConnNode c1, CyConnNode c2)
        {
            CyBox box1 = c1.Box;
            CyBox box2 = c2.Box;

            CyTouchInfo n11 = CheckPointToBox(c1.Point1, box2);
            CyTouchInfo n12 = CheckPointToBox(c1.Point2, box2);
            CyTouchInfo n21 = CheckPointToBox(c2.Point1, box1);
            CyTouchInfo n22 = CheckPointToBox(c2.Point2, box1);

            if (n11 == CyTouchInfo.NONE && n12 == CyTouchInfo.NONE && n21 == CyTouchInfo.NONE && n22 == CyTouchInfo.NONE)
            {
                return;
            }

            c1.Connect(CombineTouchInfo(n11, n12), c2);
            c2.Connect(CombineTouchInfo(n21, n22), c1);
        }

        private static CyTouchInfo CombineTouchInfo(CyTouchInfo pt1, CyTouchInfo pt2)
        {
            // Packs the second endpoint's bits two positions above the first, so one value carries
            // both endpoints.
            return (CyTouchInfo)((int)pt1 | (((int)pt2)<<2));
        }

        #endregion Internal Connectivity Stuff

        #region Scrum Helper

        /// <summary>
        /// Yields direct neighbors only, skipping any in state TOAST; it does not walk further.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ICyConnectable> pvt_GetEnumerator()
        {
            // create all other scrum nodes
            foreach (CyConnEdge edge in this.m_edges)
            {
                if (edge.m_node.State != CyConnState.TOAST)
                {
                    yield return edge.m_node.m_connectable;
                }
            }
        }

        /// <summary>
        /// Each pass cleans the last neighbor. Cleaning runs the neighbor's CleanOut, which also
        /// removes its back edge from this node's list. That removal is what shortens the list and
        /// ends the loop.
        /// </summary>
        public void pvt_CleanNeighbors()
        {
            while(this.m_edges.Count > 0)
            {
                int edgeCnt = this.m_edges.Count - 1;
                CyConnEdge curCnEdge = this.m_edges[edgeCnt];
                CyConnNode neighborCn = curCnEdge.m_node;
                neighborCn.State = CyConnState.CLEAN;
            }
        }

        #endregion Scrum Helper

        #region DotManagement

        /// <summary>
        /// Sets junction dots from the touch bits. A TEE on an endpoint always gives a dot. ELL
        /// contacts give a dot when more than one lands on the same endpoint, or when any one comes
        /// from a neighbor with a different effective name.
        /// </summary>
        internal void SetDots(bool onlyShowDotsOnWires)
        {
            ICyConnectable cyconnectableA = Connectable;

            bool newIsDot1 = false;
            bool newIsDot2 = false;
            int cnt1 = 0;
            int cnt2 = 0;

            if (cyconnectableA.Visible)
            {
                // Only look at neighbors when dots may be shown on this item
                if (!onlyShowDotsOnWires || cyconnectableA.IsWire)
                {
                    foreach (CyConnEdge edge in this.m_edges)
                    {
                        ICyConnectable cyconnectableB = edge.m_node.Connectable;

                        if (!cyconnectableB.Visible)
                        {
                            continue;
                        }
                        if (onlyShowDotsOnWires && !cyconnectableB.IsWire)
                        {
                            // Only show dots on wires and we don't have one
                            continue;
                        }

                        // Point-to-point contacts never produce dots.
                        if (edge.m_touchInfo == CyTouchInfo.PT2PT)
                        {
                            continue;
                        }
                        if ((edge.m_touchInfo & CyTouchInfo.PT1_TEE) != 0)
                        {
                            newIsDot1 = true;
                        }
                        if ((edge.m_touchInfo & CyTouchInfo.PT2_TEE) != 0)
                        {
                            newIsDot2 = true;
                        }
                        if ((edge.m_touchInfo & CyTouchInfo.PT1_ELL) != 0)
                        {
                            cnt1++;
                        }
                        if ((edge.m_touchInfo & CyTouchInfo.PT2_ELL) != 0)
                        {
                            cnt2++;
                        }

                        // A single ELL contact with a same-named neighbor is an ordinary bend and
                        // gets no dot.
                        if (edge.m_node.EffectiveName != EffectiveName)
                        {
                            // if different name, perform full TEE
                            if ((edge.m_touchInfo & CyTouchInfo.PT1_ELL) != 0)
                            {
                                newIsDot1 = true;
                            }
                            if ((edge.m_touchInfo & CyTouchInfo.PT2_ELL) != 0)
                            {
                                newIsDot2 = true;
                            }
                        }
                    }
                }
            }

            // Two wires ending at this wire's Point1 give cnt1 = 2, so dot1 is set even if names
            // match. When the item is hidden or filtered out, both counts stay 0 and the dots are
            // cleared.
            newIsDot1 = cnt1 > 1 ? true : newIsDot1;
            newIsDot2 = cnt2 > 1 ? true : newIsDot2;

            cyconnectableA.IsDot1 = newIsDot1;
            // Only lines have a second endpoint, so points never have IsDot2 written.
            if (IsConnLine)
            {
                cyconnectableA.IsDot2 = newIsDot2;
            }
        }

        #endregion DotManagement

        /// <summary>
        /// Marks the item connected when at least one neighbor is not a sheet connector. No edges,
        /// or only sheet-connector neighbors, gives false.
        /// </summary>
        internal void SetConnectStatus()
        {
            ICyConnectable cyconnectableA = Connectable;
            bool b = false;
            foreach (CyConnEdge edge in this.m_edges)
            {
                if (!edge.m_node.IsSheetConn)
                {
                    b = true;
                    break;
                }
            }

            cyconnectableA.IsConnected = b;
        }

        /// <summary>
        /// Breadth-first walk over the whole connected group, starting with this node. Nodes are
        /// marked seen when enqueued, so each node is queued, and yielded, only once.
        /// </summary>
        public System.Collections.Generic.IEnumerator<ICyConnectable> GetScrumEnumerator()
        {
            CyConnNode firstNode = this;

            // Track nodes already visited while walking the connected group
            CyDictionary<CyConnNode, bool> seenTable = new CyDictionary<CyConnNode, bool>();
            System.Collections.Generic.Queue<CyConnNode> nodeQueue = new System.Collections.Generic.Queue<CyConnNode>();

            seenTable[firstNode] = true;
            nodeQueue.Enqueue(firstNode);
            while(nodeQueue.Count > 0)
            {
                // Processing half. Takes the first entry off of the head of the queue while 
                // adding all it's connected nodes to the end of the queue
                CyConnNode curNode = nodeQueue.Dequeue();

                // Already set when the node was enqueued; setting it again changes nothing.
                seenTable[curNode] = true;
                foreach (CyConnEdge curEdge in curNode.m_edges)
                {
                    // section handles the case where we've already processed all connector nodes
                    // connected some node that has an unprocessed wire node connected to it.
                    if (!seenTable.ContainsKey(curEdge.m_node))
                    {
                        seenTable[curEdge.m_node] = true;
                        nodeQueue.Enqueue(curEdge.m_node);
                    }
                }

                // A node's connectable is yielded only after its unseen neighbors are queued.
                // Because this is an iterator, no walking happens until the caller advances it.
                yield return curNode.Connectable;
            }
        }
    }
}
