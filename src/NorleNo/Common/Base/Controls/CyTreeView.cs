/*
 * Presents a table control as a single-column tree. Each node lives in a table row whose first
 * cell is a node cell, and GetNodeFrom and GetRowFrom convert between the two. The constructor
 * configures the inner table, builds Nodes over its rows and subscribes to its expand, check,
 * edit, selection, mouse, drag, key and scroll events. The handlers turn these into node-level
 * Before/After events raised through the virtual On methods, and Dispose detaches the same
 * handlers. Label editing shares two flags between EndCellEdit, CellValidating and CellEndEdit.
 * BeginUpdate/EndUpdate nest through a counter, and a Sort requested while updates are suspended
 * waits for the resume notification.
 */
namespace NorleNo.Common.Base.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Windows.Forms;

	[DebuggerDisplay("Nodes.Count={Nodes.Count}")]
	public class CyTreeView : Control
	{

		#region Members

		/// <summary>
		/// The inner table does the drawing, scrolling, selection and editing. It comes from the
		/// public constructor or from a derived type, and it is docked to fill this control.
		/// </summary>
		private CyTableViewBase m_tv;

		/// <summary>
		/// Nesting depth of BeginUpdate calls. Only the step from 0 to 1 suspends the table's
		/// bounds updates, and only the step from 1 back to 0 resumes them.
		/// </summary>
		private int m_numBeginUpdatesCalled = 0;

		private CheckBoxDisplay m_checkBoxesDisplayed = CheckBoxDisplay.SHOW_NONE;
		private bool m_hotTracking = false;
		/// <summary>
		/// Row height in pixels. ItemHeight pushes it to every row, and VisibleCount divides the
		/// client height by it.
		/// </summary>
		private int m_itemHeight = 18;
		private bool m_fullRowSelect = false;
		/// <summary>
		/// ImageIndex and ImageKey exclude each other: setting one resets the other to its empty
		/// value.
		/// </summary>
		private int m_imageIndex = -1;
		private string m_imageKey;

		/// <summary>
		/// Installed as column 0's comparer. It uses CyTreeViewNodeSorter when that is set and the
		/// table's default comparer otherwise.
		/// </summary>
		private CyTreeNodeCellComparer m_cellComparer;
		/// <summary>
		/// Set when Sort is called during suspended updates; ForceSort clears it when updates
		/// resume.
		/// </summary>
		private bool m_sortNeeded;

		/// <summary>
		/// Serializes add and remove on the public node events declared further down.
		/// </summary>
		private readonly object m_lock = new object();

		#endregion

		#region Events

		private event EventHandler<CyTreeViewItemDragEventArgs> m_itemDrag;
		public event EventHandler<CyTreeViewItemDragEventArgs> ItemDrag
		{
			add { m_itemDrag += value; }
			remove { m_itemDrag -= value; }
		}

		private event EventHandler<CyTreeNodeMouseClickEventArgs> m_contextMenuRequested;
		public event EventHandler<CyTreeNodeMouseClickEventArgs> ContextMenuRequested
		{
			add { m_contextMenuRequested += value; }
			remove { m_contextMenuRequested -= value; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Exposes the inner table to derived and same-assembly code. The selection code casts it
		/// to the row-selector table, the only type with a Selection member here.
		/// </summary>
		protected internal CyTableViewBase InternalTable
		{
			get
			{
				return m_tv;
			}
		}

		/// <summary>
		/// The chained protected constructor runs first and does all the shared setup. This body
		/// then hooks selection events, which only the row-selector table offers.
		/// </summary>
		public CyTreeView()
			: this(new CyTableView<CyTableViewRowSelector>())
		{
			var v = ((CyTableView<CyTableViewRowSelector>)InternalTable);
			v.Selection.SelectionChanging += Selection_SelectionChanging;
			v.Selection.SelectionChanged += Selection_SelectionChanged;
		}

		/// <summary>
		/// Returns the node of the table's selected row, or null when nothing is selected or the
		/// table is not the row-selector type. It is virtual so a derived tree with another table
		/// type can report its own selection.
		/// </summary>
		protected internal virtual CyTreeNode SelectedNodeGetter()
		{
			var tv = InternalTable as CyTableView<CyTableViewRowSelector>;
			if (tv != null && tv.Selection.SelectedItem != null)
			{
				return GetNodeFrom(tv.Selection.SelectedItem);
			}
			return null;

		}
		
		protected internal CyTreeView(CyTableViewBase tv)
		{
			// The wrapper itself is skipped by tabbing, and the inner table takes focus instead.
			TabStop = false;
			m_tv = tv;
			m_tv.Dock = DockStyle.Fill;
			m_tv.CellEditMode = CyTableViewEditModes.OnF2;
			m_tv.ColumnHeadersVisible = false;
			m_tv.RowHeadersVisible = false;
			m_tv.TabStop = true;


			// A single unresizable, unreorderable column. In AutoSizeAllCellsOrFill mode it can
			// size to its cells or fill; ShowHorizontalScrollBar switches between this mode and
			// Fill.
			CyTableViewColumn c = new CyTableViewColumn(100);
			c.FillWeight = 100;
			c.Reorderable = false;
			c.Resizable = false;
			c.SizeMode = CyTableViewSizeMode.AutoSizeAllCellsOrFill;
			m_tv.Columns.Add(c);

			Controls.Add(m_tv);

			m_cellComparer = new CyTreeNodeCellComparer(m_tv);
			// Sorting column 0 goes through m_cellComparer, so CyTreeViewNodeSorter decides node
			// order.
			m_tv.Columns[0].Comparer = m_cellComparer.Compare;

			// These setters forward to m_tv, so they must run after m_tv is assigned and the
			// column exists.
			FullRowSelect = false;
			HideSelection = true;
			HotTracking = false;
			PathSeperator = @"\";
			Scrollable = true;
			ShowLines = true;
			ShowNodeToolTips = false;
			ShowPlusMinus = true;
			ShowRootLines = true;

			// Nodes wraps the table's row collection, so top-level nodes are top-level rows.
			Nodes = new CyTreeNodeCollection(this, m_tv.Rows);

			BackColor = SystemColors.Window;
			ForeColor = SystemColors.WindowText;
			// HotTrackingFont is derived once here from the table's font. Later Font changes do
			// not update it.
			Font = tv.Font;
			HotTrackingFont = new Font(Font, FontStyle.Underline);
			HotTrackingForeColor = SystemColors.HotTrack;
			Sorted = false;

			// The default unique id is the node's FullPath. The delegate is public, so callers can
			// replace it.
			MakeId = node => node.FullPath;



			// Each of these subscriptions has a matching removal in Dispose. A handler added here
			// needs its removal added there too.
			m_tv.RowExpandedChanging += m_tv_RowExpandedChanging;
			m_tv.RowExpandedChanged += m_tv_RowExpandedChanged;
			m_tv.AllExpandingCollapsing += m_tv_AllExpandingCollapsing;
			m_tv.AllExpandedCollapsed += m_tv_AllExpandedCollapsed;
			m_tv.RowCheckedChanging += m_tv_RowCheckedChanging;
			m_tv.RowCheckedChanged += m_tv_RowCheckedChanged;
			m_tv.CellValidating += m_tv_CellValidating;
			m_tv.CellEndEdit += m_tv_CellEndEdit;
			m_tv.ItemDrag += m_tv_ItemDrag;
			m_tv.ContextMenuRequested += m_tv_ContextMenuRequested;
			m_tv.MouseClickedTable += m_tv_MouseClickedTable;
			m_tv.MouseDoubleClickedTable += m_tv_MouseDoubleClickedTable;
			m_tv.KeyDown += m_tv_KeyDown;
			m_tv.SuspendBoundsUpdatesStateChanging += m_tv_suspendBoundsUpdatesStateChanging;
			m_tv.WorldAutoScrollPositionChanged += m_tv_WorldAutoScrollPositionChanged;

			m_tv.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
			m_tv.DefaultCellStyle.LineWrap = false;
		}
		#endregion

		#region Disposal
		/// <summary>
		/// Detaches every table handler, plus the selection handlers when the table is the
		/// row-selector type, before the base call disposes the child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_tv.RowExpandedChanging -= m_tv_RowExpandedChanging;
				m_tv.RowExpandedChanged -= m_tv_RowExpandedChanged;
				m_tv.AllExpandingCollapsing -= m_tv_AllExpandingCollapsing;
				m_tv.AllExpandedCollapsed -= m_tv_AllExpandedCollapsed;
				m_tv.MouseClickedTable -= m_tv_MouseClickedTable;
				m_tv.MouseDoubleClickedTable -= m_tv_MouseDoubleClickedTable;
				m_tv.RowCheckedChanging -= m_tv_RowCheckedChanging;
				m_tv.RowCheckedChanged -= m_tv_RowCheckedChanged;
				m_tv.ItemDrag -= m_tv_ItemDrag;
				m_tv.CellValidating -= m_tv_CellValidating;
				m_tv.CellEndEdit -= m_tv_CellEndEdit;
				m_tv.KeyDown -= m_tv_KeyDown;
				m_tv.SuspendBoundsUpdatesStateChanging -= m_tv_suspendBoundsUpdatesStateChanging;
				m_tv.ContextMenuRequested -= m_tv_ContextMenuRequested;
				m_tv.WorldAutoScrollPositionChanged -= m_tv_WorldAutoScrollPositionChanged;

				var tv = InternalTable as CyTableView<CyTableViewRowSelector>;
				if (tv != null)
				{
					tv.Selection.SelectionChanging -= Selection_SelectionChanging;
					tv.Selection.SelectionChanged -= Selection_SelectionChanged;
				}
			}
			

			base.Dispose(disposing);
		}
		#endregion

		#region API

		#region Methods

		/// <summary>
		/// Lazily yields one node per row returned by the table's GetAllRows, read from each row's
		/// first cell. The table is re-read each time the sequence is enumerated.
		/// </summary>
		public IEnumerable<CyTreeNode> GetAllNodesInTree()
		{
			foreach (var row in m_tv.GetAllRows())
			{
				yield return GetNodeFrom(row);
			}
		}

		public void SetNodesLabelEdit(bool labelEdit)
		{
            foreach (var node in GetAllNodesInTree())
            {
                node.LabelEdit = labelEdit;
            }
		}

		/// <summary>
		/// The copy, cut and paste members act on the table's editing control, i.e. on label text
		/// being edited, not on nodes themselves.
		/// </summary>
		public bool CanCopyNode
		{
			get
			{
				return m_tv.EditingControl.CanCopy;
			}
		}

		public void CopyNodeText()
		{
			m_tv.EditingControl.Copy();
		}

		public bool CanCutNode
		{
			get
			{
				return m_tv.EditingControl.CanCut;
			}
		}

		public void CutNodeText()
		{
			m_tv.EditingControl.Cut();
		}

		public bool CanPasteNode
		{
			get
			{
				return m_tv.EditingControl.CanPaste;
			}
		}

		public void PasteNodeText()
		{
			m_tv.EditingControl.Paste();
		}

		/// <summary>
		/// Makes the cell current first, because BeginEdit works on the table's current cell.
		/// </summary>
		internal void EditCell(CyTableViewCell cell)
		{
			m_tv.CurrentCell = cell;
			m_tv.BeginEdit(true);
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "cell")]
		internal void EndCellEdit(CyTableViewCell cell)
		{
			m_nodeInitiatedEnd = true;
			m_tv.EndEdit();
			m_nodeInitiatedEnd = false;
		}

		[SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "cell")]
		internal void CancelCellEdit(CyTableViewCell cell)
		{
			m_tv.CancelEdit();
		}

		/// <summary>
		/// Scrolls only when the cell is not already displayed, and then puts it at the top of the
		/// view.
		/// </summary>
		internal void EnsureVisible(CyTableViewCell cell)
		{
			if (!cell.Displayed)
			{
				m_tv.EnsureCellVisible(cell, CyScrollPosition.Top);
			}
		}

		/// <summary>
		/// Precondition: every row's first cell is a CyTreeNodeCell. Any other cell type makes the
		/// cast yield null and the Node access throw.
		/// </summary>
		internal static CyTreeNode GetNodeFrom(CyTableViewRow row)
		{
			CyTreeNodeCell cell = row.Cells[0] as CyTreeNodeCell;
			return cell.Node;
		}

		internal static CyTableViewRow GetRowFrom(CyTreeNode node)
		{
			return node.Row;
		}

		#endregion

		#region Properties


		/// <summary>
		/// Reads true only while column 0 is in AutoSizeAllCellsOrFill mode. Setting false switches
		/// the column to Fill.
		/// </summary>
		public bool ShowHorizontalScrollBar
		{
			get
			{
				return m_tv.Columns[0].SizeMode == CyTableViewSizeMode.AutoSizeAllCellsOrFill;
			}
			set
			{
				if (value)
				{
					m_tv.Columns[0].SizeMode = CyTableViewSizeMode.AutoSizeAllCellsOrFill;
				}
				else
				{
					m_tv.Columns[0].SizeMode = CyTableViewSizeMode.Fill;
				}
			}
		}

		/// <summary>
		/// Colors and font go to this control, the table and the table's default cell style, so
		/// cells without their own style follow the change.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				m_tv.BackColor = value;
				m_tv.DefaultCellStyle.BackColor = value;
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				m_tv.Font = value;
				m_tv.DefaultCellStyle.Font = value;
			}
		}

		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
				m_tv.ForeColor = value;
				m_tv.DefaultCellStyle.ForeColor = value;
			}
		}

		/// <summary>
		/// After storing the mode, each node refreshes its own check box display from it.
		/// </summary>
		public CheckBoxDisplay CheckBoxes
		{
			get
			{
				return m_checkBoxesDisplayed;
			}
			set
			{
				m_checkBoxesDisplayed = value;

				foreach (var node in GetAllNodesInTree())
				{
					node.UpdateCheckBoxDisplay();
				}
			}
		}

		/// <summary>
		/// Only stored here. The table is invalidated so that drawing which reads FullRowSelect
		/// repaints.
		/// </summary>
		public bool FullRowSelect
		{
			get
			{
				return m_fullRowSelect;
			}
			set
			{
				m_fullRowSelect = value;
				m_tv.Invalidate();
			}
		}

		public bool HideSelection
		{
			get
			{
				return m_tv.HideSelection;
			}
			set
			{
				m_tv.HideSelection = value;
			}
		}

		/// <summary>
		/// Also only stored; invalidation repaints any hot-tracking drawing.
		/// </summary>
		public bool HotTracking
		{
			get
			{
				return m_hotTracking;
			}
			set
			{
				m_hotTracking = value;
				m_tv.Invalidate();
			}
		}

		public Font HotTrackingFont
		{
			get;
			set;
		}

		public Color HotTrackingForeColor
		{
			get;
			set;
		}

		public int Indent
		{
			get
			{
				return m_tv.Indent;
			}
			set
			{
				m_tv.Indent = value;
			}
		}

		public int ItemHeight
		{
			get
			{
				return m_itemHeight;
			}
			// Rows are updated between BeginUpdate and EndUpdate, so bounds updates stay suspended
			// while every row height changes.
			set
			{
                m_itemHeight = value;
                BeginUpdate();
                foreach (var row in m_tv.GetAllRows())
				{
					row.Height = m_itemHeight;
				}
                EndUpdate();
			}
		}

		public Color LineColor
		{
			get
			{
				return m_tv.LineColor;
			}
			set
			{
				m_tv.LineColor = value;
			}
		}

		public bool Scrollable
		{
			get
			{
				return m_tv.ShowScrollbars;
			}
			set
			{
				m_tv.ShowScrollbars = value;
			}
		}

		public bool ShowLines
		{
			get
			{
				return m_tv.ShowLines;
			}
			set
			{
				m_tv.ShowLines = value;
			}
		}

		public bool ShowNodeToolTips
		{
			get
			{
				return m_tv.ShowCellToolTips;
			}
			set
			{
				m_tv.ShowCellToolTips = value;
			}
		}

		public bool ShowPlusMinus
		{
			get
			{
				return m_tv.ShowPlusMinus;
			}
			set
			{
				m_tv.ShowPlusMinus = value;
			}
		}

		/// <summary>
		/// A single flag drives both the root lines and the root plus/minus buttons of the table.
		/// </summary>
		public bool ShowRootLines
		{
			get
			{
				return m_tv.ShowRootLine;
			}
			set
			{
				m_tv.ShowRootLine = value;
				m_tv.ShowRootPlusMinus = value;
			}
		}

		/// <summary>
		/// The legacy ContextMenu is hidden: it always reads null and ignores assignments. Menus go
		/// through ContextMenuStrip, which belongs to the table that covers the whole client area.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ContextMenu ContextMenu
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public override ContextMenuStrip ContextMenuStrip
		{
			get
			{
				return m_tv.ContextMenuStrip;
			}
			set
			{
				m_tv.ContextMenuStrip = value;
			}
		}

		#endregion

		#endregion

		#region Methods
		/// <summary>
		/// Runs on the table's suspend-state notification. If the table still reports bounds
		/// updates suspended at this point, the change is treated as a resume and UpdatesResuming
		/// runs. Otherwise it is treated as a suspend.
		/// </summary>
		void m_tv_suspendBoundsUpdatesStateChanging(object sender, EventArgs e)
		{
			if (m_tv.BoundsUpdatesSuspended)
			{
				UpdatesResuming();
			}
			else
			{
				UpdatesSuspending();
			}
		}

		/// <summary>
		/// Empty hook that a derived type can override to react when updates are suspended.
		/// </summary>
		protected virtual void UpdatesSuspending()
		{
        }

		/// <summary>
		/// Updating and IsUpdating both report the table's suspension state, not
		/// m_numBeginUpdatesCalled.
		/// </summary>
		public bool Updating
		{
			get
			{
				return m_tv.BoundsUpdatesSuspended;
			}
		}

        /// <summary>
        /// Nested calls share one suspension. For example, Begin, Begin, End, End suspends on the
        /// first call and resumes on the last. Each BeginUpdate needs one EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            if (m_numBeginUpdatesCalled == 0)
            {
                m_tv.SuspendBoundsUpdates();
            }
            m_numBeginUpdatesCalled++;
        }

        protected bool IsUpdating
        {
            get
            {
                return m_tv.BoundsUpdatesSuspended;
            }
        }

        public void EndUpdate()
        {
            m_numBeginUpdatesCalled--;
            if (m_numBeginUpdatesCalled == 0)
            {
                m_tv.ResumeBoundsUpdates();
            }
        }

		/// <summary>
		/// Performs any sort deferred by Sort. An override that skips this base call leaves
		/// m_sortNeeded set.
		/// </summary>
		protected virtual void UpdatesResuming()
		{
			if (m_sortNeeded)
			{
				ForceSort();
			}
        }

		public void CollapseAll()
		{
			m_tv.CollapseAll();
		}

		public void ExpandAll()
		{
			m_tv.ExpandAll();
		}

		/// <summary>
		/// Translates a table hit into a tree location. Cell body and contents count as Label, the
		/// row image as Image, the expander as PlusMinus and the row check box as CheckBox.
		/// Headers, borders, error icons and any other type give None. The node comes from the hit
		/// cell, so a hit without a cell gives a null node.
		/// </summary>
		public CyTreeViewHitTestInfo HitTest(int clientX, int clientY)
		{
			CyTableViewBase.CyHitTestInfo hitTestInfo = m_tv.HitTest(new Point(clientX, clientY), CyTableViewBase.CyHitTestSource.Other);
			CyTreeNode node = null;
			if (hitTestInfo.Cell != null)
			{
				node = ((CyTreeNodeCell)hitTestInfo.Cell).Node;
			}
			CyTreeViewHitTestLocations loc;
			switch (hitTestInfo.Type)
			{
				case CyTableViewBase.CyHitTestType.None:
					loc = CyTreeViewHitTestLocations.None;
					break;
				case CyTableViewBase.CyHitTestType.Cell:
				case CyTableViewBase.CyHitTestType.CellContents:
					loc = CyTreeViewHitTestLocations.Label;
					break;
				case CyTableViewBase.CyHitTestType.RowImage:
					loc = CyTreeViewHitTestLocations.Image;
					break;
				case CyTableViewBase.CyHitTestType.PlusMinusSign:
					loc = CyTreeViewHitTestLocations.PlusMinus;
					break;
				case CyTableViewBase.CyHitTestType.RowCheckBox:
					loc = CyTreeViewHitTestLocations.CheckBox;
					break;
				case CyTableViewBase.CyHitTestType.CellErrorIcon:
				case CyTableViewBase.CyHitTestType.ColumnHeader:
				case CyTableViewBase.CyHitTestType.RowHeader:
				case CyTableViewBase.CyHitTestType.TopLeftHeader:
				case CyTableViewBase.CyHitTestType.ColumnHeaderRightBorder:
				case CyTableViewBase.CyHitTestType.ColumnHeaderBottomBorder:
				case CyTableViewBase.CyHitTestType.RowHeaderBottomBorder:
				case CyTableViewBase.CyHitTestType.RowHeaderRightBorder:
				default:
					loc = CyTreeViewHitTestLocations.None;
					break;
			}
			CyTreeViewHitTestInfo ret = new CyTreeViewHitTestInfo(node, loc);
			return ret;
		}

		public CyTreeNode GetNodeAt(Point clientPt)
		{
			return GetNodeAt(clientPt.X, clientPt.Y);
		}

		/// <summary>
		/// Returns null wherever HitTest finds no cell.
		/// </summary>
		public CyTreeNode GetNodeAt(int clientX, int clientY)
		{
			var hitInfo = HitTest(clientX, clientY);
			return hitInfo.Node;
		}

		/// <summary>
		/// Without subtrees, the result is just Nodes.Count. With them, each top-level node's own
		/// count is added. For example, 2 roots whose GetNodeCount returns 3 and 1 give 2 + 3 + 1 =
		/// 6.
		/// </summary>
		public int GetNodeCount(bool includeSubTrees)
		{
			int nodeCount = Nodes.Count;
			if (includeSubTrees)
			{
				foreach (CyTreeNode node in Nodes)
				{
					nodeCount += node.GetNodeCount(includeSubTrees);
				}
			}
			return nodeCount;
		}

		public CyTreeNode TopNode
		{
			get
			{
				// Walks displayed, visible rows, skipping rows under a collapsed parent and frozen
				// rows. It returns the first row whose top lies at or below the table's top edge,
				// or null if there is none.
				foreach (var row in m_tv.GetAllRows(CyTableViewStates.Displayed | CyTableViewStates.Visible, CyTableViewStates.AncestorCollapsed | CyTableViewStates.Frozen))
				{
					Rectangle bounds = row.ClientBounds();
					if (bounds.Top >= m_tv.Bounds.Top)
					{
						return GetNodeFrom(row);
					}
				}
				return null;
			}
			// Does nothing when scrolling is turned off or the value is null. Otherwise the node's
			// row is scrolled to the top-left.
			set
			{
				if (Scrollable && value != null)
				{
					m_tv.ScrollToTopLeft(value.Row);
				}
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Backing delegates for the public events below. Each public accessor changes them under
		/// m_lock, and the On methods raise them.
		/// </summary>
		private event EventHandler<CyTreeViewEventArgs> m_afterCheck;
		private event EventHandler<CyTreeViewEventArgs> m_afterCollapse;
		private event EventHandler<CyTreeViewEventArgs> m_afterExpand;
		private event EventHandler m_beforeExpandCollapse;
		private event EventHandler m_afterExpandCollapse;
		private event EventHandler<CyNodeLabelEditEventArgs> m_afterLabelEdit;
		private event EventHandler m_afterLabelEditCompelte;
		private event EventHandler<CyTreeViewEventArgs> m_afterSelect;
		private event EventHandler<CyTreeViewCancelEventArgs> m_beforeCheck;
		private event EventHandler<CyTreeViewCancelEventArgs> m_beforeCollapse;
		private event EventHandler<CyTreeViewCancelEventArgs> m_beforeExpand;
		private event EventHandler<CyNodeLabelEditEventArgs> m_beforeLabelEdit;
		private event EventHandler<CyTreeViewCancelEventArgs> m_beforeSelect;
		private event EventHandler<CyTreeNodeMouseClickEventArgs> m_nodeMouseClick;
		private event EventHandler<CyTreeNodeMouseClickEventArgs> m_nodeMouseDoubleClick;
		private event EventHandler<CyTreeNodeMouseHoverEventArgs> m_nodeMouseHover;
		private event EventHandler m_autoScrollPositionChanged;

		#endregion

		#region CyEventHandlers

		/// <summary>
		/// Raised when the table reports WorldAutoScrollPositionChanged.
		/// </summary>
		public event EventHandler AutoScrollPositionChanged
		{
			add
			{
				lock (m_lock)
				{
					m_autoScrollPositionChanged += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_autoScrollPositionChanged -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewEventArgs> AfterCheck
		{
			add
			{
				lock (m_lock)
				{
					m_afterCheck += value;
                }
			}
			remove
			{
				lock (m_lock)
				{
					m_afterCheck -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewEventArgs> AfterCollapse
		{
			add
			{
				lock (m_lock)
				{
					m_afterCollapse += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_afterCollapse -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewEventArgs> AfterExpand
		{
			add
			{
				lock (m_lock)
				{
					m_afterExpand += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_afterExpand -= value;
				}
			}
		}

		/// <summary>
		/// Raised from the table's AllExpandingCollapsing, and AfterAllExpandCollapse from
		/// AllExpandedCollapsed. Unlike BeforeExpand, these carry no node and cannot be cancelled.
		/// </summary>
		public event EventHandler BeforeAllExpandCollapse
		{
			add
			{
				lock (m_lock)
				{
					m_beforeExpandCollapse  += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_beforeExpandCollapse -= value;
				}
			}
		}

		public event EventHandler AfterAllExpandCollapse
		{
			add
			{
				lock (m_lock)
				{
					m_afterExpandCollapse += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_afterExpandCollapse -= value;
				}
			}
		}

		/// <summary>
		/// Raised by CellValidating with the edited text, and by CellEndEdit with a null label when
		/// the edit ended without a Commit.
		/// </summary>
		public event EventHandler<CyNodeLabelEditEventArgs> AfterLabelEdit
		{
			add
			{
				lock (m_lock)
				{
					m_afterLabelEdit += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_afterLabelEdit -= value;
				}
			}
		}

		/// <summary>
		/// Raised at the end of each CellEndEdit, and by CellValidating when a label edit result is
		/// Cancel.
		/// </summary>
		public event EventHandler AfterLabelEditComplete
		{
			add
			{
				lock (m_lock)
				{
					m_afterLabelEditCompelte += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_afterLabelEditCompelte -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewEventArgs> AfterSelect
		{
			add
			{
				lock (m_lock)
				{
					m_afterSelect += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_afterSelect -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewCancelEventArgs> BeforeCheck
		{
            add
            {
                lock (m_lock)
                {
                    m_beforeCheck += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_beforeCheck -= value;
                }
            }
		}

		public event EventHandler<CyTreeViewCancelEventArgs> BeforeCollapse
		{
			add
			{
				lock (m_lock)
				{
					m_beforeCollapse += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_beforeCollapse -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewCancelEventArgs> BeforeExpand
		{
			add
			{
				lock (m_lock)
				{
					m_beforeExpand += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_beforeExpand -= value;
				}
			}
		}

		public event EventHandler<CyNodeLabelEditEventArgs> BeforeLabelEdit
		{
			add
			{
				lock (m_lock)
				{
					m_beforeLabelEdit += value;
                }
			}
			remove
			{
				lock (m_lock)
				{
					m_beforeLabelEdit -= value;
				}
			}
		}

		public event EventHandler<CyTreeViewCancelEventArgs> BeforeSelect
		{
			add
			{
				lock (m_lock)
				{
					m_beforeSelect += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_beforeSelect -= value;
				}
			}
		}

		public event EventHandler<CyTreeNodeMouseClickEventArgs> NodeMouseClick
		{
			add
			{
				lock (m_lock)
				{
					m_nodeMouseClick += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_nodeMouseClick -= value;
				}
			}
		}
		public event EventHandler<CyTreeNodeMouseClickEventArgs> NodeMouseDoubleClick
		{
			add
			{
				lock (m_lock)
				{
					m_nodeMouseDoubleClick += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_nodeMouseDoubleClick -= value;
				}
			}
		}

        public event EventHandler<CyTreeNodeMouseHoverEventArgs> NodeMouseHover
        {
            add
            {
                lock (m_lock)
                {
                    m_nodeMouseHover += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_nodeMouseHover -= value;
                }
            }
        }

        #endregion

        #region Raising CyEvents

        /// <summary>
        /// Each On method is virtual, so a derived tree can act before or instead of the
        /// subscribers. The internal Raise methods let node code raise the same events from outside
        /// this class.
        /// </summary>
        protected virtual void OnAutoScrollPositionChanged(EventArgs e)
        {
            CyBasic.RaiseEvent(m_autoScrollPositionChanged, this, e);
        }

        internal void RaiseAfterCheck(CyTreeViewEventArgs e)
        {
            OnAfterCheck(e);
        }

        protected virtual void OnAfterCheck(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterCheck, this, e);
        }

        protected virtual void OnAfterCollapse(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterCollapse, this, e);
        }

        protected virtual void OnAfterExpand(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterExpand, this, e);
        }

        protected virtual void OnBeforeExpandCollapse(EventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeExpandCollapse, this, e);
        }

        protected virtual void OnAfterExpandCollapse(EventArgs e)
        {
            CyBasic.RaiseEvent(m_afterExpandCollapse, this, e);
        }

        internal void RaiseAfterLabelEdit(CyNodeLabelEditEventArgs e)
        {
            OnAfterLabelEdit(e);
        }

        protected virtual void OnAfterLabelEdit(CyNodeLabelEditEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterLabelEdit, this, e);
        }

        protected virtual void OnAfterLabelEditComplete(EventArgs e)
        {
            CyBasic.RaiseEvent(m_afterLabelEditCompelte, this, e);
        }

        protected virtual void OnAfterSelect(CyTreeViewEventArgs e)
        {
            CyBasic.RaiseEvent(m_afterSelect, this, e);
        }

        internal void RaiseBeforeCheck(CyTreeViewCancelEventArgs e)
        {
            OnBeforeCheck(e);
        }

        protected virtual void OnBeforeCheck(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeCheck, this, e);
        }

        protected virtual void OnBeforeCollapse(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeCollapse, this, e);
        }

        protected virtual void OnBeforeExpand(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeExpand, this, e);
        }

        internal void RaiseBeforeLabelEdit(CyNodeLabelEditEventArgs e)
        {
            OnBeforeLabelEdit(e);
        }

        protected virtual void OnBeforeLabelEdit(CyNodeLabelEditEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeLabelEdit, this, e);
        }

        protected virtual void OnBeforeSelect(CyTreeViewCancelEventArgs e)
        {
            CyBasic.RaiseEvent(m_beforeSelect, this, e);
        }

        protected virtual void OnNodeMouseClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyBasic.RaiseEvent(m_nodeMouseClick, this, e);
        }

        protected virtual void OnNodeMouseDoubleClick(CyTreeNodeMouseClickEventArgs e)
        {
            CyBasic.RaiseEvent(m_nodeMouseDoubleClick, this, e);
        }

        internal void RaiseNodeMouseHover(CyTreeNodeMouseHoverEventArgs e)
        {
            OnNodeMouseHover(e);
        }

        protected virtual void OnNodeMouseHover(CyTreeNodeMouseHoverEventArgs e)
        {
            CyBasic.RaiseEvent(m_nodeMouseHover, this, e);
        }
        #endregion

        #region Event Handlers
        protected virtual void OnItemDrag(CyTreeViewItemDragEventArgs e)
		{
			CyBasic.RaiseEvent(m_itemDrag, this, e);
		}

		protected virtual void OnContextMenuRequested(CyTreeNodeMouseClickEventArgs e)
		{
			CyBasic.RaiseEvent(m_contextMenuRequested, this, e);
        }

        private void m_tv_WorldAutoScrollPositionChanged(object sender, EventArgs e)
        {
            OnAutoScrollPositionChanged(e);
        }

		/// <summary>
		/// Drags that start on a cell other than a node cell raise nothing.
		/// </summary>
		private void m_tv_ItemDrag(object sender, CyTableViewItemDragEventArgs e)
		{
			var cell = e.Info.Cell as CyTreeNodeCell;
			if (cell != null)
			{
				OnItemDrag(new CyTreeViewItemDragEventArgs(e.Button, cell.Node));
			}
		}

		/// <summary>
		/// Requests outside any row raise nothing, so ContextMenuRequested always carries a node.
		/// </summary>
		private void m_tv_ContextMenuRequested(object sender, CyTableViewMouseEventArgs e)
		{
			var row = e.Info.Row;
			if (row != null)
			{
				var node = GetNodeFrom(row);
				OnContextMenuRequested(new CyTreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y, e.Delta));
			}
		}

		/// <summary>
		/// m_nodeInitiatedEnd is true only inside EndCellEdit. m_editWasValidated is set by a
		/// Commit in CellValidating and cleared by the next CellEndEdit.
		/// </summary>
		bool m_nodeInitiatedEnd = false;
		bool m_editWasValidated = false;
		/// <summary>
		/// Raises AfterLabelEdit with a null label only when the ending edit was neither committed
		/// in CellValidating nor ended through EndCellEdit. In every case it clears the validation
		/// flag and raises AfterLabelEditComplete.
		/// </summary>
		private void m_tv_CellEndEdit(object sender, CyTableViewCellEventArgs e)
		{
			if (!m_editWasValidated)
			{
				if (!m_nodeInitiatedEnd)
				{
					CyTreeNodeCell cell = e.Cell as CyTreeNodeCell;
					// ask form whether the blank is allowed
					CyNodeLabelEditEventArgs eventArgs = new CyNodeLabelEditEventArgs(cell.Node, null);
					RaiseAfterLabelEdit(eventArgs);
				}
			}
			m_editWasValidated = false;
			OnAfterLabelEditComplete(EventArgs.Empty);
		}

		/// <summary>
		/// While this handler runs, CellEndEdit is unsubscribed, so an edit end triggered inside it
		/// (such as CancelEdit below) skips that handler. It is subscribed again before returning.
		/// Edits ended through EndCellEdit are not checked here at all.
		/// </summary>
		private void m_tv_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
		{
			if (!m_nodeInitiatedEnd)
			{
				m_tv.CellEndEdit -= m_tv_CellEndEdit;
				CyTreeNodeCell cell = e.Info.Cell as CyTreeNodeCell;
				// ask form whether the name is valid
				CyNodeLabelEditEventArgs eventArgs = new CyNodeLabelEditEventArgs(cell.Node, cell.Node._getEditedValue());
				RaiseAfterLabelEdit(eventArgs);
				// Commit sets m_editWasValidated, so the CellEndEdit that follows skips the second
				// AfterLabelEdit. Cancel ends the edit here while the handler is detached, so it
				// raises AfterLabelEditComplete itself. CancelAndResumeEditing cancels validation,
				// so editing goes on.
				switch (eventArgs.LabelEditResult)
				{
					case CyNodeLabelEditResult.Cancel:
						e.Cancel = true;
						m_tv.CancelEdit();
						OnAfterLabelEditComplete(EventArgs.Empty);
						break;
					case CyNodeLabelEditResult.CancelAndResumeEditing:

						// Puts the cell's current Text back into the editor and selects it all, so
						// the user can retype while editing continues.
						ICyTableViewEditingCell ed = cell;
						ed.CellEditValue = cell.Text;
						m_tv.EditingControl.SelectAll();

						e.Cancel = true;
						break;
					case CyNodeLabelEditResult.Commit:
						m_editWasValidated = true;
						break;
				}
				m_tv.CellEndEdit += m_tv_CellEndEdit;
			}
		}

		/// <summary>
		/// By the time this runs, row.Expanded holds the new state, so true means the row was just
		/// expanded.
		/// </summary>
		private void m_tv_RowExpandedChanged(object sender, CyTableViewRowEventArgs e)
		{
			var row = e.Row;
			var node = GetNodeFrom(row);
			if (row.Expanded)
			{
				OnAfterExpand(new CyTreeViewEventArgs(node, CyTreeViewAction.Expand));
			}
			else
			{
				OnAfterCollapse(new CyTreeViewEventArgs(node, CyTreeViewAction.Collapse));
			}
		}

		/// <summary>
		/// Here row.Expanded still holds the old state, so true means the row is about to collapse.
		/// The table's Cancel value is passed in and whatever the handlers leave is copied back.
		/// </summary>
		private void m_tv_RowExpandedChanging(object sender, CyTableViewCancelableRowEventArgs e)
		{
			var row = e.Row;
			var node = GetNodeFrom(row);
			CyTreeViewCancelEventArgs args;
			if (row.Expanded)
			{
				args = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Collapse);
				OnBeforeCollapse(args);
			}
			else
			{
				args = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Expand);
				OnBeforeExpand(args);
			}
			e.Cancel = args.Cancel;
		}

		private void m_tv_AllExpandingCollapsing(object sender, EventArgs e)
		{
			OnBeforeExpandCollapse(e);
		}

		private void m_tv_AllExpandedCollapsed(object sender, EventArgs e)
		{
			OnAfterExpandCollapse(e);
		}

		/// <summary>
		/// A null selected row becomes a null node. The action is always Unknown because the table
		/// does not report how the selection changed.
		/// </summary>
		private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
		{
			CyTableViewRow row = e.CurrentSelectedItem;
			CyTreeNode newNode = row == null ? null : GetNodeFrom(row);
			CyTreeViewEventArgs ee = new CyTreeViewEventArgs(newNode, CyTreeViewAction.Unknown);
			OnAfterSelect(ee);
		}

		/// <summary>
		/// Same cancel round trip as the expand case: handlers of BeforeSelect can veto the table's
		/// selection change.
		/// </summary>
		private void Selection_SelectionChanging(object sender, CyTableViewSelectionCancelEventArgs<CyTableViewRow> e)
		{
			CyTableViewRow row = e.SelectedItem;
			CyTreeNode node = row == null ? null : GetNodeFrom(row);
			CyTreeViewCancelEventArgs ee = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Unknown);
			OnBeforeSelect(ee);
			e.Cancel = ee.Cancel;
		}

		private void m_tv_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
		{
			CyTableViewRow row = e.Info.Row;
			if (row != null)
			{
				CyTreeNode node = GetNodeFrom(row);
				CyTreeNodeMouseClickEventArgs args = new CyTreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y, e.Delta);
				OnNodeMouseDoubleClick(args);
			}
		}

		/// <summary>
		/// A click outside any row is reported as a click on the selected node, if there is one.
		/// Otherwise no event is raised.
		/// </summary>
		private void m_tv_MouseClickedTable(object sender, CyTableViewMouseEventArgs e)
		{
			CyTableViewRow row = e.Info.Row;
			if (row != null)
			{
				CyTreeNode node = GetNodeFrom(row);
				CyTreeNodeMouseClickEventArgs args = new CyTreeNodeMouseClickEventArgs(node, e.Button, e.Clicks, e.X, e.Y, e.Delta);
				OnNodeMouseClick(args);
			}
			else if (SelectedNode != null)
			{
				CyTreeNodeMouseClickEventArgs args = new CyTreeNodeMouseClickEventArgs(SelectedNode, e.Button, e.Clicks, e.X, e.Y, e.Delta);
				OnNodeMouseClick(args);
			}

		}

		/// <summary>
		/// Surfaces the inner table's key presses as this control's KeyDown, since the table has
		/// the focus.
		/// </summary>
		private void m_tv_KeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
		}

		/// <summary>
		/// Check changes carry the Unknown action. BeforeCheck can cancel them through the same
		/// round trip as selection.
		/// </summary>
		private void m_tv_RowCheckedChanged(object sender, CyTableViewRowEventArgs e)
		{
			CyTableViewRow row = e.Row;
			CyTreeNode node = row == null ? null : GetNodeFrom(row);
			CyTreeViewEventArgs ee = new CyTreeViewEventArgs(node, CyTreeViewAction.Unknown);
			OnAfterCheck(ee);
		}

		private void m_tv_RowCheckedChanging(object sender, CyTableViewCancelableRowEventArgs e)
		{
			CyTableViewRow row = e.Row;
			CyTreeNode node = row == null ? null : GetNodeFrom(row);
			CyTreeViewCancelEventArgs ee = new CyTreeViewCancelEventArgs(node, e.Cancel, CyTreeViewAction.Unknown);
			OnBeforeCheck(ee);
			e.Cancel = ee.Cancel;
		}

		#endregion

		#region Image Stuff

		public CyTableViewBase.CyImageList ImageList
		{
			get
			{
				return m_tv.Images;
			}
			set
			{
				m_tv.Images = value;
			}
		}

		public int ImageIndex
		{
			get
			{
				return m_imageIndex;
			}
			// After the change, rows whose ImageIndex is not in ImageList take DefaultImageIndex.
			// For example, with 3 images a row at index 5 is reset, while a row at index 1 keeps
			// its own image.
			set
			{
				m_imageIndex = value;
				m_imageKey = string.Empty;

				int defaultIndex = DefaultImageIndex;

                foreach (var node in GetAllNodesInTree())
				{
					if (!ImageList.ContainsIndex(node.Row.ImageIndex))
						node.Row.ImageIndex = defaultIndex;
				}
			}
		}

		public string ImageKey
		{
			get
			{
				return m_imageKey;
			}
			set
			{
				m_imageKey = value;
				m_imageIndex = -1;

				int defaultIndex = DefaultImageIndex;

                foreach (var node in GetAllNodesInTree())
				{
					if (!ImageList.ContainsIndex(node.Row.ImageIndex))
						node.Row.ImageIndex = defaultIndex;
				}
			}
		}

		/// <summary>
		/// ImageKey wins when ImageList contains it, and its index is used. Otherwise ImageIndex is
		/// returned unchanged.
		/// </summary>
		internal int DefaultImageIndex
		{
			get
			{
				if (ImageList.ContainsKey(this.ImageKey))
				{
					return ImageList.IndexOfKey(this.ImageKey);
				}
				else
				{
					return this.ImageIndex;
				}
			}
		}
		#endregion

		#region Sorted Stuff

		#region Comparer
		/// <summary>
		/// Adapts a node comparer to the table's cell comparison. Both cells are assumed to be
		/// CyTreeNodeCell instances.
		/// </summary>
		class CyTreeNodeCellComparer : IComparer<CyTableViewCell>
		{
			public CyTreeNodeCellComparer(CyTableViewBase table)
			{
				Table = table;
			}
			CyTableViewBase Table { get; set; }
			public IComparer<CyTreeNode> NodeComparer { get; set; }
			public int Compare(CyTableViewCell x, CyTableViewCell y)
			{
				var cellX = x as CyTreeNodeCell;
				var cellY = y as CyTreeNodeCell;

				if (NodeComparer == null)
				{
					return Table.DefaultComparer.Invoke(cellX, cellY);
				}

				return NodeComparer.Compare(cellX.Node, cellY.Node);
			}
		}
		#endregion

		/// <summary>
		/// Sorts at once when updates are not suspended. Otherwise it only marks the sort as
		/// needed, and the resume handler runs it, so several Sort calls inside one update cost one
		/// sort.
		/// </summary>
		public void Sort()
		{
			if (!Updating)
			{
				ForceSort();
			}
			else
			{
				m_sortNeeded = true;
			}
		}

		/// <summary>
		/// Clears the flag before sorting and always sorts column 0 ascending. Descending order is
		/// possible only through a reversed CyTreeViewNodeSorter.
		/// </summary>
		private void ForceSort()
		{
			m_sortNeeded = false;
			m_tv.Sort(m_tv.Columns[0], CyTableViewSortDirection.Ascending);
        }

        /// <summary>
        /// Plain stored flag; this class only sets it to false in the constructor.
        /// </summary>
        public bool Sorted
        {
            get;
            set;
        }
        public IComparer<CyTreeNode> CyTreeViewNodeSorter
        {
            get
            {
                return m_cellComparer.NodeComparer;
            }
            set
            {
                m_cellComparer.NodeComparer = value;
            }
        }

		#endregion

		#region Find / Getter / Setter

		public delegate bool CyFindDelegate(CyTreeNode node);

		public ICyEnumerable<CyTreeNode> Find(CyFindDelegate findCriteria)
		{
			return Find((Func<CyTreeNode, bool>)(n => findCriteria(n)));
		}

		/// <summary>
		/// Eagerly collects matches in GetAllNodesInTree order into a new vector, so later tree
		/// changes do not affect the result.
		/// </summary>
		public ICyEnumerable<CyTreeNode> Find(Func<CyTreeNode, bool> findCriteria)
		{
			CyVector<CyTreeNode> retVal = new CyVector<CyTreeNode>();

            foreach (var node in GetAllNodesInTree())
			{
				if (findCriteria(node))
				{
					retVal.Add(node);
				}
			}
			return retVal;
		}

		public ICyEnumerable<CyTreeNode> Find(string text)
		{
            // Matches are exact and case-sensitive (ordinal string equality). A null text matches
            // only nodes whose Text is null.
            Func<CyTreeNode, bool> findCriteria = node => node.Text == null ? text == null : node.Text.Equals(text);
            return Find(findCriteria);
		}

		public CyTreeNodeCollection Nodes { get; private set; }

		public string PathSeperator { get; set; }

		public CyTreeNode SelectedNode
		{
			get
			{
				return SelectedNodeGetter();
			}
			// Works only with the row-selector table. A null value or a row without cells clears
			// the current cell, or clears the selection when no cell is current. Otherwise the
			// row's first cell becomes current; if it already is, the row is selected directly so
			// the row still ends up selected.
			set
			{
				var tv = m_tv as CyTableView<CyTableViewRowSelector>;
				if (tv != null)
				{
					CyTableViewRow currentNodeRow = null;
					if (value != null)
					{
						currentNodeRow = GetRowFrom(value);
					}
					if (currentNodeRow == null || currentNodeRow.Cells.Count == 0)
					{
						if (tv.CurrentCell != null)
						{
							tv.CurrentCell = null;
						}
						else
						{
							tv.Selection.SelectedItem = currentNodeRow;
                        }
					}
					else
					{
						if (tv.CurrentCell != currentNodeRow.Cells[0])
						{
							tv.CurrentCell = currentNodeRow.Cells[0];
						}
						else
						{
							tv.Selection.SelectedItem = currentNodeRow;
                        }
					}
				}
			}
		}

        [Browsable(false)]
        public int VisibleCount
        {
            get
            {
                // Integer division counts only whole rows. For example, a 200-pixel client height
                // with 18-pixel items gives 11.
                int visibleItems = m_tv.ScrollControlClientRectangle.Height / ItemHeight;
                return (visibleItems);

            }
        }

		public delegate string MakeUniqueIdDelegate(CyTreeNode node);
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MakeUniqueIdDelegate MakeId
		{
			get;
			set;
		}
		#endregion

		#region Save-Restore State

		/// <summary>
		/// Both calls delegate to CyTreeViewState, which reads from and writes back to this tree.
		/// </summary>
		public CyTreeViewState SaveState()
		{
			return CyTreeViewState.Save(this);
		}

		public void RestoreState(CyTreeViewState state)
		{
			state.Restore(this);
		}
		#endregion

		/// <summary>
		/// Unlike the TopNode setter, this scrolls even when Scrollable is false and does not check
		/// for null.
		/// </summary>
		internal void ScrollToTopLeft(CyTreeNode node)
		{
			var row = GetRowFrom(node);
			m_tv.ScrollToTopLeft(row);
		}

		/// <summary>
		/// SHOW_NONE is the initial value of CheckBoxes.
		/// </summary>
		public enum CheckBoxDisplay
		{
			SHOW_ALL = 0,
			SHOW_NONE = 1,
			NODE_SETTABLE = 2,
			// Other name in use.
			None = SHOW_NONE,
		}

	}
}
