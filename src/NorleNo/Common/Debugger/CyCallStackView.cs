/*
 * Shows the debugger call stack in a details ListView and lets the user switch to, or run to, a
 * selected frame. Backend stack events, run-state events and settings saves are marshalled to the
 * UI thread through the wrapper's ThreadManager. Stack and run-state events lead to
 * UpdateViewData, which rebuilds every column and row from the wrapper's Stack and the six display
 * toggles in the context menu. Switching frames moves the row icon and disables the view before
 * asking the backend. Its completion callback then re-syncs the selection with StackLevel and
 * re-enables the view. Running to a frame steps out and leaves the view disabled until the next
 * stopped state rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using System.Collections;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;
using NorleNo.Framework;

//******************************************************************************/
// CyCallStackView
//******************************************************************************/
namespace NorleNo.Common.Debugger
{
    public class CyCallStackView : CyUserControl
    {
        #region Column Ids
        /// <summary>
        /// Column positions when every optional column is shown; UpdateViewData skips unchecked
        /// columns, so the file, line and offset columns can shift left.
        /// </summary>
        const int COL_LEVEL    = 0;
        const int COL_FUNCTION = 1;
        const int COL_FILE     = 2;
        const int COL_LINE     = 3;
        const int COL_OFFSET   = 4;
        /// <summary>
        /// Placeholder text for an empty function or file name, a line number equal to
        /// uint.MaxValue, or an address that is ulong.MaxValue or fails to convert.
        /// </summary>
        const string UNKOWN_ENTRY = "??????";
        #endregion
        #region Member Variables
        /// <summary>
        /// Supplies the stack, StackLevel, run state and thread marshalling; set in the
        /// constructor, dereferenced by every handler and cleared in Dispose.
        /// </summary>
        CyBackendWrapper m_backendWrapper = null;

        /// <summary>
        /// Menu items are kept as fields so UpdateViewData can read the display toggles' Checked
        /// state and the selection handler can enable the copy, switch and run items.
        /// </summary>
        ToolStripMenuItem m_copy = null;
        ToolStripMenuItem m_select_all = null;
        ToolStripMenuItem m_switch_frame = null;
        ToolStripMenuItem m_run_to_frame = null;
        ToolStripMenuItem m_module_name = null;
        ToolStripMenuItem m_parameter_name = null;
        ToolStripMenuItem m_parameter_type = null;
        ToolStripMenuItem m_parameter_value = null;
        ToolStripMenuItem m_line_number = null;
        ToolStripMenuItem m_byte_offset = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ListView m_callstack;

        #endregion
        #region Constructors
        /// <summary>
        /// The order matters: the list and menu must exist before the wrapper-driven handlers run,
        /// and the wrapper must be assigned before they reach ThreadManager.
        /// </summary>
        internal CyCallStackView(CyBackendWrapper backendWrapper)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Creates the control and its handle immediately, before any handler below sets
            // Enabled or fills the list.
            CreateControl();

            // The menu must exist before the first UpdateViewData call below, which reads its
            // toggles.
            m_callstack.ContextMenuStrip = CreateMenuStrip();

            // Assigned before the handlers are invoked directly below, since each of them reaches
            // ThreadManager through this field.
            m_backendWrapper = backendWrapper;

            AddHelp("Debugger/Call_Stack_Window.htm");
            ExternalizeStrings();

            // Both subscriptions are removed again in Dispose.
            m_backendWrapper.OnStackChanged += new EventHandler<EventArgs>(HandleStackChanged);
            m_backendWrapper.OnDebugStateChanged += new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);

            // Supplies the current-line and current-stack row icons whose indexes GetImage
            // returns.
            ImageList imgs = new ImageList();
            imgs.Images.AddStrip(GarneZaImage.CurrentLine.ImageList);
            m_callstack.SmallImageList = imgs;

