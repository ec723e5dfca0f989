/*
 * A pop-up debugger control that shows one named variable as an expandable tree of expression,
 * type, address and value columns, with a context menu to copy, edit, watch and change radix. The
 * constructor adds a single root row for the name and asks the backend for its data, and each
 * reply arrives in VarDataReply, which fills rows and resizes the pop-up to fit. Backend callbacks
 * may come from other threads, so the handlers re-post themselves through the thread manager
 * first. Clear and VarDataReply both take the shared backend lock, so a late reply can't run while
 * the control is being disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Wraps CyVariableView as a pop-up whose size follows its tree's content, up to three quarters
    /// of the screen's working area.
    /// </summary>
    public class ZalroVioIntelliPromptDisplay : CyVariableView, ICyIntelliPromptControl
    {
        /// <summary>
        /// Starting width, in pixels, given to the auto-sized columns.
        /// </summary>
        private const int       DEFAULT_COL_WIDTH = 50;

        /// <summary>
        /// Cursor position saved when the context menu opens and put back if the menu closes
        /// through an item click.
        /// </summary>
        private Point           m_cursorLoc;
        private CyInterfaceMgr  m_interfaceMgr;

        private ToolStripMenuItem   m_copyExpr;
        private ToolStripMenuItem   m_copyValue;
        private ToolStripMenuItem   m_add_watch;
        /// <summary>
        /// Lock object supplied by the creator; Clear and VarDataReply hold it so disposal and
        /// reply handling never overlap.
        /// </summary>
        private readonly object     m_backendLock;

        public ZalroVioIntelliPromptDisplay(CyBackendWrapper backendWrapper, String name, CyInterfaceMgr interfaceMgr,
                                            CyStsMsgMgr msgMgr, Object backendLock)
            : base(backendWrapper, msgMgr)
        {
            m_message.Visible   = false;
            m_interfaceMgr      = interfaceMgr;
            m_backendLock       = backendLock;

            // MaximumSize is set twice through the override below: first to the working area of
            // the screen holding the control, then to 75% of that, e.g. 1920x1040 becomes
            // 1440x780.
            MaximumSize         = Screen.GetWorkingArea(this).Size;
            MaximumSize         = new Size((int)(MaximumSize.Width * 0.75), (int)(MaximumSize.Height * 0.75));
            BorderStyle         = BorderStyle.FixedSingle;

            // The tree gets the same cap so its content can't outgrow the pop-up.
            m_tree.MaximumSize  = MaximumSize;

            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].Width  = DEFAULT_COL_WIDTH;
            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].Resizable    = false;
            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].SizeMode     =
                NorleNo.Common.Base.Controls.CyTableViewSizeMode.AutoSizeBasedOnHeaders;
            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].Width        = DEFAULT_COL_WIDTH;

            m_tree.Columns[CyIntellipromptColumns.TYPE_STRING].Resizable    = false;
            m_tree.Columns[CyIntellipromptColumns.TYPE_STRING].SizeMode     =
                NorleNo.Common.Base.Controls.CyTableViewSizeMode.AutoSizeBasedOnHeaders;
            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].Width        = DEFAULT_COL_WIDTH;

            m_tree.Columns[CyIntellipromptColumns.ADDRESS_STRING].Resizable = false;
            m_tree.Columns[CyIntellipromptColumns.ADDRESS_STRING].SizeMode  =
                NorleNo.Common.Base.Controls.CyTableViewSizeMode.AutoSizeBasedOnHeaders;
            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].Width        = DEFAULT_COL_WIDTH;

            m_tree.Columns[CyIntellipromptColumns.VALUE_STRING].Resizable   = false;
            m_tree.Columns[CyIntellipromptColumns.VALUE_STRING].SizeMode    =
                NorleNo.Common.Base.Controls.CyTableViewSizeMode.AutoSizeBasedOnHeaders;

            m_tree.Columns[CyIntellipromptColumns.EXPR_STRING].Width      = 0;
            m_tree.Columns[CyIntellipromptColumns.HIDDEN_STRING].Visible  = false;

            // One root row for the requested name; its children come in with the data reply and as
            // rows are expanded.
            var row = CreateRow(name, false, CyVariableView.IMAGE_VARIABLE);
            m_tree.Rows.Add(row);
            // Sizes the pop-up to the lone root row before any data has arrived.
            ResizeIntelliprompt();

            m_tree.RowExpandedChanged   += HandleRowExpandedChanged;

            // Sends the request only after the expansion handler is attached; the answer comes
            // back through VarDataReply.
            GetVariableData(name, row);
        }

        protected override void Dispose(bool disposing)
        {
            // The base menu items (copy, edit, watchpoint, radix) are only taken off the strip
            // here; the three items this class created are also unhooked and disposed.
            if (disposing)
            {
                // event handlers
                m_tree.ContextMenuStrip.Opened      -= menu_Opened;
                m_tree.ContextMenuStrip.Closed      -= menu_Closed;
                m_tree.ContextMenuStrip.Items.Remove(m_copy);
                m_tree.ContextMenuStrip.Items.Remove(m_copyExpr);
                m_tree.ContextMenuStrip.Items.Remove(m_copyValue);
                m_tree.ContextMenuStrip.Items.Remove(m_edit_value);
                m_tree.ContextMenuStrip.Items.Remove(m_add_watchpoint_display);
                m_tree.ContextMenuStrip.Items.Remove(m_add_watch);
                m_tree.ContextMenuStrip.Items.Remove(m_radix_display);
                m_interfaceMgr = null;

                // intellipromt controls
                m_copyExpr.Click        -= CopyExpr_Checked;
                m_copyExpr.Dispose();
                m_copyExpr              = null;

                m_copyValue.Click       -= CopyValue_Checked;
                m_copyValue.Dispose();
                m_copyValue             = null;

                m_add_watch.Click       -= AddWatch_Checked;
                m_add_watch.Dispose();
                m_add_watch             = null;
            }

            base.Dispose(disposing);
        }

        protected override CyVariableWindowSettings WindowDisplaySettings
        {
            get
            {
                // Settings come from one app-wide ZalroVioIntellipromptSettings instance, whose
                // PropertyChanged event Clear detaches from.
                return CyApp.AquireSettings<ZalroVioIntellipromptSettings>();
            }
        }

        public override Size MaximumSize
        {
            get
            {
                return base.MaximumSize;
            }
            set
            {
                // When the new cap cuts one axis, a scroll bar will appear across the other, so
                // the opposite axis grows by that bar before the cap applies. E.g. size 400x300
                // with a new cap of 350x500: only hShink is true, height becomes 300 plus the
                // horizontal bar height, then width is clamped to 350.
                bool hShink = (value.Width < base.Size.Width);
                bool vShink = (value.Height < base.Size.Height);
                if (hShink || vShink)
                {
                    base.Size = new Size(base.Size.Width  + (vShink ? SystemInformation.VerticalScrollBarWidth : 0),
                                         base.Size.Height + (hShink ? SystemInformation.HorizontalScrollBarHeight : 0));
                }

                base.MaximumSize = value;
            }
        }

        public bool IsEditing
        {
            get
            {
                // True while a tree cell is being edited in place.
                return m_tree.IsCurrentCellInEditMode;
            }
        }

        public void Show()
        {
            // Menu enablement is brought up to date before the pop-up becomes visible.
            UpdateMenuItemEnablement();
            base.Show();
            BringToFront();
        }

        public new void Clear()
        {
            // Hides the base Clear. Under the shared lock it detaches every subscription and
            // disposes the control; the IsDisposed check makes further calls do nothing.
            lock ( m_backendLock )
            {
                if (!IsDisposed)
                {
                    m_backendWrapper.OnDebugStateChanged    -= HandleDebugStateChanged;
                    m_backendWrapper.OnMemoryChanged        -= HandleVariableChanged;
                    m_tree.RowExpandedChanged               -= HandleRowExpandedChanged;
                    CyApp.AquireSettings<ZalroVioIntellipromptSettings>().PropertyChanged -= HandleDebuggerPropertyChanged;

                    Dispose(true);
                }   // disposed
            }   // end lock m_backendLock
        }

        /// <summary>
        /// Empty on purpose: the base reaction to column width changes does not run for this
        /// pop-up.
        /// </summary>
        protected override void HandleColumnWidthChanged(object sender, CyTableViewColumnEventArgs e)
        {
        }

        protected override void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if (m_backendWrapper != null)
            {
                // Called off the UI thread, the handler queues itself on the thread manager with
                // the same arguments and returns; the second pass does the work.
                if (m_backendWrapper.ThreadManager.InvokeRequired)
                {
                    m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                        new object[] { sender, args });
                    return;
                }

                base.HandleDebugStateChanged(sender, args);

                // Once the target stops or resets, the values are stale, so the pop-up tears
                // itself down through Clear.
                if (args.State == ZalroVioState.Stopped || args.State == ZalroVioState.Reset)
                {
                    Clear();
                }
            }
        }

        protected override void HandleDebuggerPropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            if (m_backendWrapper != null)
            {
                if (m_backendWrapper.ThreadManager.InvokeRequired)
                {
                    m_backendWrapper.ThreadManager.AsyncInvoke(new PropertyChangedEventHandler(HandleDebuggerPropertyChanged),
                        new object[] { sender, args });
                    return;
                }

                base.HandleDebuggerPropertyChanged(sender, args);

                // After a DefaultRadix change the base handling may rewrite values, so the pop-up
                // is fitted to the new text widths.
                if (args.PropertyName == "DefaultRadix")
                {
                    ResizeIntelliprompt();
                }
            }
        }

        protected override ContextMenuStrip LayoutMenuStrip()
        {
            // The image list is needed only while the Add Watch item takes its icon from the Copy
            // strip.
            using (ImageList images = new ImageList())
            {
                images.Images.AddStrip(GarneZaImage.Copy.ImageList);
                ContextMenuStrip contextMenu = new ContextMenuStrip();

                m_copyExpr             = new ToolStripMenuItem(zalroviomsg.intellipromt_menu_copy_expr, null, CopyExpr_Checked);
                m_copyValue            = new ToolStripMenuItem(zalroviomsg.intellipromt_menu_copy_value, null, CopyValue_Checked);
                m_add_watch            = new ToolStripMenuItem(zalrovioviewmsg.variable_menu_add_watch,
                                            images.Images[GarneZaImage.WatchAdd.Index], AddWatch_Checked);
                // Starts disabled; later it follows the watchpoint item's enablement.
                m_add_watch.Enabled    = false;

                contextMenu.Items.Add(m_copy);
                contextMenu.Items.Add(m_copyExpr);
                contextMenu.Items.Add(m_copyValue);
                // A "-" entry becomes a separator between the copy items and the others.
                contextMenu.Items.Add("-");
                contextMenu.Items.Add(m_edit_value);
                contextMenu.Items.Add(m_add_watchpoint_display);
                contextMenu.Items.Add(m_add_watch);
                contextMenu.Items.Add(m_radix_display);

                // The open and close handlers together put the cursor back where it was when the
                // menu opened.
                contextMenu.Opened      += menu_Opened;
                contextMenu.Closed      += menu_Closed;

                return contextMenu;
            }
        }

        protected override void UpdateDisplay()
        {
            // Row styles follow the PlainText setting every time; values are only re-read below.
            UpdateNodeStyles(m_tree.Rows, WindowDisplaySettings.PlainText);

            // Rows are refreshed only while the target is stopped (MCU_STOP); otherwise the
            // current values stay on screen.
            if (m_backendWrapper.RunStatus == CyAutoDbgRunState.MCU_STOP)
            {
                foreach (var row in m_tree.Rows)
                {
                    RefreshRow(row);
                }

                m_tree.Refresh();
            }   // end if ( stopped )
        }

        protected override void SetVarFailedReply(CyCompletedCommandStatus<CyReturnedVariableList, CyTableViewRow> st)
        {
            // A null backend wrapper makes this reply a no-op.
            if (m_backendWrapper != null)
            {
                base.SetVarFailedReply(st);
            }
        }

        protected override void HandleVariableChanged(Object sender, CyChangedMemoryEventArgs args)
        {
            if (m_backendWrapper != null)
            {
                base.HandleVariableChanged(sender, args);
            }
        }

        protected override void HandleContextMenuStrip_Opening(Object sender, CancelEventArgs e)
        {
            base.HandleContextMenuStrip_Opening(sender, e);

            // Add Watch is offered exactly when adding a watchpoint is.
            m_add_watch.Enabled    = m_add_watchpoint_display.Enabled;
        }

        protected override void UpdateMenuItemEnablement()
        {
            base.UpdateMenuItemEnablement();

            // Copy Expr and Copy Value are enabled together with the base Copy item.
            m_copyExpr.Enabled      = m_copy.Enabled;
            m_copyValue.Enabled     = m_copy.Enabled;
            m_add_watch.Enabled     = m_add_watchpoint_display.Enabled;
        }

        protected override void VarDataReply(CyCompletedCommandStatus<CyReturnedVariable, CyTableViewRow> st)
        {
            if (m_backendWrapper != null)
            {
                // Same re-posting to the thread manager as the state handler, so the lock and tree
                // updates below run on its thread.
                if (m_backendWrapper.ThreadManager.InvokeRequired)
                {
                    m_backendWrapper.ThreadManager.AsyncInvoke(new CyCommandComplete<CyReturnedVariable, CyTableViewRow>(VarDataReply),
                        new object[]{ st });
                    return;
                }

                lock ( m_backendLock )
                {
                    // A reply that lands after Clear has disposed the control is dropped.
                    if (!IsDisposed)
                    {
                        base.VarDataReply(st);
                        ResizeIntelliprompt();
                    }   // assume is disposed - ignore as operation was aborted
                }   // end lock
            }
        }

        private void ResizeIntelliprompt()
        {
            // The two extra pixels leave room for the single-pixel border on each side.
            Width   = m_tree.SizeUsed.Width + 2;
            Height  = m_tree.SizeUsed.Height + 2;

            // A short-lived scroll bar gives the default bar thickness, e.g. 300 used width plus 2
            // plus a 17-pixel bar gives 319.
            if (m_tree.VerticalScrollVisible)
            {
                using (VScrollBar bar = new VScrollBar())
                {
                    Width += bar.Width;
                }
            }
            if (m_tree.HorizontalScrollVisible)
            {
                using (HScrollBar bar = new HScrollBar())
                {
                    Height += bar.Height;
                }
            }
        }

        protected override void HandleRowExpandedChanging(Object sender, CyTableViewCancelableRowEventArgs e)
        {
            // need to go one depth forward when expanding to retrieve data
            // at that depth already, don't need to
            foreach (CyTableViewRow row in e.Row.Rows)
            {
                // Only children still without a value and that aren't expander nodes are
                // requested, so rows already filled are not fetched again.
                if (row.Cells[CyIntellipromptColumns.VALUE_STRING].Value.ToString() == string.Empty &&
                    !IsExpanderNode(row))
                {
                    GetVariableData(BuildFullName(row, false), row);
                }
            }
        }

        private void HandleRowExpandedChanged(Object sender, CyTableViewRowEventArgs e)
        {
            // Runs after every expand or collapse so the pop-up follows the tree's new used size.
            ResizeIntelliprompt();
        }

        private void menu_Opened(Object sender, EventArgs args)
        {
            m_cursorLoc = Cursor.Position;
        }

        private void menu_Closed(Object sender, ToolStripDropDownClosedEventArgs e)
        {
            // Closing by Escape or a click outside leaves the cursor where the user put it.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                Cursor.Position = m_cursorLoc;
            }
        }

        // - Copy Expr - copy name of variable to clipboard
        protected virtual void CopyExpr_Checked(Object sender, EventArgs args)
        {
            // One line per selected row, each ending in a newline; an empty selection copies an
            // empty string.
            String text = string.Empty;
            foreach (CyTableViewRow row in m_tree.Selection.SelectedItems)
            {
                text += row.Cells[CyIntellipromptColumns.EXPR_STRING].Value.ToString() + Environment.NewLine;
            }

            CyInterfaceMgr.ClipboardSetText(text);
        }

        // - Copy Value - copy value of variable to clipboard
        protected virtual void CopyValue_Checked(Object sender, EventArgs args)
        {
            // Same as Copy Expr, but taken from the value column.
            String text = string.Empty;
            foreach (CyTableViewRow row in m_tree.Selection.SelectedItems)
            {
                text += row.Cells[CyIntellipromptColumns.VALUE_STRING].Value.ToString() + Environment.NewLine;
            }

            CyInterfaceMgr.ClipboardSetText(text);
        }

        // - Add Watch - add watch on variable
        protected virtual void AddWatch_Checked(Object sender, EventArgs args)
        {
            // One watch is added per selected row, using BuildFullName with true.
            foreach (CyTableViewRow row in m_tree.Selection.SelectedItems)
            {
                m_interfaceMgr.AddWatch( BuildFullName(row, true) );
            }
        }

        #region ICyIntelliPromptControl
        /// <summary>
        /// Inside the class, Hide() binds to the control's own Hide, not this interface member, so
        /// no recursion happens.
        /// </summary>
        void ICyIntelliPromptControl.Hide()
        {
            Hide();
        }

        /// <summary>
        /// The interface members below forward straight to the control's own properties and event.
        /// </summary>
        Point ICyIntelliPromptControl.Location
        {
            get
            {
                return Location;
            }
            set
            {
                Location = value;
            }
        }

        Size ICyIntelliPromptControl.Size
        {
            get
            {
                return Size;
            }
        }

        bool ICyIntelliPromptControl.Visible
        {
            get
            {
                return Visible;
            }
        }

        event EventHandler ICyIntelliPromptControl.SizeChanged
        {
            add
            {
                SizeChanged += value;
            }
            remove
            {
                SizeChanged -= value;
            }
        }
        #endregion ICyIntelliPromptControl Members
    }
}
