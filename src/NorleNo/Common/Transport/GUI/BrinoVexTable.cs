/*
 * Shows debug ports in a one-column table and reports which port the user picks. On construction
 * it builds the table and subscribes to the transport manager's hardware-changed event. It then
 * fills rows from the channels of every channel manager and reselects the port name stored in the
 * table settings. Selecting a row releases the previous port's channel, acquires the new one and
 * raises SelectionChanged with the port and the acquire result. Hardware changes are moved onto
 * the UI thread and compared against the current rows, and an optional filter setting hides rows
 * whose port does not match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Transport.Settings;

namespace NorleNo.Common.Transport.GUI
{
    /// <summary>
    /// Port is null when the selection is cleared, and Err is then Ok. Otherwise Err holds the
    /// result of acquiring the port's channel.
    /// </summary>
    public class CyPortSelectionChangedArgs : EventArgs
    {
        public readonly CyPort Port;
        public readonly NorleNo.Common.Base.CyErr Err;

        public CyPortSelectionChangedArgs(CyPort port, NorleNo.Common.Base.CyErr err)
        {
            Port = port;
            Err = err;
        }
    }

    public class CyPortTable : UserControl
    {
        // events
        private EventHandler<CyPortSelectionChangedArgs> SelectionChangedDelegate;
        /// <summary>
        /// The handlers are kept in a private delegate field so the control can pass that field to
        /// CyBasic.RaiseEvent.
        /// </summary>
        public event EventHandler<CyPortSelectionChangedArgs> SelectionChanged
        {
            add { SelectionChangedDelegate += value; }
            remove { SelectionChangedDelegate -= value; }
        }

        // non-gui private fields
        private BrinoVexMgr m_transportMgr;
        private CyTableView<CyTableViewRowSelector> m_tableView;
        private ICollection<CyAutoDbgProtocol> m_supportedProtocols;
        private ICyPortTableSettings m_tableSettings;
        private ICyProtocolFilterSetting m_filterSettings;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The order matters: the handler is attached before TransportChanged runs, so
        /// auto-selecting a lone port can already notify the caller. CreateTableView must run
        /// before TransportChanged, because TransportChanged reads m_tableView.
        /// </summary>
        public CyPortTable(ICollection<CyAutoDbgProtocol> supportedProtocols, EventHandler<CyPortSelectionChangedArgs> selectionChangedDelegate, ICyPortTableSettings tableSettings, ICyProtocolFilterSetting filterSettings)
        {
            m_supportedProtocols = supportedProtocols;
            m_tableSettings = tableSettings;
            m_filterSettings = filterSettings;
            SelectionChanged += selectionChangedDelegate;

            InitializeComponent();

            this.CreateControl();
            CreateTableView();

            BrinoVexPlugin plugin = BrinoVexPlugin.GetAppPlugin();

            m_transportMgr = plugin.TransportManager;
            m_transportMgr.HardwareChanged += TransportChangedHandler;
            TransportChanged();

            // Rows are matched by their first cell's text, which AddRow sets to the port name. If
            // several rows share that name, the last match stays selected.
            foreach (CyTableViewRow row in m_tableView.Rows)
            {
                if (row.Cells[0].Value.ToString() == m_tableSettings.SelectedPort)
                {
                    m_tableView.Selection.SelectedItem = row;
                    m_tableView.CurrentCell = row.Cells[0];
                }
            }
        }

        /// <summary>
        /// Passes a null filter, so ApplyFilter and UpdateRowVisibility do nothing and every row
        /// stays visible.
        /// </summary>
        public CyPortTable(ICollection<CyAutoDbgProtocol> supportedProtocols, EventHandler<CyPortSelectionChangedArgs> selectionChangedDelegate, ICyPortTableSettings tableSettings) : this(supportedProtocols, selectionChangedDelegate, tableSettings, null)
        {}

        private void CreateTableView()
        {
            m_tableView = new CyTableView<CyTableViewRowSelector>();
            ImageList imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.Images.AddStrip(BrinoVexImage.DebugTarget.ImageList);
            // Only this one image is added, so the ImageIndex 0 that AddRow gives every row points
            // to it.
            m_tableView.Images.AddImage(imageList.Images[BrinoVexImage.DebugChannel.Index]);

            m_tableView.Parent = this;
            m_tableView.Dock = DockStyle.Fill;
            m_tableView.RowHeadersVisible = false;
            m_tableView.ColumnHeadersVisible = false;
            m_tableView.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
            m_tableView.BackColor = System.Drawing.SystemColors.ControlLightLight;
            m_tableView.CurrentCellRequired = false;

            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.AutoSizeAllCellsExceptHeader;
            column.Readonly = true;
            m_tableView.Columns.Add(column);

            m_tableView.Selection.SelectionChanged += TableViewSelectionChanged;
        }

        public void SaveSettings()
        {
            // The name is saved only when a row with a tag is selected; otherwise the previously
            // saved name is kept.
            if (m_tableView.Selection != null && m_tableView.Selection.SelectedItem != null && m_tableView.Selection.SelectedItem.Tag != null)
            {
                m_tableSettings.SelectedPort = (m_tableView.Selection.SelectedItem.Tag as CyPort).Name;
            }
        }

        /// <summary>
        /// Re-checks every existing row against the filter, for use after the filter settings
        /// change.
        /// </summary>
        public void ApplyFilter()
        {
            if (m_filterSettings != null)
            {
                foreach (CyTableViewRow row in m_tableView.Rows)
                {
                    UpdateRowVisibility(row);
                }
            }
        }

        /// <summary>
        /// HardwareChanged may be raised off the UI thread; BeginInvoke queues TransportChanged to
        /// run later on the table's thread.
        /// </summary>
        private void TransportChangedHandler(object sender, EventArgs args)
        {
            if (m_tableView.InvokeRequired)
            {
                m_tableView.BeginInvoke(new Action(TransportChanged));
            }
            else
            {
                TransportChanged();
            }
        }

        private void TableViewSelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            // Ignores notifications that do not change the row, so the port's channel is not
            // released and acquired again.
            if (e.CurrentSelectedItem == e.PreviousSelectedItem) // sanity check
            {
                return;
            }

            // The old channel is released before the new one is acquired. Moving from port A to
            // port B calls A.UnacquireChannel, then B.AcquireChannel.
            if (e.PreviousSelectedItem != null)
            {
                CyPort port = (CyPort)e.PreviousSelectedItem.Tag;
                port.UnacquireChannel();
            }

            CyPort portToSelect = null;
            CyErr err = CyErr.Ok;

            if (e.CurrentSelectedItem != null)
            {
                portToSelect = (CyPort)e.CurrentSelectedItem.Tag;
                err = portToSelect.AcquireChannel();
            }

            CyPortSelectionChangedArgs args = new CyPortSelectionChangedArgs(portToSelect, err);
            CyBasic.RaiseEvent(SelectionChangedDelegate, this, args);
        }

        /// <summary>
        /// Every existing row starts out marked for removal. A row whose Tag equals a current port
        /// is kept, and a port with no matching row gets a new row. Example: rows {A, B} and ports
        /// {B, C} keep B, add C and remove A, leaving {B, C}.
        /// </summary>
        private void TransportChanged()
        {
            List<CyTableViewRow> removalList = new List<CyTableViewRow>();
            foreach (CyTableViewRow row in m_tableView.Rows)
            {
                removalList.Add(row);
            }

            {
                List<CyPort> transports = GetTransports();
                foreach (CyPort t in transports)
                {
                    bool addRow = true;
                    foreach (CyTableViewRow row in m_tableView.Rows)
                    {
                        if (t.Equals(row.Tag))
                        {
                            addRow = false;
                            removalList.Remove(row);
                        }
                    }

                    if (addRow)
                    {
                        AddRow(t, false);
                    }
                }

                foreach (CyTableViewRow row in removalList)
                {
                    m_tableView.Rows.Remove(row);
                }

                // The test is on the count after the update, so it also applies when several rows
                // shrink to one.
                if (m_tableView.Rows.Count == 1) // there was zero, and one was added, set it as the currently selected item
                {
                    m_tableView.Selection.SelectedItem = m_tableView.Rows[0];
                }

                // the selected port works in the background even thought it's highlighted in the port table, so force the update here
                if (m_tableView.Selection.SelectedItem != null && m_tableView.Selection.SelectedItem.Tag is CyPort)
                {
                    // The channel is released and acquired again even if the port is unchanged.
                    // The event is raised only on failure, so listeners hear of errors but not of
                    // successful reacquires.
                    CyPort selectedPort = m_tableView.Selection.SelectedItem.Tag as CyPort;
                    selectedPort.UnacquireChannel();
                    CyErr err = selectedPort.AcquireChannel();
                    if (err.IsNotOk)
                    {
                        CyBasic.RaiseEvent(SelectionChangedDelegate, this, new CyPortSelectionChangedArgs(selectedPort, err));
                    }
                }
            }
        }

        /// <summary>
        /// Flattens all ports from all channels; one channel may yield zero or more ports,
        /// depending on the supported protocols.
        /// </summary>
        private List<CyPort> GetTransports()
        {
            List<CyPort> transports = new List<CyPort>();
            foreach (ICyChannelMgr channelMgr in m_transportMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel channel in channelMgr.Channels)
                {
                    IEnumerable<CyPort> ports = CyPort.CreateTranportFromChannel(channel, m_supportedProtocols);
                    foreach (CyPort port in ports)
                    {
                        transports.Add(port);
                    }
                }
            }

            return transports;
        }

        /// <summary>
        /// A new row is hidden right away if the filter rejects its port. TransportChanged passes
        /// select as false, so adding rows there never changes the selection.
        /// </summary>
        private CyTableViewRow AddRow(CyPort transport, bool select)
        {
            CyTableViewRow row = new CyTableViewRow();
            row.Cells.Add(new CyTableViewTextCell(false, transport.Name));
            row.Tag = transport;
            row.ImageIndex = 0;
            m_tableView.Rows.Add(row);
            UpdateRowVisibility(row);
            
            if (select)
            {
                m_tableView.Selection.SelectedItem = row;
            }

            return row;
        }

        private void UpdateRowVisibility(CyTableViewRow row)
        {
            if (m_filterSettings != null)
            {
                CyPort port = (CyPort)row.Tag;
                bool visible = port.MatchFilter(m_filterSettings);
                row.Visible = visible;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs for both disposing and finalizer paths; the handler is removed only while the
            // transport manager is still set.
            if (m_transportMgr != null)
            {
                m_transportMgr.HardwareChanged -= TransportChangedHandler;
                m_transportMgr = null;
            }

            // Only the disposing path touches the designer container; the finalizer path only
            // detaches the event.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout setup: font-based scaling and the control name.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BrinoVexTable
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "BrinoVexTable";
            this.ResumeLayout(false);
        }
    }
}
