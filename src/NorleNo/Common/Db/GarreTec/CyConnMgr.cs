/*
 * Keeps each connection node in one of seven circular doubly linked lists, each headed by an
 * anchor node that is never a member. A node's list is its state. MakeUpToDate drains the lists in
 * a fixed order: removed nodes, then changed, then clean (matched against connected nodes on the
 * same sheet), then connecting, then groups to be named. It ends by setting solder dots. The drain
 * loops rely on setting State moving the node off the list being drained. Signal DRC notices are
 * tagged with a private key so that only they are purged.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Connection manager of a schematic. Every connectable (wire, terminal, sheet connector) has a
    /// CyConnNode kept in one list per state: a changed item is DIRTY (its edges are stale), a new or
    /// cleaned one CLEAN (no edges yet), CREEL while being connected, READY when its group must be
    /// named again, SCRUM while its group is named, WHOLE when done, TOAST when removed.
    /// MakeUpToDate brings every node to WHOLE.
    /// </summary>
    internal class CyConnMgr : IDisposable
    {
        private CySchematic m_schematic;
        /// <summary>
        /// Used only as an identity key: the notices that RunSignalDRCs adds carry it, so Purge
        /// removes exactly those.
        /// </summary>
        private readonly object m_agent_signalDRC = new object();

        private readonly CyConnNode m_clean;
        private readonly CyConnNode m_dirty;
        private readonly CyConnNode m_creel;
        private readonly CyConnNode m_ready;
        private readonly CyConnNode m_scrum;
        private readonly CyConnNode m_whole;
        private readonly CyConnNode m_toast;

        internal CyConnMgr(CySchematic schematic)
        {
            m_schematic = schematic;
            m_clean = new CyConnNode(this);
            m_dirty = new CyConnNode(this);
            m_creel = new CyConnNode(this);
            m_ready = new CyConnNode(this);
            m_scrum = new CyConnNode(this);
            m_whole = new CyConnNode(this);
            m_toast = new CyConnNode(this);
        }

        public CySchematic Schematic
        {
            get { return m_schematic; }
        }

        #region State lists

        /// <summary>
        /// The node is appended before the anchor, at the tail, so anchor.m_next is always the
        /// oldest member. The drain loops take nodes from there.
        /// </summary>
        private static void Link(CyConnNode anchor, CyConnNode node, CyConnState state)
        {
            // unlink from the current list (a new node links to nothing yet)
            if (node.m_prev != null && node.m_next != null)
            {
                node.m_prev.m_next = node.m_next;
                node.m_next.m_prev = node.m_prev;
            }
            node.m_prev = anchor.m_prev;
            node.m_next = anchor;
            anchor.m_prev.m_next = node;
            anchor.m_prev = node;
            node.m_pvt_state = state;
        }

        /// <summary>
        /// The node then links to itself and is in no list, but Link can still take it later.
        /// </summary>
        private static void Unlink(CyConnNode node)
        {
            node.m_prev.m_next = node.m_next;
            node.m_next.m_prev = node.m_prev;
            node.m_prev = node;
            node.m_next = node;
        }

        internal void InsertClean(CyConnNode node) { Link(m_clean, node, CyConnState.CLEAN); }
        internal void InsertDirty(CyConnNode node) { Link(m_dirty, node, CyConnState.DIRTY); }
        internal void InsertCreel(CyConnNode node) { Link(m_creel, node, CyConnState.CREEL); }
        internal void InsertReady(CyConnNode node) { Link(m_ready, node, CyConnState.READY); }
        internal void InsertScrum(CyConnNode node) { Link(m_scrum, node, CyConnState.SCRUM); }
        internal void InsertWhole(CyConnNode node) { Link(m_whole, node, CyConnState.WHOLE); }
        internal void InsertToast(CyConnNode node) { Link(m_toast, node, CyConnState.TOAST); }

        /// <summary>
        /// Takes a snapshot so callers can move nodes to other lists while looping; walking the
        /// live links would follow a moved node into its new list.
        /// </summary>
        private static IEnumerable<CyConnNode> Members(CyConnNode anchor)
        {
            List<CyConnNode> nodes = new List<CyConnNode>();
            for (CyConnNode n = anchor.m_next; n != anchor; n = n.m_next)
            {
                nodes.Add(n);
            }
            return nodes;
        }

        /// <summary>
        /// TOAST is left out, so removed nodes are never set clean and brought back.
        /// </summary>
        private IEnumerable<CyConnNode> AllLiveNodes()
        {
            List<CyConnNode> nodes = new List<CyConnNode>();
            foreach (CyConnNode anchor in new[] { m_clean, m_dirty, m_creel, m_ready, m_scrum, m_whole })
            {
                nodes.AddRange(Members(anchor));
            }
            return nodes;
        }

        #endregion

        public bool IsUpToDate
        {
            get
            {
                // The whole list is not checked, because nodes that are all WHOLE mean nothing is
                // left to do.
                return m_clean.IsEmpty && m_dirty.IsEmpty && m_creel.IsEmpty && m_ready.IsEmpty &&
                    m_scrum.IsEmpty && m_toast.IsEmpty;
            }
        }

        /// <summary>
        /// Drops the connections of every node: all are connected and named again by the next
        /// MakeUpToDate.
        /// </summary>
        public void CleanEverything()
        {
            foreach (CyConnNode node in AllLiveNodes())
            {
                node.State = CyConnState.CLEAN;
            }
        }

        public void MakeUpToDate()
        {
            if (IsUpToDate)
            {
                return;
            }

            // removed items leave their groups
            while (!m_toast.IsEmpty)
            {
                // A removed node is cleaned out and unlinked rather than moved, so it leaves the
                // lists for good.
                CyConnNode node = m_toast.m_next;
                node.CleanOut();
                Unlink(node);
            }

            // changed items lose their old connections
            while (!m_dirty.IsEmpty)
            {
                m_dirty.m_next.State = CyConnState.CLEAN;
            }

            // connect each clean item with the items of its sheet that are connected already
            while (!m_clean.IsEmpty)
            {
                CyConnNode node = m_clean.m_next;
                // A node that cannot connect is not matched but still moves on to CREEL, so its
                // group is named like any other.
                if (node.IsConnectable)
                {
                    // Each clean node is matched only against nodes already past CLEAN. Because
                    // each one moves to CREEL when done, two clean nodes A and B are still tried
                    // exactly once, when B meets A in CREEL.
                    foreach (CyConnNode anchor in new[] { m_creel, m_ready, m_whole })
                    {
                        foreach (CyConnNode other in Members(anchor))
                        {
                            if (!other.IsConnectable || !ReferenceEquals(other.Sheet, node.Sheet))
                            {
                                continue;
                            }
                            int edgeCount = other.m_edges.Count;
                            CyConnNode.ProcessNodes(node, other);
                            // A finished node that gained an edge (say its count went from 2 to 3)
                            // goes back to READY, so its larger group is named again.
                            if (other.m_edges.Count != edgeCount && other.State == CyConnState.WHOLE)
                            {
                                other.State = CyConnState.READY;
                            }
                        }
                    }
                }
                node.State = CyConnState.CREEL;
            }
            while (!m_creel.IsEmpty)
            {
                m_creel.m_next.State = CyConnState.READY;
            }

            // name each group that has a changed member
            while (!m_ready.IsEmpty)
            {
                // NameGroup moves every member of the group to WHOLE, so this loop runs once per
                // group, not once per node.
                NameGroup(m_ready.m_next);
            }

            UpdateDots();
        }

        /// <summary>
        /// The nodes connected to start, itself first (removed nodes left out).
        /// </summary>
        private static List<CyConnNode> CollectGroup(CyConnNode start)
        {
            List<CyConnNode> group = new List<CyConnNode>();
            HashSet<CyConnNode> seen = new HashSet<CyConnNode>();
            // Breadth-first walk. The seen set stops loops in cyclic connections, and removed
            // neighbours are not followed.
            Queue<CyConnNode> queue = new Queue<CyConnNode>();
            queue.Enqueue(start);
            seen.Add(start);
            while (queue.Count > 0)
            {
                CyConnNode node = queue.Dequeue();
                group.Add(node);
                foreach (CyConnEdge edge in node.m_edges)
                {
                    if (edge.m_node.State != CyConnState.TOAST && seen.Add(edge.m_node))
                    {
                        queue.Enqueue(edge.m_node);
                    }
                }
            }
            return group;
        }

        /// <summary>
        /// The name a group takes from its members: a schematic terminal's name first, then a
        /// named wire's, then a sheet connector's; null when nobody names it.
        /// </summary>
        private static CyConnNode FindNamingNode(List<CyConnNode> group)
        {
            // The kinds are tried in order, so a group with a named wire "a" and a named sheet
            // connector "b" takes "a", and any named schematic terminal beats both.
            foreach (Func<CyConnNode, bool> kind in new Func<CyConnNode, bool>[] {
                n => n.IsSchematicTerm, n => n.IsWire, n => n.IsSheetConn })
            {
                foreach (CyConnNode node in group)
                {
                    if (kind(node) && node.UserName != null && node.UserName.BaseName != null)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        private void NameGroup(CyConnNode start)
        {
            List<CyConnNode> group = CollectGroup(start);
            foreach (CyConnNode node in group)
            {
                // Every member leaves READY or WHOLE here, which empties the ready list of the
                // whole group at once.
                node.State = CyConnState.SCRUM;
            }

            string name;
            string autoBase = null;
            CyConnNode namer = FindNamingNode(group);
            if (namer != null)
            {
                name = namer.UserName.CanonicalName;
            }
            else
            {
                // keep the automatic name the group had, unless another net holds it now
                string sticky = null;
                foreach (CyConnNode node in group)
                {
                    string last = node.LastAutoName;
                    if (!String.IsNullOrEmpty(last))
                    {
                        CySignal sig = m_schematic.FindSignal(last);
                        if (sig == null || sig.UseCount <= 0)
                        {
                            sticky = last;
                            break;
                        }
                    }
                }
                name = start.CreateSignal(sticky ?? "");
                // autoBase is set only for automatic names; user-named groups pass null.
                autoBase = name;
            }

            foreach (CyConnNode node in group)
            {
                node.SetEffectiveName(name, autoBase);
                node.State = CyConnState.WHOLE;
            }
        }

        /// <summary>
        /// Sets the solder dots and the connected flag of every item.
        /// </summary>
        public void UpdateDots()
        {
            bool onlyOnWires = false;
            // A missing or non-bool property keeps the default of dots everywhere.
            ICyDocProp prop = m_schematic.DocProps == null ? null : m_schematic.DocProps.Lookup("OnlyShowSolderDotsOnWires");
            if (prop != null && prop.Value is bool)
            {
                onlyOnWires = (bool)prop.Value;
            }
            // Only WHOLE nodes are updated, which after MakeUpToDate means every live node.
            foreach (CyConnNode node in Members(m_whole))
            {
                node.SetDots(onlyOnWires);
                node.SetConnectStatus();
            }
        }

        /// <summary>
        /// Reports connected items whose names disagree: different base names, or the same base
        /// name with different bits.
        /// </summary>
        public void RunSignalDRCs()
        {
            // Makes the groups current so the names compared belong to the present connections.
            MakeUpToDate();
            CyStsMsgNoticeSet notices = m_schematic.NoticeSet;
            if (notices == null)
            {
                return;
            }
            // Removes this checker's earlier notices first, so repeated runs do not pile up
            // duplicates.
            notices.Purge(null, m_agent_signalDRC);
            Guid? projectId = CySsModel.GetProjectId(m_schematic);

            // Every member of a checked group is marked, so each group is walked once.
            HashSet<CyConnNode> done = new HashSet<CyConnNode>();
            foreach (CyConnNode node in Members(m_whole))
            {
                if (done.Contains(node))
                {
                    continue;
                }
                List<CyConnNode> group = CollectGroup(node);
                done.UnionWith(group);

                // Each named wire or schematic terminal is compared only with the first one found.
                // Names "a", "b", "c" give two notices (a–b and a–c) and none for b–c. Sheet
                // connectors are not compared.
                CyConnNode first = null;
                foreach (CyConnNode other in group)
                {
                    if ((other.IsWire || other.IsSchematicTerm) && other.UserName != null && other.UserName.BaseName != null)
                    {
                        if (first == null)
                        {
                            first = other;
                            continue;
                        }
                        GarreTecName n1 = first.UserName;
                        GarreTecName n2 = other.UserName;
                        CyDocLoc[] locs = { m_schematic.CreateDocLoc(first.ShapeName, n1.UserGivenName),
                                            m_schematic.CreateDocLoc(other.ShapeName, n2.UserGivenName) };
                        // Base names are compared without regard to case. If they match but the
                        // canonical names differ, a subset notice follows: wire–wire only when
                        // both are wires, term–wire otherwise.
                        if (!String.Equals(n1.BaseName, n2.BaseName, StringComparison.OrdinalIgnoreCase))
                        {
                            sdb.InconsistentBaseNames(notices, projectId, m_agent_signalDRC, locs, m_schematic.FileName, n1.UserGivenName, n2.UserGivenName);
                        }
                        else if (!String.Equals(n1.CanonicalName, n2.CanonicalName, StringComparison.OrdinalIgnoreCase))
                        {
                            if (first.IsWire && other.IsWire)
                            {
                                sdb.InconsistentWireWireSubsets(notices, projectId, m_agent_signalDRC, locs, m_schematic.FileName, n1.UserGivenName, n2.UserGivenName);
                            }
                            else
                            {
                                sdb.InconsistentTermWireSubsets(notices, projectId, m_agent_signalDRC, locs, m_schematic.FileName, n1.UserGivenName, n2.UserGivenName);
                            }
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            // Clears this checker's notices, then drops the schematic, after which Schematic
            // returns null.
            if (m_schematic != null && m_schematic.NoticeSet != null)
            {
                m_schematic.NoticeSet.Purge(null, m_agent_signalDRC);
            }
            m_schematic = null;
        }
    }
}
