/*
 * Lists a project's memory usage in a table. UpdateUsage collects usage data, then adds a Flash
 * header and an SRAM header with per-file symbol rows, plus an EEPROM header when the device has
 * EEPROM, and finally sorts by name. Per-file sizes are summed and compared with the reported
 * total, and any shortfall is added as a padding row under an existing "<Unknown>" file row. A
 * context menu re-sorts by name or by size, and a custom comparer keeps rows with children above
 * leaves and "<"-prefixed names last.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Device.FitLib.Models;
using NorleNo.Framework;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.Resources
{
    [Guid("75168AF3-7A00-4b43-A259-A88434C67C6A")]
    public class CyResourceWindowMemory : CyResourceWindow
    {
        public static readonly CyCommandID MemoryUsageId = CyCommandID.ObtainID("View", ralrilor.DWRResourceMeter_Memory);

        public CyResourceWindowMemory(WellaTo fmk)
            : base(fmk, MemoryUsageId, ralrilor.DWRResourceMeter_Memory, new CyUniqueID(typeof(CyResourceWindow).Name, typeof(CyResourceWindow).GUID, "Memory Usage"),
                ralrilor.DWRResourceMeter_Memory, ralrilor.memory_usage_window, string.Empty)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ToolStripMenuItem nameSort = new ToolStripMenuItem("Sort by &Name", null, SortByName);
            ToolStripMenuItem sizeSort = new ToolStripMenuItem("Sort by &Size", null, SortBySize);
            menu.Items.Add(nameSort);
            menu.Items.Add(sizeSort);
            m_table.ContextMenuStrip = menu;

            // Comparer used by the table's sorts, including the name and size menu items.
            m_table.DefaultComparer = CustomTableSort;
        }

        protected override void UpdateUsage(CyPrjMgmtProjectPrivoNoExe project)
        {
            CyPrjMgmtDebugBuildProvider provider = new CyPrjMgmtDebugBuildProvider(project.Workspace, project);
            // Only OutOfDate adds the "(a build is required)" note; every other status shows the
            // figures without it.
            bool isOutOfDate = provider.IsProjectUpToDate() == CyPrjMgmtBuildStatus.OutOfDate;
            CyRsltOrErr<CyMemoryUsageData> result = CyMemoryUsageData.CollectUsageData(project);
            m_table.SuspendBoundsUpdates();
            m_table.Rows.Clear();
            // Nothing is listed for PrivoNo3 devices or when collection fails. The table is still
            // cleared and sorted, so it appears empty.
            if (result.IsOk && !CyDcUtils.IsPrivoNo3(project.SelectedDevice))
            {
                CyMemoryUsageData usage = result.Value;
                AddFlash(project, usage, isOutOfDate);
                AddSram(project, usage, isOutOfDate);
                AddEeprom(project);
            }

            // Sorting runs even when nothing was added, leaving the table empty.
            m_table.Sort(m_table.Columns[0], CyTableViewSortDirection.Ascending);

            m_table.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Applies its rules in order. Two top-level rows compare equal. A row with children goes
        /// before a leaf, and a value starting with "&lt;" goes after one that does not. Only when
        /// none of these decide does the alphanumeric comparison apply.
        /// </summary>
        private int CustomTableSort(CyTableViewCell first, CyTableViewCell second)
        {
            // No parent match will always return 0.
            if (first.OwningRow.ParentRow == null && second.OwningRow.ParentRow == null) return 0;

            if (first.OwningRow.Rows.Count == 0 && second.OwningRow.Rows.Count > 0) return 1;
            if (first.OwningRow.Rows.Count > 0 && second.OwningRow.Rows.Count == 0) return -1;

            // If value starts with '<' (e.g. "<Unknown") it should always be last in the list
            if (first.Value != null && first.Value.ToString().StartsWith("<") &&
                second.Value != null && !second.Value.ToString().StartsWith("<")) return 1;

            if (second.Value != null && second.Value.ToString().StartsWith("<") &&
                first.Value != null && !first.Value.ToString().StartsWith("<")) return -1;

            return CyTableViewBase.AlphaNumericComparer(first, second);
        }

        void AddFlash(CyPrjMgmtProjectPrivoNoExe project, CyMemoryUsageData usage, bool isOutOfDate)
        {
            // The catalog gives Flash in KB, so 256 KB becomes 262144 bytes in the header.
            int total = project.SelectedDevice.GetResource(CyDevCatRsc.FLASH_KB).IntValue * 1024;
            string display = string.Format("Flash {0} of {1} bytes:{2}", usage.TotalFlashUsed, total, isOutOfDate ? " (a build is required)" : "");
            CyTableViewRow header = AddHeaderRow(display);

            long accountedFor = AddUsageDetailsByFile(usage.FlashUsage, header);

            // Any bytes the per-file rows leave unexplained are moved into the "<Unknown>" row, if
            // one exists.
            AddPaddingRowIfNeeded(accountedFor, usage.TotalFlashUsed, header);
        }

        void AddSram(CyPrjMgmtProjectPrivoNoExe project, CyMemoryUsageData usage, bool isOutOfDate)
        {
            int total = project.SelectedDevice.GetResource(CyDevCatRsc.SRAM_KB).IntValue * 1024;
            string display = string.Format("SRAM {0} of {1} bytes:{2}", usage.TotalSramUsed, total, isOutOfDate ? " (a build is required)" : "");
            CyTableViewRow header = AddHeaderRow(display);

            long accountedFor = 0;
            // Heap and stack count toward the accounted total only when the System model supports
            // them; if the model does not implement the query, both are skipped.
            ICySRAMConfigurationQuery rm = project.DWRMgr.GetResourceModel(CyResourceType.System) as ICySRAMConfigurationQuery;
            if (rm != null)
            {
                if (rm.HeapSizeSupported)
                {
                    accountedFor += rm.HeapSize;
                    AddRow("Heap", rm.HeapSize.ToString(), header);
                }

                if (rm.StackSizeSupported)
                {
                    accountedFor += rm.StackSize;
                    AddRow("Stack", rm.StackSize.ToString(), header);
                }
            }

            accountedFor += AddUsageDetailsByFile(usage.SramUsage, header);

            AddPaddingRowIfNeeded(accountedFor, usage.TotalSramUsed, header);
        }

        void AddEeprom(CyPrjMgmtProjectPrivoNoExe project)
        {
            if (project.SelectedDevice.HasResource(CyDevCatRsc.EEPROM_KB))
            {
                // EEPROM size is a double in KB and is truncated after scaling, so 0.5 KB gives
                // 512 bytes.
                int total = (int)(project.SelectedDevice.GetResource(CyDevCatRsc.EEPROM_KB).DoubleValue * 1024);
                string display = string.Format("EEPROM {0} bytes", total);
                CyTableViewRow header = AddHeaderRow(display);

                ICyEepromModel eeprom = project.DWRMgr.GetResourceModel<ICyEepromModel>(CyResourceType.EEPROM);
                // Shows whether the EEPROM model stores its data in the hex file, as the bool's
                // text.
                AddRow("Used by DWR?", eeprom.StoreInHexFile.ToString(), header);
            }
        }

        /// <summary>
        /// Adds one collapsed sub-header per file, with a row for each symbol, and returns the sum
        /// over all files. Example: symbols of 1000 and 200 bytes make the file cell end in "1200
        /// bytes total" and add 1200 to the result.
        /// </summary>
        long AddUsageDetailsByFile(IDictionary<string, IList<KeyValuePair<string, uint>>> items, CyTableViewRow header)
        {
            long accountedFor = 0;
            foreach (var kvp in items)
            {
                CyTableViewRow parent = AddSubHeaderRow(header, kvp.Key, string.Empty);
                uint usageForFile = 0;
                foreach (KeyValuePair<string, uint> symbolAndSize in kvp.Value)
                {
                    AddRow(symbolAndSize.Key, symbolAndSize.Value.ToString(), parent);
                    usageForFile += symbolAndSize.Value;
                }

                // Appends the file total to the sub-header's existing value text.
                parent.Cells[1].Value = parent.Cells[1].Value + usageForFile.ToString() + " bytes total";
                parent.Expanded = false;

                accountedFor += usageForFile;
            }

            return accountedFor;
        }

        void AddPaddingRowIfNeeded(long accountedFor, long totalUsed, CyTableViewRow parent)
        {
            // Nothing is added when the total is already covered or when no child row is named
            // "<Unknown>".
            if (accountedFor < totalUsed) // if we don't account for all the space, stuff it into the unknown row
            {
                foreach (CyTableViewRow row in parent.Rows)
                {
                    if (row.Cells[0].Value.ToString() == "<Unknown>")
                    {
                        long padding = totalUsed - accountedFor;
                        AddRow("<Padding>", padding.ToString(), row);

                        string display = row.Cells[1].Value.ToString();
                        // Reads the leading number before the first space. Example: "1200 bytes
                        // total" with 200 bytes of padding becomes the plain number 1400, without
                        // the " bytes total" suffix.
                        uint count = uint.Parse(display.Substring(0, display.IndexOf(' ')));
                        row.Cells[1].Value = count + padding;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a two-text-cell row styled at depth 0, whatever its real nesting.
        /// </summary>
        void AddRow(string name, string value, CyTableViewRow parent)
        {
            CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[] { new CyTableViewTextCell(false, name),
                                                                            new CyTableViewTextCell(false, value) });
            SetupRowStyle(row, 0);
            parent.Rows.Add(row);
        }

        void SortByName(object sender, EventArgs e)
        {
            m_table.Sort(m_table.Columns[0], CyTableViewSortDirection.Ascending);
        }

        void SortBySize(object sender, EventArgs e)
        {
            // Size sort is descending on the value column, so the largest entries come first.
            m_table.Sort(m_table.Columns[1], CyTableViewSortDirection.Descending);
        }
    }
}
