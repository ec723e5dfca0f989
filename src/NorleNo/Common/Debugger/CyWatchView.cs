/*
 * Keeps a debugger watch list: each top-level row of the tree holds one user-entered expression,
 * and one permanent blank row at the bottom serves as the entry point. Typed, pasted, dropped or
 * programmatically added text is written into the blank row's first cell and committed as an edit,
 * so HandleCellEndEdit turns it into a new row before the blank row, moves any two-character radix
 * suffix into column 4, and asks the backend for the value. VarDataReply then fills the row or
 * marks it as an error. Debug-state changes reload or store the list under this window's id.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

using NorleNo.Framework;
using NorleNo.Framework.FontColor;
using CyAutoErr = NorleNo.JalneMex.CyAutoErr;
using CyAutoDbgRadix = NorleNo.JalneMex.CyAutoDbgRadix;
using CyAutoDbgRunState = NorleNo.JalneMex.CyAutoDbgRunState;
using NorleNo.Common.Debugger.Properties;

#endregion

namespace NorleNo.Common.Debugger {
    public class CyWatchView : CyVariableView {
        /// <summary>Automation wrapper over this watch window.</summary>
        public NorleNo.JalneMex.ICyAutoDbgWatchWindow CreateAutomationProxy()
        {
            // Each call builds a new wrapper around this view and the main framework; nothing is
            // cached here.
            return new CyAutoDbgWatchWindow(NorleNo.Framework.WellaTo.MainFramework, this);
        }


        /// <summary>
        /// All four suffixes must stay exactly two characters long, because HandleCellEndEdit
        /// compares the last two characters of a name against them and strips FORCE_HEX.Length
        /// characters whichever one matched.
        /// </summary>
        private const string FORCE_HEX = ",x";
        private const string FORCE_OCT = ",o";
        private const string FORCE_DEC = ",d";
        private const string FORCE_BIN = ",b";

        #region Variables

        /// <summary>
        /// Stays the last row of m_tree for the life of the view: new watches are inserted before
        /// it, user deletion of it is cancelled, and clear/delete commands skip it.
        /// </summary>
        private CyTableViewRow m_blankRow;
        /// <summary>
        /// Row a drag started from in this view, set in HandleItemDrag and cleared after a drop; it
        /// lets the drag handlers refuse a drop back onto the same row.
        /// </summary>
        private CyTableViewRow m_currentRow;

        private ToolStripMenuItem m_paste;
        private ToolStripMenuItem m_delete_watch;
        private ToolStripMenuItem m_clear_all;

        /// <summary>
        /// Key into the persisted watched-variable list, so each watch window instance saves and
        /// reloads its own set of watches.
        /// </summary>
        private int m_id;

        #endregion
         
        #region Constructors

        public CyWatchView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr, int id) :
                base(backendWrapper, msgMgr) {

            // The blank row must exist before the final ACTIVE call below, because reloading
            // persisted watches goes through AddWatch, which edits the blank row.
            m_id = id;
            AddHelp("Debugger/Watch_Window.htm");

            ExternalizeStrings();

            CreateBlankRow();

            m_tree.UserDeletingRows += HandleUserDeletingRows;
            m_tree.KeyPress += HandleKeyPress;
            m_tree.AllowDrop = true;
            m_tree.DragDrop += HandleDragDrop;
            m_tree.DragOver += HandleDragOver;
            m_tree.DragEnter += HandleDragEnter;
            m_tree.AllowUserToDeleteRows = true;

            // Calling the state handler directly with ACTIVE reloads this window's saved watches
            // as soon as it is built.
            HandleDebugStateChanged(null, new ZalroVioStateEventArgs(ZalroVioState.ACTIVE));
        }

        #endregion

        #region Properties

        protected override CyVariableWindowSettings WindowDisplaySettings {
            get { return CyApp.AquireSettings<CyWatchWindowSettings>(); }
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Adds a watchpoint to the view.
        /// </summary>
        /// <param name="watch">Expression for the new watchpoint</param>
        public void AddWatch(string watch) {

            // A null argument throws here. The trimmed text is placed in the blank row's editor
            // and committed, so it follows the same path as text the user types.
            watch = watch.Trim();

            m_tree.CurrentCell = m_blankRow.Cells[0];
            m_tree.BeginEdit(false);
            m_tree.EditingControl.EditingControlFormattedValue = watch;
            m_tree.NotifyCurrentCellDirty(true);
            m_tree.EndEdit();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Re-adds a persisted watch whose radix was saved separately by turning the radix back
        /// into a suffix. For example ("count", "hex") parses to HEX and becomes "count,x";
        /// HandleCellEndEdit later strips ",x" and writes "hex" back into column 4. No suffix is
        /// added when GENERIC_RADIX is null or empty, or when the radix equals it.
        /// </summary>
        private void AddWatch(string watch, string radix) {

            string postfix = string.Empty;

            // add postfix only if driver cannot set radix itself
            if (!string.IsNullOrEmpty(GENERIC_RADIX) &&
                !CyVariableView.GENERIC_RADIX.Equals(radix, StringComparison.OrdinalIgnoreCase)) {

                try {
                    // An unknown radix name, or a null radix that throws at ToUpper, is caught
                    // below, and the watch is then added with no suffix.
                    CyAutoDbgRadix parsedRadix = (CyAutoDbgRadix)Enum.Parse(typeof(CyAutoDbgRadix), radix.ToUpper());
                    switch (parsedRadix) {
                        case CyAutoDbgRadix.BIN:
                            postfix = FORCE_BIN;
                            break;
                        case CyAutoDbgRadix.DEC:
                            postfix = FORCE_DEC;
                            break;
                        case CyAutoDbgRadix.HEX:
                            postfix = FORCE_HEX;
                            break;
                        case CyAutoDbgRadix.OCT:
                            postfix = FORCE_OCT;
                            break;
                        default:
                            break;
                    }
                } catch (Exception) {
                }
            }

            AddWatch(watch + postfix);
        }

        /// <summary>
        /// The blank row has a single editable cell holding the placeholder text, while watch rows
        /// have five cells. UpdateMenuItemEnablement relies on that count.
        /// </summary>
        private void CreateBlankRow() {
            m_blankRow = new CyTableViewRow();
            m_blankRow.MinHeight = MIN_ROW_HEIGHT;

            CyTableViewTextCell blankText = new CyTableViewTextCell(true);
            blankText.Text = zalrovioviewmsg.watch_blank_text;
            blankText.Readonly = false;
            m_blankRow.Cells.Add(blankText);
        
            m_blankRow.DefaultCellStyle = new CyTableViewStyle();
            // The override of UpdateRowStyle in this class makes the placeholder text gray.
            UpdateRowStyle(m_blankRow, WindowDisplaySettings.PlainText);

            m_tree.Rows.Add(m_blankRow);
        }

        /// <summary>
        /// Create the menu items and the handlers for them.
        /// </summary>
        protected override void CreateMenuItems() {
            base.CreateMenuItems();
            using(ImageList imageList = new ImageList()) {
                imageList.Images.AddStrip(GarneZaImage.Copy.ImageList);

                m_paste = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_paste, imageList.Images[GarneZaImage.Paste.Index], Paste_Checked);
                m_delete_watch = new ToolStripMenuItem(zalrovioviewmsg.watch_menu_delete, imageList.Images[GarneZaImage.WatchDelete.Index], DeleteWatch_Checked);
                m_clear_all = new ToolStripMenuItem(zalrovioviewmsg.watch_menu_clear, imageList.Images[GarneZaImage.ClearItems.Index], ClearAll_Checked);
            }
            // Delete stays disabled until UpdateMenuItemEnablement finds a selected row other than
            // the blank row.
            m_delete_watch.Enabled = false;
        }

        protected override ContextMenuStrip LayoutMenuStrip() {
            // Each "-" entry becomes a separator in the context menu.
            return new ContextMenuStrip() {
                Items = { m_copy, m_paste, "-", m_edit_value, m_add_watchpoint_display, m_delete_watch, m_select_all, m_clear_all, "-", m_radix_display, "-", m_expand_children, m_collapse_parent }
            };
        }

        /// <summary>
        /// Updates the entire watch window.
        /// </summary>
        protected override void UpdateDisplay() {
            // SuspendUpdate and AllowResumeUpdate bracket the whole pass, so the style and value
            // changes are applied together.
            SuspendUpdate();

            UpdateNodeStyles(m_tree.Rows, WindowDisplaySettings.PlainText);

            // Rows are refreshed only while the target is stopped; in any other run state the view
            // is disabled and shows the unavailable message instead.
            Enabled = m_backendWrapper.RunStatus == CyAutoDbgRunState.STOPPED;
            m_message.Visible = !Enabled;

            if (Enabled) {
                foreach (CyTableViewRow row in m_tree.Rows) {
                    if (row != m_blankRow) {
                        RefreshRow(row);
                    }
                }
            } else {
                m_message.Text = zalrovioviewmsg.generic_unavailable_running;
            }

            AllowResumeUpdate();
        }

        protected override void UpdateRowStyle(CyTableViewRow row, CyFontColor fc) {
            base.UpdateRowStyle(row, fc);

            if (row == m_blankRow) {
                m_blankRow.DefaultCellStyle.ForeColor = Color.Gray;
            }
        }

        protected override void RefreshRow(CyTableViewRow row) {
            // The blank row holds no expression, so it is never sent to the backend.
            if (row == m_blankRow) {
                return;
            }

            // Expression rows are shown read-only, with the disabled background kept the same as
            // the normal one; their value is asked for again like any other row's.
            if (m_backendWrapper.IsExpression(BuildFullName(row, true))) {
                row.DefaultCellStyle.ShowDisabledOnReadonly = true;
                row.DefaultCellStyle.DisabledBackColor = row.DefaultCellStyle.BackColor;

                row.Readonly = true;
                // Column 4 holds the radix, so locking it keeps the radix of an expression row
                // from being edited.
                row.Cells[4].Readonly = true;
            }

            base.RefreshRow(row);
        }

        protected override void UpdateMenuItemEnablement() {
            base.UpdateMenuItemEnablement();

            // canDelete accumulates over the whole selection, but canEdit is reassigned on every
            // row, so it reflects the last row enumerated. For example, an editable watch followed
            // by the blank row gives canDelete true and canEdit false, because the blank row has
            // one cell, not five.
            bool haveSelection = false;
            bool canDelete = false;
            bool canEdit = false;
            foreach (CyTableViewRow row in m_tree.Selection.SelectedItems) {
                haveSelection = true;
                canDelete |= (row != m_blankRow);
                canEdit = (canDelete && 
                           row.ImageIndex != IMAGE_ERROR && 
                           row.Cells.Count == 5 &&
                           !row.Cells[1].Readonly);
            }

            m_delete_watch.Enabled = canDelete;
            m_copy.Enabled = canDelete;
            m_edit_value.Enabled = canEdit;
            // Paste only needs some selection, even the blank row alone, because pasting always
            // goes into the blank row.
            m_paste.Enabled = haveSelection;
        }

        protected override void VarDataReply(CyCompletedCommandStatus<CyReturnedVariable, CyTableViewRow> st) {
            // Backend replies can arrive on another thread; the call is re-posted through the
            // thread manager, and this invocation returns without touching the rows.
            if (m_backendWrapper.ThreadManager.InvokeRequired) {
                 m_backendWrapper.ThreadManager.AsyncInvoke(
                     new CyCommandComplete<CyReturnedVariable, CyTableViewRow>(VarDataReply),
                                                     new object[] { st });
                return;
            }

            SuspendUpdate();
            if (st.Error.IsOk) {
                // Names starting with "$" are lowercased before the request in HandleCellEndEdit
                // and shown uppercased here. For example, "$PC" typed is requested as "$pc" and
                // displayed as "$PC".
                if (st.Tag.Cells[0].Value.ToString().StartsWith("$")) {
                    st.Tag.Cells[0].Value = st.Tag.Cells[0].Value.ToString().ToUpper();
                }
                st.Tag.ImageIndex = IMAGE_VARIABLE;
                m_backendWrapper.LogWriter.WriteLine(string.Format("{0}: {1}", st.Data.Name, st.Data.Value));
                base.VarDataReply(st);
            } else {
                // On failure the value column shows the not-found message, the type column shows
                // the error text, and columns 1, 3 and 4 are locked. Any children are dropped, and
                // IMAGE_ERROR keeps Edit Value disabled for the row.
                string msg = string.Format(zalrovioviewmsg.watch_text_not_found, st.Tag.Cells[0].Value.ToString());
                st.Tag.Cells[1].Value = msg;
                st.Tag.Cells[1].Readonly = true;
                st.Tag.Cells[3].Value = zalrovioviewmsg.watch_text_error;
                st.Tag.Cells[3].Readonly = true;
                st.Tag.Cells[4].Readonly = true;
                st.Tag.ImageIndex = IMAGE_ERROR;
                st.Tag.Rows.Clear();
            }
            AllowResumeUpdate();
        }

        protected override void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args) {
            // State changes are re-posted to the thread manager's thread before any rows are
            // touched, like VarDataReply.
            if (m_backendWrapper.ThreadManager.InvokeRequired) {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                                                    new object[] { sender, args });
                return;
            }

            base.HandleDebugStateChanged(sender, args);
            if (args.State == ZalroVioState.ACTIVE) {
                // load from persisted data
                CyWatchedVariableList watchedVariableList = GarneZaPlugin.GetAppPlugin().ProjectData.WatchedVariables;
                
                if (watchedVariableList != null) {
                    // Each saved pair is (name without suffix, radix), and the private AddWatch
                    // rebuilds the suffix from the radix.
                    IEnumerable<CyPair<string, string>> watches = watchedVariableList[m_id];

                    foreach (CyPair<string, string> watch in watches) {
                        AddWatch(watch.First, watch.Second);
                    }
                }

            } else if (args.State == ZalroVioState.INACTIVE) {
                // store into persisted data
                CyWatchedVariableList watchedVariableList = GarneZaPlugin.GetAppPlugin().ProjectData.WatchedVariables;
                
                if (watchedVariableList != null) {
                    CyLinkedList<CyPair<string,string>> watches = new CyLinkedList<CyPair<string,string>>();

                    foreach (CyTableViewRow row in m_tree.Rows) {
                        if (row != m_blankRow) {
                            // Only top-level rows are saved: column 0 holds the stripped name and
                            // column 4 the radix, which is the format the ACTIVE branch expects.
                            watches.AddLast(new CyPair<string, string>(row.Cells[0].Value.ToString(), row.Cells[4].Value.ToString()));
                        }
                    }

                    // Removing from the front until one row remains keeps the blank row, because
                    // it is always last.
                    while (m_tree.Rows.Count > 1) {
                        m_tree.Rows.RemoveAt(0);
                    }

                    // The window's list is stored under m_id, and the list object is then written
                    // back to the project data.
                    watchedVariableList.Add(m_id, watches);
                    GarneZaPlugin.GetAppPlugin().ProjectData.WatchedVariables = watchedVariableList;
                }
            }
        }

        protected override void HandleCellEndEdit(object sender, CyTableViewCellEventArgs e) {

            // Only the name column is handled here; edits to other columns, such as values, go to
            // the base class.
            if (e.Cell.ColumnIndex == 0) {
                string name = e.Cell.Value.ToString();

                if (name == string.Empty) {
                    // Clearing the name of an existing watch deletes that watch; clearing the
                    // blank row just restores its placeholder.
                    if (e.Cell.OwningRow != m_blankRow) {
                        m_tree.Rows.Remove(e.Cell.OwningRow); // remove empty rows
                    } else {
                        e.Cell.Value = zalrovioviewmsg.watch_blank_text;
                    }
                    return; // ignore empty user input
                }

                CyTableViewRow row = e.Cell.OwningRow;

                // add new row if this was the blank row (just added because someone typed into it)
                if (e.Cell.OwningRow == m_blankRow) {
                    if (name != zalrovioviewmsg.watch_blank_text) {
                        row = CreateRow(e.Cell.Value.ToString(), true, IMAGE_NONE);
                        // The new row goes at Count - 1 so that the blank row stays last. The
                        // blank cell is then reset so it can take the next entry.
                        m_tree.Rows.Insert(m_tree.Rows.Count - 1, row); // must be in front of blank row
                        e.Cell.Value = zalrovioviewmsg.watch_blank_text; // reset the blank row
                    } else {
                        return; // ignore if default value is typed in
                    }
                }

                // Re-editing an existing watch discards its old children and value and resets the
                // radix, so a suffix from the previous name does not carry over.
                row.Rows.Clear();
                row.Cells[1].Value = string.Empty;
                row.Cells[4].Value = GENERIC_RADIX;

                // force lower case for names starting with '$'
                if (name.StartsWith("$")) {
                    name = name.ToLower();
                }

                // parse post-fix
                if (name.Length > FORCE_HEX.Length) {
                    switch (name.Substring(name.Length - 2)) {
                        case FORCE_HEX:
                            row.Cells[4].Value = CyAutoDbgRadix.HEX.ToString().ToLower();
                            break;
                        case FORCE_DEC:
                            row.Cells[4].Value = CyAutoDbgRadix.DEC.ToString().ToLower();
                            break;
                        case FORCE_OCT:
                            row.Cells[4].Value = CyAutoDbgRadix.OCT.ToString().ToLower();
                            break;
                        case FORCE_BIN:
                            row.Cells[4].Value = CyAutoDbgRadix.BIN.ToString().ToLower();
                            break;

                    }

                    // The name is shortened only when a suffix matched and changed the radix away
                    // from GENERIC_RADIX.
                    if (row.Cells[4].Value.ToString() != GENERIC_RADIX) {
                        name = name.Substring(0, name.Length - FORCE_HEX.Length);
                    }
                }
                                            
                // remove all whitespace
                name = name.Replace(" ", "");

                row.Cells[0].Value = name;

                // If the request cannot be issued, a failed reply is made up locally so that
                // VarDataReply marks the row as an error in the same way. For an expression, the
                // backend's variables are also refreshed.
                CyErr err = GetVariableData(name, row);
                if (err.IsOk) {
                    if (m_backendWrapper.IsExpression(name)) {
                        m_backendWrapper.UpdateVariables();
                    }
                } else {
                    VarDataReply(new CyCompletedCommandStatus<CyReturnedVariable, CyTableViewRow>(row, err));
                }

               m_tree.EnsureCurrentCellVisible(CyScrollPosition.None);
            } else {
                base.HandleCellEndEdit(sender, e);
            }
        }

        private void HandleUserDeletingRows(object sender, CyTableViewCancelableRowsEventArgs e) {
            foreach (CyTableViewRow row in e.Rows) {
                // Cancelling covers the whole deletion, so if the blank row is among the selected
                // rows, none of the selected rows is deleted.
                if (row == m_blankRow) { // don't allow deletion of blank row, it is needed for empty watch window
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// A key typed while the blank row is selected starts an edit with that character already
        /// entered, and the caret is placed after it, so typing continues naturally.
        /// </summary>
        private void HandleKeyPress(object sender, KeyPressEventArgs e) { 

            // when a key is typed while the focus is in the table; start editing the blank row and type in it
            // (in case user did not click on blank row before typing)
            foreach(CyTableViewRow row in m_tree.Selection.SelectedItems) {
                if (row == m_blankRow) {
                    m_tree.CurrentCell = m_blankRow.Cells[0];
                    m_tree.BeginEdit(false);
                    m_tree.EditingControl.EditingControlFormattedValue = e.KeyChar;
                    if (m_tree.EditingControl is TextBox) {
                        ((TextBox)m_tree.EditingControl).SelectionStart = 1;
                    }
                }
            }
        }

        protected override void HandleItemDrag(object sender, CyTableViewItemDragEventArgs e) {
            // The drag source is remembered before the base starts the drag, so the drag handlers
            // below can compare rows.
            m_currentRow = e.Info.Row;
            base.HandleItemDrag(sender, e);
        }

        private void HandleDragEnter(object sender, DragEventArgs e) {
            CyTableViewBase.CyHitTestInfo hinfo = m_tree.HitTest(m_tree.PointToClient(new Point(e.X, e.Y)), CyTableViewBase.CyHitTestSource.CHILD);

            // Drags from outside this view leave m_currentRow null and are always accepted as a
            // copy; a drag inside the view is refused only over the row it started from.
            if (hinfo.Row == null || m_currentRow == null || hinfo.Row.Index != m_currentRow.Index) {
                e.Effect = DragDropEffects.Copy;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void HandleDragOver(object sender, DragEventArgs e) {
            CyTableViewBase.CyHitTestInfo hinfo = m_tree.HitTest(m_tree.PointToClient(new Point(e.X, e.Y)), CyTableViewBase.CyHitTestSource.CHILD);

            if (hinfo.Row == null || m_currentRow == null || hinfo.Row.Index != m_currentRow.Index) {
                e.Effect = DragDropEffects.Copy;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void HandleDragDrop(object sender, DragEventArgs e) {
            CyTableViewBase.CyHitTestInfo hinfo = m_tree.HitTest(m_tree.PointToClient(new Point(e.X, e.Y)), CyTableViewBase.CyHitTestSource.CHILD);

            if (hinfo.Row == null || m_currentRow == null || hinfo.Row.Index != m_currentRow.Index) {
                // Only string data is accepted; other formats give null and add nothing.
                string text = e.Data.GetData(string.Empty.GetType()) as string;
                if (text != null) {
                    AddWatch(text);
                }
            }
            // Cleared on every drop, accepted or not, so a later drag from outside is not compared
            // with a stale row.
            m_currentRow = null;
        }

        protected override void HandleMouseClickedTable(object sender, CyTableViewMouseEventArgs e) {
            // The blank row has its text cell alone, without the value cell the base moves to.
            if (e.Info != null && e.Info.Row == m_blankRow) {
                // Starting an edit on click lets the user type a new watch straight into the blank
                // row.
                m_tree.BeginEdit(false); // this lets user just start typing to add watchpoint text
            }
            else {
                base.HandleMouseClickedTable(sender, e);
            }
        }

        private void Paste_Checked(object sender, EventArgs args) {
            AddWatch(CyInterfaceMgr.ClipboardGetText());
        }

        private void DeleteWatch_Checked(object sender, EventArgs args) {
            List<CyTableViewRow> toRemove = new List<CyTableViewRow>();

            // make sure the parent is what is removed not the child since removing child
            // would have no effect on watch view
            foreach (CyTableViewRow row in m_tree.Selection.SelectedItems) {
                // Selected child rows are walked up to their top-level watch, and that watch is
                // removed. The blank row is skipped.
                CyTableViewRow parent = row;
                while (parent.ParentRow != null) {
                    parent = parent.ParentRow;
                }

                if (parent != m_blankRow) {
                    toRemove.Add(parent);
                }
            }

            // Removal happens after the scan, so the selection is not enumerated while rows are
            // being removed.
            foreach (CyTableViewRow row in toRemove) {
                m_tree.Rows.Remove(row);
            }
        }

        private void ClearAll_Checked(object sender, EventArgs args) {
            DoClearAll();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Handlers attached in the constructor are detached, and each menu item created in
                // CreateMenuItems is unhooked from its Click handler and disposed.
                m_tree.DragDrop -= HandleDragDrop;
                m_tree.DragOver -= HandleDragOver;
                m_tree.DragEnter -= HandleDragEnter;

                m_tree.ContextMenuStrip.Items.Remove(m_copy);
                m_tree.ContextMenuStrip.Items.Remove(m_paste);
                m_tree.ContextMenuStrip.Items.Remove(m_edit_value);
                m_tree.ContextMenuStrip.Items.Remove(m_add_watchpoint_display);
                m_tree.ContextMenuStrip.Items.Remove(m_delete_watch);
                m_tree.ContextMenuStrip.Items.Remove(m_select_all);
                m_tree.ContextMenuStrip.Items.Remove(m_clear_all);
                m_tree.ContextMenuStrip.Items.Remove(m_radix_display);
                m_tree.ContextMenuStrip.Items.Remove(m_expand_children);
                m_tree.ContextMenuStrip.Items.Remove(m_collapse_parent);

                m_blankRow = null;

                m_paste.Click -= Paste_Checked;
                m_paste.Dispose();
                m_paste = null;

                m_delete_watch.Click -= DeleteWatch_Checked;
                m_delete_watch.Dispose();
                m_delete_watch = null;

                m_clear_all.Click -= ClearAll_Checked;
                m_clear_all.Dispose();
                m_clear_all = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Callbacks

        internal CyErr DoClearAll() {
            // The loop runs backwards, so removing a row does not shift the rows not yet visited.
            // The blank row is kept, and the result is always Ok.
            for (int i = m_tree.Rows.Count - 1; i >= 0; i--) {
                if (m_tree.Rows[i] != m_blankRow) {
                    m_tree.Rows.Remove(m_tree.Rows[i]);
                }
            }
            return CyErr.Ok;
        }

        internal CyAutoErr DoDeleteWatch(CyReturnedVariable retVar) {
            CyReturnedVariable thisVar;

            if (m_tree != null) {
                foreach (CyTableViewRow row in m_tree.Rows) {
                    CyTableViewRow parent = row;
                    while (parent.ParentRow != null) {
                        parent = parent.ParentRow;
                    }

                    // The first top-level row whose tag is a returned variable with a matching
                    // name is removed. The method returns immediately after the removal, so
                    // enumeration does not continue over the changed rows. An error is returned if
                    // there is no match or m_tree is null.
                    thisVar = parent.Tag as CyReturnedVariable;
                    if (thisVar != null && CyBasic.StringEqual(thisVar.Name, retVar.Name)) {
                        m_tree.Rows.Remove(parent);
                        return CyAutoErr.Ok;
                    }
                }
            }
            return new CyAutoErr("Failed to delete the watch");
        }
        #endregion

        #endregion
    }
}
