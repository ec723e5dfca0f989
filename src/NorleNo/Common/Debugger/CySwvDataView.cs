/*
 * Shows SWV packets from the selected target's channel in a text box, keeping only the packet
 * types whose check items are ticked. The constructor first restores the encoding, clock and
 * filter choices from the settings object. It pushes them to the target when one is present, then
 * subscribes to target and settings changes and runs each handler once to apply the current state.
 * Packet and settings events that arrive on another thread are re-posted through the backend
 * wrapper's thread manager before any control is touched. Save sends the encoding and clock to the
 * channel and stores them, and each filter toggle writes straight through to the settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Microsoft.Win32;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Transport;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// View for the SWV data of the selected target - displays the received packets to the user
    /// </summary>
    public partial class CySwvDataView : CyUserControl
    {
        private CyBackendWrapper m_backendWrapper;
        private NorleNo.Common.Debugger.ZalroVioHardwareMgr m_hwMgr;
        private CyStsMsgMgr m_msgMgr;
        private CyFontColor m_defaultColor;

        public CySwvDataView(CyBackendWrapper backendWrapper, NorleNo.Common.Debugger.ZalroVioHardwareMgr hwMgr, CyStsMsgMgr msgMgr)
        {
            InitializeComponent();
            CreateControl();

            m_backendWrapper = backendWrapper;
            m_hwMgr = hwMgr;
            m_msgMgr = msgMgr;
            AddHelp("Debugger/SWV_Window.htm");

            SetupButtons();

            // setup default state of encoding check
            m_btnManchester.Checked = SwvDataWindowSettings.Encoding == CySwvEncoding.MANCHESTER;
            // UART is checked exactly when Manchester is not, so one encoding item always starts
            // selected.
            m_btnUart.Checked = !m_btnManchester.Checked;
            m_txtClock.Text = SwvDataWindowSettings.Clock.ToString();
            // Pushes the saved clock and encoding to the target at once. This needs m_hwMgr
            // assigned and m_txtClock filled, and is skipped unless a target is selected whose
            // channel implements ICySwvChannel.
            if (m_hwMgr.SelectedTarget != null && m_hwMgr.SelectedTarget.Channel is ICySwvChannel)
            {
                m_btnCommit_Click(null, null);
            }
            m_btnPacketSync.Checked = SwvDataWindowSettings.DisplaySyncPackets;
            m_btnPacketTimeStamp.Checked = SwvDataWindowSettings.DisplayTimeStampPackets;
            m_btnPacketOverflow.Checked = SwvDataWindowSettings.DisplayOverflowPackets;
            m_btnPacketReserved.Checked = SwvDataWindowSettings.DisplayReservedPackets;
            m_btnPacketData.Checked = SwvDataWindowSettings.DisplayDataPackets;
            
            m_hwMgr.TargetChanged += new EventHandler<CyTargetChangedEventArgs>(HandleTargetChanged);

            SwvDataWindowSettings.PropertyChanged += new PropertyChangedEventHandler(HandlePropertyChanged);
            // Called once with an empty property name so the PlainText style is applied now, not
            // only after the first settings change.
            HandlePropertyChanged(null, new PropertyChangedEventArgs(String.Empty));

            // Treats the current target as new, with no old target, so packet reception is wired
            // up at start the same way as on a later switch.
            HandleTargetChanged(null, new CyTargetChangedEventArgs(m_hwMgr.SelectedTarget, null));
        }

        /// <summary>
        /// Fetched through CyApp.AquireSettings on every access; all reads and writes in this view
        /// go through this property.
        /// </summary>
        private CySwvDataWindowSettings SwvDataWindowSettings
        {
            get { return CyApp.AquireSettings<CySwvDataWindowSettings>(); }
        }

        private void SetupButtons()
        {
            // AddStrip cuts the strip into images of the list's ImageSize width, and each button
            // picks its icon by index from that list.
            using (ImageList list = new ImageList()) //NOPMD
            {
                list.ColorDepth = ColorDepth.Depth32Bit;
                list.Images.AddStrip(GarneZaImage.SyncData.ImageList);

                m_btnSave.Image = list.Images[GarneZaImage.SaveItem.Index];
                m_btnSync.Image = list.Images[GarneZaImage.SyncData.Index];
                m_btnClear.Image = list.Images[GarneZaImage.ClearItems.Index];
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Not possible when using winforms property bind")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Not possible when using winforms property bind")]
        static private void SetCellStyle(ListViewItem item, CyFontColor fontColor)
        {
            item.ForeColor = fontColor.Foreground;
            item.BackColor = fontColor.Background;
            item.Font = fontColor.FontType;
        }

        /// <summary>
        /// The handler is detached from the old channel before it is attached to the new one, so
        /// packets come only from the current target. A null target or a channel that is not an SWV
        /// channel gets no handler.
        /// </summary>
        private void HandleTargetChanged(object sender, CyTargetChangedEventArgs e)
        {
            // remove old handlers
            if (e.OldTarget != null && e.OldTarget.Channel is ICySwvChannel)
            {
                ((ICySwvChannel)e.OldTarget.Channel).OnPacketsReceived -= HandleSwvPacketsReceived;
            }

            if (e.NewTarget != null && e.NewTarget.Channel is ICySwvChannel)
            {
                ((ICySwvChannel)e.NewTarget.Channel).OnPacketsReceived += HandleSwvPacketsReceived;
            }
        }

        private void HandleSwvPacketsReceived(object sender, CySwvEventArgs e)
        {
            // Re-posts the same call with the same arguments onto the thread manager's thread and
            // returns, so the text box is only changed there.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<CySwvEventArgs>(HandleSwvPacketsReceived), sender, e);
                return;
            }

            bool display;
            // The whole output is rebuilt from the existing text plus newly accepted lines and
            // then assigned in one step. For example, with text "A\r\n", a SYNCHRONIZATION packet
            // while Sync is unchecked and a SWIT packet while Data is checked, the result is
            // "A\r\n" followed by the SWIT packet's ToString and a line break.
            var sb = new System.Text.StringBuilder(m_txtOutput.Text);
            foreach (var packet in e.Packets)
            {
                // Reset for each packet, so a type not listed in the switch is never shown.
                display = false;
                switch (packet.Type)
                {
                    case CySwvPacket.CySwvPacketType.SYNCHRONIZATION:
                        display = m_btnPacketSync.Checked;
                        break;
                    case CySwvPacket.CySwvPacketType.OVERFLOW:
                        display = m_btnPacketOverflow.Checked;
                        break;
                    case CySwvPacket.CySwvPacketType.TIME_STAMP:
                        display = m_btnPacketTimeStamp.Checked;
                        break;
                    case CySwvPacket.CySwvPacketType.ERROR_UNDEFINED:
                        display = m_btnPacketReserved.Checked;
                        break;
                    case CySwvPacket.CySwvPacketType.SWIT:
                        display = m_btnPacketData.Checked;
                        break;
                }

                if (display)
                {
                    sb.AppendLine(packet.ToString());
                }
            }

            m_txtOutput.SuspendLayout();
            m_txtOutput.Text = sb.ToString();
            // Moving the caret to the end and scrolling keeps the newest packets in view.
            m_txtOutput.SelectionStart = m_txtOutput.Text.Length;
            m_txtOutput.ScrollToCaret();
            m_txtOutput.ResumeLayout();
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<PropertyChangedEventArgs>(HandlePropertyChanged), sender, args);
                return;
            }

            // Ignores which property changed: any change reapplies the PlainText font and colours
            // to the output box.
            m_defaultColor = SwvDataWindowSettings.PlainText;

            m_txtOutput.Font = m_defaultColor.FontType;
            m_txtOutput.ForeColor = m_defaultColor.Foreground;
            m_txtOutput.BackColor = m_defaultColor.Background;
        }

        /// <summary>
        /// Casts the selected target's channel to ICySwvChannel, so it needs a selected SWV target.
        /// The encoding follows the Manchester item, and the clock comes from strict integer
        /// parsing of the clock text box.
        /// </summary>
        private void m_btnCommit_Click(object sender, EventArgs e)
        {
            CySwvEncoding encoding = m_btnManchester.Checked ?
                CySwvEncoding.MANCHESTER : CySwvEncoding.UART_NRZI;

            int clockSpeed;
            CyBasic.ParseIntegerStrict(m_txtClock.Text, out clockSpeed);

            ((ICySwvChannel)m_hwMgr.SelectedTarget.Channel).ConfigureSwvSettings(clockSpeed, encoding);

            // Settings are stored only after ConfigureSwvSettings returns, so an exception there
            // leaves the saved encoding and clock unchanged.
            SwvDataWindowSettings.Encoding = encoding;
            SwvDataWindowSettings.Clock = clockSpeed;
        }

        private void m_btnSync_Click(object sender, EventArgs e)
        {
            // Does nothing when no target is selected or its channel is not an SWV channel.
            if (m_hwMgr.SelectedTarget != null && m_hwMgr.SelectedTarget.Channel is ICySwvChannel)
            {
                ((ICySwvChannel)m_hwMgr.SelectedTarget.Channel).ForceSync();
            }
        }

        private void m_btnClear_Click(object sender, EventArgs e)
        {
            // Clears only the displayed text; the filters and the target connection are untouched.
            m_txtOutput.Text = String.Empty;
        }

        private void EncodingChanged(object sender, EventArgs e)
        {
            // Makes the two encoding items behave as a radio pair, and any sender other than the
            // Manchester item selects UART. The choice reaches the target only on Save.
            if (sender == m_btnManchester)
            {
                m_btnManchester.Checked = true;
                m_btnUart.Checked = false;
            }
            else
            {
                m_btnManchester.Checked = false;
                m_btnUart.Checked = true;
            }
        }

        /// <summary>
        /// Checked already holds the new state because CheckOnClick flips it before Click is
        /// raised.
        /// </summary>
        private void m_btnPacketSync_Click(object sender, EventArgs e)
        {
            SwvDataWindowSettings.DisplaySyncPackets = m_btnPacketSync.Checked;
        }

        private void m_btnPacketTimeStamp_Click(object sender, EventArgs e)
        {
            SwvDataWindowSettings.DisplayTimeStampPackets = m_btnPacketTimeStamp.Checked;
        }

        private void m_btnPacketOverflow_Click(object sender, EventArgs e)
        {
            SwvDataWindowSettings.DisplayOverflowPackets = m_btnPacketOverflow.Checked;
        }

        private void m_btnPacketReserved_Click(object sender, EventArgs e)
        {
            // Reserved governs ERROR_UNDEFINED packets in the display filter.
            SwvDataWindowSettings.DisplayReservedPackets = m_btnPacketReserved.Checked;
        }

        private void m_btnPacketData_Click(object sender, EventArgs e)
        {
            // Data governs SWIT packets in the display filter.
            SwvDataWindowSettings.DisplayDataPackets = m_btnPacketData.Checked;
        }
    }
}
