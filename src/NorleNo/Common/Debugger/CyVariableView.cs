/*
 * Shows debugger variables as a tree table with name, value, address, type and radix columns and
 * keeps it in step with a backend wrapper. Subclasses choose the root rows in UpdateDisplay. Each
 * row is filled asynchronously by GetVariableData, whose reply, VarDataReply, writes the cells,
 * reconciles the child rows and pages long child lists behind '...' expander rows tracked in
 * m_expanders. Backend and settings events re-post themselves onto the thread manager's thread
 * before they touch the table. Value edits go back through AssignVariable under the expression
 * BuildFullName derives from the row path, while radix changes only reformat text locally.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Assemblies;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Cache;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Derived classes supply the settings, the menu layout and UpdateDisplay. The constructor here
    /// already calls WindowDisplaySettings, LayoutMenuStrip and UpdateDisplay, so these overrides
    /// run before the derived constructor body and must work with only the base state set up.
    /// </summary>
    public abstract class CyVariableView : CyUserControl
    {
        /// <summary>
        /// These indices must match both the order of the CreateColumn calls in CreateTreeView and
        /// the order in which CreateRow adds cells; every cell lookup in this class goes through
        /// them.
        /// </summary>
        protected const int NODE_COLUMNS = 5;
        protected const int NODE_NAME_COL = 0;
        protected const int NODE_VALUE_COL = 1;
        protected const int NODE_ADDR_COL = 2;
        protected const int NODE_TYPE_COL = 3;
        protected const int NODE_RADIX_COL = 4;

        /// <summary>
        /// Image indices assigned to CyTableViewRow.ImageIndex: VarDataReply picks the variable or
        /// frozen image from the variable's Editable flag, and expander rows use the blank one.
        /// </summary>
        protected static readonly int IMAGE_VARIABLE = GarneZaImage.Variable.Index;
        protected static readonly int IMAGE_FROZEN = GarneZaImage.VariableLocked.Index;
        protected static readonly int IMAGE_STATIC = GarneZaImage.VariableChild.Index;
        protected static readonly int IMAGE_ERROR = GarneZaImage.VariableError.Index;
        protected static readonly int IMAGE_NONE = GarneZaImage.VariableBlank.Index;

	    /// <summary>
	    /// The first radix choice, meaning "follow the global default". GetEditValue resolves it
	    /// through SelectedRadix instead of parsing it as an enum name.
	    /// </summary>
	    protected static readonly string GENERIC_RADIX = zalrovioviewmsg.variable_radix_default;

        /// <summary>
        /// Any row whose name cell holds exactly this text is treated as an expander by
        /// IsExpanderNode, and is skipped by RefreshRow.
        /// </summary>
        private const string EXPANDER_NAME = "...";

        /// <summary>
        /// Set in the constructor to a default ComboBox height, so every row is tall enough for the
        /// radix combo cell.
        /// </summary>
        protected readonly int MIN_ROW_HEIGHT;

        /// <summary>
        /// Source of variable data, run status and change events. It is assigned only after
        /// CreateTreeView has run and is cleared in Dispose.
        /// </summary>
        protected CyBackendWrapper m_backendWrapper;

        /// <summary>
        /// Passed on together with the error text when an assignment callback reports a failure.
        /// </summary>
        protected CyStsMsgMgr m_msgMgr;

        protected CyTableView<CyTableViewMultiRowSelector> m_tree;

        /// <summary>
        /// Created in InitializeComponent before the tree is added to Controls.
        /// </summary>
        protected Label m_message;

        /// <summary>
        /// Nesting depth for SuspendUpdate and AllowResumeUpdate; the tree is suspended while this
        /// is above zero.
        /// </summary>
        private int m_suspendCount;

        // Maps 'number of singular expander nodes handled'
        // where an expander is a node with '...' as the expression
        private CyDictionary<CyTableViewRow, int> m_expanders;

        /// <summary>
        /// Designer container, disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        
        #region Context Menu Control Variables

        /// <summary>
        /// Menu items are built in CreateMenuItems, enabled by UpdateMenuItemEnablement, and
        /// detached, disposed and nulled in Dispose.
        /// </summary>
        protected ToolStripMenuItem m_copy;

        protected ToolStripMenuItem m_select_all;

        protected ToolStripMenuItem m_radix_display;

        protected ToolStripMenuItem m_add_watchpoint_display;

        protected ToolStripMenuItem m_readwpoint_display;

        protected ToolStripMenuItem m_writewpoint_display;

        protected ToolStripMenuItem m_accesswpoint_display;

        protected ToolStripMenuItem m_edit_value;
        
        protected ToolStripMenuItem m_collapse_parent;

        protected ToolStripMenuItem m_expand_children;

        #endregion

        #region Abstract/Virtual Methods

        /// <summary>
        /// Colors, fonts and column widths for this window. It is read by CreateRow and by the
        /// constructor, so it must be available before the derived constructor body runs.
        /// </summary>
        protected abstract CyVariableWindowSettings WindowDisplaySettings { get; }

        /// <summary>
        /// Called from the constructor, on stack changes, and when the target halts, is forced to
        /// stop or runs.
        /// </summary>
        protected abstract void UpdateDisplay();

        /// <summary>
        /// Called after CreateMenuItems, so the menu items already exist. The returned strip gets
        /// an Opening handler attached right away, so it must not be null.
        /// </summary>
        protected abstract ContextMenuStrip LayoutMenuStrip();

        /// <summary>
        /// Resets the status label to the localized "unavailable while running" text.
        /// </summary>
        protected virtual void ExternalizeStrings()
        {
            m_message.Text = zalrovioviewmsg.generic_unavailable_running;
        }

        /// <summary>Create and populate the TreeView.</summary>
        protected virtual void CreateTreeView()
        {
            m_tree = new CyTableView<CyTableViewMultiRowSelector>();

            m_tree.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            m_tree.Location = new System.Drawing.Point(0, 0);
            m_tree.Margin = new Padding(5);
            m_tree.Name = "m_tree";
            m_tree.ShowLines = true;
            m_tree.Dock = DockStyle.Fill;
            m_tree.TabIndex = 3;
            m_tree.CurrentCellRequired = false;
            m_tree.ColumnHeadersVisible = true;
            m_tree.RowHeadersVisible = false;
            m_tree.RowSizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            m_tree.BackColor = System.Drawing.Color.White;
            m_tree.ShowRootLine = false;
            m_tree.BackColor = System.Drawing.SystemColors.Window;
            m_tree.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            m_tree.LineStyle = DashStyle.Solid;

            Controls.Add(m_tree);

            m_tree.CellEditMode = (CyTableViewEditModes.OnEnter | CyTableViewEditModes.OnKeyStroke |
                CyTableViewEditModes.OnDoubleClick);

            // Bounds updates are held off while the five columns are added, so the layout is
            // computed once instead of after each column.
            m_tree.SuspendBoundsUpdates();
            CreateColumn(zalrovioviewmsg.variable_column_name, CyTableViewSizeMode.AutoSizeAllCells);
            CreateColumn(zalrovioviewmsg.variable_column_value, CyTableViewSizeMode.Fill);
            CreateColumn(zalrovioviewmsg.variable_column_address, CyTableViewSizeMode.AutoSizeAllCells);
            CreateColumn(zalrovioviewmsg.variable_column_type, CyTableViewSizeMode.AutoSizeAllCells);
            CreateColumn(zalrovioviewmsg.variable_column_radix, CyTableViewSizeMode.AutoSizeAllCells);
            m_tree.ResumeBoundsUpdates();

            // The packed strip is split through a temporary ImageList, and its images are copied
            // into the tree's own image collection in a fixed order.
            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.Images.AddStrip(GarneZaImage.Variable.ImageList);

            m_tree.Images.AddImage(images.Images[GarneZaImage.Variable.Index]);
            m_tree.Images.AddImage(images.Images[GarneZaImage.VariableLocked.Index]);
            m_tree.Images.AddImage(images.Images[GarneZaImage.VariableChild.Index]);
            m_tree.Images.AddImage(images.Images[GarneZaImage.VariableError.Index]);
            m_tree.Images.AddImage(images.Images[GarneZaImage.VariableBlank.Index]);

	        CreateMenuItems();

            m_tree.ContextMenuStrip = LayoutMenuStrip();
            m_tree.ContextMenuStrip.Opening += HandleContextMenuStrip_Opening;

	        m_tree.CellEndEdit += HandleCellEndEdit;
            m_tree.RowExpandedChanging += HandleRowExpandedChanging;

            m_tree.Selection.SelectionChanged += HandleSelectionChanged;
            m_tree.MouseClickedTable += HandleMouseClickedTable;
            m_tree.MouseDoubleClickedTable += HandleMouseDoubleClickedTable;
            m_tree.ItemDrag += HandleItemDrag;
            m_tree.ColumnWidthChanged += HandleColumnWidthChanged;
        }

        /// <summary>
        /// Automatic sorting is off because VarDataReply matches child rows to the backend's
        /// children by position; reordered rows would fail that match and be rebuilt.
        /// </summary>
        private void CreateColumn(string text, CyTableViewSizeMode sizeMode)
        {
            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = sizeMode;
            column.HeaderCell = new CyTableViewColumnHeaderCell();
            column.HeaderCell.Text = text;
            column.Resizable = true;
            column.SortAutomatically = false;
            m_tree.Columns.Add(column);
        }

        /// <summary>
        /// Cells are added in NODE_*_COL order. The value and radix cells start read-only;
        /// VarDataReply later unlocks them depending on whether the variable is editable and
        /// whether its value is an integer.
        /// </summary>
        protected virtual CyTableViewRow CreateRow(string name, bool editable, int image)
        {
            CyTableViewTextCell nameCell = new CyTableViewTextCell(false);
            nameCell.Text = name;
            nameCell.Readonly = !editable;

            CyVariableCell valueCell = new CyVariableCell(this);
            valueCell.Text = string.Empty;
            valueCell.Readonly = true;

            CyTableViewTextCell address = new CyTableViewTextCell(false);
            address.Text = string.Empty;
            address.Readonly = true;

            CyTableViewTextCell typeCell = new CyTableViewTextCell(false);
            typeCell.Text = string.Empty;
            typeCell.Readonly = true;

            CyTableViewComboBoxCell radix = new CyTableViewComboBoxCell(false);
            radix.DropDownStyle = ComboBoxStyle.DropDownList;
            radix.Items.Add(GENERIC_RADIX);
            // The radix list is GENERIC_RADIX followed by the CyAutoDbgRadix names from the second
            // one on, lowercased. GetEditValue uppercases the chosen text and parses it back with
            // Enum.Parse, so each name must survive that round trip.
            String[] radixValues = System.Enum.GetNames(typeof (CyAutoDbgRadix));
            for (int i = 1; i < radixValues.Length; i++)
            {
                radix.Items.Add(radixValues[i].ToLower());
            }
            radix.SelectedItem = GENERIC_RADIX;
            radix.Readonly = true;
            radix.AutoEndEditOnUserChangedSelection = true;

            CyTableViewRow newrow = new CyTableViewRow();
            newrow.Cells.Add(nameCell);
            newrow.Cells.Add(valueCell);
            newrow.Cells.Add(address);
            newrow.Cells.Add(typeCell);
            newrow.Cells.Add(radix);

            newrow.ImageIndex = image;
            newrow.Expanded = false;
            newrow.MinHeight = MIN_ROW_HEIGHT;

            UpdateRowStyle(newrow, WindowDisplaySettings.PlainText);

            return newrow;
        }

        /// <summary>
        /// Walks the subtree depth-first and gives every row the window's plain-text style.
        /// </summary>
        protected void UpdateNodeStyles(CyTableViewRowCollection rows, CyFontColor fc)
        {
            foreach (CyTableViewRow row in rows)
            {
                UpdateRowStyle(row, WindowDisplaySettings.PlainText);
                UpdateNodeStyles(row.Rows, fc);
            }
        }

        /// <summary>
        /// Each call builds a new style object from the given font and colors and replaces the
        /// row's default cell style.
        /// </summary>
        protected virtual void UpdateRowStyle(CyTableViewRow row, CyFontColor fc)
        {
            CyTableViewStyle newstyle = new CyTableViewStyle();
            newstyle.ForeColor = fc.Foreground;
            newstyle.BackColor = fc.Background;
            newstyle.Font = fc.FontType;
            row.DefaultCellStyle = newstyle;
        }

        #endregion

		/// <summary>Check to see if any of the rows should be updated based on the modified addresses.</summary>
        /// <param name="rows">The list of rows to check.</param>
        /// <param name="changed">The list of locations that have been updated.</param>
        private void CheckChildNodes(CyTableViewRowCollection rows, IEnumerable<CyMemoryLocation> changed)
        {
            foreach (CyTableViewRow row in rows)
            {
                CyReturnedVariable var = row.Tag as CyReturnedVariable;
                if (var != null && var.Address != null)
                {
                    CheckChildNodes(row.Rows, changed);

                    foreach (CyMemoryLocation location in changed)
                    {
                        if (location.Overlaps(new CyMemoryLocation(var.Address, (ulong)var.Size)))
                        {
                            RefreshRow(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The name is built with anonymous levels kept, which is the form the backend is queried
        /// with. The request is asynchronous; its reply lands in VarDataReply.
        /// </summary>
        protected virtual void RefreshRow(CyTableViewRow row)
        {
            // Check for expander nodes, don't refresh them
            if (!IsExpanderNode(row))
            {
                GetVariableData(BuildFullName(row, false), row);
            }
        }

        /// <summary>
        /// The three watchpoint kinds share Add_Watchpoint_Checked, which tells them apart by
        /// sender. The parent "add watchpoint" item only holds the submenu. Most items start
        /// disabled until a selection enables them.
        /// </summary>
        protected virtual void CreateMenuItems()
        {
            // The ImageLists are disposed when the using block ends. The menu items are given their
            // images inside the block.
            using (ImageList menuImages = new ImageList(), watchImages = new ImageList())
            {
                menuImages.Images.AddStrip(GarneZaImage.Copy.ImageList);
                watchImages.Images.AddStrip(GarneZaImage.BreakpointWatch.ImageList);

                m_copy = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_copy, menuImages.Images[GarneZaImage.Copy.Index], Copy_Checked);
                m_select_all = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_select_all, null, SelectAll_Checked);
                m_edit_value = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_edit, null, EditValue_Checked);
                m_add_watchpoint_display = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_add_watchpt,
                    watchImages.Images[GarneZaImage.BreakpointWatch.Index]);
                m_readwpoint_display = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_add_read_watchpt,
                    watchImages.Images[GarneZaImage.BreakpointWatchRead.Index], Add_Watchpoint_Checked);
                m_writewpoint_display = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_add_write_watchpt,
                    watchImages.Images[GarneZaImage.BreakpointWatchWrite.Index], Add_Watchpoint_Checked);
                m_accesswpoint_display = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_add_access_watchpt,
                    watchImages.Images[GarneZaImage.BreakpointWatchAccess.Index], Add_Watchpoint_Checked);
	            m_radix_display = new CyRadixMenu(DebuggerSettings);
	            m_expand_children = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_expand, null, ExpandChildren_Checked);
                m_collapse_parent = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_collapse, null, CollapseParent_Checked);

            }

            // The read, write and access items become the submenu of the add-watchpoint item;
            // Dispose removes them in the same way before disposing them.
            m_add_watchpoint_display.DropDownItems.Add(m_readwpoint_display);
            m_add_watchpoint_display.DropDownItems.Add(m_writewpoint_display);
            m_add_watchpoint_display.DropDownItems.Add(m_accesswpoint_display);

            m_copy.Enabled = false;
            m_edit_value.Enabled = false;
            m_expand_children.Enabled = false;
            m_collapse_parent.Enabled = false;
            m_select_all.Enabled = false;
        }

        /// <summary>Check to see if one of the variables root nodes has been changed.</summary>
        /// <param name="sender">The sender of the debug state info.</param>
        /// <param name="args">The state and change information for the debug session.</param>
        protected virtual void HandleStackChanged(object sender, EventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler(HandleStackChanged),
                    new object[] { sender, args });
                return;
            }

            UpdateDisplay();
        }

        /// <summary>Check to see if one of the variables root nodes has been changed.</summary>
        /// <param name="sender">The sender of the debug state info.</param>
        /// <param name="args">The state and change information for the debug session.</param>
        protected virtual void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                    new object[] { sender, args });
                return;
            }

            // The table is rebuilt when the target halts (or is forced to stop) and when it runs
            // again; the backend's run status has already moved with the reported state.
            if ((m_backendWrapper.RunStatus == CyAutoDbgRunState.CyHaltDbg && args.State == ZalroVioState.HALTED)
             || (m_backendWrapper.RunStatus == CyAutoDbgRunState.CyHaltDbg && args.State == ZalroVioState.FORCED_STOP)
             || (m_backendWrapper.RunStatus == CyAutoDbgRunState.CyRunDbg && args.State == ZalroVioState.RUNNING))
            {
                UpdateDisplay();
            }
        }
        
        /// <summary>
        /// Re-reads every row whose memory range overlaps any of the reported changed locations,
        /// walking the whole tree from the top-level rows.
        /// </summary>
        protected virtual void HandleVariableChanged(object sender, CyChangedMemoryEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyChangedMemoryEventArgs>(HandleVariableChanged),
                    new object[] { sender, args });
                return;
            }

            CheckChildNodes(m_tree.Rows, args.Locations);
        }

        #region Utility functions.

        protected bool IsExpanderNode(CyTableViewRow row)
        {
            return row.Cells[NODE_NAME_COL].Value.ToString() == EXPANDER_NAME;
        }

        /// <summary>
        /// Recomputes the value text of every fetched row, using each row's own radix cell. Rows
        /// with no tag yet are skipped together with their children.
        /// </summary>
        protected void ConvertNumbers(CyTableViewRowCollection rows)
        {
            foreach (CyTableViewRow row in rows)
            {
                if (row.Cells.Count > 0 && row.Tag != null)
                {
                    row.Cells[NODE_VALUE_COL].Value = GetDisplayValue((CyReturnedVariable)row.Tag, row);
                    ConvertNumbers(row.Rows);
                }
            }
        }

        /// <summary>
        /// The value cell shows the page size from ExpandChildren. The radix cell shows the "expand
        /// all" text with the combo hidden, and a double-click in that column loads every child.
        /// </summary>
        private CyTableViewRow CreateExpanderNode()
        {
            CyTableViewRow expander = CreateRow(EXPANDER_NAME, false, IMAGE_NONE);
            expander.Cells[NODE_VALUE_COL].Value = string.Format(zalrovioviewmsg.variable_expand_part, DebuggerSettings.ExpandChildren);
            expander.Cells[NODE_RADIX_COL].Value = zalrovioviewmsg.variable_expand_all;
            expander.Cells[NODE_RADIX_COL].Readonly = true;
            ((CyTableViewComboBoxCell)expander.Cells[NODE_RADIX_COL]).DisplayStyle = CyTableViewComboBoxDisplayStyle.Nothing;

            return expander;
        }

	    /// <summary>
	    /// A DefaultRadix change reformats the existing values in place, unless the session is
	    /// stopped or powered off. An ExpandChildren change only acts while halted: it clears the
	    /// children of each top-level row, resets any page count to 1 and re-requests the row, so
	    /// the pages are rebuilt with the new size. Deeper rows keep their old pages.
	    /// </summary>
	    protected virtual void HandleDebuggerPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<PropertyChangedEventArgs>(HandleDebuggerPropertyChanged),
                    new object[] { sender, args });
                return;
            }

            if (args.PropertyName == "DefaultRadix")
            {
                if (m_backendWrapper.RunStatus != CyAutoDbgRunState.CyStopDbg
                    && m_backendWrapper.RunStatus != CyAutoDbgRunState.CyPowerOffDbg)
                {
                    ConvertNumbers(m_tree.Rows);
                    m_tree.Refresh();
                }
            }
            else if (args.PropertyName == "ExpandChildren")
            {
                if (m_backendWrapper.RunStatus == CyAutoDbgRunState.CyHaltDbg)
                {
                    foreach (CyTableViewRow row in m_tree.Rows)
                    {
                        row.Rows.Clear();
                        if (m_expanders.ContainsKey(row))
                            m_expanders[row] = 1;
                        RefreshRow(row);
                    }
                }
            }
        }
        
        /// <summary>
        /// Applies the plain-text colors and font to the tree and to every row. The constructor
        /// calls it directly to apply the initial look.
        /// </summary>
        protected virtual void HandleWindowSettingsSaving(object sender, CancelEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CancelEventArgs>(HandleWindowSettingsSaving),
                    new object[] {sender, e});
                return;
            }

            CyFontColor fc = WindowDisplaySettings.PlainText;
            m_tree.ForeColor = fc.Foreground;
            m_tree.BackColor = fc.Background;
            m_tree.Font = fc.FontType;
            UpdateNodeStyles(m_tree.Rows, WindowDisplaySettings.PlainText);
        }
        
        /// <summary>
        /// Builds the backend expression for a row from its ancestors' names. For example, "x"
        /// under "s" gives "s.x", "3" under "arr" gives "arr[3]", and "*p" directly under a row
        /// named "p" inside "s" gives "*(s.p)". With removeAnonymous, ancestors whose variable name
        /// ends in ".public" or ".&lt;digits&gt;_anonymous" are skipped, so their members attach to
        /// the next real ancestor. A null row gives an empty string, and a root row gives just its
        /// name.
        /// </summary>
        protected string BuildFullName(CyTableViewRow row, bool removeAnonymous = true)
        {
            if (row == null)
            {
                return string.Empty;
            }

            CyTableViewRow parent = row.ParentRow;

            if (removeAnonymous)
            {
                while (parent != null)
                {
                    CyReturnedVariable parentVar = parent.Tag as CyReturnedVariable;
                    // Only the ancestors of the row are skipped here; the row's own name is always
                    // kept.
                    if (parentVar != null && Regex.IsMatch(parentVar.Name, @"\.(?:public|\d+_anonymous)$"))
                    {
                        parent = parent.ParentRow;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            string parentFullName = BuildFullName(parent, removeAnonymous);
            string name = (string)row.Cells[NODE_NAME_COL].Value;

            // An empty parent name, whether from a root row or an ancestor with an empty name,
            // makes the row's name stand alone.
            int n;
            if (parentFullName == string.Empty)
            {
                return name;
            }
            else if (int.TryParse(name, out n))
            {
                return parentFullName + "[" + name + "]";
            }
            else if (name.StartsWith("*") && row.ParentRow != null &&
               name.Substring(1) == (string)row.ParentRow.Cells[NODE_NAME_COL].Value)
            {
                return "*(" + parentFullName + ")";
            }
            else
            {
                return parentFullName + "." + name;
            }
        }

        /// <summary>
        /// Converts the leading integer token to the row's radix and re-attaches whatever followed
        /// the first space. For example, "65 'A'" converts "65" and then appends " 'A'". A value
        /// that is not an integer, or a float, comes back unchanged.
        /// </summary>
        protected virtual String GetDisplayValue(CyReturnedVariable var, CyTableViewRow row)
        {
            string val = GetEditValue(var.Value, row);
            if (AllowChangeRadix(val, var.Type.TypeBase) && var.Value.IndexOf(' ') > 0)
            {
                val += var.Value.Substring(var.Value.IndexOf(' '));
            }
            return val;
        }

        /// <summary>
        /// Splits the value at its first space and converts only the leading token, using the row's
        /// radix cell or, for GENERIC_RADIX, the default radix. The bit width passed on is Size*8,
        /// so a 2-byte variable converts as 16 bits. When a conversion happens, the text after the
        /// space is dropped; otherwise the whole input is returned. A row with no variable tag
        /// returns the input as is.
        /// </summary>
        protected virtual string GetEditValue(string value, CyTableViewRow row)
        {
            CyReturnedVariable var = row.Tag as CyReturnedVariable;
            if (var == null)
            {
                return value;
            }

            bool indexOfSpace = (value.IndexOf(' ') == -1);
            string strVal = (indexOfSpace) ? value :
                value.Substring(0, value.IndexOf(' '));

            if (AllowChangeRadix(strVal, var.Type.TypeBase))
            {
                CyAutoDbgRadix newRadix;

                if (row.Cells[NODE_RADIX_COL].Value.ToString() == GENERIC_RADIX)
                {
                    newRadix = SelectedRadix;
                }
                else
                {
                    newRadix = (CyAutoDbgRadix)System.Enum.Parse(typeof(CyAutoDbgRadix), row.Cells[NODE_RADIX_COL].Value.ToString().ToUpper());
                }

                strVal = CyRadixConverter.SetRadix(strVal, newRadix, var.Size * 8, var.Type.TypeBase);

                return strVal;
            }

            return value;
        }

        /// <summary>
        /// Radix switching is allowed only for non-float types whose text CyRadixConverter reads as
        /// a signed or an unsigned integer.
        /// </summary>
        protected bool AllowChangeRadix(string val, CyVariableType.BaseType baseType)
        {
            if (baseType == CyVariableType.BaseType.FLOAT)
            {
                return false;
            }

            long tmp;
            if (CyRadixConverter.TryParseInt(val, out tmp))
            {
                return true;
            }

            ulong tmpUI;
            if (CyRadixConverter.TryParseUnsignedInt(val, out tmpUI))
            {
                return true;
            }
            
            return false;
        }

        #endregion

        /// <summary>
        /// Calls nest; only the first suspends layout and bounds updates. Each call must be paired
        /// with AllowResumeUpdate.
        /// </summary>
        protected void SuspendUpdate()
        {
            m_suspendCount++;
            if (1 == m_suspendCount)
            {
                // call the suspend updates ONLY on the first suspend
                m_tree.SuspendLayout();
                m_tree.SuspendBoundsUpdates();
            }
        }

        /// <summary>
        /// Layout resumes only when the depth returns to zero. For example, suspend, suspend,
        /// resume leaves the depth at 1 and the tree still suspended. An extra resume is clamped to
        /// 0 so that a later suspend still takes effect.
        /// </summary>
        protected void AllowResumeUpdate()
        {
            m_suspendCount--;
            if (m_suspendCount == 0)
            {
                // resume updates ONLY on the LAST resume
                m_tree.ResumeBoundsUpdates();
                m_tree.ResumeLayout();
            }
            else if (m_suspendCount < 0)
            {
                m_suspendCount = 0;
            }
        }

        /// <summary>
        /// The row travels as the request tag, so VarDataReply knows which row to fill. Only the
        /// request status returns here.
        /// </summary>
        protected CyErr GetVariableData(string name, CyTableViewRow row)
        {
            return m_backendWrapper.GetVariableData(name, VarDataReply, row);
        }

        /// <summary>
        /// Rows hidden under a collapsed ancestor are ignored. Edit needs a visible selected row
        /// with five cells and a writable value. Expand needs one that is collapsed and has
        /// children. Collapse needs one with a parent. Watchpoints are disabled as soon as an
        /// expander is selected. Select-all depends only on whether there are any top-level rows.
        /// </summary>
        protected virtual void UpdateMenuItemEnablement()
        {
            bool hasselected = false;
            bool hasExpander = false;
            bool hasEditable = false;
            bool hasValidParent = false;
            bool hasValidExpandee = false;
            foreach (CyTableViewRow row in m_tree.Selection.SelectedItems)
            {
                if (!row.AncestorCollapsed)
                {
                    hasselected = true;
                    hasEditable |= (row.Cells.Count == 5 && row.Cells[NODE_VALUE_COL].Readonly == false);
                    hasValidParent |= !(null == row.ParentRow);
                    hasExpander |= IsExpanderNode(row);
                    hasValidExpandee |= !row.Expanded && row.Rows.Count > 0;
                }
            }

            m_copy.Enabled = hasselected;
            m_edit_value.Enabled = hasEditable;
            m_expand_children.Enabled = hasValidExpandee;
            m_collapse_parent.Enabled = hasValidParent;
	        m_radix_display.Enabled = hasselected;
            m_add_watchpoint_display.Enabled = hasselected && !hasExpander;
            m_select_all.Enabled = m_tree.Rows.Count > 0;
        }

        #region Event Handlers

        /// <summary>
        /// Reads all five widths and ignores its arguments, which lets Dispose call it with nulls
        /// to save the final widths.
        /// </summary>
        protected virtual void HandleColumnWidthChanged(object sender, CyTableViewColumnEventArgs e)
        {
            int[] newWidths = new int[]{
                m_tree.Columns[0].Width,
                m_tree.Columns[1].Width,
                m_tree.Columns[2].Width,
                m_tree.Columns[3].Width,
                m_tree.Columns[4].Width
            };
            WindowDisplaySettings.ColumnWidths = newWidths;
        }

        /// <summary>
        /// Fills a row from a backend reply. It keeps the existing children only when they still
        /// match the reply, updates the cells and style, then adds child rows page by page, closing
        /// an unfinished list with an expander row. The whole update runs inside SuspendUpdate and
        /// AllowResumeUpdate, including when no data came back.
        /// </summary>
        protected virtual void VarDataReply(CyCompletedCommandStatus<CyReturnedVariable, CyTableViewRow> st)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyCommandComplete<CyReturnedVariable, CyTableViewRow>(VarDataReply),
                    new object[] {st});
                return;
            }

            SuspendUpdate();

            CyReturnedVariable var = st.Data;
            if (var != null)
            {
                CyTableViewRow expander;
                CyTableViewRow node = st.Tag;
                node.Tag = var;

                // Preserve any expander nodes at the end
                bool removehangingexpander = node.Rows.Count != 0 && IsExpanderNode(node.Rows[node.Rows.Count - 1]);
                bool matched = true;

                if (var.Children != null)
                {
                    if ((!removehangingexpander && node.Rows.Count == var.Children.Length) ||
                        (removehangingexpander && node.Rows.Count <= var.Children.Length))
                    {
                        for (int i = 0; i < (removehangingexpander ? node.Rows.Count - 1 : node.Rows.Count); i++)
                        {
                            matched &= node.Rows[i].Cells[NODE_NAME_COL].Value.ToString() == var.Children[i].Expression;
                        }
                    }
                    else
                    {
                        matched = false;
                    }
                }
                else
                {
                    matched = false;
                }

                // On a mismatch all children are rebuilt. On a match they are kept, and if the row
                // is open they are re-read so their values stay current.
                if (!matched)
                {
                    node.Rows.Clear();
                }
                else if (node.Expanded)
                {
                    foreach (CyTableViewRow child in node.Rows)
                    {
                        RefreshRow(child);
                    }
                }

                string displayValue = GetDisplayValue(var, node);
                string editValue = GetEditValue(displayValue, node);
                bool radixEnabled = AllowChangeRadix(editValue, var.Type.TypeBase);

                // The radix combo is shown and editable only for integer values; for anything else
                // the cell is locked and drawn empty.
                node.Cells[NODE_RADIX_COL].Readonly = !radixEnabled;
                ((CyTableViewComboBoxCell)node.Cells[NODE_RADIX_COL]).DisplayStyle = radixEnabled
                                                                                    ? CyTableViewComboBoxDisplayStyle.ComboBox
                                                                                    : CyTableViewComboBoxDisplayStyle.Nothing;
                node.ImageIndex = (var.Editable ? IMAGE_VARIABLE : IMAGE_FROZEN);

                // The changed color is used only when the value cell already held text and that
                // text differs, so a row's first fill shows as plain text.
                CyFontColor fc = (node.Cells[NODE_VALUE_COL].Value.ToString() != string.Empty
                             && node.Cells[NODE_VALUE_COL].Value.ToString() != displayValue)
                            ? WindowDisplaySettings.ChangedText
                            : WindowDisplaySettings.PlainText;

                UpdateRowStyle(node, fc);

                node.Cells[NODE_VALUE_COL].Readonly = !var.Editable;
                node.Cells[NODE_VALUE_COL].Value = displayValue;
                node.Cells[NODE_ADDR_COL].Value = (var.Address != null ? var.Address.ToString() : string.Empty);
                node.Cells[NODE_TYPE_COL].Value = var.Type;

                if (var.Children != null)
                {
                    // A row that first shows children starts at one page.
                    if (!m_expanders.ContainsKey(node) && var.Children.Length > 0)
                        m_expanders[node] = 1;

                    // The loop fills positions up to page count times ExpandChildren, then appends
                    // an expander there and stops. For example, with ExpandChildren 10, 25
                    // children and a count of 1, it fills rows 0 to 9 and puts an expander at 10.
                    // With a count of 2, the old expander at 10 is removed, rows 10 to 19 are
                    // filled, and a new expander goes at 20. A count of int.MaxValue wraps in
                    // unchecked multiplication to a negative value or one near int.MaxValue, so no
                    // index matches and every child gets a row.
                    int expandNum = DebuggerSettings.ExpandChildren;
                    for (int i = 0; i < var.Children.Length; i++)
                    {
                        if (m_expanders.ContainsKey(node) && i == m_expanders[node] * expandNum)
                        {
                            // If a row already occupies the cut-off position, it is removed so the
                            // new expander sits directly after the page.
                            if (node.Rows.Count > m_expanders[node] * expandNum)
                            {
                                node.Rows.RemoveAt(i);
                            }

                            node.Rows.Add(CreateExpanderNode());
                            break;
                        }

                        // If we think there is an expander node add, but there isn't then
                        // remove the potential one added from the last update
                        if (node.Rows.Count > i && IsExpanderNode(node.Rows[i]))
                        {
                            node.Rows.RemoveAt(i);
                        }

                        // Only positions that are not yet filled get new rows, and each new child
                        // copies the parent's radix choice. A child is fetched right away only if
                        // the parent is open; otherwise HandleRowExpandedChanging fetches it on
                        // expansion.
                        if (node.Rows.Count <= i)
                        {
                            expander = CreateRow(var.Children[i].Expression, false, IMAGE_VARIABLE);
                            expander.Cells[NODE_RADIX_COL].Value = node.Cells[NODE_RADIX_COL].Value;

                            node.Rows.Add(expander);
                            if (node.Expanded)
                            {
                                RefreshRow(expander);
                            }
                        }
                    }
                }
            }

            AllowResumeUpdate();
        }

        /// <summary>
        /// Re-requests the row so that its value text and the changing-text style set by
        /// HandleCellEndEdit are replaced with backend data. The error message then goes to
        /// dbg.SetVariableFailed with m_msgMgr.
        /// </summary>
        protected virtual void SetVarFailedReply(CyCompletedCommandStatus<CyReturnedVariableList, CyTableViewRow> st)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyCommandComplete<CyReturnedVariableList, CyTableViewRow>(SetVarFailedReply),
                    new object[] { st });
                return;
            }

            GetVariableData(BuildFullName(st.Tag, false), st.Tag);

            dbg.SetVariableFailed(m_msgMgr, st.Error.Message);
        }

        /// <summary>
        /// Runs on every expand-state change. It fetches only the children whose value cell is
        /// still empty, and fetches nothing for rows with more than 50 children.
        /// </summary>
        protected virtual void HandleRowExpandedChanging(object sender, CyTableViewCancelableRowEventArgs e)
        {
            // Don't refresh the children of rows with too many children
            if(e.Row.Rows.Count > 50)
            {
                return;
            }
                
            foreach (CyTableViewRow row in e.Row.Rows)
            {
                if (row.Cells[NODE_VALUE_COL].Value.ToString() == string.Empty)
                {
                    RefreshRow(row);
                }
            }
        }

        /// <summary>Mouse click on the tree view.</summary>
        /// <param name="sender">TreeView that sent the event.</param>
        /// <param name="e">Mouse Event Information.</param>
        protected virtual void HandleMouseClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Info == null || e.Info.Column == null || e.Info.Row == null || e.Button != MouseButtons.Left)
            {
                return;
            }

            if (e.Info.Column.Index == NODE_RADIX_COL)
            {
                m_tree.BeginEdit(false);
            }
            else
            {
                CyTableViewCell cell = e.Info.Row.Cells[NODE_VALUE_COL];
                m_tree.CurrentCell = cell;
                m_tree.BeginEdit(true);
            }
        }

        /// <summary>Mouse double click on the tree view.</summary>
        /// <param name="sender">TreeView that sent the event.</param>
        /// <param name="e">Mouse Event Information.</param>
        protected virtual void HandleMouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            if (e.Info.Row != null && IsExpanderNode(e.Info.Row))
            {
                m_expanders[e.Info.Row.ParentRow] = (e.Info.Column.Index < NODE_RADIX_COL) ? m_expanders[e.Info.Row.ParentRow] + 1 : int.MaxValue;
                RefreshRow(e.Info.Row.ParentRow);
            }
        }

        /// <summary>Drag a variable onto a code editor for symbol resolution.</summary>
        /// <param name="sender">The TreeView sending the event.</param>
        /// <param name="e">The event information for the drag action.</param>
        protected virtual void HandleItemDrag(object sender, CyTableViewItemDragEventArgs e)
        {
            string nodeLocation = BuildFullName(e.Info.Row);
            DoDragDrop(nodeLocation, DragDropEffects.Copy);
        }

        protected virtual void HandleSelectionChanged(object sender, CyTableViewMultiSelectionEventArgs<CyTableViewRow> e)
        {
            UpdateMenuItemEnablement();
        }

        /// <summary>Edit the value or radix in a node within the debugger to update the backend.</summary>
        /// <param name="sender">The item sending the event.</param>
        /// <param name="e">Event information.</param>
        protected virtual void HandleCellEndEdit(object sender, CyTableViewCellEventArgs e)
        {
            CyTableViewRow row = e.Cell.OwningRow;

            if (e.Cell.ColumnIndex == 1)
            {
                CyReturnedVariable var = row.Tag as CyReturnedVariable;
                string newvalue = GetEditValue(e.Cell.Value.ToString(), e.Cell.OwningRow);
                if (var != null && newvalue == GetEditValue(var.Value, e.Cell.OwningRow))
                {
                    e.Cell.Value = GetDisplayValue(var, row); // keep the display as it was before the edit
                    return;
                }

                UpdateRowStyle(row, WindowDisplaySettings.ChangingText);

                // Send unsigned values as decimal values
                ulong tmpUI;
                if (CyRadixConverter.TryParseUnsignedInt(newvalue, out tmpUI))
                {
                    newvalue = tmpUI.ToString(CultureInfo.InvariantCulture);
                }

                m_backendWrapper.AssignVariable(BuildFullName(row, false), newvalue,
                    SetVarFailedReply, row);
            }
            else if (e.Cell.ColumnIndex == NODE_RADIX_COL)
            {
                row.Cells[NODE_RADIX_COL].Value = e.Cell.Value.ToString();

                row.Cells[NODE_VALUE_COL].Value = GetDisplayValue((CyReturnedVariable)row.Tag, row);
            }

            m_tree.Refresh();
        }

        /// <summary>
        /// Empty hook that derived classes can override to adjust the menu before it opens.
        /// </summary>
        protected virtual void HandleContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Copies each selected row as tab-separated name, value, address and type, one line per
        /// row; the radix is left out.
        /// </summary>
        protected virtual void Copy_Checked(object sender, EventArgs args)
        {
            StringBuilder ans = new StringBuilder();
            foreach (CyTableViewRow r in m_tree.GetAllRows(CyTableViewStates.Selected, CyTableViewStates.None))
            {
                ans.Append(r.Cells[NODE_NAME_COL].Value.ToString() + "\t");
                ans.Append(r.Cells[NODE_VALUE_COL].Value.ToString() + "\t");
                ans.Append(r.Cells[NODE_ADDR_COL].Value.ToString() + "\t");
                ans.Append(r.Cells[NODE_TYPE_COL].Value.ToString() + Environment.NewLine);
            }
            CyInterfaceMgr.ClipboardSetText(ans.ToString());
        }

        /// <summary>
        /// Only the first selected row is put into editing.
        /// </summary>
        protected virtual void EditValue_Checked(object sender, EventArgs args)
        {
            // Single row operation.
            foreach (CyTableViewRow node in m_tree.Selection.SelectedItems)
            {
                m_tree.CurrentCell = node.Cells[NODE_VALUE_COL];
                m_tree.BeginEdit(true);
                break;
            }
        }
        
        /// <summary>
        /// The sender picks the watch type, defaulting to read. One watchpoint is added per
        /// selected row, named by its expression with anonymous levels removed.
        /// </summary>
        protected virtual void Add_Watchpoint_Checked(object sender, EventArgs args)
        {
            CyAutoDbgWatchType wpType = CyAutoDbgWatchType.CyReadWatchpoint;
            if (sender == m_readwpoint_display)
            {
                wpType = CyAutoDbgWatchType.CyReadWatchpoint;
            }
            else if (sender == m_writewpoint_display)
            {
                wpType = CyAutoDbgWatchType.CyWriteWatchpoint;
            }
            else if (sender == m_accesswpoint_display)
            {
                wpType = CyAutoDbgWatchType.CyAccessWatchpoint;
            }

            foreach (CyTableViewRow node in m_tree.Selection.SelectedItems)
            {
                CyWatchpoint wp = new CyWatchpoint(BuildFullName(node), wpType, false, 0, string.Empty);
                m_backendWrapper.AddBreakpoint(wp);
            }
        }

        protected virtual void SelectAll_Checked(object sender, EventArgs args)
        {
            m_tree.Selection.SelectAll();
        }

        /// <summary>
        /// Collapses the parent of each selected row and then rechecks the menu, since the
        /// selection may now be hidden.
        /// </summary>
        protected virtual void CollapseParent_Checked(object sender, EventArgs args)
        {
            foreach (CyTableViewRow item in m_tree.Selection.SelectedItems)
            {
                if (item.ParentRow != null)
                {
                    item.ParentRow.Expanded = false;
                }
            }

            UpdateMenuItemEnablement();
        }

        /// <summary>
        /// Opens every selected row and then rechecks the menu, since those rows no longer count as
        /// expandable.
        /// </summary>
        protected virtual void ExpandChildren_Checked(object sender, EventArgs args)
        {
            // Expand the entire node
            foreach (CyTableViewRow item in m_tree.Selection.SelectedItems)
            {
                item.Expanded = true;
            }

            UpdateMenuItemEnablement();
        }

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// The order matters here. InitializeComponent creates m_message, and MIN_ROW_HEIGHT is a
        /// readonly field so it can only be set here. m_backendWrapper is assigned only after
        /// CreateTreeView, so tree setup must not use it. m_expanders exists before any handler is
        /// subscribed, and the initial radix and style are applied before the first UpdateDisplay.
        /// </summary>
        protected CyVariableView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr)
        {
            InitializeComponent();

            MIN_ROW_HEIGHT = new ComboBox().Height;

            CreateTreeView();
            CreateControl();

            m_backendWrapper = backendWrapper;
            m_msgMgr = msgMgr;
            m_expanders = new CyDictionary<CyTableViewRow, int>();

            CyApp.AquireSettings<GarneZaSettings>().PropertyChanged += HandleDebuggerPropertyChanged;
            WindowDisplaySettings.SettingsSaving += HandleWindowSettingsSaving;

            m_backendWrapper.OnMemoryChanged += HandleVariableChanged;
            m_backendWrapper.OnStackChanged += HandleStackChanged;
            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;

            HandleDebuggerPropertyChanged(null, new PropertyChangedEventArgs(DebuggerSettings.DefaultRadixName));
            HandleWindowSettingsSaving(null, new System.ComponentModel.CancelEventArgs());

            UpdateDisplay();
        }

        /// <summary>
        /// Fetched from CyApp on each access rather than cached.
        /// </summary>
        protected GarneZaSettings DebuggerSettings
		{
			get { return CyApp.AquireSettings<GarneZaSettings>(); }
		}

		protected CyAutoDbgRadix SelectedRadix
        {
            get { return DebuggerSettings.DefaultRadix; }
        }

        /// <summary>
        /// Undoes the constructor's subscriptions and the menu wiring. The current column widths
        /// are saved while the tree still exists, watch items are removed from their submenu before
        /// being disposed, and base disposal runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cell editing events
                m_tree.CellEndEdit -= HandleCellEndEdit;
                m_tree.RowExpandedChanging -= HandleRowExpandedChanging;
                m_tree.Selection.SelectionChanged -= HandleSelectionChanged;
                m_tree.MouseClickedTable -= HandleMouseClickedTable;
                m_tree.MouseDoubleClickedTable -= HandleMouseDoubleClickedTable;
                m_tree.ItemDrag -= HandleItemDrag;
                m_tree.ColumnWidthChanged -= HandleColumnWidthChanged;
                
                m_tree.ContextMenuStrip.Opening -= HandleContextMenuStrip_Opening;

                m_backendWrapper.OnMemoryChanged -= HandleVariableChanged;
                CyApp.AquireSettings<GarneZaSettings>().PropertyChanged -= HandleDebuggerPropertyChanged;
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
                m_backendWrapper.OnStackChanged -= HandleStackChanged;

                WindowDisplaySettings.SettingsSaving -= HandleWindowSettingsSaving;
                
                HandleColumnWidthChanged(null, null);

                m_copy.Click -= Copy_Checked;
                m_copy.Dispose();
                m_copy = null;
                m_select_all.Click -= SelectAll_Checked;
                m_select_all.Dispose();
                m_select_all = null;
                m_radix_display.Dispose();
	            m_radix_display = null;
                m_add_watchpoint_display.DropDownItems.Remove(m_readwpoint_display);
                m_readwpoint_display.Click -= Add_Watchpoint_Checked;
                m_readwpoint_display.Dispose();
                m_readwpoint_display = null;
                m_add_watchpoint_display.DropDownItems.Remove(m_writewpoint_display);
                m_writewpoint_display.Click -= Add_Watchpoint_Checked;
                m_writewpoint_display.Dispose();
                m_writewpoint_display = null;
                m_add_watchpoint_display.DropDownItems.Remove(m_accesswpoint_display);
                m_accesswpoint_display.Click -= Add_Watchpoint_Checked;
                m_accesswpoint_display.Dispose();
                m_accesswpoint_display = null;
                m_add_watchpoint_display.Dispose();
	            m_add_watchpoint_display = null;
                m_edit_value.Click -= EditValue_Checked;
                m_edit_value.Dispose();
                m_edit_value = null;
                m_expand_children.Click -= ExpandChildren_Checked;
                m_expand_children.Dispose();
                m_expand_children = null;
                m_collapse_parent.Click -= CollapseParent_Checked;
                m_collapse_parent.Dispose();
                m_collapse_parent = null;

	            m_backendWrapper = null;
	            m_msgMgr = null;
                m_expanders = null;
                
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Creates the status label and sets the control's size and scaling; CreateTreeView adds
        /// the tree to Controls afterwards.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_message
            // 
            this.m_message.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_message.Location = new System.Drawing.Point(0, 0);
            this.m_message.Name = "m_message";
            this.m_message.Size = new System.Drawing.Size(420, 23);
            this.m_message.TabIndex = 4;
            this.m_message.Text = "[Unavailable, no debug session active]";
            // 
            // CyVariableView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_message);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "CyVariableView";
            this.Size = new System.Drawing.Size(420, 194);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// A text cell used for every value column, holding a reference to the view that created
        /// it.
        /// </summary>
        private class CyVariableCell : CyTableViewTextCell
        {
            private CyVariableView m_parent;

            public CyVariableCell(CyVariableView parent)
                : base(false)
            {
                m_parent = parent;
            }
        }
    }
}
