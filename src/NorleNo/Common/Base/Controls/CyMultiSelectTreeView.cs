/*
 * Turns the tree view into a multi-selection tree by giving its base a table with a multi-row
 * selector and translating that table's row selection into tree nodes. Every member casts
 * InternalTable back to that table type, so the table handed to the base in the constructor is the
 * one they all rely on. Selection changes in the table pass through two private handlers. These
 * convert rows to nodes with GetNodeFrom and raise BeforeMultiSelect, whose Cancel goes back to
 * the table, and then AfterMultiSelect. SelectedNodes sets the selection the other way, mapping
 * nodes to rows with GetRowFrom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyMultiSelectTreeView : CyTreeView
    {
        #region Fields (3)

        /// <summary>
        /// Guards only the add and remove accessors of both events, so concurrent subscriptions do
        /// not lose a handler while the delegate fields are being combined.
        /// </summary>
        private readonly object m_lock = new object();

        private EventHandler<CyMultiSelectTreeViewEventArgs> m_afterSelect;
        private EventHandler<CyMultiSelectTreeViewCancelEventArgs> m_beforeSelect;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Both table handlers are attached here and detached in Dispose; without the detach, the
        /// table's selection would keep references to this control through them.
        /// </summary>
        public CyMultiSelectTreeView()
            : base(new CyTableView<CyTableViewMultiRowSelector>())
        {
            CyTableView<CyTableViewMultiRowSelector> tv =
                (CyTableView<CyTableViewMultiRowSelector>)InternalTable;

            tv.Selection.SelectionChanging +=
                Selection_SelectionChanging;
            tv.Selection.SelectionChanged +=
                Selection_SelectionChanged;

        }

        #endregion Constructors

        #region Events (2)

        public event EventHandler<CyMultiSelectTreeViewEventArgs> AfterMultiSelect
        {
            add
            {
                lock (m_lock)
                    m_afterSelect += value;
            }
            remove
            {
                lock (m_lock)
                    m_afterSelect -= value;
            }
        }

        public event EventHandler<CyMultiSelectTreeViewCancelEventArgs> BeforeMultiSelect
        {
            add
            {
                lock (m_lock)
                    m_beforeSelect += value;
            }
            remove
            {
                lock (m_lock)
                    m_beforeSelect -= value;
            }
        }
        #endregion Events

        #region Methods (10)

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                CyTableView<CyTableViewMultiRowSelector> tv =
                    (CyTableView<CyTableViewMultiRowSelector>)InternalTable;

                tv.Selection.SelectionChanging -=
                    Selection_SelectionChanging;
                tv.Selection.SelectionChanged -=
                    Selection_SelectionChanged;
            }
            base.Dispose(disposing);

        }

        /// <summary>
        /// Returns the node of the first row the selection enumerates, or null when nothing is
        /// selected; with several rows selected the others are ignored.
        /// </summary>
        protected internal override CyTreeNode SelectedNodeGetter()
        {
            CyTableView<CyTableViewMultiRowSelector> table = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            foreach (CyTableViewRow row in table.Selection.SelectedItems)
            {
                return GetNodeFrom(row);
            }
            return null;
        }

        public IEnumerable<CyTreeNode> SelectedNodes
        {
            // The getter is an iterator, so the table is read only when the result is enumerated
            // and reflects the selection at that moment, not at the time the property was read.
            get
            {
                CyTableView<CyTableViewMultiRowSelector> tv = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
                foreach (CyTableViewRow row in tv.Selection.SelectedItems)
                    yield return GetNodeFrom(row);
            }
            set
            {

                CyTableView<CyTableViewMultiRowSelector> tv =
                    (CyTableView<CyTableViewMultiRowSelector>)InternalTable;

                List<CyTableViewRow> rows = new List<CyTableViewRow>();
                // Nodes that have no row (GetRowFrom returns null) are dropped; for example, three
                // nodes where one has no row select two rows.
                foreach (CyTreeNode node in value)
                {
                    CyTableViewRow row = GetRowFrom(node);
                    if (row != null)
                        rows.Add(row);
                }

                // The current cell moves to the first cell of the first kept row before the
                // selection is replaced; an empty or fully dropped input clears both the current
                // cell and the selection.
                tv.CurrentCell = (rows.Count > 0) ? rows[0].Cells[0] : null;
                tv.Selection.ReplaceSelectedItems(rows);
            }
        }

        public int SelectedNodesCount
        {
            get
            {
                CyTableView<CyTableViewMultiRowSelector> tv =
                    (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
                return tv.Selection.Count;
            }
        }
        public void SelectAll()
        {
            CyTableView<CyTableViewMultiRowSelector> tv =
                (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            tv.Selection.SelectAll();
        }

        // Private Methods (2) 

        private void Selection_SelectionChanged(object sender, CyTableViewMultiSelectionEventArgs<CyTableViewRow> e)
        {
            // Nodes are copied into a new list so the args keep this selection even if the table's
            // selection changes later.
            List<CyTreeNode> selNodes = new List<CyTreeNode>();
            foreach (CyTableViewRow row in e.CurrentSelectedItems)
            {
                selNodes.Add(GetNodeFrom(row));
            }

            {
                // Action is always Unknown for both events raised by this class.
                CyMultiSelectTreeViewEventArgs args =
                    new CyMultiSelectTreeViewEventArgs(selNodes, selNodes.Count, CyTreeViewAction.Unknown);
                OnAfterSelect(args);
            }
        }

        private void Selection_SelectionChanging(object sender, CyTableViewMultiSelectionCancelEventArgs<CyTableViewRow> e)
        {
            // The nodes handed to BeforeMultiSelect are the selection as it stands before the
            // change, read from the table, not the proposed new selection.
            List<CyTreeNode> prevSelNodes = new List<CyTreeNode>();
            CyTableView<CyTableViewMultiRowSelector> tv = (CyTableView<CyTableViewMultiRowSelector>)InternalTable;
            foreach (CyTableViewRow row in tv.Selection.SelectedItems)
            {
                prevSelNodes.Add(GetNodeFrom(row));
            }

            {
                // Cancel starts from the table's own value, and whatever the handlers leave in it
                // is copied back, so a handler setting it to true stops the table's change.
                CyMultiSelectTreeViewCancelEventArgs args =
                    new CyMultiSelectTreeViewCancelEventArgs(prevSelNodes, prevSelNodes.Count, e.Cancel, CyTreeViewAction.Unknown);
                OnBeforeSelect(args);
                e.Cancel = args.Cancel;
            }
        }

        /// <summary>
        /// Virtual, so a derived tree can act before the subscribers or in place of them;
        /// CyBasic.RaiseEvent receives the handler list as it is at call time.
        /// </summary>
        protected virtual void OnAfterSelect(CyMultiSelectTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterSelect, this, e);
        }

        protected virtual void OnBeforeSelect(CyMultiSelectTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeSelect, this, e);
        }
        #endregion Methods

        #region Properties (1)

        public bool FocusWhenSelectedNodeChanged
        {
            get { return false; }
            set { }
        }
        #endregion Properties
    }

    /// <summary>
    /// Carries the selected nodes and their count, so handlers can use Count without enumerating
    /// Nodes.
    /// </summary>
    public class CyMultiSelectTreeViewEventArgs : EventArgs
    {
        public CyTreeViewAction Action { get; private set; }
        public IEnumerable<CyTreeNode> Nodes { get; private set; }
        public int Count { get; private set; }

        public CyMultiSelectTreeViewEventArgs(IEnumerable<CyTreeNode> nodes, int count, CyTreeViewAction action)
        {
            Nodes = nodes;
            Count = count;
            Action = action;
        }
    }

    /// <summary>
    /// Same data as CyMultiSelectTreeViewEventArgs plus Cancel from CancelEventArgs, initialised
    /// from the cancel argument.
    /// </summary>
    public class CyMultiSelectTreeViewCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        public CyTreeViewAction Action { get; private set; }
        public IEnumerable<CyTreeNode> Nodes { get; private set; }
        public int Count { get; private set; }

        public CyMultiSelectTreeViewCancelEventArgs(IEnumerable<CyTreeNode> nodes, int count, bool cancel, CyTreeViewAction action)
            : base(cancel)
        {
            Nodes = nodes;
            Count = count;
            Action = action;
        }
    }
}
