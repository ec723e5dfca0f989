/*
 * Shows an elaborated schematic's digital signals in a tree so one can be picked as a clock
 * source, and reports that pick through ICyClockSourceControl. PopulateTree clears and rebuilds
 * the tree whenever a schematic arrives or the "show un-named" box toggles. While building, each
 * eligible signal, or each eligible bit of a bus, gets a node whose Tag is a slash-joined ID path.
 * That path is also recorded in m_tagToRtlNameMap against the signal's netlist name. The interface
 * members read the selection back as that ID, as the netlist name looked up from it, or as a
 * readable path built by walking up the node's parents. The static TryGetSourceName checks a
 * stored path against a project's elaboration results.
 */
#region using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public partial class CySignalClockSource : UserControl, ICyClockSourceControl
    {
        #region ICyClockSourceControl

        /// <summary>
        /// The control itself is the display, so the host embeds this instance directly.
        /// </summary>
        Control ICyClockSourceControl.DisplayControl
        {
            get { return this; }
        }

        /// <summary>
        /// Rebuilds the tree from the new schematic, which also becomes the schematic reused when
        /// the checkbox toggles.
        /// </summary>
        void ICyClockSourceControl.UpdateDisplay(CySchematic elabedSchematic)
        {
            PopulateTree(elabedSchematic);
        }

        /// <summary>
        /// The host assigns this; m_tree_AfterSelect invokes it on every tree selection.
        /// </summary>
        MethodInvoker ICyClockSourceControl.SelectedSourceClockChanged { get; set; }

        string ICyClockSourceControl.SelectedSourceClockID
        {
            get { return GetClockID(m_tree.SelectedNode); }
            // Selects a node only when exactly one node's Tag equals the given ID. Zero or several
            // matches leave the current selection unchanged, and nodes with null or empty tags
            // never match.
            set
            {
                Func<CyTreeNode, bool> pred = (node =>
                {
                    string sig = node.Tag as string;
                    return !string.IsNullOrEmpty(sig) && sig == value;
                });

                List<CyTreeNode> nodes = new List<CyTreeNode>(m_tree.Find(pred));

                if (nodes.Count == 1)
                {
                    CyTreeNode node = nodes[0];

                    m_tree.SelectedNode = node;
                    m_tree.SelectedNode.EnsureVisible();
                }
            }
        }

        /// <summary>
        /// Only leaf nodes yield an ID, so a bus header that still has bit children gives null, as
        /// does a null node.
        /// </summary>
        private string GetClockID(CyTreeNode node)
        {
            if (node != null && node.Nodes.Count == 0)
            {
                string sigPath = node.Tag as string;
                return sigPath;
            }

            return null;
        }

        /// <summary>
        /// Built from node texts by GetReadableSigPath, not from the ID tag.
        /// </summary>
        string ICyClockSourceControl.SelectedSourceClockName
        {
            get { return GetReadableSelectedSigPath(); }
        }

        string ICyClockSourceControl.SelectedSourceClockNetListName
        {
            // Goes through the interface so the same leaf-only ID rule applies; the result is null
            // when nothing is selected or the ID has no map entry.
            get
            {
                ICyClockSourceControl src = this;
                return GetClockNetListName(src.SelectedSourceClockID);
            }
        }

        /// <summary>
        /// The null check keeps a null key away from Dictionary.TryGetValue, which throws on null.
        /// </summary>
        private string GetClockNetListName(string clkID)
        {
            string netListName;
            if (clkID != null && m_tagToRtlNameMap.TryGetValue(clkID, out netListName))
            {
                return netListName;
            }

            return null;
        }

        /// <summary>
        /// Reporting false tells the host there is no expand/collapse support, which is why the two
        /// methods below are empty.
        /// </summary>
        bool ICyClockSourceControl.SupportsExpandingCollapsing
        {
            get { return false; }
        }

        void ICyClockSourceControl.CollapseAll()
        {
            // do nothing
        }

        void ICyClockSourceControl.ExpandAll()
        {
            // do nothing
        }

        /// <summary>
        /// Scans every node and compares its readable path with the given name, and the first match
        /// wins. A match on a node that is not a leaf still returns true, but with a null ID and a
        /// null netlist name.
        /// </summary>
        bool ICyClockSourceControl.GetSourceClkInfoFromName(string signalName, out string signalId, out string signalNetlistName)
        {
            foreach (CyTreeNode node in m_tree.GetAllNodesInTree())
            {
                string sigPath = GetReadableSigPath(node);

                if (sigPath == signalName)
                {
                    signalId = GetClockID(node);
                    signalNetlistName = GetClockNetListName(signalId);

                    // Success
                    return true;
                }
            }

            signalId = null;
            signalNetlistName = null;

            // Failure
            return false;
        }

        #endregion
        // utility function to return the readable path of a signal path
        // given the signal path. This function needs to be public to be
        // accessed from the origin where its used.
        public static bool TryGetSourceName(string sigPath, CyPrjMgmtProjectPrivoNoExe proj, out string readableSigPath)
        {
            // Needs a non-empty path, a project, the elaborator plugin and an elaborated root. If
            // any of these is missing, it returns false with an empty string.
            if (!string.IsNullOrEmpty(sigPath) && proj != null)
            {
                CyBGElaborator elab = CyBGElaborator.GetAppPlugin();

                if (elab != null)
                {
                    CyElabInfo info = elab.GetElabResultsForProject(proj);

                    if (info != null && info.Design.ElabRoot != null)
                    {
                        return _tryGetReadableSigPath(sigPath, info.Design.ElabRoot, out readableSigPath);
                    }
                }
            }

            readableSigPath = string.Empty;
            return false;
        }

        /// <summary>
        /// Resolves a path against one schematic level. It looks first at this level's signals,
        /// taking either an exact base name or a bus bit inside the index range. Then it looks at
        /// instances, recursing into their child schematics.
        /// </summary>
        private static bool _tryGetReadableSigPath(string sigPath, CySchematic sch, out string readableSigPath)
        {
            // check signals first
            foreach (CySignal sig in sch.Signals)
            {
                // check for single bit signals
                if (sig.BaseName == sigPath)
                {
                    readableSigPath = sigPath;
                    return true;
                }

                // check for busses
                string sigBusName = sig.BaseName + "[";

                if (sigPath.StartsWith(sigBusName) && sigPath.EndsWith("]"))
                {
                    // The length drops the prefix and the trailing "]". For example, "data[3]" has
                    // length 7 and the prefix "data[" has length 5, so 7-5-1 = 1 gives "3", which
                    // is then range-checked against the net's MinIndex..MaxIndex.
                    string sigBitNumStr = sigPath.Substring(sigBusName.Length, sigPath.Length - sigBusName.Length - 1);
                    int sigBitNum;

                    if (int.TryParse(sigBitNumStr, out sigBitNum) && sig.FullNetName.MinIndex <= sigBitNum && sigBitNum <= sig.FullNetName.MaxIndex)
                    {
                        readableSigPath = sigPath;
                        return true;
                    }
                }
            }

            foreach (CyInst inst in sch.Insts)
            {
                // A path that begins with an instance GUID is resolved in that instance's child
                // schematic, and the result is prefixed with the instance's HierName. For example,
                // "<guid>/clk" under an instance named U1 becomes "U1/clk".
                if (sigPath.StartsWith(inst.InstGuid))
                {
                    string rest = sigPath.Substring(inst.InstGuid.Length, sigPath.Length - inst.InstGuid.Length);

                    // Requiring the GUID to be followed by nothing or "/" stops a GUID that is
                    // only a prefix of a longer path segment from matching.
                    if (rest.Length == 0 || rest.StartsWith("/"))
                    {
                        if (rest.Length > 0)
                        {
                            rest = rest.Remove(0, 1); // remove the '/'
                        }

                        if (inst.ChildSchematic != null)
                        {
                            string tempSigPath;

                            if (_tryGetReadableSigPath(rest, inst.ChildSchematic, out tempSigPath))
                            {
                                readableSigPath = inst.HierName + "/" + tempSigPath;
                                return true;
                            }
                        }
                    }
                }
            }

            readableSigPath = string.Empty;
            return false;
        }

        /// <summary>
        /// Joins both ID tags and readable paths; it is separate from the tree's own PathSeperator
        /// setting.
        /// </summary>
        private const string m_pathSeperator = @"/";

        /// <summary>
        /// Positions in the image strip, and also the indices given to nodes, because the three
        /// images are added to the tree's list in this order.
        /// </summary>
        private const int InstNodeImageIndex = 0;
        private const int SigNodeImageIndex = 1;
        private const int BusNodeImageIndex = 2;

        /// <summary>
        /// Maps each leaf node's ID path to the netlist name of its signal or bit. It is filled
        /// while the tree is built and read by GetClockNetListName.
        /// </summary>
        private Dictionary<string, string> m_tagToRtlNameMap = new Dictionary<string, string>();

        /// <summary>
        /// Kept so the checkbox handler can rebuild from the same schematic.
        /// </summary>
        private CySchematic m_elabedSchematic;

        public CySignalClockSource(CySchematic elabedSchematic)
        {
            InitializeComponent();

            Dock = DockStyle.Fill;

            ImageList temp = new ImageList();
            temp.ImageSize = new Size(16, 16);
            // AddStrip cuts the strip into 16x16 images; the three needed ones are then copied by
            // index into the tree's image list.
            temp.Images.AddStrip(ralrilor.SignalViewerImages);
            m_tree.ImageList.AddImage(temp.Images[InstNodeImageIndex]);
            m_tree.ImageList.AddImage(temp.Images[SigNodeImageIndex]);
            m_tree.ImageList.AddImage(temp.Images[BusNodeImageIndex]);
            m_tree.ShowLines = true;
            m_tree.ShowPlusMinus = true;
            m_tree.ShowRootLines = true;
            m_tree.HideSelection = false;
            // Rows are tall enough for a 16-pixel icon plus 2 pixels, or for the font, whichever
            // is larger.
            m_tree.ItemHeight = Math.Max(temp.ImageSize.Height + 2, m_tree.Font.Height);

            PopulateTree(elabedSchematic);

            // The handlers are attached after the first population, so any selection made while
            // building never calls SelectedSourceClockChanged.
            m_tree.AfterSelect += new EventHandler<CyTreeViewEventArgs>(m_tree_AfterSelect);

            m_showUnnamedCheckBox.CheckedChanged += new EventHandler(m_showUnnamedCheckBox_CheckedChanged);
        }

        /// <summary>
        /// Called from Dispose(true) to detach the two handlers attached in the constructor.
        /// </summary>
        private void PerformDispose()
        {
            m_tree.AfterSelect -= new EventHandler<CyTreeViewEventArgs>(m_tree_AfterSelect);
            m_showUnnamedCheckBox.CheckedChanged -= new EventHandler(m_showUnnamedCheckBox_CheckedChanged);
        }

        private void m_tree_AfterSelect(object sender, CyTreeViewEventArgs e)
        {
            ICyClockSourceControl src = this;
            src.SelectedSourceClockChanged();
        }

        private void m_showUnnamedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            PopulateTree(m_elabedSchematic);
        }

        private void PopulateTree(CySchematic elabedSchematic)
        {
            // The expansion and selection state is saved before clearing and restored after
            // sorting, so a rebuild keeps the user's place where node tags still match.
            m_elabedSchematic = elabedSchematic;

            CyTreeViewState savedState = m_tree.SaveState();

            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();

            if (elabedSchematic != null)
            {
                // pass null for the current node, meaning add nodes to root
                AddSchematicToTree(null, elabedSchematic, false);
            }

            m_tree.Sort();
            m_tree.RestoreState(savedState);
        }

        /// <summary>
        /// Schematic terminals, asserts and orphan wires count as terminals. Unknown and Net
        /// creators do not, and neither does any enum value not listed here.
        /// </summary>
        private bool IsTerminal(CySignal sig)
        {
            // use a switch so we don't miss changes to enum
            switch (sig.Creator)
            {
                case CySignalCreator.Unknown:
                case CySignalCreator.Net:
                    return false;
                case CySignalCreator.SchTerm:
                case CySignalCreator.SchAssert:
                case CySignalCreator.OrphanWire:
                    return true;
            }

            return false;
        }

        private string MakeIdPath(CyTreeNode currNode, string textToAdd)
        {
            // Appends text to the parent's Tag, adding a separator only when there is a parent
            // path. For example, "a" plus "b" gives "a/b", and at the root "b" stays "b".
            string pathSoFar = (currNode != null) ? currNode.Tag.ToString() : string.Empty;

            return string.Format("{0}{1}{2}",
                                 pathSoFar,
                                 (string.IsNullOrEmpty(pathSoFar)) ? string.Empty : m_pathSeperator,
                                 textToAdd);
        }

        /// <summary>
        /// Filters signals in this order: non-digital signals, terminals inside child schematics,
        /// and net-created signals while the checkbox is clear. What remains becomes either one
        /// signal node or a bus header with bit children.
        /// </summary>
        private void AddSchematicToTree(CyTreeNode currNode, CySchematic schematic, bool isChildSchematic)
        {
            // if we're adding things to the root (meaning currNode is null),
            // the nodes collection is the root nodes, otherwise it is the 
            // children of this node
            CyTreeNodeCollection nodes = (currNode != null) ? (currNode.Nodes) : (m_tree.Nodes);

            // first add all signals as children of root
            foreach (CySignal sig in schematic.Signals)
            {
                // skip signals that are not digital
                if (sig.Type != CyTermType.Digital)
                {
                    continue;
                }

                // we're a child schematic node, so skip terminals
                if (isChildSchematic && IsTerminal(sig))
                {
                    continue;
                }

                // Net-created signals are the "un-named" ones, hidden unless the checkbox is
                // checked.
                if (!m_showUnnamedCheckBox.Checked && (sig.Creator == CySignalCreator.Net))
                {
                    continue;
                }

                // Width 1 gives a single node; a wider signal gives a bus header with one possible
                // child per bit.
                int width = sig.FullNetName.Width;
                if (width == 1)
                {
                    // Top-level terminals and signals that do not terminate at pins are added
                    if ((!isChildSchematic && IsTerminal(sig)) || !sig.IsConnectedToSchTerm(sig.FullNetName.MinIndex))
                    {
                        // append this new node to the node collection
                        CyTreeNode newTreeNode = new CyTreeNode(sig.BaseName);
                        nodes.Add(newTreeNode);

                        // size one busses are signals with their
                        // baseName being the signal name
                        newTreeNode.ImageIndex = SigNodeImageIndex;

                        // The ID path doubles as the map key that later yields the bit-0 netlist
                        // name.
                        newTreeNode.Tag = MakeIdPath(currNode, newTreeNode.Text);
                        m_tagToRtlNameMap[newTreeNode.Tag.ToString()] = sig.GetNetlistName(0);
                    }
                }
                else
                {
                    // append this new node to the node collection
                    CyTreeNode newTreeNode = new CyTreeNode(sig.BaseName);
                    nodes.Add(newTreeNode);

                    newTreeNode.ImageIndex = BusNodeImageIndex;
                    newTreeNode.Tag = MakeIdPath(currNode, newTreeNode.Text);

                    // The index range is inclusive, so MinIndex 0 and MaxIndex 3 give four
                    // candidate bits.
                    for (int i = sig.FullNetName.MinIndex; i <= sig.FullNetName.MaxIndex; ++i)
                    {
                        // Top-level terminals and bits that do not terminate at pins are added
                        if ((!isChildSchematic && IsTerminal(sig)) || !sig.IsConnectedToSchTerm(i))
                        {
                            CyTreeNode newChildTreeNode = new CyTreeNode(string.Format("{0}[{1}]", sig.BaseName, i));
                            newTreeNode.Nodes.Add(newChildTreeNode);

                            newChildTreeNode.ImageIndex = SigNodeImageIndex;
                            // A bit's ID is built from currNode, not from the bus header, so a
                            // root-level bit's tag is "data[2]" rather than "data/data[2]". This
                            // matches the bus-bit form accepted by _tryGetReadableSigPath.
                            newChildTreeNode.Tag = MakeIdPath(currNode, newChildTreeNode.Text);
                            m_tagToRtlNameMap[newChildTreeNode.Tag.ToString()] = sig.GetNetlistName(i);
                        }
                    }

                    // A bus header whose bits were all skipped is removed, so no empty header
                    // stays in the tree.
                    if (newTreeNode.Nodes.Count == 0)
                    {
                        nodes.Remove(newTreeNode);
                    }
                }
            }
        }

        private string GetReadableSelectedSigPath()
        {
            return GetReadableSigPath(m_tree.SelectedNode);
        }

        private string GetReadableSigPath(CyTreeNode node)
        {
            // Prepends each ancestor's text on the way to the root. Because bus headers are
            // skipped, bit "data[2]" under header "data" reads "data[2]", and a header's own path
            // is empty.
            string readableSigPath = string.Empty;

            // form name by walking backup instances so that we can display
            // signals with their complete names
            while (node != null)
            {
                if (node.ImageIndex != BusNodeImageIndex) // only process if not a collapsed bus node
                {
                    readableSigPath = string.Format("{0}{1}{2}",
                        node.Text,
                        (string.IsNullOrEmpty(readableSigPath)) ? string.Empty : m_pathSeperator,
                        readableSigPath);
                }

                node = node.Parent;
            }

            return readableSigPath;
        }
    }
}
