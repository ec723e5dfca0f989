/*
 * Shows the debugger's breakpoints in a list view, one row per breakpoint, with the breakpoint
 * object kept in the row's Tag, and keeps the toolbar buttons in step with the selection and the
 * list contents. Toolbar and menu actions ask the backend wrapper to create, delete or toggle
 * breakpoints, and rows are added, reformatted or removed when the wrapper raises
 * OnBreakpointChanged. Event handlers that may run on another thread re-post themselves through
 * the wrapper's ThreadManager before touching controls. The Columns menu's check marks decide
 * which columns exist, and PopulateBreakpoints and ReformatItem must add columns and cells in the
 * same order so each cell lands under its header.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointMgrView : CyUserControl
    {
        /// <summary>
        /// Source of the breakpoint list, hit counts and change events; every edit made from this
        /// view goes through it.
        /// </summary>
        private CyBackendWrapper m_backendWrapper;
        /// <summary>
        /// Context menu shown on right click, given the selected breakpoint before it opens.
        /// </summary>
        private CyBreakpointMenu m_menu;
        /// <summary>
        /// Used to jump to a breakpoint's location on double click or Enter.
        /// </summary>
        private CyIndicatorManager m_indicatorMgr;

        public CyBreakpointMgrView(WellaTo fmk, CyBackendWrapper backendWrapper,
                                   CyIndicatorManager indicatorMgr, CyBreakpointMenu menu)
        {
            // fmk is not kept by this control.
            ZalroVio.SuppressUnused(fmk);

            m_backendWrapper = backendWrapper;
            m_indicatorMgr = indicatorMgr;
            m_menu = menu;

            // Must run before SetupButtons and PopulateBreakpoints, which use the controls it
            // creates.
            InitializeComponent();

            CreateControl();

            SetupButtons();
            PopulateBreakpoints();

            AddHelp("Debugger/Breakpoints_Window.htm");

            // Replaces the bracketed designer texts; the two watchpoint menu items keep the texts
            // set in InitializeComponent.
            ExternalizeStrings();

            m_backendWrapper.OnDebugStateChanged += HandleDebugStateChanged;
            m_backendWrapper.OnBreakpointChanged += HandleBreakpointChanged;
            // All three subscriptions are removed again in Dispose.
            CyApp.AquireSettings<CyBreakpointsWindowSettings>().SettingsSaving += HandleSettingsSaving;

            // Applies the current colours and font straight away; the handler ignores both
            // arguments, so nulls are fine.
            HandleSettingsSaving(null, null);

            // This handler is detached in Dispose along with the others.
            m_listview.MouseClick += new MouseEventHandler(m_listview_MouseClick);          
        }
        
        private void ExternalizeStrings()
        {
            m_btnColumns.Text = zalrovioviewmsg.breakpoint_menu_columns;
            m_btnDelete.Text = zalrovioviewmsg.breakpoint_menu_delete;
            m_btnDeleteAll.Text = zalrovioviewmsg.breakpoint_menu_delete_all;
            m_btnDisable.Text = zalrovioviewmsg.breakpoint_menu_disable;
            m_btnDisableAll.Text = cymenunames.disable_breakpoints;
            m_btnNew.Text = zalrovioviewmsg.breakpoint_menu_new;
            m_colCondition.Text = zalrovioviewmsg.breakpoint_column_condition;
            m_colHitCount.Text = zalrovioviewmsg.breakpoint_column_hitcount;
            m_colLocation.Text = zalrovioviewmsg.breakpoint_column_location;
            m_colType.Text = zalrovioviewmsg.breakpoint_column_type;
            m_menuAddress.Text = zalrovioviewmsg.breakpoint_menu_address;
            m_menuCondition.Text = zalrovioviewmsg.breakpoint_column_condition;
            m_menuFileLine.Text = zalrovioviewmsg.breakpoint_menu_fileline;
            m_menuFunction.Text = zalrovioviewmsg.breakpoint_menu_function;
            m_menuHitCount.Text = zalrovioviewmsg.breakpoint_column_hitcount;
            m_menuLocation.Text = zalrovioviewmsg.breakpoint_column_location;
            m_menuType.Text = zalrovioviewmsg.breakpoint_column_type;
            m_fullpath.Text = zalrovioviewmsg.breakpoint_show_full_name;
        }
        
        /// <summary>
        /// One 32-bit ImageList serves both as the row icons, picked by ReformatItem through
        /// ImageIndex, and as the source of toolbar and menu images picked by GarneZaImage indexes.
        /// UpdateEnablementButtons reads images back from m_listview.SmallImageList, so that
        /// assignment has to stay.
        /// </summary>
        private void SetupButtons()
        {
            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth32Bit;
            images.Images.AddStrip(GarneZaImage.Breakpoint.ImageList);

            m_listview.SmallImageList = images;

            m_btnDelete.Image = images.Images[GarneZaImage.BreakpointDelete.Index];
            m_btnDeleteAll.Image = images.Images[GarneZaImage.BreakpointDeleteAll.Index];
            m_btnDisable.Image = images.Images[GarneZaImage.Breakpoint.Index];
            m_btnDisableAll.Image = images.Images[GarneZaImage.BreakpointDisableAll.Index];
            m_menuAddress.Image = images.Images[GarneZaImage.BreakpointAddress.Index];
            m_menuFileLine.Image = images.Images[GarneZaImage.BreakpointFile.Index];
            m_menuFunction.Image = images.Images[GarneZaImage.BreakpointFunction.Index];
            m_menuAddVarWatchpoint.Image = images.Images[GarneZaImage.BreakpointWatch.Index];
            m_menuAddMemWatchpoint.Image = images.Images[GarneZaImage.BreakpointWatchMem.Index];

            // Nothing is selected yet, so the per-item buttons start disabled; the All buttons
            // depend only on whether the wrapper holds any breakpoints.
            m_btnDisable.Enabled = false;
            m_btnDelete.Enabled = false;
            m_btnDeleteAll.Enabled = (m_backendWrapper.Breakpoints.Count > 0);
            m_btnDisableAll.Enabled = (m_backendWrapper.Breakpoints.Count > 0);
        }

        /// <summary>
        /// The Type column is always first; the others follow in the fixed order Location, Hit
        /// Count, Condition, which is also the order ReformatItem adds cells. For example, with
        /// only Hit Count checked the columns are Type and Hit Count, and each row gets its title
        /// plus one hit-count cell.
        /// </summary>
        private void PopulateBreakpoints()
        {
            m_listview.Columns.Clear();
            m_listview.Columns.Add(m_colType);
            if (m_menuLocation.Checked) m_listview.Columns.Add(m_colLocation);
            if (m_menuHitCount.Checked) m_listview.Columns.Add(m_colHitCount);
            if (m_menuCondition.Checked) m_listview.Columns.Add(m_colCondition);

            // Update main button state since we have blown away the control
            m_listview_ItemSelectionChanged(null, null);

            // Rows are rebuilt in the wrapper's order, and m_fullpath_CheckedChanged pairs rows
            // with breakpoints by that position.
            m_listview.Items.Clear();
            foreach (CyBreakpoint bpt in m_backendWrapper.Breakpoints)
            {
                AddToView(bpt);
            }
        }

        /// <summary>
        /// The Tag is how every other method maps a row back to its breakpoint; new rows go at the
        /// end of the list.
        /// </summary>
        private void AddToView(CyBreakpoint bpt)
        {
            ListViewItem item = new ListViewItem();
            item.Tag = bpt;
            ReformatItem(item);

            m_listview.Items.Add(item);
        }

        /// <summary>
        /// Tags are compared by reference, so the removed event must carry the same object that was
        /// added.
        /// </summary>
        private void RemoveFromView(CyBreakpoint bpt)
        {
            foreach (ListViewItem item in m_listview.Items)
            {
                if (item.Tag == bpt)
                {
                    m_listview.Items.Remove(item);
                }
            }
        }

        /// <summary>
        /// Reformatting in place keeps the row's position and selection, which deleting and
        /// re-adding would lose.
        /// </summary>
        private void UpdateBreakpointListView(CyBreakpoint bpt)
        {
            for (int item = 0; item < m_listview.Items.Count; item++)
            {
                if (m_listview.Items[item].Tag == bpt)
                {
                    // Update the view, don't delete and add
                    ReformatItem(m_listview.Items[item]);
                }
            }

            // Workaround to force update the list view.
            m_btnDisableAll.Visible = false;
            m_btnDisable.Visible = false;
            // Refreshes texts and images of the two toggle buttons, since a modified breakpoint
            // may have changed its enabled state.
            UpdateEnablementButtons();
            m_btnDisable.Visible = true;
            m_btnDisableAll.Visible = true;
        }

        /// <summary>
        /// Rebuilds a row entirely from its Tag. Checked mirrors bpt.Enabled; the designer does not
        /// turn on check boxes, so Checked serves as the stored enabled state that
        /// UpdateEnablementButtons, m_btnDisable_Click and m_btnDisableAll_Click read.
        /// </summary>
        private void ReformatItem(ListViewItem item)
        {
            CyBreakpoint bpt = (CyBreakpoint)item.Tag;
            item.ImageIndex = CyBreakpointIndicator.GetImageIndex(bpt);
            item.Checked = bpt.Enabled;

            // Clearing first lets column changes take effect; setting Text below restores the
            // first cell.
            item.SubItems.Clear();

            // A breakpoint of none of these five types gets no title from this chain.
            if (bpt is CyFileLineBreakpoint) item.Text = zalroviomsg.breakpoint_title_file;
            else if (bpt is CyFunctionBreakpoint) item.Text = zalroviomsg.breakpoint_title_function;
            else if (bpt is CyAddressBreakpoint) item.Text = zalroviomsg.breakpoint_title_address;
            else if (bpt is CyWatchpoint) item.Text = zalroviomsg.breakpoint_watch_title;
            else if (bpt is CyMemoryWatchpoint) item.Text = zalroviomsg.breakpoint_watchmem_title;

            // Fetched from the wrapper on each reformat, so the shown count is current only as of
            // the last reformat or repopulate.
            uint currentHitCount = m_backendWrapper.GetBreakpointHitCount(bpt);

            if (m_menuLocation.Checked) item.SubItems.Add(GetLocation(bpt));
            if (m_menuHitCount.Checked)
            {
                // Shows the target and current counts, with a target of 0 shown as 1. For example,
                // HitCount 0 and current 3 format with 1 and 3; HitCount 5 and current 2 format
                // with 5 and 2.
                item.SubItems.Add(String.Format(zalrovioviewmsg.breakpoint_hitcount_text, 
                    (bpt.HitCount == 0) ? 1 : bpt.HitCount, currentHitCount));
            }

            if (m_menuCondition.Checked)
            {
                // Only an exact empty string shows the none text; any other value, whitespace
                // included, is shown as stored.
                if (bpt.Condition == string.Empty)
                {
                    item.SubItems.Add(zalrovioviewmsg.breakpoint_condition_none);
                }
                else
                {
                    item.SubItems.Add(bpt.Condition);
                }
            }
        }

        private string GetLocation(CyBreakpoint bpt)
        {
            string location;

            if (bpt is CyFileLineBreakpoint)
            {
                if (m_fullpath.Checked)
                {
                    location = bpt.Location;
                }
                else
                {
                    CyFileLineBreakpoint fbpt = (CyFileLineBreakpoint)bpt;
                    location = System.IO.Path.GetFileName(fbpt.Filename) + ":" + fbpt.Line;
                }
            }
            else
            {
                location = bpt.Location;
            }

            return location;
        }

        /// <summary>
        /// Counts rows here, while SetupButtons counts the wrapper's breakpoints.
        /// </summary>
        private void UpdateGlobalButtons()
        {
            m_btnDeleteAll.Enabled = m_listview.Items.Count > 0;
            m_btnDisableAll.Enabled = m_listview.Items.Count > 0;
        }

        /// <summary>
        /// Also called with nulls from PopulateBreakpoints; sender and args are not read.
        /// </summary>
        private void m_listview_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs args)
        {
            UpdateEnablementButtons();
            bool selected = m_listview.SelectedItems.Count > 0;
            m_btnDisable.Enabled = selected;
            m_btnDelete.Enabled = selected;
        }

        /// <summary>
        /// MultiSelect is off, so the menu gets at most one breakpoint; it opens at the click point
        /// relative to the list view.
        /// </summary>
        private void m_listview_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && m_listview.SelectedItems.Count > 0)
            {
                m_menu.Selected = new CyBreakpoint[] { (CyBreakpoint)m_listview.SelectedItems[0].Tag };
                m_menu.Show(m_listview, e.Location);
            }
        }

        /// <summary>
        /// The single toggle offers disable when the selected row is enabled and enable otherwise.
        /// The All toggle decides from the wrapper's first breakpoint only, so with mixed states it
        /// follows breakpoint 0. With no selection or no breakpoints, the matching button keeps its
        /// previous text and image.
        /// </summary>
        private void UpdateEnablementButtons()
        {
            if (m_listview.SelectedItems.Count > 0)
            {
                bool enabled = m_listview.SelectedItems[0].Checked;
                m_btnDisable.Text = enabled ? zalroviomsg.breakpointmgr_menu_disable : zalroviomsg.breakpointmgr_menu_enable;
                m_btnDisable.Image = enabled ? m_listview.SmallImageList.Images[GarneZaImage.BreakpointDisabled.Index] :
                m_listview.SmallImageList.Images[GarneZaImage.Breakpoint.Index];
            }
            if (m_backendWrapper.Breakpoints.Count > 0)
            {
                bool enabled = m_backendWrapper.Breakpoints[0].Enabled;
                m_btnDisableAll.Text = enabled ? cymenunames.disable_breakpoints : cymenunames.enable_breakpoints;
                m_btnDisableAll.Image = enabled ? m_listview.SmallImageList.Images[GarneZaImage.BreakpointDisableAll.Index] :
                m_listview.SmallImageList.Images[GarneZaImage.BreakpointEnableAll.Index];
            }
        }

        /// <summary>
        /// Records the selected index before acting so that selection can be restored afterwards.
        /// With three rows and the last selected, if Delete has already removed it, Items.Count is
        /// 2, so the new last row, index 1, is selected instead.
        /// </summary>
        private void m_listview_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_listview.SelectedItems.Count <= 0)
            {
                return;
            }

            int currentIndex = m_listview.SelectedItems[0].Index;
            if (e.KeyCode == Keys.Delete)
            {
                m_btnDelete_Click(sender, e);
            }
            if (e.KeyCode == Keys.Enter)
            {
                // The double-click handler ignores its arguments, so Enter reuses it with nulls.
                m_listview_MouseDoubleClick(null, null);
            }

            if (m_listview.Items.Count > currentIndex)
            {
                m_listview.Items[currentIndex].Selected = true;
            }
            else if (m_listview.Items.Count > 0)
            {
                m_listview.Items[m_listview.Items.Count - 1].Selected = true;
            }
        }

        /// <summary>
        /// Navigates to the selected row, not to the row under the pointer.
        /// </summary>
        private void m_listview_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (m_listview.SelectedItems.Count > 0)
            {
                m_indicatorMgr.GoToBreakpoint((CyBreakpoint)m_listview.SelectedItems[0].Tag);
            }
        }

        /// <summary>
        /// Wired to Click rather than CheckedChanged. SubItems[1] is the Location cell because
        /// Location, when shown, always comes straight after Type. Rows are matched to breakpoints
        /// by position in the wrapper's list, and only file-line rows change.
        /// </summary>
        private void m_fullpath_CheckedChanged(object sender, EventArgs e)
        {
            if (m_menuLocation.Checked)
            {
                int index = 0;
                foreach (CyBreakpoint bpt in m_backendWrapper.Breakpoints)
                {
                    if (bpt is CyFileLineBreakpoint)
                    {
                        ListViewItem item = m_listview.Items[index];
                        item.SubItems[1].Text = GetLocation(bpt);
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Each of the dialogs below is modal and disposed when it closes. This handler adds no row
        /// itself; rows appear from the wrapper's CREATED event or the next repopulate.
        /// </summary>
        private void m_menuAddress_Click(object sender, EventArgs e)
        {
            CyBreakpointAddressForm form = new CyBreakpointAddressForm(m_backendWrapper);
            form.ShowDialog();
            form.Dispose();
        }

        private void m_menuFileLine_Click(object sender, EventArgs e)
        {
            CyBreakpointFileLineForm form = new CyBreakpointFileLineForm(m_backendWrapper);
            form.ShowDialog();
            form.Dispose();
        }

        private void m_menuFunction_Click(object sender, EventArgs e)
        {
            CyBreakpointFunctionForm form = new CyBreakpointFunctionForm(m_backendWrapper);
            form.ShowDialog();
            form.Dispose();
        }

        private void m_menuVariable_Click(object sender, EventArgs e)
        {
            CyBreakpointWatchForm form = new CyBreakpointWatchForm(m_backendWrapper);
            form.ShowDialog();
            form.Dispose();
        }

        private void m_menuMemory_Click(object sender, EventArgs e)
        {
            CyBreakpointWatchMemForm form = new CyBreakpointWatchMemForm(m_backendWrapper);
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// Only asks the wrapper; the row disappears when the REMOVED event arrives.
        /// </summary>
        private void m_btnDelete_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in m_listview.SelectedItems)
            {
                m_backendWrapper.RemoveBreakpoint((CyBreakpoint)item.Tag);
            }
        }

        /// <summary>
        /// The new state is the inverse of the first selected row and is applied to every selected
        /// row.
        /// </summary>
        private void m_btnDisable_Click(object sender, EventArgs e)
        {
            if (m_listview.SelectedItems.Count > 0)
            {
                bool newState = !m_listview.SelectedItems[0].Checked;
                foreach (ListViewItem item in m_listview.SelectedItems)
                {
                    m_backendWrapper.UpdateBreakpointEnabled((CyBreakpoint)item.Tag, newState);
                }
            }
        }

        private void m_btnDeleteAll_Click(object sender, EventArgs e)
        {
            m_backendWrapper.ClearAllBreakpoints(true);
        }

        /// <summary>
        /// Targets the inverse of the first row's state, while the button's label comes from the
        /// wrapper's first breakpoint.
        /// </summary>
        private void m_btnDisableAll_Click(object sender, EventArgs e)
        {
            if (m_listview.Items.Count > 0)
            {
                m_backendWrapper.BreakpointToggleAll(!m_listview.Items[0].Checked);
            }
        }

        /// <summary>
        /// Rebuilds columns and rows from the menu items' Checked flags, which CheckOnClick flips;
        /// the Type item is disabled, so that column cannot be hidden.
        /// </summary>
        private void Columns_Clicked(object sender, EventArgs e)
        {
            PopulateBreakpoints();
        }

        #region Handlers

        /// <summary>
        /// When called off the owning thread, it re-posts itself with the same arguments and
        /// returns, so the list is only changed on that thread. Created and removed events change
        /// the row count, so they refresh the All buttons; modified events reformat matching rows,
        /// and other change values are ignored.
        /// </summary>
        private void HandleBreakpointChanged(object sender, CyBreakpointEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CyBreakpointEventArgs>(HandleBreakpointChanged), 
                                                                 new object[] { sender, args });
                return;
            }    

            switch (args.Change)
            {
                case CyBreakpointChangeType.CREATED:
                    AddToView(args.Breakpoint);
                    UpdateGlobalButtons();
                    break;

                case CyBreakpointChangeType.MODIFIED:
                    UpdateBreakpointListView(args.Breakpoint);
                    break;

                case CyBreakpointChangeType.REMOVED:
                    RemoveFromView(args.Breakpoint);
                    UpdateGlobalButtons();
                    break;
            }
        }

        /// <summary>
        /// On termination every row is rebuilt, re-reading states and hit counts from the wrapper.
        /// </summary>
        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                                                                 new object[] { sender, args });
                return;
            }    

            if (args.State == ZalroVioState.TERMINATED)
            {
                PopulateBreakpoints();
            }
        }

        /// <summary>
        /// Copies the plain-text colours and font from the window settings onto the list; arguments
        /// are unused, which allows the constructor's null call.
        /// </summary>
        private void HandleSettingsSaving(object sender, CancelEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CancelEventArgs>(HandleSettingsSaving),
                                                                 new object[] { sender, args });
                return;
            }    

            CyBreakpointsWindowSettings settings = CyApp.AquireSettings<CyBreakpointsWindowSettings>();

            m_listview.ForeColor = settings.PlainText.Foreground;
            m_listview.BackColor = settings.PlainText.Background;
            m_listview.Font = settings.PlainText.FontType;
        }

        #endregion

        #region Clean Up

        /// <summary>
        /// Detaches from the wrapper and the settings object so they no longer hold delegates to
        /// this control, then unhooks the designer-wired handlers and drops references before
        /// disposing components and the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_listview.MouseClick -= new MouseEventHandler(m_listview_MouseClick);

                m_backendWrapper.OnBreakpointChanged -= HandleBreakpointChanged;
                m_backendWrapper.OnDebugStateChanged -= HandleDebugStateChanged;
                CyApp.AquireSettings<CyBreakpointsWindowSettings>().SettingsSaving -= HandleSettingsSaving;

                m_fullpath.Click -= m_fullpath_CheckedChanged;
                m_btnDisableAll.Click -= m_btnDisableAll_Click;
                m_btnDeleteAll.Click -= m_btnDeleteAll_Click;
                m_btnDisable.Click -= m_btnDisable_Click;
                m_btnDelete.Click -= m_btnDelete_Click;
                m_menuFunction.Click -= m_menuFunction_Click;
                m_menuFileLine.Click -= m_menuFileLine_Click;
                m_menuAddress.Click -= m_menuAddress_Click;
                m_menuAddVarWatchpoint.Click -= m_menuVariable_Click;
                m_menuAddMemWatchpoint.Click -= m_menuMemory_Click;
                m_menuCondition.Click -= Columns_Clicked;
                m_menuHitCount.Click -= Columns_Clicked;
                m_menuLocation.Click -= Columns_Clicked;

                m_menu = null;
                m_backendWrapper = null;
                m_indicatorMgr = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
