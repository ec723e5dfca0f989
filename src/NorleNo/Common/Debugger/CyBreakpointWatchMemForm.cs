/*
 * A dialog for creating or editing a memory watchpoint. Both constructors run PopulateLists before
 * anything reads a combo box, and the edit constructor then selects values taken from an existing
 * watchpoint. On OK, the address text, width index, address space and access type are checked in a
 * fixed order. Valid input becomes a CyAutoDbgMemWatchPtInfo that is passed to the backend
 * wrapper. Any error is reported through the debug message manager and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public partial class CyBreakpointWatchMemForm : CyDialog
    {
        CyBackendWrapper m_backendWrapper;
        CyMemoryWatchpoint m_bpt;

        /// <summary>
        /// Builds an empty dialog. The address box is pre-filled with the hex prefix so the user
        /// only types digits.
        /// </summary>
        public CyBreakpointWatchMemForm(CyBackendWrapper backendWrapper)
        {
            InitializeComponent();
            AddHelp("Debugger/Memory_Watchpoint.htm");

            m_backendWrapper = backendWrapper;
            PopulateLists();

            m_txtAddress.Text  = "0x";
        }

        /// <summary>
        /// Chaining to the other constructor fills the lists first, so the selections below always
        /// target populated combo boxes. If the hardware address cannot be mapped to an address
        /// space, the raw hardware address is shown and the address space stays on the default
        /// first entry.
        /// </summary>
        public CyBreakpointWatchMemForm(CyMemoryWatchpoint bpt, CyBackendWrapper backendWrapper)
            : this(backendWrapper)
        {
            m_bpt = bpt;
            // An access type missing from the list falls back to Read rather than leaving no
            // selection.
            if (m_cboBreakOn.Items.Contains(bpt.AccessType))
            {
                m_cboBreakOn.SelectedItem = bpt.AccessType;
            }
            else
            {
                m_cboBreakOn.SelectedItem = CyAutoDbgWatchType.Read;
            }
            // Width index i stands for 2^i bytes, so IgnoreBits is used directly as the index. It
            // is clamped to the last entry, so a value of 20 against 17 entries selects index 16.
            m_cboWidth.SelectedIndex = Math.Min(bpt.IgnoreBits, m_cboWidth.Items.Count - 1);
            uint offset = (uint)bpt.HardwareAddress;
            CyErr result;
            ZalroVioAddress debugAddress = ZalroVioAddress.FromHardwareAddress(
                backendWrapper.AddressSpaces, (uint)bpt.HardwareAddress, out result);
            if (result.IsOk)
            {
                offset = debugAddress.Offset;
                m_cboAddressSpace.SelectedItem = debugAddress.AddressSpace;
            }
            m_txtAddress.Text = string.Format(CultureInfo.InvariantCulture, "0x{0:X8}", offset);
        }

        /// <summary>
        /// Item order matters: the OK handler reads the width as 1 &lt;&lt; SelectedIndex, so width
        /// entries must stay in ascending powers of two starting at 1.
        /// </summary>
        void PopulateLists()
        {
            m_cboBreakOn.Items.Add(CyAutoDbgWatchType.ReadOrWrite);
            m_cboBreakOn.Items.Add(CyAutoDbgWatchType.Read);
            m_cboBreakOn.Items.Add(CyAutoDbgWatchType.Write);
            CyBreakpointWatchForm.ShowWatchTypes(m_cboBreakOn);

            // do not hard-code the default ram end address here!
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            CyProjectDebugData data = plugin.ProjectData;
            // Used only when no project data exists; with it, the SRAM size of the selected device
            // decides the limit.
            uint memEnd = 0xffff;
            if (data != null)
            {
                ICyDcDevice device = data.SelectedDevice;
                memEnd = device.GetResource(CyDevCatRsc.SRAM_KB).UintValue*1024;
            }
            // Adds one entry per power of two up to memEnd. With memEnd 0xffff this gives 1 to
            // 32768 bytes (16 entries); with 64 KB of SRAM, 65536 is included as well (17
            // entries).
            for (int j = 1; j <= memEnd; j = j << 1)
            {
                string displayValue = (j == 1) ? j.ToString() + " byte" : j.ToString() + " bytes";
                m_cboWidth.Items.Add(displayValue);
            }

            ICyDeviceHardware hardware = m_backendWrapper.DeviceHardware;
            if (hardware != null)
            {
                foreach (CyAddressSpace addrSpace in hardware.AddressSpaces)
                {
                    // Only address spaces flagged as user-visible are offered.
                    if (!addrSpace.UserVisible)
                    {
                        continue;
                    }
                    m_cboAddressSpace.Items.Add(addrSpace);
                }
            }

            // Each list defaults to its first entry when it has any.
            if (m_cboBreakOn.Items.Count > 0)
            {
                m_cboBreakOn.SelectedIndex = 0;
            }
            if (m_cboWidth.Items.Count > 0)
            {
                m_cboWidth.SelectedIndex = 0;
            }
            if (m_cboAddressSpace.Items.Count > 0)
            {
                m_cboAddressSpace.SelectedIndex = 0;
            }
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            CyErr err = CyErr.Ok;

            ulong address;
            bool parsed = CyBasic.ParseUnsignedLongStrict(m_txtAddress.Text, out address);

            // The selected index is the log2 of the width. For example, index 2 gives size 4.
            byte bytes = (byte)m_cboWidth.SelectedIndex;
            ulong size = 1UL << bytes;
            CyAddressSpace addrSpace = (CyAddressSpace)m_cboAddressSpace.SelectedItem;

            CyAutoDbgWatchType watch = (CyAutoDbgWatchType)m_cboBreakOn.SelectedItem;

            // Checks run in this order: parse failure, address past the end of the space, then
            // alignment. For example, 0x1002 with size 4 leaves remainder 2 and fails the
            // alignment check.
            if (!parsed)
            {
                err = new CyErr(zalroviomsg.breakpoint_address_invalid_value);
            }
            else if (address >= addrSpace.Size)
            {
                err = new CyErr(zalroviomsg.breakpoint_watchmem_invalid,
                    ("0x" + address.ToString("X")), addrSpace.Name, ("0x" + addrSpace.Size.ToString("X")));
            }
            else if ((address % size) != 0)
            {
                err = new CyErr(zalroviomsg.breakpoint_watchmem_align, address, size);
            }
            else
            {
                ZalroVioAddress debugAddress = new ZalroVioAddress(addrSpace, (uint)address);
                CyAutoDbgMemWatchPtInfo info;
                // When editing, the existing watchpoint's temporary flag, hit count, condition and
                // enabled state are carried over. Only address, width and access type come from
                // the form.
                if (m_bpt != null)
                {
                    info = new CyAutoDbgMemWatchPtInfo(debugAddress.HardwareAddress, bytes,
                            watch, true, m_bpt.Temporary, m_bpt.HitCount, m_bpt.Condition, m_bpt.Enabled);
                }
                else
                {
                    info = new CyAutoDbgMemWatchPtInfo(debugAddress.HardwareAddress, bytes, watch);
                }
                CyMemoryWatchpoint wpt;
                err = m_backendWrapper.AddMemoryWatchpoint(info, m_bpt, out wpt);
            }
            // The OK button's designer DialogResult would close the form. Setting None here keeps
            // it open so the user can correct the input.
            if (err.IsNotOk)
            {
                dbg.BreakpointCreationError(GarneZaPlugin.GetAppPlugin().DebugMessageMgr, err.Message);
                this.DialogResult = DialogResult.None;
            }
            else
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Detaches the OK click handler before disposing the designer components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                m_btnOk.Click -= new System.EventHandler(this.m_btnOk_Click);
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
