/*
 * Runs a modal dialog that lists debug channels as top-level tree rows, with their debug targets
 * as child rows, and lets the user connect to, disconnect from, port-acquire or configure them.
 * SelectDebugTarget acquires the channels, subscribes to hardware changes, starts a one-second
 * refresh timer, builds the tree and shows the dialog. When the dialog closes, it stops the timer,
 * unsubscribes and releases the channels, passing the connected target's channel. The tree
 * selection is the shared state: each row's Tag holds its channel or target object, and
 * m_tree_SelectionChanged rebuilds the buttons and labels from it. The two context menus reach
 * back into Connect, Disconnect, RunPortAcquire and the refresh methods through delegates.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Transport;
using NorleNo.Common.Transport.GUI;

namespace NorleNo.Common.Debugger
{
    public partial class CySelectDebugTargetForm : CyDialog
    {
        #region Constants

        /// <summary>
        /// Refresh period in milliseconds. HandleTimerTick stops the timer while it works, so 1000
        /// means one light re-enumeration at least one second after the previous one finished.
        /// </summary>
        private const int TIEMR_INTERVAL = 1000;
        /// <summary>
        /// Positions in m_tree.Images, set by the order of the three AddImage calls in
        /// CreateTableView: 0 is the hardware type, 1 the channel and 2 the target.
        /// </summary>
        private const int CHANNEL_IMG_INDEX = 1;
        private const int TARGET_IMG_INDEX = 2;
        
        #endregion

        #region Private Fields

        /// <summary>
        /// Supplies the channel managers, the selected device that targets are matched against and
        /// the currently connected target.
        /// </summary>
        private ZalroVioHardwareMgr m_hwMgr;
        /// <summary>
        /// Each menu is created once in the constructor and reused on every right click; its
        /// Selected property must be set before Show.
        /// </summary>
        private BrinoVexChannelMenu m_channelMenu = null;
        private BrinoVexTargetMenu m_targetMenu = null;
        private CyBackendWrapper m_backendWrapper;
        private CyStsMsgMgr m_msgMgr;

        private Timer m_timer = null;

        /// <summary>
        /// ShouldShow compares the combo box's SelectedItem with these strings by equality, so the
        /// three resource texts must differ from each other.
        /// </summary>
        private readonly string m_showAll = zalroviomsg.selecttarget_combobox_all;
        private readonly string m_showCompatible = zalroviomsg.selecttarget_combobox_compatible;
        private readonly string m_showExact = zalroviomsg.selecttarget_combobox_exact;

        #endregion

        #region Constructors

        /// <summary>
        /// m_tree must exist before its events are hooked, which is why CreateTableView runs before
        /// those subscriptions.
        /// </summary>
        internal CySelectDebugTargetForm(ZalroVioHardwareMgr hwMgr, CyStsMsgMgr msgMgr, CyBackendWrapper backendWrapper)
        {
            InitializeComponent();
            AddHelp("Debugger/Select_Debug_Target.htm");
            CreateTableView();
            CreateControl();

            // These assignments must come before the combo box selection below, because that
            // selection already triggers UpdateDisplay, which reads m_hwMgr.
            m_hwMgr = hwMgr;
            m_msgMgr = msgMgr;
            m_backendWrapper = backendWrapper;

            m_lblStatus.Text = string.Empty;
            m_lblTitle.Text = string.Empty;

            m_cboDevice.Items.Add(m_showAll);
            m_cboDevice.Items.Add(m_showCompatible);
            m_cboDevice.Items.Add(m_showExact);
            // Moving from no selection to index 0 raises SelectedIndexChanged, so the tree is
            // first enumerated and built here, during construction.
            m_cboDevice.SelectedIndex = 0;

            // Channel settings changes go to MenuSettingsChanged, and port acquire goes to
            // RunPortAcquire. The target menu gets Connect and Disconnect as its acquire and
            // release actions.
            m_channelMenu = new BrinoVexChannelMenu(new CyPropertyChangedDelegate(MenuSettingsChanged), new PortAcquireDelegate(RunPortAcquire));
            m_targetMenu = new BrinoVexTargetMenu(m_msgMgr, new BrinoVexTargetMenu.TargetAcquisitionChange(Connect), new BrinoVexTargetMenu.TargetAcquisitionChange(Disconnect), new CyPropertyChangedDelegate(MenuPropertyChanged));

            // Created stopped; SelectDebugTarget starts it only while the dialog is shown.
            m_timer = new Timer();
            m_timer.Interval = TIEMR_INTERVAL;

            // These handlers are attached in code rather than in the designer. Dispose detaches
            // each of them again.
            m_tree.DoubleClick += new EventHandler(m_tree_DoubleClick);
            m_tree.MouseClick += new MouseEventHandler(m_tree_HandleMouseClick);
            m_tree.Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(m_tree_SelectionChanged);
            m_btnOk.Click += new EventHandler(m_btnOk_Click);
            m_timer.Tick += new EventHandler(HandleTimerTick);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the ShowDialog result: OK when the OK button connected a target, or Cancel from
        /// Escape or the close button. The connected target itself is read from the hardware
        /// manager.
        /// </summary>
        public DialogResult SelectDebugTarget(IWin32Window parent)
        {
            // The acquire error is kept and shown only after the tree and default selection are
            // built.
            CyErr acqErr = BrinoVexUtils.AcquireChannels();

            // Hardware change notifications are handled only while the dialog is open; they are
            // removed again after ShowDialog returns.
            m_hwMgr.HardwareChanged += hwMgr_HardwareChanged;
            m_timer.Start();

            UpdateDisplay();

            // With nothing selected yet, the first channel row is selected so the buttons and
            // labels describe something.
            if (m_tree.Rows.Count > 0 && (m_tree.Selection == null | m_tree.Selection.SelectedItem == null)) 
            {
                m_tree.Selection.SelectedItem = m_tree.Rows[0];
                m_tree.CurrentCell = m_tree.Rows[0].Cells[0];
            }

            // Written after the default selection, so this failure text replaces the labels that
            // selection handling writes.
            if (acqErr.IsNotOk)
            {
                m_lblTitle.Text = "Port Acquire Failed"; 
                m_lblStatus.Text = acqErr.Message + "\r\n\r\nPossible Solutions:\r\n1. Check cable connections\r\n2. Close any application that uses the port such as PrivoNo Programmer";
            }

            // Blocks until the dialog closes. Timer ticks and hardware events keep refreshing the
            // tree during this time.
            DialogResult res = ShowDialog(parent);
            
            m_timer.Stop();
            m_hwMgr.HardwareChanged -= hwMgr_HardwareChanged;

            // When nothing is connected, null is passed as the channel.
            IBrinoVexTarget t = m_hwMgr.SelectedTarget;
            IBrinoVexChannel c = t == null ? null : t.Channel;
            BrinoVexUtils.UnAcquireChannels(c);

            return res;
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Two-level tree built in code: channel rows at the top and target rows as their children.
        /// Row Tags hold the IBrinoVexChannel or IBrinoVexTarget the row shows.
        /// </summary>
        CyTableView<CyTableViewRowSelector> m_tree;

        #endregion

        #region Private Method

        /// <summary>
        /// Builds a single fill-width column with no headers, adds the control to the form and
        /// loads the row icons.
        /// </summary>
        private void CreateTableView()
        {
            m_tree = new CyTableView<CyTableViewRowSelector>();
            m_tree.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
            m_tree.Location = new System.Drawing.Point(0, 0);
            m_tree.Margin = new System.Windows.Forms.Padding(5);
            m_tree.Name = "m_tree";
            m_tree.ShowLines = true;
            m_tree.Size = new System.Drawing.Size(330, 285);
            m_tree.TabIndex = 5;

            CyTableViewColumn treeCol = new CyTableViewColumn();
            treeCol.SizeMode = CyTableViewSizeMode.Fill;
            m_tree.Columns.Add(treeCol);
            m_tree.ColumnHeadersVisible = false;
            m_tree.RowHeadersVisible = false;
            m_tree.BackColor = SystemColors.Window;

            m_tree.ShowRootLine = false;
            m_tree.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            m_tree.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;

            this.Controls.Add(m_tree);

            // A temporary ImageList slices the icon strip into single images. They are added in
            // type, channel, target order so the index constants match.
            using (ImageList typeChannelImgs = new ImageList())
            {
                typeChannelImgs.ColorDepth = ColorDepth.Depth32Bit;
                typeChannelImgs.Images.AddStrip(BrinoVexImage.DebugTarget.ImageList);
                m_tree.Images.AddImage(typeChannelImgs.Images[BrinoVexImage.DebugHWType.Index]);
                m_tree.Images.AddImage(typeChannelImgs.Images[BrinoVexImage.DebugChannel.Index]);
                m_tree.Images.AddImage(typeChannelImgs.Images[BrinoVexImage.DebugTarget.Index]);
            }
        }

        /// <summary>
        /// Makes a row with one read-only text cell and attaches it to the given collection. That
        /// is m_tree.Rows for channels, or a channel row's Rows for targets. The row is returned so
        /// callers can add children or error text.
        /// </summary>
        private CyTableViewRow AddRow(string name, Int32 imageIndex, object tag, CyTableViewRowCollection collection)
        {
            CyTableViewTextCell cell = new CyTableViewTextCell(false);
            cell.Text = name;
            cell.Readonly = true;
            cell.ErrorIconAlignment = System.Drawing.ContentAlignment.MiddleLeft;

            CyTableViewRow row = new CyTableViewRow();
            row.Cells.Add(cell);
            row.ImageIndex = imageIndex;
            row.Tag = tag;
            // Each row gets its own style object, so the gray ForeColor set by
            // UpdateDeviceRowDisplay stays on that one row.
            row.DefaultCellStyle = new CyTableViewStyle();

            collection.Add(row);

            return row;
        }

        /// <summary>
        /// Full refresh: a detailed enumeration, then a complete rebuild of the tree whether or not
        /// anything changed.
        /// </summary>
        private void UpdateDisplay()
        {
            ReEnumerateAll(true);
            RebuildTree();
        }

        /// <summary>
        /// Rebuilds all rows from the hardware manager. The previous selection is restored by
        /// comparing the old row's Tag by reference with each new channel or target. For example,
        /// if target T was selected and is still enumerated and passes the filter, its new row
        /// becomes selected; otherwise nothing is selected.
        /// </summary>
        private void RebuildTree()
        {
            object selTag = m_tree.Selection.SelectedItem == null ? null : m_tree.Selection.SelectedItem.Tag;
            // The selection is dropped before the rows are cleared, so it never refers to a
            // removed row.
            m_tree.Selection.SelectedItem = null;
            m_tree.Rows.Clear();
            foreach (ICyChannelMgr hw in m_hwMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel ch in hw.Channels)
                {
                    // check supportTypes to filter backends
                    bool supportJTAG = false;
                    // A channel is listed only if one of its transfer types is JTAG or the enum's
                    // default value. A channel that reports no transfer types is left out, along
                    // with all its targets.
                    IEnumerable<CyAutoDbgProtocol> transferTypes = ch.SupportedTransferTypes;
                    foreach (CyAutoDbgProtocol transferType in transferTypes)
                    {
                        supportJTAG |= transferType == CyAutoDbgProtocol.JTAG || transferType == default(CyAutoDbgProtocol);
                    }

                    if (supportJTAG)
                    {
                        CyTableViewRow chRow = AddRow(ch.Name, CHANNEL_IMG_INDEX, ch, m_tree.Rows);
                        if (ch == selTag)
                        {
                            m_tree.Selection.SelectedItem = chRow;
                        }

                        UpdateChannelRowDisplay(chRow);

                        foreach (IBrinoVexTarget tgt in ch.Targets)
                        {
                            if (ShouldShow(tgt))
                            {
                                CyTableViewRow tgtRow = AddRow(tgt.DisplayName, TARGET_IMG_INDEX, tgt, chRow.Rows);
                                // Display state is applied before the silicon revision check, so a
                                // failed read's Warning replaces any Info text set here. Later
                                // refreshes keep that warning, because UpdateDeviceRowDisplay
                                // fills only empty text and clears only Info text.
                                UpdateDeviceRowDisplay(tgtRow);

                                if (tgt == selTag)
                                {
                                    m_tree.Selection.SelectedItem = tgtRow;
                                }

                                if (tgt is ICySupportedTarget)
                                {
                                    CyDcSiliconRev silicon;
                                    CyErr err = ((ICySupportedTarget)tgt).GetSiliconRevision(out silicon);
                                    if (err.IsNotOk)
                                    {
                                        tgtRow.Cells[0].ErrorType = CyTableViewCell.CyErrType.Warning;
                                        tgtRow.Cells[0].ErrorText = err.Message;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Expanded so target rows are visible without the user opening each channel.
            m_tree.ExpandAll();
        }

        /// <summary>
        /// NoMatch unless the target is an ICyUsableTarget whose CanUse is true. In that case the
        /// ID match is used, but any result is cut to NoMatch when the CPU check gives NoMatch. For
        /// example, an ID CompatibleMatch with CPU NoMatch returns NoMatch. The CPU result never
        /// raises or lowers Exact versus Compatible.
        /// </summary>
        internal static CyIdMatchType IsMatch(ICyDcDevice device, IBrinoVexTarget target)
        {
            CyIdMatchType match = CyIdMatchType.NoMatch;

            if (target is ICyUsableTarget && ((ICyUsableTarget)target).CanUse)
            {
                match = ZalroVioHardwareMgr.IdMatch(device, target);
            }

            if (match != CyIdMatchType.NoMatch && ZalroVioHardwareMgr.CpuMatch(device, target) == CyIdMatchType.NoMatch)
            {
                match = CyIdMatchType.NoMatch;
            }

            return match;
        }

        /// <summary>
        /// Show-all mode always passes. Otherwise an ExactMatch always passes, and a
        /// CompatibleMatch passes only in compatible mode. So in exact mode a compatible target is
        /// hidden, and a NoMatch target is hidden in both filtering modes.
        /// </summary>
        private Boolean ShouldShow(IBrinoVexTarget target)
        {
            string mode = (string)m_cboDevice.SelectedItem;
            if (mode == m_showAll)
            {
                return true;
            }

            CyIdMatchType match = IsMatch(m_hwMgr.SelectedDevice, target);
            return match == CyIdMatchType.ExactMatch || (mode == m_showCompatible && match == CyIdMatchType.CompatibleMatch);
        }

        /// <summary>
        /// Greys out and locks rows for targets that do not match the selected device, and explains
        /// why in Info text. Matching rows are enabled and their Info text is cleared. The label is
        /// then rewritten, with the connected suffix on the hardware manager's selected target.
        /// </summary>
        private void UpdateDeviceRowDisplay(CyTableViewRow deviceRow)
        {
            IBrinoVexTarget target = (IBrinoVexTarget)deviceRow.Tag;
            CyIdMatchType match = IsMatch(m_hwMgr.SelectedDevice, target);

            if (match == CyIdMatchType.NoMatch)
            {
                deviceRow.Readonly = true;
                deviceRow.DefaultCellStyle.ForeColor = SystemColors.GrayText;
                // Existing text, such as a silicon revision warning, is left in place.
                if (string.IsNullOrEmpty(deviceRow.Cells[0].ErrorText))
                {
                    deviceRow.Cells[0].ErrorType = CyTableViewCell.CyErrType.Info;
                    ICyUsableTarget usTarget = target as ICyUsableTarget;
                    if (usTarget != null && !usTarget.CanUse)
                    {
                        // Unsupported targets explain themselves through their own Description;
                        // other unusable targets get the generic text.
                        if (usTarget is CyUnsupportedTarget)
                        {
                            deviceRow.Cells[0].ErrorText = usTarget.Description;
                        }
                        else
                        {
                            deviceRow.Cells[0].ErrorText = zalroviomsg.selecttarget_unusable;
                        }
                    }
                    else
                    {
                        // Reached when the target is usable but fails the ID or CPU match, or when
                        // it is not an ICyUsableTarget at all.
                        deviceRow.Cells[0].ErrorText = string.Format(zalroviomsg.selecttarget_idmismatch, m_hwMgr.SelectedDevice.PartNumber);
                    }
                }
            }
            else
            {
                deviceRow.Readonly = false;
                deviceRow.DefaultCellStyle.ForeColor = SystemColors.ControlText;
                // Only Info text is cleared, so warnings survive once the target matches.
                if (CyTableViewCell.CyErrType.Info == deviceRow.Cells[0].ErrorType)
                {
                    deviceRow.Cells[0].ErrorText = string.Empty;
                }
            }

            // The label is rewritten on every call, so the connected suffix moves as soon as the
            // selected target changes.
            deviceRow.Cells[0].Value = target == m_hwMgr.SelectedTarget ? target.DisplayName + " " + zalroviomsg.selecttarget_connected : target.DisplayName;
        }

        /// <summary>
        /// Channel rows always carry Info-level text: the no-power message when the interface is
        /// unpowered, empty otherwise. It runs on rebuild and on every timer tick.
        /// </summary>
        private void UpdateChannelRowDisplay(CyTableViewRow channelRow)
        {
            IBrinoVexChannel target = (IBrinoVexChannel)channelRow.Tag;
            channelRow.Cells[0].ErrorType = CyTableViewCell.CyErrType.Info;
            channelRow.Cells[0].ErrorText = target.TargetInterfacePowered == BrinoVexPowered.UNPOWERED ? zalroviomsg.selecttarget_nopower : string.Empty;
        }

        /// <summary>
        /// Acts only when the selected row is an ICySupportedTarget different from the current one.
        /// A matching target is selected in the hardware manager. A mismatching one is reported,
        /// naming the device its silicon ID and revision actually identify. Returns true whenever
        /// any target is selected afterwards, including one connected before this call.
        /// </summary>
        private bool Connect()
        {
            Cursor.Current = Cursors.WaitCursor;

            ICySupportedTarget target = null;
            if (m_tree.Selection.SelectedItem != null && m_tree.Selection.SelectedItem.Tag is ICySupportedTarget)
            {
                target = (ICySupportedTarget)m_tree.Selection.SelectedItem.Tag;
                if (target != m_hwMgr.SelectedTarget)
                {
                    if (IsMatch(m_hwMgr.SelectedDevice, target) != CyIdMatchType.NoMatch)
                    {
                        CyErr result = m_hwMgr.SelectTarget(target);
                        if (result.IsOk)
                        {
                            // On success every target row is refreshed, because the connected
                            // suffix and match state can change on rows other than the selected
                            // one.
                            foreach (CyTableViewRow chRow in m_tree.Rows)
                            {
                                foreach (CyTableViewRow tgtRow in chRow.Rows)
                                {
                                    UpdateDeviceRowDisplay(tgtRow);
                                }
                            }
                        }
                        else
                        {
                            dbg.UnableToChangeTarget(m_msgMgr, result.Message);
                        }
                    }
                    else
                    {
                        ICyDcDevice currentDevice = m_hwMgr.SelectedDevice;
                        CyDcSiliconRev newRev;
                        CyErr siliconRevError = target.GetSiliconRevision(out newRev);
                        // An UNASSIGNED revision is treated like a failed read, since no catalog
                        // device can be looked up for it.
                        if (siliconRevError.IsOk && newRev != CyDcSiliconRev.UNASSIGNED)
                        {
                            ICyDcDevice newDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice(target.GaldeniaSiliconID, newRev);
                            dbg.DebugTargetDoesNotMatch(m_msgMgr, newDevice.PartNumber, currentDevice.PartNumber);
                        }
                        else
                        {
                            if (target != null) 
                            {
                                dbg.UnableToReadSiliconRev(m_msgMgr, target.DisplayName);
                            }
                            else
                            {
                                dbg.UnableToReadSiliconRev(m_msgMgr, "unknown target");
                            }
                        }
                    }
                }
            }
            Cursor.Current = Cursors.Arrow;

            // The selection handler reads only m_tree and the hardware manager, so null sender and
            // arguments are enough to refresh the buttons and labels.
            m_tree_SelectionChanged(null, null);

            return !(null == m_hwMgr.SelectedTarget);
        }

        /// <summary>
        /// Releases the connected target, reports a failure, and returns whether the release
        /// succeeded. Labels are reset even when the release fails.
        /// </summary>
        private bool Disconnect()
        {
            CyErr result = m_hwMgr.ReleaseTarget();
            if (result.IsNotOk)
            {
                dbg.UnableToChangeTarget(m_msgMgr, result.Message);
            }

            // because connect time acquires can affect this, just update the names
            foreach (CyTableViewRow chRow in m_tree.Rows)
            {
                foreach (CyTableViewRow tgtRow in chRow.Rows)
                {
                    tgtRow.Cells[0].Value = ((IBrinoVexTarget)tgtRow.Tag).DisplayName;
                }
            }

            m_tree_SelectionChanged(null, null);
            return result.IsOk;
        }

        /// <summary>
        /// Port-acquires one channel using the active debugger backend's acquire data, then does a
        /// full refresh. Afterwards the selection moves from the channel row to its first usable
        /// target, or to its first child if none is usable. For example, children [unusable A,
        /// usable B] select B.
        /// </summary>
        private void RunPortAcquire(IBrinoVexChannel channel)
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            CyPortAcquireData data = plugin.ActiveDebugger.Backend.DeviceHardware.PortAcquireData;
            CyErr result = m_hwMgr.PerformPortAcquire(channel, data);
            if (result.IsNotOk)
            {
                dbg.PortAcquireError(m_msgMgr, result.Message);
            }

            UpdateDisplay();

            // This works because RebuildTree has restored the selection to the channel's new row.
            CyTableViewRow selRow = m_tree.Selection.SelectedItem;
            if (selRow != null && selRow.Rows.Count > 0)
            {
                bool selected = false;
                for (int i = 0; i < selRow.Rows.Count && !selected; i++) 
                {
                    ICyUsableTarget target = selRow.Rows[i].Tag as ICyUsableTarget;
                    if (target != null && target.CanUse) 
                    {
                        m_tree.Selection.SelectedItem = selRow.Rows[i];
                        selected = true;
                    }
                }
                if (!selected)
                {
                    m_tree.Selection.SelectedItem = selRow.Rows[0];
                }
            }
        }

        /// <summary>
        /// Pushes one channel's properties to the hardware, reports a failure and rebuilds the
        /// tree.
        /// </summary>
        private void ApplySettings(IBrinoVexChannel channel) 
        {    
            CyErr err = channel.ApplyAllProperties();

            if (err.IsNotOk)
            {
                dbg.DeviceConfigureError(m_msgMgr, err.Message);
            }

            UpdateDisplay();
        }

        /// <summary>
        /// Re-applies properties on every channel of every manager, reporting each failure
        /// separately, then refreshes the selection display. The channel menu calls it after
        /// toggling identify or configuring.
        /// </summary>
        private void MenuSettingsChanged()
        {
            CyErr err;

            foreach (ICyChannelMgr mgr in m_hwMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in mgr.Channels)
                {
                    err = channel.ApplyAllProperties();
                    if (err.IsNotOk)
                    {
                        dbg.DeviceConfigureError(m_msgMgr, err.Message);
                    }
                }
            }

            MenuPropertyChanged();
        }

        /// <summary>
        /// With no selection, the labels and buttons are left as they are.
        /// </summary>
        private void MenuPropertyChanged()
        {
            if (m_tree.Selection.SelectedItem != null)
            {
                m_tree_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// A detailed search is used for full refreshes and a light one on timer ticks. The result
        /// tells whether the enumerated set changed.
        /// </summary>
        private bool ReEnumerateAll(bool detailedSearch)
        {
            bool modified;
            m_hwMgr.EnumerateAllChannels(detailedSearch, out modified);
            return modified;
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Right-click menu for target rows. Connect and Disconnect run through the form's
        /// delegates, and each action is followed by the property-changed callback so the labels
        /// update.
        /// </summary>
        private class BrinoVexTargetMenu : ContextMenuStrip
        {
            public delegate bool TargetAcquisitionChange();

            TargetAcquisitionChange m_acquireMethod;
            TargetAcquisitionChange m_releaseMethod;
            CyPropertyChangedDelegate m_propertyChanged;
            CyStsMsgMgr m_msgMgr;

            IBrinoVexTarget m_target = null;

            ToolStripMenuItem m_configure;
            ToolStripMenuItem m_acquire;
            ToolStripMenuItem m_release;

            public BrinoVexTargetMenu(CyStsMsgMgr msgMgr, TargetAcquisitionChange acquireMethod, TargetAcquisitionChange releaseMethod, CyPropertyChangedDelegate propertyChanged)
            {
                m_msgMgr = msgMgr;
                m_acquireMethod = acquireMethod;
                m_releaseMethod = releaseMethod;
                m_propertyChanged = propertyChanged;
                m_target = null;

                CreateMenuItems();
                LayoutMenuStrip();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Items.Remove(m_configure);
                    m_configure.Dispose();
                    m_configure = null;

                    Items.Remove(m_acquire);
                    m_acquire.Dispose();
                    m_acquire = null;

                    Items.Remove(m_release);
                    m_release.Dispose();
                    m_release = null;

                    m_acquireMethod = null;
                    m_releaseMethod = null;
                    m_propertyChanged = null;
                    m_target = null;
                    m_msgMgr = null;
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Write-only; decides which items are enabled for the clicked target. Configure is
            /// enabled only for unknown targets, and Disconnect whenever the target's Handle is 0
            /// or more. Connect needs a usable, matching target and a disabled Disconnect, so a
            /// target with Handle 3 offers Disconnect but not Connect.
            /// </summary>
            public IBrinoVexTarget Selected
            {
                set
                {
                    m_target = value;
                    // Matching here uses the application plugin's hardware manager, not the form's
                    // m_hwMgr.
                    ZalroVioHardwareMgr hw = GarneZaPlugin.GetAppPlugin().HardwareManager;
                    m_configure.Enabled = m_target is CyUnknownTarget;
                    m_release.Enabled = m_target is ICyUsableTarget && ((ICyUsableTarget)m_target).Handle >= 0;
                    m_acquire.Enabled = m_target is ICyUsableTarget && ((ICyUsableTarget)m_target).CanUse && CySelectDebugTargetForm.IsMatch(hw.SelectedDevice, m_target) != CyIdMatchType.NoMatch && !m_release.Enabled;
                }
            }

            private void LayoutMenuStrip()
            {
                Items.Add(m_configure);
                Items.Add("-");
                Items.Add(m_acquire);
                Items.Add(m_release);
            }

            private void CreateMenuItems()
            {
                m_configure = new ToolStripMenuItem(zalroviomsg.selecttarget_configure);
                m_configure.Click += new EventHandler(Configure_Checked);

                m_acquire = new ToolStripMenuItem(zalroviomsg.selecttarget_connect);
                m_acquire.Click += new EventHandler(Acquire_Checked);

                m_release = new ToolStripMenuItem(zalroviomsg.selecttarget_disconnect);
                m_release.Click += new EventHandler(Release_Checked);
            }

            /// <summary>
            /// Opens the device configuration dialog for the target's silicon ID. The channel is
            /// then asked to update its unknown targets before the display refreshes.
            /// </summary>
            private void Configure_Checked(object sender, EventArgs args)
            {
                using (CyConfigureDeviceDialog configDlg = new CyConfigureDeviceDialog(m_msgMgr))
                {
                    configDlg.Configure(m_target.SiliconID);
                    configDlg.ShowDialog();
                }

                m_target.Channel.TryUpdateUnknownTargets();
                m_propertyChanged.Invoke();
            }

            private void Acquire_Checked(object sender, EventArgs args)
            {
                // The Connect result is not used here; the property-changed refresh shows the
                // outcome.
                m_acquireMethod.Invoke();
                m_propertyChanged.Invoke();
            }

            private void Release_Checked(object sender, EventArgs args)
            {
                m_releaseMethod.Invoke();
                m_propertyChanged.Invoke();
            }

        }

        /// <summary>
        /// Right-click menu for channel rows: toggle visual identify, port acquire, a separator,
        /// then configure.
        /// </summary>
        private class BrinoVexChannelMenu : ContextMenuStrip
        {
            const int STANDARD_MENU_ITEMS = 3;

            IBrinoVexChannel m_channel = null;

            ToolStripMenuItem m_ident;
            ToolStripMenuItem m_portAcquire;
            ToolStripMenuItem m_configure;
            CyPropertyChangedDelegate m_propertyChanged;
            PortAcquireDelegate m_acquire;

            public BrinoVexChannelMenu(CyPropertyChangedDelegate propertyChanged, PortAcquireDelegate acquire)
            {
                m_channel = null;
                m_propertyChanged = propertyChanged;
                m_acquire = acquire;

                CreateMenuItems();
                LayoutMenuStrip();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Items.Remove(m_ident);
                    m_ident.Dispose();
                    m_ident = null;

                    Items.Remove(m_portAcquire);
                    m_portAcquire.Dispose();
                    m_portAcquire = null;

                    m_configure.Dispose();
                    m_configure = null;

                    m_ident = null;
                    m_channel = null;
                    m_propertyChanged = null;
                }

                base.Dispose(disposing);
            }

            /// <summary>
            /// Must be set before Show, since every click handler acts on m_channel. The identify
            /// check mark is synced from the channel each time.
            /// </summary>
            public IBrinoVexChannel Selected
            {
                 set
                {
                    m_channel = value;
                    m_ident.Checked = m_channel.VisualIdentify;
                }
            }

            private void LayoutMenuStrip()
            {
                Items.Add(m_ident);
                Items.Add(m_portAcquire);
                Items.Add("-");
                Items.Add(m_configure);
            }

            private void CreateMenuItems()
            {
                using (ImageList visualIdentifyMenuImgs = new ImageList())
                {
                    visualIdentifyMenuImgs.Images.AddStrip(BrinoVexImage.VisualIdentifyEnd.ImageList);

                    m_ident = new ToolStripMenuItem(zalroviomsg.selecttarget_ident,
                        visualIdentifyMenuImgs.Images[BrinoVexImage.VisualIdentifyStart.Index]);
                    m_ident.Click += new EventHandler(Ident_Checked);
                }

                m_portAcquire = new ToolStripMenuItem(zalroviomsg.selecttarget_acquire);
                m_portAcquire.Click += new EventHandler(PortAcquire_Checked);

                m_configure = new ToolStripMenuItem(zalroviomsg.selecttarget_configure);
                m_configure.Click += new EventHandler(Mode_Checked);
            }


            /// <summary>
            /// The toggled state is written to the channel, then MenuSettingsChanged applies
            /// properties on all channels.
            /// </summary>
            private void Ident_Checked(object sender, EventArgs args)
            {
                m_ident.Checked = !m_ident.Checked;
                m_channel.VisualIdentify = m_ident.Checked;
                m_propertyChanged();
            }

            private void PortAcquire_Checked(object sender, EventArgs args)
            {
                m_acquire(m_channel);
            }

            /// <summary>
            /// After the channel's own property editing, all channels' properties are re-applied
            /// through MenuSettingsChanged.
            /// </summary>
            private void Mode_Checked(object sender, EventArgs args)
            {
                m_channel.ConfigureProperties();
                m_propertyChanged();
            }
        }

        /// <summary>
        /// Callbacks the menus use to reach the form without holding a reference to it.
        /// </summary>
        private delegate void CyPropertyChangedDelegate();
        private delegate void PortAcquireDelegate(IBrinoVexChannel channel);
        #endregion

        #region Private Event Handlers

        private void m_btnDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        /// <summary>
        /// None keeps the dialog open after a failed or refused connect; only a successful connect
        /// closes it with OK. As AcceptButton, Enter takes the same path.
        /// </summary>
        private void m_btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = Connect() ? DialogResult.OK : DialogResult.None;
        }

        /// <summary>
        /// The button is shown only for channel rows; the type check also skips target rows.
        /// </summary>
        private void m_btnAcquire_Click(object sender, EventArgs e)
        {
            if (m_tree.Selection.SelectedItem != null && m_tree.Selection.SelectedItem.Tag is IBrinoVexChannel)
            {
                RunPortAcquire(m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel);
            }
        }

        /// <summary>
        /// The channel's properties are edited first, then applied and the tree rebuilt.
        /// </summary>
        private void m_btnApplySettings_Click(object sender, EventArgs e)
        {
            if (m_tree.Selection.SelectedItem != null)
            {
                IBrinoVexChannel channel = m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel;
                if (channel != null) 
                {
                    channel.ConfigureProperties();
                    ApplySettings(channel);
                }
            }
        }

        /// <summary>
        /// The menu is chosen from the current selection's Tag type and shown at the click point
        /// inside m_tree.
        /// </summary>
        private void m_tree_HandleMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && m_tree.Selection.SelectedItem != null)
            {
                if (m_tree.Selection.SelectedItem.Tag is IBrinoVexChannel)
                {
                    m_channelMenu.Selected = m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel;
                    m_channelMenu.Show(m_tree, new System.Drawing.Point(e.X, e.Y));
                }

                else if (m_tree.Selection.SelectedItem.Tag is IBrinoVexTarget)
                {
                    m_targetMenu.Selected = m_tree.Selection.SelectedItem.Tag as IBrinoVexTarget;
                    m_targetMenu.Show(m_tree, new System.Drawing.Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        /// Connects without closing the dialog; the result is not used.
        /// </summary>
        private void m_tree_DoubleClick(object sender, EventArgs e)
        {
            Connect();
        }

        /// <summary>
        /// Hides the optional buttons first, then shows the ones that fit the selected row type.
        /// Target rows show OK, plus Disconnect when the target is already connected; other rows
        /// show Close instead. For example, selecting a channel shows Acquire, Apply and Close, and
        /// hides OK.
        /// </summary>
        private void m_tree_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            m_btnDisconnect.Visible = false;
            m_btnAcquire.Visible = false;
            m_btnApplySettings.Visible = false;

            bool connectMode = false;
            if (m_tree.Selection.SelectedItem == null)
            {
                m_lblTitle.Text = string.Empty;
                m_lblStatus.Text = string.Empty;
            }
            else if (m_tree.Selection.SelectedItem.Tag is IBrinoVexChannel)
            {
                m_btnAcquire.Visible = true;
                m_btnApplySettings.Visible = true;

                m_btnAcquire.Text = zalroviomsg.selecttarget_acquire;
                IBrinoVexChannel ch = (IBrinoVexChannel)m_tree.Selection.SelectedItem.Tag;

                m_lblTitle.Text = ch.Name;
                m_lblStatus.Text = ch.GetStatusReport(false);
                
            }
            else if (m_tree.Selection.SelectedItem.Tag is IBrinoVexTarget)
            {
                IBrinoVexTarget tgt = (IBrinoVexTarget)m_tree.Selection.SelectedItem.Tag;

                m_lblTitle.Text = tgt.DisplayName;
                m_lblStatus.Text = tgt.Description;

                if (IsMatch(m_hwMgr.SelectedDevice, tgt) == CyIdMatchType.CompatibleMatch) 
                {
                    // Appends a line with the compatibility note to the description; format item 1
                    // is the line break, used twice.
                    m_lblStatus.Text = string.Format("{0}{1}{2}{1}", m_lblStatus.Text, Environment.NewLine, string.Format(zalroviomsg.compatible_target_status, m_hwMgr.SelectedDevice));
                }

                connectMode = true;

                // Compared by reference with the hardware manager's connected target.
                bool isChecked = m_tree.Selection.SelectedItem.Tag == m_hwMgr.SelectedTarget;
                m_btnDisconnect.Visible = isChecked;
                m_btnOk.Text = isChecked ? CyCmBaseResources.ok : CyCmBaseResources.ok + " / Connect";
            }

            m_btnClose.Visible = !connectMode;
            m_btnOk.Visible = connectMode;
        }

        /// <summary>
        /// A filter change needs a full rebuild, since ShouldShow decides which target rows exist.
        /// </summary>
        private void m_cboDevice_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateDisplay();
        }

        /// <summary>
        /// Notifications may come from another thread. If so, the call is re-queued through the
        /// thread manager with the same arguments and returns at once, and UpdateDisplay runs on
        /// the re-queued call.
        /// </summary>
        private void hwMgr_HardwareChanged(object sender, EventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler(hwMgr_HardwareChanged), sender, e);
                return;
            }
            UpdateDisplay();
        }

        /// <summary>
        /// The timer is stopped while enumerating so ticks cannot pile up. An unchanged set is
        /// refreshed in place, which keeps the selection and rows; only a change triggers a
        /// rebuild.
        /// </summary>
        private void HandleTimerTick(object sender, EventArgs e)
        {
            m_timer.Stop();

            bool modified = ReEnumerateAll(false);
            if (modified) 
            {
                RebuildTree();
            }
            else 
            {
                foreach (CyTableViewRow chRow in m_tree.Rows)
                {
                    foreach (CyTableViewRow tgtRow in chRow.Rows)
                    {
                        UpdateDeviceRowDisplay(tgtRow);
                    }
                    UpdateChannelRowDisplay(chRow);
                }
            }

            m_timer.Start();
        }

        /// <summary>
        /// Escape closes with Cancel before the base handling sees it, and returning true marks the
        /// key as handled.
        /// </summary>
        protected override Boolean ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion
    }
}