            // Listen for settings updates
            CyApp.AquireSettings<CyCallStackWindowSettings>().SettingsSaving += new System.Configuration.SettingsSavingEventHandler(HandleSettingsSaving);
            // Called directly with null arguments to apply the current colors and font now and, if
            // the target is already stopped, to fill the list without waiting for an event.
            HandleSettingsSaving(null, null);
            HandleDebugStateChanged(null, null);
        }
        #endregion
        void ExternalizeStrings()
        {
        }
        /// <summary>
        /// Builds the context menu: copy and select-all, the two frame commands, then six checkable
        /// toggles for the parts shown in each row.
        /// </summary>
        ContextMenuStrip CreateMenuStrip() 
        {
            ContextMenuStrip strip = new ContextMenuStrip();

            // The image list is needed only while the items pick their icons, and the using block
            // disposes it afterwards.
            using (ImageList imgList = new ImageList()) 
            {
                imgList.Images.AddStrip(GarneZaImage.Copy.ImageList);

                m_copy = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_copy, imgList.Images[GarneZaImage.Copy.Index], Copy_Checked);
                m_select_all = new ToolStripMenuItem(zalrovioviewmsg.generic_menu_select_all, null, SelectAll_Checked);
                m_switch_frame = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_switch_frame, imgList.Images[GarneZaImage.ViewCode.Index], SwitchToFrame_Checked);
                m_run_to_frame = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_runto_frame, imgList.Images[GarneZaImage.RunToLine.Index], RunToFrame_Checked);
                // All six display toggles share MenuItem_Checked, which flips the clicked item and
                // rebuilds the list.
                m_module_name = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_show_module, null, MenuItem_Checked);
                m_parameter_type = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_show_param_type, null, MenuItem_Checked);
                m_parameter_name = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_show_param_name, null, MenuItem_Checked);
                m_parameter_value = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_show_param_value, null, MenuItem_Checked);
                m_line_number = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_show_line, null, MenuItem_Checked);
                m_byte_offset = new ToolStripMenuItem(zalrovioviewmsg.callstack_menu_show_offset, null, MenuItem_Checked);
            }

            strip.Items.Add(m_copy);
            strip.Items.Add(m_select_all);
            strip.Items.Add("-");
            strip.Items.Add(m_switch_frame);
            strip.Items.Add(m_run_to_frame);
            strip.Items.Add("-");
            strip.Items.Add(m_module_name);
            strip.Items.Add(m_parameter_type);
            strip.Items.Add(m_parameter_name);
            strip.Items.Add(m_parameter_value);
            strip.Items.Add(m_line_number);
            strip.Items.Add(m_byte_offset);

            // Frame commands start disabled; m_callstack_SelectedIndexChanged enables them once a
            // row is selected.
            m_switch_frame.Enabled = false;
            m_run_to_frame.Enabled = false;

            // Every optional column and parameter part starts visible.
            m_module_name.Checked = true;
            m_parameter_type.Checked = true;
            m_parameter_name.Checked = true;
            m_parameter_value.Checked = true;
            m_line_number.Checked = true;
            m_byte_offset.Checked = true;

            return strip;
        }
        /// <summary>
        /// Level 0 is the executing frame and gets the current-line icon; any deeper level gets the
        /// current-stack icon.
        /// </summary>
        int GetImage(int level)
        {
            return (level == 0) ? GarneZaImage.CurrentLine.Index : GarneZaImage.CurrentStack.Index;
        }
        /// <summary>
        /// Rebuilds all headers and rows from the backend stack, then selects and marks the row at
        /// StackLevel and re-enables the view.
        /// </summary>
        void UpdateViewData()
        {
            // While the run state is Invalid, the previous rows and headers are left unchanged.
            if( m_backendWrapper.RunStatus == CyAutoDbgRunState.Invalid )
                return;

            // Clear the list before adding any items
            m_callstack.Clear();
            // ListView.Clear also removed the columns, so headers are re-added in display order.
            // Level and function are always added; file, line and offset are added only when
            // checked. Each row below must add its subitems in this same order.
            m_callstack.Columns.Add(zalrovioviewmsg.callstack_column_level);
            m_callstack.Columns.Add(zalrovioviewmsg.callstack_column_function);

            if (m_module_name.Checked)
            {
                m_callstack.Columns.Add(zalrovioviewmsg.callstack_column_file);
            }

            if (m_line_number.Checked)
            {
                m_callstack.Columns.Add(zalrovioviewmsg.callstack_column_line);
            }

            if (m_byte_offset.Checked)
            {
                m_callstack.Columns.Add(zalrovioviewmsg.callstack_column_offset);
            }

            // With no stack, the list keeps only its headers, and the method returns before
            // FillArea or Enabled is reached.
            if( m_backendWrapper.Stack == null )
                return;
            
            foreach( CyCallStack cs in m_backendWrapper.Stack )
            {
                // The first column is the frame level; the signature, file, line and offset follow
                // as subitems.
                ListViewItem item = new ListViewItem(cs.Level.ToString());

                StringBuilder str = new StringBuilder();
                // With every parameter part checked, arguments (int a, 5) and (char b, 7) build
                // "foo(int a = 5, char b = 7)"; an empty function name becomes "??????(...)".
                str.Append(string.Empty != cs.Function ? cs.Function : UNKOWN_ENTRY);
                str.Append('(');
            
                if( cs.Arguments != null && 0 < cs.Arguments.Length )
                {
                    foreach( CyReturnedValueType v in cs.Arguments )
                    {
	                    if (m_parameter_type.Checked)
	                    {
                            str.Append(v.Type + " ");
	                    }

	                    if (m_parameter_name.Checked)
	                    {
                            str.Append(v.Expression);
	                    }

	                    if (m_parameter_value.Checked)
	                    {
                            str.Append(" = " + v.Value);
	                    }

	                    // The separator is added only when some part of the argument is shown, so
	                    // hiding all three parts gives "foo()".
	                    if (m_parameter_name.Checked || m_parameter_type.Checked ||
	                        m_parameter_value.Checked)
                        {
                            str.Append(", ");
	                    }
                    }

	                // Drops the last ", ". In "foo(int a = 5, " the final two characters are cut
	                // before ")" is appended.
	                if (m_parameter_name.Checked || m_parameter_type.Checked ||
                        m_parameter_value.Checked) 
	                {
                        str.Remove(str.Length - 2, 2);
	                }
                }

                str.Append(')');
                item.SubItems.Add(str.ToString());

                if (m_module_name.Checked) 
                {
                    item.SubItems.Add(string.Empty != cs.FileName ? cs.FileName : UNKOWN_ENTRY);
                }

                if (m_line_number.Checked) 
                {
                    // uint.MaxValue marks an unknown line.
                    item.SubItems.Add(uint.MaxValue != cs.LineNumber  ? cs.LineNumber.ToString() : UNKOWN_ENTRY);
                }

                if (m_byte_offset.Checked) 
                {
                    string address_string = UNKOWN_ENTRY;

                    // ulong.MaxValue marks an unknown address, and no conversion is attempted.
                    if (cs.Address != ulong.MaxValue) 
                    {
                        ZalroVioAddress debug_address;
                        // The backend address is passed as a UInt32 and converted into the
                        // device's address form; if the conversion reports an error, the
                        // placeholder stays.
                        CyErr err = m_backendWrapper.DeviceHardware.CreateAddressFromBackend((UInt32)cs.Address, out debug_address);
                        if (err.IsOk) 
                        {
                            address_string = debug_address.ToString();
                        }
                    }

                    item.SubItems.Add(address_string);
                }

                m_callstack.Items.Add(item);
            }

            // Fill out the whole area and select the stack level
            FillArea();
            // StackLevel is used directly as a row index, so it must lie between 0 and Items.Count
            // - 1.
            if ((m_callstack.Items != null) && (0 < m_callstack.Items.Count))
            {
                m_callstack.Items[m_backendWrapper.StackLevel].Selected = true;
                m_callstack.Items[m_backendWrapper.StackLevel].ImageIndex = GetImage(m_backendWrapper.StackLevel);
            }

            // after update, set the CalStackView is Enabled
            Enabled = true;
        }
        /// <summary>
        /// Sizes each column to its content and, if the columns are narrower than the control,
        /// scales all of them up by one ratio; wider content keeps its natural widths.
        /// </summary>
        void FillArea()
        {
            m_callstack.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

            int width = 0;
            foreach (ColumnHeader ch in m_callstack.Columns) 
            {
                width += ch.Width;
            }

            // Example: with the control 600 wide and the columns summing to 300, the ratio is 2
            // and each column doubles; a ratio of 1 or less changes nothing.
            double ratio = Width / (double)width;

            if (1 < ratio) 
            {
                foreach (ColumnHeader ch in m_callstack.Columns) 
                {
                    ch.Width = (int)(ch.Width * ratio);
                }
            }
        }
        /// <summary>
        /// Completion callback for SetStackFrame. It re-marks the selection and icon from the
        /// backend's StackLevel and re-enables the view that SwitchToStackFrame disabled.
        /// </summary>
        internal void SetStackFrameErrorCallback(CyCompletedCommandStatus<int> st)
        {
            // Re-queues itself with the same status through AsyncInvoke and returns, so the list
            // is touched only where InvokeRequired is false.
            if( m_backendWrapper.ThreadManager.InvokeRequired )
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyCommandComplete<int>(SetStackFrameErrorCallback),
                    new object[] { st });

                return;
            }
        	// Only the row at StackLevel keeps the selection and an icon. Every other row loses
        	// both, which undoes the early icon move if the backend settled on another level.
        	int index=0;
        	foreach(ListViewItem item in m_callstack.Items) 
        	{
        		item.Selected = index == m_backendWrapper.StackLevel;
        		item.ImageIndex = item.Selected ? GetImage(index) : -1;
        		index++;
        	}
            // after set_stack_frame, set the CalStackView is Enabled
            Enabled = true;
        }
        /// <summary>
        /// Rebuilds the list when the target stops and disables the view in any other state.
        /// </summary>
        void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            if( m_backendWrapper.ThreadManager.InvokeRequired )
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                    new object[] { sender, args });

                return;
            }

            if( m_backendWrapper.RunStatus == CyAutoDbgRunState.Stopped )
            {
                UpdateViewData();
            }
            else
            {
                // The rows stay as they were but greyed out until the next stop rebuilds them.
                Enabled = false;
            }
        }
        /// <summary>
        /// Marshals to the UI thread in the same way as the other handlers, then rebuilds
        /// unconditionally, unlike the debug-state handler.
        /// </summary>
        void HandleStackChanged(object sender, EventArgs args)
        {
            if( m_backendWrapper.ThreadManager.InvokeRequired )
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler(HandleStackChanged),
                    new object[] { sender, args });

                return;
            }

            UpdateViewData();
        }
        /// <summary>
        /// Applies the call-stack window's plain-text foreground, background and font to the list;
        /// it runs at construction and on every save of those settings.
        /// </summary>
        void HandleSettingsSaving(object sender, System.ComponentModel.CancelEventArgs args)
        {
            if( m_backendWrapper.ThreadManager.InvokeRequired )
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<System.ComponentModel.CancelEventArgs>(HandleSettingsSaving),
                    new object[] { sender, args });

                return;
            }

            CyCallStackWindowSettings settings = CyApp.AquireSettings<CyCallStackWindowSettings>();
            m_callstack.ForeColor = settings.PlainText.Foreground;
            m_callstack.BackColor = settings.PlainText.Background;
            m_callstack.Font = settings.PlainText.FontType;
        }
        /// <summary>
        /// Handles the Resize event of the CyCallStackView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CyCallStackView_Resize(object sender, EventArgs e)
        {
            // The list is kept the same size as the control.
            m_callstack.Size = Size;

            if (1 < m_callstack.Columns.Count)
            {
                // A width of -2 tells the ListView to auto-size the function column to its
                // heading.
                m_callstack.Columns[1].Width = -2;
            }
        }

        private void m_callstack_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The copy and switch items need a selected row.
            m_switch_frame.Enabled = (m_callstack.SelectedItems.Count > 0);
            // Run-to also needs the first selected row to be below level 0, since level 0 is the
            // frame already executing; the short-circuit avoids reading SelectedIndices when
            // nothing is selected.
            m_run_to_frame.Enabled = m_switch_frame.Enabled && m_callstack.SelectedIndices[0] > 0;
            m_copy.Enabled = m_switch_frame.Enabled;
        }

        private void m_callstack_DoubleClick(object sender, EventArgs e)
        {
            SwitchToFrame_Checked(sender, e);
        }

        /// <summary>
        /// Copies each selected row as its cells joined by single spaces, including a trailing
        /// space, with one line per row.
        /// </summary>
        private void Copy_Checked(object sender, EventArgs args)
        {
            StringBuilder sb = new StringBuilder();

            foreach (ListViewItem item in m_callstack.SelectedItems)
            {
                foreach (ListViewItem.ListViewSubItem lvsi in item.SubItems)
                {
                    sb.Append(lvsi.Text).Append(" ");
                }
                sb.AppendLine();
            }

            CyInterfaceMgr.ClipboardSetText(sb.ToString());
        }

        /// <summary>
        /// Selecting each row raises SelectedIndexChanged, which enables the copy and frame
        /// commands.
        /// </summary>
        private void SelectAll_Checked(object sender, EventArgs args)
        {
            foreach (ListViewItem item in m_callstack.Items) 
            {
                item.Selected = true;
            }
        }

        /// <summary>
        /// Also reached from a double-click; expects a selected row and takes the first selected
        /// index as the frame number.
        /// </summary>
        private void SwitchToFrame_Checked(object sender, EventArgs args)
        {
            int frameIndex = m_callstack.SelectedIndices[0];

            SwitchToStackFrame(frameIndex);
        }

        /// <summary>
        /// Expects a selected row; the first selected index becomes the frame to run to.
        /// </summary>
        private void RunToFrame_Checked(object sender, EventArgs args)
        {
            int frameIndex = m_callstack.SelectedIndices[0];

            RunToStackFrame(frameIndex);
        }

        /// <summary>
        /// The toggles are flipped here by hand, and the whole list is rebuilt so that columns and
        /// signatures follow the new setting.
        /// </summary>
        private void MenuItem_Checked(object sender, EventArgs args)
        {
            ToolStripMenuItem menu = (ToolStripMenuItem)sender;

            menu.Checked = !menu.Checked;
            UpdateViewData();
        }

        /// <summary>
        /// Uses SetStackFrameErrorCallback as the completion, so the view is re-synced and
        /// re-enabled when the backend answers.
        /// </summary>
        internal CyErr SwitchToStackFrame(int frameIndex)
        {
            return SwitchToStackFrame(new CyCommandComplete<int>(SetStackFrameErrorCallback), frameIndex);
        }

        /// <summary>
        /// Example: StackLevel 0 and frameIndex 2 clear every icon, give row 2 the current-stack
        /// icon, disable the view and request frame 2. Re-choosing the current frame only moves the
        /// editor to its indicator and returns Ok.
        /// </summary>
        internal CyErr SwitchToStackFrame(CyCommandComplete<int> cb, int frameIndex)
        {
            CyErr err = CyErr.Ok;

            if (m_backendWrapper.StackLevel != frameIndex)
            {
                foreach (ListViewItem item in m_callstack.Items) 
                {
                    item.ImageIndex = -1;
                }

                m_callstack.Items[frameIndex].ImageIndex = GetImage(frameIndex);

                Enabled = false;
                err = m_backendWrapper.SetStackFrame(frameIndex, cb);
            } 
            else
            {
                // Frame 0 jumps to the current-line indicator, and any other frame jumps to the
                // current-stack indicator.
                if (0 == frameIndex) 
                {
                    CyCurrentLineIndicator.GoToIndicator(WellaTo.MainFramework.DocumentManager);
                }
                else
                {
                    CyCurrentStackIndicator.GoToIndicator(WellaTo.MainFramework.DocumentManager);
                }
            }

            return err;
        }

        /// <summary>
        /// Frame 1 uses a plain step-out, and deeper frames step out frameIndex levels. Frame 0 or
        /// a negative index does nothing and returns Ok. The disabled view is re-enabled when the
        /// next Stopped state rebuilds it.
        /// </summary>
        internal CyErr RunToStackFrame(int frameIndex)
        {
            CyErr err = CyErr.Ok;

            if (1 == frameIndex) 
            {
                err = m_backendWrapper.StepOut();
                Enabled = false;
            } 
            else if (1 < frameIndex)
            {
                err = m_backendWrapper.StepOut(frameIndex);
                Enabled = false;
            }
            return err;
        }

        /// <summary>
        /// Same frame rules as RunToStackFrame, but issued through the wrapper's Sync object.
        /// </summary>
        internal CyErr RunToStackFrameAuto(int frameIndex)
        {
            CyErr err = CyErr.Ok;

            if (1 == frameIndex) 
            {
                err = m_backendWrapper.Sync.StepOut();
                Enabled = false;
            }
            else if (1 < frameIndex)
            {
                err = m_backendWrapper.Sync.StepOut(frameIndex);
                Enabled = false;
            }
            return err;
        }

        /// <summary>
        /// Undoes every subscription made in the constructor, the designer code and the menu items
        /// before disposing them. Removing a fresh delegate works because delegates compare equal
        /// by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_callstack.DoubleClick -= new EventHandler(m_callstack_DoubleClick);
                m_callstack.SelectedIndexChanged -= new EventHandler(m_callstack_SelectedIndexChanged);

                this.Resize -= new EventHandler(CyCallStackView_Resize);

                // Without these removals, the wrapper would keep calling into a disposed control.
                m_backendWrapper.OnStackChanged -= new EventHandler<EventArgs>(HandleStackChanged);
                m_backendWrapper.OnDebugStateChanged -= new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);

                CyApp.AquireSettings<CyCallStackWindowSettings>().SettingsSaving -= new System.Configuration.SettingsSavingEventHandler(HandleSettingsSaving);

                // Each menu item is detached from the strip and its Click handler, then disposed
                // and nulled.
                m_callstack.ContextMenuStrip.Items.Remove(m_copy);
                m_copy.Click -= new EventHandler(Copy_Checked);
                m_copy.Dispose();
                m_copy = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_select_all);
                m_select_all.Click -= new EventHandler(SelectAll_Checked);
                m_select_all.Dispose();
                m_select_all = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_switch_frame);
                m_switch_frame.Click -= new EventHandler(SwitchToFrame_Checked);
                m_switch_frame.Dispose();
                m_switch_frame = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_run_to_frame);
                m_run_to_frame.Click -= new EventHandler(RunToFrame_Checked);
                m_run_to_frame.Dispose();
                m_run_to_frame = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_module_name);
                m_module_name.Click -= new EventHandler(MenuItem_Checked);
                m_module_name.Dispose();
                m_module_name = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_parameter_name);
                m_parameter_name.Click -= new EventHandler(MenuItem_Checked);
                m_parameter_name.Dispose();
                m_parameter_name = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_parameter_type);
                m_parameter_type.Click -= new EventHandler(MenuItem_Checked);
                m_parameter_type.Dispose();
                m_parameter_type = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_parameter_value);
                m_parameter_value.Click -= new EventHandler(MenuItem_Checked);
                m_parameter_value.Dispose();
                m_parameter_value = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_line_number);
                m_line_number.Click -= new EventHandler(MenuItem_Checked);
                m_line_number.Dispose();
                m_line_number = null;

                m_callstack.ContextMenuStrip.Items.Remove(m_byte_offset);
                m_byte_offset.Click -= new EventHandler(MenuItem_Checked);
                m_byte_offset.Dispose();
                m_byte_offset = null;

                m_backendWrapper = null;

                // Disposes designer-created components, if any were added.
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_callstack = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // m_callstack
            // 
            this.m_callstack.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_callstack.FullRowSelect = true;
            this.m_callstack.GridLines = true;
            this.m_callstack.Location = new System.Drawing.Point(0, 0);
            this.m_callstack.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_callstack.Name = "m_callstack";
            this.m_callstack.Size = new System.Drawing.Size(420, 195);
            this.m_callstack.TabIndex = 1;
            this.m_callstack.UseCompatibleStateImageBehavior = false;
            this.m_callstack.View = System.Windows.Forms.View.Details;
            this.m_callstack.DoubleClick += new System.EventHandler(this.m_callstack_DoubleClick);
            this.m_callstack.SelectedIndexChanged += new System.EventHandler(this.m_callstack_SelectedIndexChanged);
            // 
            // CyCallStackView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_callstack);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyCallStackView";
            this.Size = new System.Drawing.Size(420, 195);
            this.Resize += new System.EventHandler(this.CyCallStackView_Resize);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
