/*
 * Shows a device catalog as a filterable, sortable grid, with one row per device and columns for
 * device resources, and tracks which device the user has selected. InitializeColumns must run
 * before anything else: it builds the fixed columns, the resource columns derived from
 * ColumnKeysInOrder and the catalog, a trailing Design Fits column, and a frozen filter row at
 * index 0. LoadDevices then replaces the device rows. It fills each cell with a
 * CySortedCellDataCollection of display value, tooltip, filter text and comparer, rebuilds every
 * column's filter choices and reapplies filtering by toggling row visibility. Filter edits,
 * auto-selection results and state restore all end in _updateFilteredData, which refreshes the
 * enabled filter items and re-derives the selected device before raising FilteredDataChanged.
 * SaveState and RestoreState store column order, visibility, filters and sort as
 * semicolon-separated strings in a caller-owned dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.DeviceSelector;
using System.Globalization;


namespace NorleNo.Common.ProjMgmt.DeviceSelector
{
    /// <summary>
    /// Each device row carries its ICyDcDevice in the row Tag, and that Tag is the only thing that
    /// separates device rows from the filter row. IsDeviceRow, DeviceRows, GetRow and
    /// ClearAllDeviceRows all depend on it.
    /// </summary>
    public class CyDevSelTV : CyTableView<CyTableViewRowSelector>
    {

		/// <summary>
		/// Describes one resource column before it is created: the catalog key stored as the column
		/// Tag and name, the header text, and whether cells show check/hyphen images instead of
		/// text.
		/// </summary>
		private class CyColumnData
		{
			public readonly CyDevCatRsc Resource;
			public readonly string ColumnHeaderText;
			/// <summary>
			/// Settable so SetupColumns can AND together the image flags of several keys that map
			/// to the same column; the column stays an image column only if every contributing key
			/// asked for one.
			/// </summary>
			public bool IsImageColumn { get; set; }

			public CyColumnData(CyDevCatRsc resource, string columnHeaderText, bool isImageColumn)
			{
				Resource = resource;
				ColumnHeaderText = columnHeaderText;
				IsImageColumn = isImageColumn;
			}
		}

        /// <summary>
        /// Backing delegates for the public events; they are changed only under m_lock by the
        /// custom add/remove accessors and raised through CyBasic.RaiseEvent.
        /// </summary>
        private event EventHandler m_selectedDeviceChanged;
        private event EventHandler m_filteredDataChanged;

        /// <summary>
        /// Header and filter-cell colors applied by _updateColumnHeaderColor: the filtered pair
        /// marks a column with a narrowed filter, and the unfiltered pair restores the normal look.
        /// </summary>
        private static readonly Color m_unfilteredColHeaderBackColor = Color.FromArgb(99, 117, 156);
        private static readonly Color m_filteredColHeaderBackColor = Color.FromArgb(255, 204, 102);
        private static readonly Color m_filteredColHeaderForeColor = Color.Black;
        private static readonly Color m_unfilteredColHeaderForeColor = Color.White;

        /// <summary>
        /// Images returned as display values. Check mark and hyphen serve boolean image columns.
        /// All four, minus the hyphen, serve the Design Fits results chosen in
        /// GetDisplayValue(CyAutoDevSelectorResult).
        /// </summary>
        private readonly Bitmap ImageCheckMark = CyPrjMgmtResource.CheckMarkImage;
        private readonly Bitmap ImageHyphen = CyPrjMgmtResource.HyphenImage;
        private readonly Bitmap ImageNo = CyPrjMgmtResource.NoImage;
        private readonly Bitmap ImageUnknown = CyPrjMgmtResource.UnknownImage;
        private readonly Bitmap ImageError = CyPrjMgmtResource.ErrorImage;

        /// <summary>
        /// Applied both to data cells and to column headers, so header height measurement in
        /// AutoResizeColumnHeadersHeight includes the same padding.
        /// </summary>
        private const int CELL_PADDING = 3;
        /// <summary>
        /// Key lists used by the consolidating helpers: IsIoCountRsc and SumDeviceIntRscs read the
        /// IO list, IsDeviceIdRsc and GetMutuallyExclusiveStringValue read the ID list, and the
        /// communication-block branch of _addDevice reads the third.
        /// </summary>
        private static readonly List<CyDevCatRsc> m_ioEnumList = new List<CyDevCatRsc> { CyDevCatRsc.IO_COUNT };
        private static readonly List<CyDevCatRsc> m_idEnumList = new List<CyDevCatRsc> { CyDevCatRsc.SILICONID, CyDevCatRsc.SILICONID };
        private static readonly List<CyDevCatRsc> m_comBlockEnumList = new List<CyDevCatRsc> { CyDevCatRsc.SCB_COUNT, CyDevCatRsc.SCB_COUNT };
        /// <summary>
        /// Filled by _addColumn for every column index; IsImageColumn reads it with the dictionary
        /// indexer, so asking about an index that was never added throws KeyNotFoundException.
        /// </summary>
        Dictionary<int, bool> m_columnIndexToIsImageCol = new Dictionary<int, bool>();

        /// <summary>
        /// Names for the non-resource columns. Resource columns are named by the enum member name
        /// of their CyDevCatRsc key, so both kinds share m_colNameToColMap.
        /// </summary>
        private const string COLUMN_NAME_PART_NUMBER = "PartNumber";
        private const string COLUMN_NAME_DESIGN_FITS = "DesignFits";
        private const string COLUMN_NAME_FAMILY = "Family";
        private const string COLUMN_NAME_SERIES = "Series";
        private const string COLUMN_NAME_CPU = "CPU";

        /// <summary>
        /// Minimum column width, and also the floor for the column header height set in
        /// AutoResizeColumnHeadersHeight.
        /// </summary>
        private const int MIN_COLUMN_WIDTH = 30;

        /// <summary>
        /// Column lookup by name, filled in _addColumn. Lookups go through GetColumn, which returns
        /// null for names not present instead of throwing.
        /// </summary>
        private Dictionary<string, CyTableViewColumn> m_colNameToColMap = new Dictionary<string, CyTableViewColumn>();

        /// <summary>
        /// Keys of the state dictionary read and written by SaveState, RestoreState,
        /// FixupSavedState and GenerateFilteringStateForFamily.
        /// </summary>
        private const string State_VisibleCols = "Visible Columns";
        private const string State_ColumnOrder = "Column Order";
        private const string State_FilterOptions = "Filter Options";
        private const string State_Sort = "Sort";

        /// <summary>
        /// AddFilterRow inserts the filter row at position 0 and freezes it, so filter cells are
        /// always read from this row index.
        /// </summary>
        private const int m_filterRowIndex = 0;

        /// <summary>
        /// Number of devices passed to the last LoadDevices call, whether or not filters hide them.
        /// </summary>
        private int m_totalDeviceCount;

        /// <summary>
        /// When false, the Design Fits column is kept hidden by the setter, RestoreVisibleColumns
        /// and RestoreState's fallback, and NumHiddenColumns does not count it.
        /// </summary>
        private bool m_autoDeviceSelectionSupported = true;

        /// <summary>
        /// Guards only the event add/remove accessors; no other member takes this lock.
        /// </summary>
        private readonly object m_lock = new object();

        /// These are in the order that the columns are displayed
        /// <see cref="CyDevCatRsc"/> for descriptions of each column value
        readonly List<CyDevCatRsc> ColumnKeysInOrder = new List<CyDevCatRsc>
        {
            CyDevCatRsc.SPEED_MHZ, CyDevCatRsc.IMO, CyDevCatRsc.FLASH_KB, CyDevCatRsc.SRAM_KB, CyDevCatRsc.EEPROM_KB,
            CyDevCatRsc.IO_COUNT, CyDevCatRsc.CAPSENSE, CyDevCatRsc.GESTURE, CyDevCatRsc.DIRDRIVELCD,
            CyDevCatRsc.I2C_COUNT, CyDevCatRsc.USB_TYPE, CyDevCatRsc.CAN20B_COUNT, CyDevCatRsc.LIN, CyDevCatRsc.DMACHANNELS_COUNT, CyDevCatRsc.EMIF,
            CyDevCatRsc.SCB_COUNT, CyDevCatRsc.SCB_COUNT, CyDevCatRsc.UDB_COUNT, CyDevCatRsc.UDB_COUNT, CyDevCatRsc.TIMERCOUNTERPWM_COUNT, CyDevCatRsc.TIMERCOUNTERPWM_COUNT,
            CyDevCatRsc.SAR12_COUNT, CyDevCatRsc.SAR12_COUNT, CyDevCatRsc.DSM20_COUNT, CyDevCatRsc.ADCCHANNEL_COUNT,
            CyDevCatRsc.DAC8_COUNT, CyDevCatRsc.DAC8_COUNT, CyDevCatRsc.DAC12_COUNT, CyDevCatRsc.OPAMP_COUNT, CyDevCatRsc.ANALOGBLOCKS_COUNT, CyDevCatRsc.UAB_COUNT,
            CyDevCatRsc.LPF, CyDevCatRsc.COMP_COUNT, CyDevCatRsc.DFB_COUNT, CyDevCatRsc.DECIMATORS, CyDevCatRsc.IVREF,
            CyDevCatRsc.ETHERNET, CyDevCatRsc.FLEXIBLEIO, CyDevCatRsc.SMARTIO, CyDevCatRsc.WATCHDOG, CyDevCatRsc.CRYPTO, CyDevCatRsc.XRES,
            CyDevCatRsc.VDDAMAX_VOLTS, CyDevCatRsc.VDDAMIN_VOLTS,
            CyDevCatRsc.VDDMAX_VOLTS, CyDevCatRsc.VDDMIN_VOLTS, CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE,
            CyDevCatRsc.VDDDMAX_VOLTS, CyDevCatRsc.VDDMIN_VOLTS, CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE,
            CyDevCatRsc.TEMPMIN_CELSIUS, CyDevCatRsc.PACKAGE, CyDevCatRsc.DEVICESERIES,
            CyDevCatRsc.TRACEBUFF_KB, CyDevCatRsc.ETM, CyDevCatRsc.SILICONID, CyDevCatRsc.SILICONID
        };

        /// <summary>
        /// Sets grid styling and builds the context menu. The per-series default-device submenu
        /// starts empty and gets one entry per marketing series as _addDevice meets them.
        /// </summary>
        public CyDevSelTV()
        {
            this.AllowUserToDeleteRows = false;
            this.RowHeadersVisible = false;
            // Text cells align to the far edge by default; the Part Number column overrides this
            // to near alignment in SetupColumns.
            this.DefaultCellStyle.Alignment = StringAlignment.Far;
            this.DefaultCellStyle.LineAlignment = StringAlignment.Center;
            this.DefaultCellStyle.BackColor = Color.White;
            this.DefaultCellStyle.ForeColor = Color.Black;
            this.DefaultCellStyle.Padding = new Padding(CELL_PADDING);
            
            base.DefaultColumnHeadersStyle.Padding = new Padding(CELL_PADDING);

            // Alternate rows copy the default cell style and change only the background color.
            this.AlternatingRowStyle = new CyTableViewStyle(base.DefaultCellStyle);
            this.AlternatingRowStyle.BackColor = Color.FromArgb(246, 246, 249);

			this.ContextMenuStrip = new ContextMenuStrip();
			// The Opening handler recomputes which menu items are enabled each time the menu is
			// shown, because selection, filtering and loaded devices can change in between.
			this.ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(ContextMenuStrip_Opening);

            m_scrollToSelectedDevice = new ToolStripMenuItem(CyPrjMgmtResource.ScrollToSelectedDevice, null, ScrollToSelectedDevice);
            this.ContextMenuStrip.Items.Add(m_scrollToSelectedDevice);

            var sortByPartNumber = new ToolStripMenuItem(CyPrjMgmtResource.SortByPartNumber);
            sortByPartNumber.DropDownItems.Add(CyPrjMgmtResource.Ascending, null, SortPartNumberAscending);
            sortByPartNumber.DropDownItems.Add(CyPrjMgmtResource.Descending, null, SortPartNumberDescending);
            this.ContextMenuStrip.Items.Add(sortByPartNumber);

            m_selectDefaultDeviceForSeries = new ToolStripMenuItem(CyPrjMgmtResource.SelectDefaultDevice);
            this.ContextMenuStrip.Items.Add(m_selectDefaultDeviceForSeries);

            this.RowSizeMode = CyTableViewSizeMode.AutoSize;
            // The header cell has to exist before UpdateDisplayedPic, which sets its image, and
            // before SetupColumns, which assigns it to the Part Number column.
            m_partHeaderCell = new CyTVPartImageHeaderCell();

            UpdateDisplayedPic();
            
			// Grid selection changes update SelectedDevice through UpdateSelectedDevice, which
			// raises SelectedDeviceChanged only when the device actually differs.
			this.Selection.SelectionChanged += Selection_SelectionChanged;
        }

		/// <summary>
		/// Columns and the filter row are created on the first call only; later calls just suspend
		/// and resume bounds updates, so a different catalog passed later does not change the
		/// columns.
		/// </summary>
		public void InitializeColumns(ICyDcCatalog catalog)
		{
			base.SuspendBoundsUpdates();
            
			if (!m_columnsInitialized)
			{
				m_columnsInitialized = true;
				SetupColumns(catalog);
				// The filter row must follow SetupColumns, since it creates one cell per existing
				// column.
				AddFilterRow();
			}

			base.ResumeBoundsUpdates();
		}

        /// <summary>
        /// Removes all device rows from the table
        /// </summary>
        private void ClearAllDeviceRows()
        {
            // The current cell is cleared before rows are removed. Rows are then dropped from the
            // end while the last one is a device row, which stops at the filter row at index 0
            // because its Tag holds no device.
            this.CurrentCell = null;
            while (IsDeviceRow(this.Rows.Count - 1))
            {
                this.Rows.RemoveAt(this.Rows.Count-1);
            }
            // Series menu entries are rebuilt by _addDevice for the new device set.
            m_selectDefaultDeviceForSeries.DropDownItems.Clear();
        }

        /// <summary>
        /// Requires InitializeColumns to have run, because _addDevice writes into the fixed columns
        /// found by name. Each column's filter options are rebuilt with refiltering turned off,
        /// which also resets every filter to all items, and then one _updateFilteredData call
        /// applies visibility for all columns at once.
        /// </summary>
        public void LoadDevices(IEnumerable<ICyDcDevice> devices)
        {
            ClearAllDeviceRows();
            AddDevices(devices);
            for (int i = 0; i < this.Columns.Count; i++)
                UpdateFilterOptions(i, false);
            _updateFilteredData();
        }


        void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Scrolling needs a selected row that is visible and at least one visible column to
            // scroll to.
            m_scrollToSelectedDevice.Enabled = this.Selection.SelectedItem != null && this.Selection.SelectedItem.Visible && FirstVisibleColumnIndex >= 0;

            // A series entry is enabled only when its default device has a loaded row that filters
            // leave visible; a missing Tag or a device with no row (GetRow returns -1) disables
            // it.
            foreach (ToolStripMenuItem tssi in m_selectDefaultDeviceForSeries.DropDownItems)
            {
                ICyDcDevice device = tssi.Tag as ICyDcDevice;
                if (device != null)
                {
                    int row = GetRow(device);
                    if (row >= 0)
                    {
                        tssi.Enabled = Rows[row].Visible;
                    }
                    else
                    {
                        tssi.Enabled = false;
                    }
                }
                else
                {
                    tssi.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Menu handler for the per-series submenu: the item's Tag holds the series default device,
        /// and assigning SelectedDevice moves the grid's current cell to that device's row through
        /// SelectRow.
        /// </summary>
        private void SelectDefaultDevice(object sender, EventArgs e)
        {
            ToolStripMenuItem sender_ToolStripMenuItem = sender as ToolStripMenuItem;

            if (sender_ToolStripMenuItem != null)
            {
                ICyDcDevice device = sender_ToolStripMenuItem.Tag as ICyDcDevice;
                if (device != null)
                {
                    this.SelectedDevice = device;
                }
            }

        }

        /// <summary>
        /// Bounds updates are suspended around the sort so the grid lays out once after all rows
        /// move.
        /// </summary>
        private void SortPartNumberAscending(object sender, EventArgs e)
        {
            this.SuspendBoundsUpdates();
            this.Sort(this.PartNumberColumn, CyTableViewSortDirection.Ascending);
            this.ResumeBoundsUpdates();
        }

        private void SortPartNumberDescending(object sender, EventArgs e)
        {
            this.SuspendBoundsUpdates();
            this.Sort(this.PartNumberColumn, CyTableViewSortDirection.Descending);
            this.ResumeBoundsUpdates();
        }

        /// <summary>
        /// Scrolls so the selected row's cell in the first visible column sits near the top;
        /// without a visible column there is no cell to scroll to.
        /// </summary>
        private void ScrollToSelectedDevice(object sender, EventArgs e)
        {
            if (this.Selection.SelectedItem != null && this.Selection.SelectedItem.Visible)
            {
                int firstVisibleColIdx = FirstVisibleColumnIndex;
                if (FirstVisibleColumnIndex >= 0)
                {
                    this.Selection.SelectedItem.Cells[firstVisibleColIdx].EnsureCellVisible(CyScrollPosition.Near);
                }
            }
        }

		/// <summary>
		/// Builds columns in display order: Part Number, CPU, Family, Series, then the resource
		/// columns, then Design Fits. A resource column is created only if at least one catalog
		/// device has one of its keys, and consolidated keys produce a single column at the
		/// position of the first of them that a device has.
		/// </summary>
		private void SetupColumns(ICyDcCatalog catalog)
		{
			_addColumn(CyPrjMgmtResource.PartNumberColText, COLUMN_NAME_PART_NUMBER, false);
            PartNumberColumn.Frozen = true;
            PartNumberColumn.HeaderCell = m_partHeaderCell;
            PartNumberColumn.DefaultCellStyle.Alignment = StringAlignment.Near;
            // Part Number is frozen so it stays in view during horizontal scrolling, and it is
            // excluded from automatic sorting; the context menu sorts it explicitly.
            PartNumberColumn.SortAutomatically = false;
            
            _addColumn(CyPrjMgmtResource.CPUColumnHeaderText, COLUMN_NAME_CPU, false);
            _addColumn(CyPrjMgmtResource.ArchColumnHeaderText, COLUMN_NAME_FAMILY, false);
            _addColumn(CyPrjMgmtResource.SeriesColumnHeaderText, COLUMN_NAME_SERIES, false);

			Dictionary<CyDevCatRsc, CyColumnData> columnToDataMap = new Dictionary<CyDevCatRsc, CyColumnData>();
			List<CyColumnData> columnDatas = new List<CyColumnData>();
			// For each key only the first device that has it is consulted, so in the default
			// mapping that device's DisplayName and IsBool decide the column header and image
			// mode.
			foreach (CyDevCatRsc key in ColumnKeysInOrder)
			{
				//look for the first device that has the current display key
				foreach (ICyDcDevice device in catalog.GetDevices())
				{
					if (device.HasResource(key))
					{
						//found one
						IEnumerable<CyColumnData> columnsForResource = MapToColumnData(device, key);

						foreach (CyColumnData columnData in columnsForResource)
						{
							// If this column is already in the list
							CyColumnData column;
							// A column already created for this key (for example SAR12_COUNT after
							// DSM20_COUNT, both going to ADCCHANNEL_COUNT) is not added again;
							// only its image flag is narrowed.
							if (columnToDataMap.TryGetValue(columnData.Resource, out column))
							{
								column.IsImageColumn &= columnData.IsImageColumn;
							}
							else
							{
								columnToDataMap.Add(columnData.Resource, columnData);
								columnDatas.Add(columnData);
							}
						}
						break;
					}
				}
			}

			// Columns are added in first-seen order, which follows ColumnKeysInOrder, not
			// dictionary order.
			foreach (CyColumnData columnData in columnDatas)
			{
				_addColumn(columnData.ColumnHeaderText, columnData.Resource, columnData.IsImageColumn);
			}

            // Design Fits should be the last column
            _addColumn( CyPrjMgmtResource.DeviceFitsColText, COLUMN_NAME_DESIGN_FITS, true );
		}

        /// <summary>
        /// Returns the column or columns that a catalog key feeds. Keys grouped by the Is*Rsc
        /// checks collapse onto one shared text column with a fixed header. VDDMIN_VOLTS and
        /// VDDMAX_VOLTS feed both input voltage columns. Any other key gets its own column named
        /// after the device's resource, which is an image column when the resource is boolean. The
        /// checks run in order and the first match wins.
        /// </summary>
        private static List<CyColumnData> MapToColumnData(ICyDcDevice device, CyDevCatRsc resource)
        {
            List<CyColumnData> columnDatas = new List<CyColumnData>();
            if (IsADCResource(resource))
            {
                //consolidate to one column
                columnDatas.Add(new CyColumnData(CyDevCatRsc.ADCCHANNEL_COUNT, CyPrjMgmtResource.ADC, false));
            }
            else if (IsAnalogInputVoltRangeRsc(resource))
            {
                //consolidate to one column
                columnDatas.Add(new CyColumnData(CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE, CyPrjMgmtResource.AnalogInVoltRange, false));
            }
            else if (IsDigitalInputVoltRangeRsc(resource))
            {
                //consolidate to one column
                columnDatas.Add(new CyColumnData(CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE, CyPrjMgmtResource.DigitalInVoltRange, false));
            }
            else if (IsInputVoltRangeRsc(resource))
            {
                //consolidate to both digital input column and analog input column
                columnDatas.Add(new CyColumnData(CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE, CyPrjMgmtResource.DigitalInVoltRange, false));
                // Both entries are returned because _addDevice puts this range into whichever
                // voltage column is still empty for the device.
                columnDatas.Add(new CyColumnData(CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE, CyPrjMgmtResource.AnalogInVoltRange, false));
            }
            else if (IsDeviceIdRsc(resource))
            {
                //consolidate to one column
                columnDatas.Add(new CyColumnData(CyDevCatRsc.SILICONID, CyPrjMgmtResource.IdColumnHeaderText, false));
            }
            else if (IsIoCountRsc(resource))
            {
                //consolidate all counts to one
                columnDatas.Add(new CyColumnData(CyDevCatRsc.IO_COUNT, CyPrjMgmtResource.IoColumnHeaderText, false));
            }
			else if (IsAnalogBlockRsc(resource))
			{
				columnDatas.Add(new CyColumnData(CyDevCatRsc.ANALOGBLOCKS_COUNT, CyPrjMgmtResource.AnalogBlockColumnHeaderText, false));
			}
            else if (IsCapSenseRsc(resource))
            {
				columnDatas.Add(new CyColumnData(CyDevCatRsc.CAPSENSE, CyPrjMgmtResource.CapSenseColumnHeaderText, false));
            }
            else if (IsCommunicationBlockRsc(resource))
            {
                columnDatas.Add(new CyColumnData(CyDevCatRsc.SCB_COUNT, CyPrjMgmtResource.CommunicationBlocksColumnHeaderText, false));
            }
            else if (IsComparitorRsc(resource))
            {
                columnDatas.Add(new CyColumnData(CyDevCatRsc.COMP_COUNT, CyPrjMgmtResource.ComparitorCountColumnHeaderText, false));
            }
            else if (IsTraceRsc(resource))
            {
                columnDatas.Add(new CyColumnData(CyDevCatRsc.TRACEBUFF_KB, CyPrjMgmtResource.TraceColumnHeaderText, false));
            }
            else
            {
                // When the device has no resource object for the key, an empty list comes back and
                // SetupColumns adds nothing for it.
                CyDcResource deviceResource = device.GetResource(resource);
                if (deviceResource != null)
                {
                    columnDatas.Add(new CyColumnData(resource, deviceResource.DisplayName, deviceResource.IsBool));
                }
            }

            return columnDatas;
        }

        /// <summary>
        /// ADC-related counts that are merged into the single ADCCHANNEL_COUNT column, whose text
        /// GetAdcResourceDisplay builds.
        /// </summary>
        private static bool IsADCResource(CyDevCatRsc res)
		{
			return res == CyDevCatRsc.DSM20_COUNT || res == CyDevCatRsc.SAR12_COUNT || res == CyDevCatRsc.SAR12_COUNT || res == CyDevCatRsc.ADCCHANNEL_COUNT;
		}

        /// <summary>
        /// Analog supply keys, merged into the PVT_ANALOG_IN_VOLT_RANGE column as one "min - max"
        /// string.
        /// </summary>
        private static bool IsAnalogInputVoltRangeRsc(CyDevCatRsc res)
		{
			return res == CyDevCatRsc.VDDAMIN_VOLTS || res == CyDevCatRsc.VDDAMAX_VOLTS ||
				res == CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE;
		}

		/// <summary>
		/// Digital supply keys, merged into the PVT_DIGITAL_IN_VOLT_RANGE column as one "min - max"
		/// string.
		/// </summary>
		private static bool IsDigitalInputVoltRangeRsc(CyDevCatRsc res)
		{
			return res == CyDevCatRsc.VDDDMIN_VOLTS || res == CyDevCatRsc.VDDDMAX_VOLTS ||
				res == CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE;
		}

		/// <summary>
		/// Shared supply keys, checked after the analog and digital checks in both MapToColumnData
		/// and _addDevice.
		/// </summary>
		private static bool IsInputVoltRangeRsc(CyDevCatRsc res)
		{
			return res == CyDevCatRsc.VDDMIN_VOLTS || res == CyDevCatRsc.VDDMAX_VOLTS;
		}

        private static bool IsIoCountRsc(CyDevCatRsc res)
        {
            return m_ioEnumList.Contains(res);
        }

        /// <summary>
        /// Both block kinds share the ANALOGBLOCKS_COUNT column; GetAnalogBlockString decides which
        /// count is shown.
        /// </summary>
        private static bool IsAnalogBlockRsc(CyDevCatRsc res)
        {
            return res == CyDevCatRsc.ANALOGBLOCKS_COUNT || res == CyDevCatRsc.UAB_COUNT;
        }

		/// <summary>
		/// GESTURE has no column of its own: it only adds the " w/Gestures" suffix in the CapSense
		/// column.
		/// </summary>
		private static bool IsCapSenseRsc(CyDevCatRsc res)
		{
			return res == CyDevCatRsc.CAPSENSE || res == CyDevCatRsc.GESTURE;
		}

        private static bool IsCommunicationBlockRsc(CyDevCatRsc res)
        {
            return res == CyDevCatRsc.SCB_COUNT || res == CyDevCatRsc.SCB_COUNT;
        }

        private static bool IsComparitorRsc(CyDevCatRsc res)
        {
            return res == CyDevCatRsc.COMP_COUNT;
        }

        /// <summary>
        /// ETM and trace-buffer size share the TRACEBUFF_KB column, filled by GetTraceString.
        /// </summary>
        private static bool IsTraceRsc(CyDevCatRsc res)
        {
            return res == CyDevCatRsc.ETM || res == CyDevCatRsc.TRACEBUFF_KB;
        }

        private static bool IsUDBRsc(CyDevCatRsc res)
        {
            return res == CyDevCatRsc.UDB_COUNT;
        }

        /// <summary>
        /// Chooses between image cells and multi-line text cells in _addDevice and between image
        /// and text display values in GetDisplayValue.
        /// </summary>
        private bool IsImageColumn(int colIndex)
        {
            return m_columnIndexToIsImageCol[colIndex]; 
        }

        private static bool IsDeviceIdRsc(CyDevCatRsc res)
		{
			return m_idEnumList.Contains(res);
		}

        /// <summary>
        /// Creates and registers one column. The tag is either a CyDevCatRsc key or a fixed column
        /// name, and its ToString becomes the column name used by GetColumn and by saved state.
        /// Every column sorts through DevSelCellCompare.
        /// </summary>
        private void _addColumn(string headerText, object type, bool isImageColumn)
        {
            CyTableViewColumn col = new CyTableViewColumn();            
            col.HeaderCell = new CyTVVerticalHeaderCell();
            col.HeaderCell.Text = headerText;
            col.Tag = type;
            col.Name = type.ToString();
            col.SizeMode = CyTableViewSizeMode.Fixed;
            col.Comparer = DevSelCellCompare;
            col.SortAutomatically = true;
            col.MinWidth = MIN_COLUMN_WIDTH;
            
            // The column is added before col.Index is read below, so the index-keyed maps record
            // the column's position in Columns.
            this.Columns.Add(col);
            
            if (!isImageColumn)
            {
                // Only text columns get a style of their own, with a "-" NullValue and line
                // wrapping; image columns keep the grid default.
                col.DefaultCellStyle = new CyTableViewStyle();
                col.DefaultCellStyle.NullValue = "-";
                col.DefaultCellStyle.LineWrap = true;
            }

            m_columnIndexToIsImageCol[col.Index] = isImageColumn;
            m_colNameToColMap[col.Name] = col;
        }

        private CyTableViewColumn GetColumn(CyDevCatRsc res)
        {
            return GetColumn((object)res);
        }

        /// <summary>
        /// Both fixed names and CyDevCatRsc keys resolve through ToString, so passing a key or its
        /// enum member name finds the same column.
        /// </summary>
        private CyTableViewColumn GetColumn(object obj)
        {
            string name = obj.ToString();
            CyTableViewColumn col;
            m_colNameToColMap.TryGetValue(name, out col);
            return col;
        }

        readonly ToolStripMenuItem m_scrollToSelectedDevice;
        readonly ToolStripMenuItem m_selectDefaultDeviceForSeries;

        /// <summary>
        /// Looked up by name through the grid's column collection, so these properties can be used
        /// only after InitializeColumns; AutoDeviceSelectionSupported and the fit-result methods
        /// rely on it.
        /// </summary>
        internal CyTableViewColumn DesignFitsColumn
        {
            get { return this.Columns[COLUMN_NAME_DESIGN_FITS]; }
        }

        internal CyTableViewColumn PartNumberColumn
        {
            get { return Columns[COLUMN_NAME_PART_NUMBER]; }
        }


        /// <summary>
        /// Header height becomes the tallest preferred content height among visible header cells,
        /// but never less than MIN_COLUMN_WIDTH. For example, headers needing 80 and 120 pixels
        /// give 120, and headers all needing 20 give 30. Hidden columns are ignored, so this is
        /// rerun after visibility or sort changes.
        /// </summary>
        public void AutoResizeColumnHeadersHeight()
        {
            int maxHeight = 0;
            using (Graphics g = this.CreateGraphics())
            {
                foreach (CyTableViewColumn col in GetAllColumns(CyTableViewStates.Visible))
                {
                    Size prefSize = col.HeaderCell.GetPrefferedContentSize(g, -1, -1);
                    maxHeight = Math.Max(maxHeight, prefSize.Height);
                }
            }
            this.ColumnHeadersHeight = Math.Max(maxHeight, MIN_COLUMN_WIDTH);
        }

        /// <summary>
        /// The count is reset and then increments once for every device enumerated, so
        /// TotalDeviceCount matches the last list loaded.
        /// </summary>
        private void AddDevices(IEnumerable<ICyDcDevice> devices)
        {
            m_totalDeviceCount = 0;
            bool resourceAdded = false;
            foreach (ICyDcDevice device in devices)
            {
                resourceAdded |= _addDevice(device);
                ++m_totalDeviceCount;
            }
        }

        /// <summary>
        /// Builds one line per listed resource with a positive count, formatted as "&lt;count&gt;x
        /// &lt;display name&gt;", then adds "1x 10-bit CSD" when the device has a true boolean
        /// CAPSENSEADC resource. For example, DSM20_COUNT at 1 plus CAPSENSEADC true gives "1x
        /// &lt;DSM20 name&gt;", a newline, then "1x 10-bit CSD". Returns null when nothing
        /// qualifies, and _addDevice then leaves the ADC cell empty.
        /// </summary>
        private static string GetAdcResourceDisplay(ICyDcDevice device, params CyDevCatRsc[] resources)
        {
            StringBuilder sb = new StringBuilder();

			CyDcResource deviceResource;
			foreach (CyDevCatRsc resource in resources)
			{
				if (device.HasResource(resource))
				{
					deviceResource = device.GetResource(resource);

					if (deviceResource.IntValue > 0)
					{
						if (sb.Length > 0)
						{
							sb.AppendLine();
						}
						sb.Append(deviceResource.IntValue).Append("x ").Append(deviceResource.DisplayName);
					}
				}
			}

			CyDcResource csdAdcRes = device.GetResource(CyDevCatRsc.CAPSENSEADC);
			if (csdAdcRes != null && csdAdcRes.IsBool && csdAdcRes.BoolValue)
			{
				if (sb.Length > 0)
				{
					sb.AppendLine();
				}
				sb.Append("1x 10-bit CSD");
			}

            if (sb.Length <= 0)
            {
                return null;
            }
			return sb.ToString();
		}

        /// <summary>
        /// Produces "min - max" only when both resources exist and both are positive, using the
        /// doubles' default string form, so 1.71 and 5.5 give "1.71 - 5.5". Any other case returns
        /// an empty string, not null.
        /// </summary>
        private static string GetDoubleRangeRscDisplay(ICyDcDevice device, CyDevCatRsc doubleRscMin, CyDevCatRsc doubleRscMax)
        {
            string resourceDisplay = string.Empty;

            if (device.HasResource(doubleRscMin) && device.HasResource(doubleRscMax))
            {
                CyDcResource deviceMinResource = device.GetResource(doubleRscMin);
                CyDcResource deviceMaxResource = device.GetResource(doubleRscMax);

                if (deviceMinResource.DoubleValue > 0.0 && deviceMaxResource.DoubleValue > 0.0)
                {
                    resourceDisplay = deviceMinResource.DoubleValue + " - " + deviceMaxResource.DoubleValue;   
                }
             }

            return resourceDisplay;
        }

        /// <summary>
        /// Adds the IntValue of every listed resource the device has and returns the sum as
        /// invariant-culture text, so a device with none of them yields "0".
        /// </summary>
        private static string SumDeviceIntRscs(ICyDcDevice device, List<CyDevCatRsc> rscs)
        {
            int retval = 0;
            foreach (CyDevCatRsc rsc in rscs)
            {
                if (device.HasResource(rsc))
                {
                    retval += device.GetResource(rsc).IntValue;
                }
            }
            return retval.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the StringValue of the first listed resource the device has, in list order, or
        /// an empty string when it has none.
        /// </summary>
        private static string GetMutuallyExclusiveStringValue(ICyDcDevice device, List<CyDevCatRsc> rscs)
        {
            string retval = string.Empty;
            foreach (CyDevCatRsc rsc in rscs)
            {
                if (device.HasResource(rsc))
                {
                    retval = device.GetResource(rsc).StringValue;
                    break;
                }
            }
            return retval;
        }

		/// <summary>
		/// ANALOGBLOCKS_COUNT takes precedence: if the device has it, UAB_COUNT is never read, even
		/// when the first count is zero. UAB counts are doubled for display, so 3 UABs give "6x UAB
		/// channel". A zero count returns null, which makes _addDevice skip the column.
		/// </summary>
		private static string GetAnalogBlockString(ICyDcDevice device)
		{
            string result = null;
			if (device.HasResource(CyDevCatRsc.ANALOGBLOCKS_COUNT))
			{
				int scCtCount = device.GetResource(CyDevCatRsc.ANALOGBLOCKS_COUNT).IntValue;
                if (scCtCount > 0)
				    result = scCtCount + "x SC/CT";
			}
			else if (device.HasResource(CyDevCatRsc.UAB_COUNT))
			{
				int count = device.GetResource(CyDevCatRsc.UAB_COUNT).IntValue;

                if (count > 0)
					result = 2*count + "x UAB channel";
			}
            
            return result;
        }

		/// <summary>
		/// Returns "" without a CAPSENSE resource, "N" when it is false, and "Y" or "Y w/Gestures"
		/// when it is true, depending on whether GESTURE is also present and true.
		/// </summary>
		private static string GetCapSenseString(ICyDcDevice device)
		{
			string val = string.Empty;
			if (device.HasResource(CyDevCatRsc.CAPSENSE))
			{
				if (device.GetResource(CyDevCatRsc.CAPSENSE).BoolValue)
				{
					val = "Y";
					if (device.HasResource(CyDevCatRsc.GESTURE) && device.GetResource(CyDevCatRsc.GESTURE).BoolValue)
					{
						val += " w/Gestures";
					}
				}
				else
				{
					val = "N";
				}
			}

			return val;
		}

		/// <summary>
		/// Combines a true ETM flag and the trace buffer size on separate lines, for example "ETM",
		/// newline, "4 KB"; returns null when neither is present so the trace cell stays empty.
		/// </summary>
		private static string GetTraceString(ICyDcDevice device)
		{
            StringBuilder sb = new StringBuilder();
            if (device.HasResource(CyDevCatRsc.ETM) && device.GetResource(CyDevCatRsc.ETM).BoolValue)
			{
				sb.Append("ETM");
			}
            if (device.HasResource(CyDevCatRsc.TRACEBUFF_KB))
            {
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }
                sb.Append(device.GetResource(CyDevCatRsc.TRACEBUFF_KB).StringValue).Append(" KB");
            }
            
            if (sb.Length <= 0)
            {
                return null;
            }
            return sb.ToString();
        }

		/// <summary>
		/// Adds one device row and fills its cells. The return value reports whether a key the
		/// device has found no column; AddDevices collects it without reading it further.
		/// </summary>
		private bool _addDevice(ICyDcDevice device)
		{
            ICyDcMarketingSeries series = device.MarketingSeries;

            bool resourceAdded = false;
            // Series menu entries are keyed by series name, so only the first device of each
            // series creates one, tagged with that series' default device.
            if (!m_selectDefaultDeviceForSeries.DropDownItems.ContainsKey(series.Name))
            {
                ToolStripMenuItem tssi = new ToolStripMenuItem(series.Name, null, SelectDefaultDevice)
                {
                    Name = series.Name,
                    Tag = series.DefaultDevice
                };
                m_selectDefaultDeviceForSeries.DropDownItems.Add(tssi);
            }

			// Every column gets a cell of the matching kind before the row is added, including
			// Design Fits, which SetFitResults fills later.
			CyTableViewRow row = new CyTableViewRow();
            foreach (CyTableViewColumn col in this.Columns)
            {
                if (IsImageColumn(col.Index))
                {
                    row.Cells.Add(new CyTVImageCell());
                }
                else
                {
                    row.Cells.Add(new CyTVMultiLineTextCell());
                }
            }

            int addedIndex = this.Rows.Add(row);
			// The row is made read-only only after Rows.Add.
			row.Readonly = true;

            SetMarketingFamily(addedIndex, device);
            SetMarketingSeries(addedIndex, device);
            SetCPU(addedIndex, device);
            SetPartNumber(addedIndex, device);

            // Set all the resource columns' values
            bool adcAdded = false, analogInputAdded = false, digitalInputAdded = false, ioRscAdded = false, idAdded = false, analogBlockAdded = false, capsenseAdded = false, commBlockAdded = false, traceAdded = false;
			
			foreach (CyDevCatRsc key in ColumnKeysInOrder)
			{
				if (device.HasResource(key))
				{
					CyDcResource resource = device.GetResource(key);
                    CyTableViewColumn col;

                    // If the device has no positive ADC count and no true CSD ADC flag, the text
                    // is empty and the flag stays false, so a later ADC key repeats the same
                    // check.
                    if (IsADCResource(key))
                    {
                        if (adcAdded)
                        {
                            continue;
                        }

						string res = GetAdcResourceDisplay(device, CyDevCatRsc.DSM20_COUNT, CyDevCatRsc.SAR12_COUNT, CyDevCatRsc.SAR12_COUNT);
                        if (String.IsNullOrEmpty(res))
                            continue;
                        
                        adcAdded = true;
                        resource = new CyDcResource(CyPrjMgmtResource.ADC, res);
                        col = GetColumn(CyDevCatRsc.ADCCHANNEL_COUNT);
                    }
                    else if (IsAnalogInputVoltRangeRsc(key))
                    {
                        if (analogInputAdded)
                        {
                            continue;
                        }
                        
                        string res = GetDoubleRangeRscDisplay(device, CyDevCatRsc.VDDAMIN_VOLTS, CyDevCatRsc.VDDAMAX_VOLTS);
                        analogInputAdded = true;
                        resource = new CyDcResource(CyPrjMgmtResource.AnalogInVoltRange, res);
                        col = GetColumn(CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE);
                    }
                    else if (IsDigitalInputVoltRangeRsc(key))
                    {
                        if (digitalInputAdded)
                        {
                            continue;
                        }
                        
                        string res = GetDoubleRangeRscDisplay(device, CyDevCatRsc.VDDDMIN_VOLTS, CyDevCatRsc.VDDDMAX_VOLTS);
                        digitalInputAdded = true;
                        resource = new CyDcResource(CyPrjMgmtResource.DigitalInVoltRange, res);
                        col = GetColumn(CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE);
                    }
                    else if (IsInputVoltRangeRsc(key))
                    {
                        // The shared supply range goes to the digital column if that is still
                        // empty for the device, otherwise to the analog column. With the key order
                        // here, a device having VDDAMIN/VDDAMAX fills the analog column first, so
                        // VDDMAX_VOLTS then fills the digital column and VDDMIN_VOLTS is skipped.
                        string res = GetDoubleRangeRscDisplay(device, CyDevCatRsc.VDDMIN_VOLTS, CyDevCatRsc.VDDMAX_VOLTS);
                        
                        // if digital input volt range columnt wasn't filled with anything, put it there, since it is the first one to match
                        if (!digitalInputAdded)
                        {
                            digitalInputAdded = true;
                            resource = new CyDcResource(CyPrjMgmtResource.DigitalInVoltRange, res);
                            col = GetColumn(CyDevCatRsc.PVT_DIGITAL_IN_VOLT_RANGE);
                        }
                        else
                        {
                            if (analogInputAdded)
                            {
                                continue;
                            }

                            // if analog input volt range wasn't filled, put it there since it is the first one to match
                            analogInputAdded = true;
                            resource = new CyDcResource(CyPrjMgmtResource.AnalogInVoltRange, res);
                            col = GetColumn(CyDevCatRsc.PVT_ANALOG_IN_VOLT_RANGE);
                        }
                    }
                    else if (IsDeviceIdRsc(key))
                    {
                        // Keeps the device's own resource and routes it to the SILICONID column.
                        col = GetColumn(CyDevCatRsc.SILICONID);
                    }
                    else if (IsIoCountRsc(key))
                    {
                        if (ioRscAdded)
                        {
                            continue;
                        }
                        
                        // The IO cell shows the summed counts as text, so one column covers every
                        // key in the IO list.
                        string count = SumDeviceIntRscs(device, m_ioEnumList);

                        resource = new CyDcResource(CyPrjMgmtResource.IoColumnHeaderText, count);
                        col = GetColumn(CyDevCatRsc.IO_COUNT);
                        ioRscAdded = true;
                    }
                    else if (IsDeviceIdRsc(key))
                    {
                        if (idAdded)
                        {
                            continue;
                        }
                        
                        string sVal = GetMutuallyExclusiveStringValue(device, m_idEnumList);
                        
                        resource = new CyDcResource(CyPrjMgmtResource.IdColumnHeaderText, sVal);
                        col = GetColumn(CyDevCatRsc.SILICONID);
                        idAdded = true;
                    }
                    else if (IsAnalogBlockRsc(key))
                    {
                        if (analogBlockAdded)
                        {
                            continue;
                        }

						// No usable analog block count means the column is left empty and the flag
						// stays false.
						string val = GetAnalogBlockString(device);

                        if (string.IsNullOrEmpty(val))
                        {
                            continue;
                        }

                        resource = new CyDcResource(CyPrjMgmtResource.AnalogBlockColumnHeaderText, val);
                        col = GetColumn(CyDevCatRsc.ANALOGBLOCKS_COUNT);
                        analogBlockAdded = true;
                    }
                    else if (IsCapSenseRsc(key))
                    {
                        if (capsenseAdded)
                        {
                            continue;
                        }
                        // Unlike the analog and trace branches, an empty result is still written;
                        // GetDisplayValue then decides whether anything is shown.
                        string val = GetCapSenseString(device);

                        resource = new CyDcResource(CyPrjMgmtResource.CapSenseColumnHeaderText, val);
                        col = GetColumn(CyDevCatRsc.CAPSENSE);
                        capsenseAdded = true;
                    }
                    else if (IsCommunicationBlockRsc(key))
                    {
                        if (commBlockAdded)
                        {
                            continue;
                        }

						// Shows the string value of the first communication-block key the device
						// has.
						string val = GetMutuallyExclusiveStringValue(device, m_comBlockEnumList);

                        resource = new CyDcResource(CyPrjMgmtResource.CommunicationBlocksColumnHeaderText, val);
                        col = GetColumn(CyDevCatRsc.SCB_COUNT);
                        commBlockAdded = true;
                    }
                    else if (IsTraceRsc(key))
                    {
                        if (traceAdded)
                        {
                            continue;
                        }
						
						string val = GetTraceString(device);

						// if there is no trace resource, don't show in this column
                        if (string.IsNullOrEmpty(val))
                        {
                            continue;
                        }

                        resource = new CyDcResource(CyPrjMgmtResource.TraceColumnHeaderText, val);
                        col = GetColumn(CyDevCatRsc.TRACEBUFF_KB);
                        traceAdded = true;
                    }
                    else if (IsUDBRsc(key))
                    {
                        string stringVal = resource.StringValue;
                        if (device.GetResource(CyDevCatRsc.UDB_COUNT) != null)
                        {
                            int intValue = resource.IntValue;
                            if (!device.GetResource(CyDevCatRsc.UDB_COUNT).IsNA)
                                stringVal = "0";
                        }
                        string value = resource.DisplayName;
						resource = new CyDcResource(value, stringVal);
                        col = GetColumn(key);
                    }
                    else if (resource.IsString && resource.IsNA)
                    {                        
                        resource = new CyDcResource(resource.DisplayName, String.Empty);
                        col = GetColumn(key);
                    }
                    else
                    {
                        col = GetColumn(key);
                    }

                    // An existing collection in the cell is reused, so several keys routed to one
                    // column can add entries to the same cell.
                    if (col != null)
                    {
                        CySortedCellDataCollection collection = this[col.Index, addedIndex].Value as CySortedCellDataCollection ?? new CySortedCellDataCollection();
                        
                        bool imgColumn = IsImageColumn(col.Index);
                        object displayValue = GetDisplayValue(key, resource, imgColumn);
                        // A null display value, for example a zero flash size, a false flag on a
                        // text column or an empty string, adds no entry, so the cell counts as
                        // empty for filtering and falls under the null filter item.
                        if (displayValue != null)
                        {
                            string toolTip = GetToolTip(key, resource);
                            string filterTxt = GetFilterString(key, resource, displayValue);
                            Comparison<CyCellData> comparer = GenericComparer;
                            if (comparer == BoolComparer && !imgColumn)
                            {
                                //need string comparison for bool columns since we're displaying Yes/No strings instead of true/false
                                comparer = StringComparer;
                            }

                            collection.Add(resource, displayValue, toolTip, filterTxt, comparer);
                            row.Cells[col.Index].Value = collection;
                        }
                    }
                    else
                    {
                        resourceAdded = true;
                    }
                }
            }

            // The device Tag is set last, so the row becomes a device row for DeviceRows and
            // GetRow only once its cells are filled.
            this.Rows[addedIndex].Tag = device;
            return resourceAdded;
        }

        /// <summary>
        /// The fixed columns use one-entry collections whose value, display text and filter text
        /// are all the same name, compared with StringComparer.
        /// </summary>
        private void SetMarketingFamily(int rowIndex, ICyDcDevice device)
        {
            ICyDcMarketingFamily fam = device.MarketingSeries.MarketingFamily;

            CySortedCellDataCollection collection = new CySortedCellDataCollection();
            collection.Add(fam.Name, fam.Name, string.Empty, fam.Name, StringComparer);
            CyTableViewColumn famCol = GetColumn(COLUMN_NAME_FAMILY);
            this[famCol.Index, rowIndex].Value = collection;
        }

        private void SetMarketingSeries(int rowIndex, ICyDcDevice device)
        {
            ICyDcMarketingSeries series = device.MarketingSeries;

            CySortedCellDataCollection collection = new CySortedCellDataCollection();
            collection.Add(series.Name, series.Name, string.Empty, series.Name, StringComparer);
            CyTableViewColumn famCol = GetColumn(COLUMN_NAME_SERIES);
            this[famCol.Index, rowIndex].Value = collection;
        }

        /// <summary>
        /// Processor names are joined with ", " in UsableProcessors order; a device with none gets
        /// an empty string.
        /// </summary>
        private void SetCPU(int rowIndex, ICyDcDevice device)
        {
            StringBuilder sb = new StringBuilder();
            foreach (CyDcProcessor cpu in device.UsableProcessors)
            {
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(cpu);
            }
            
            string cpuNames = sb.ToString();
            CySortedCellDataCollection collection = new CySortedCellDataCollection();
            collection.Add(cpuNames, cpuNames, string.Empty, cpuNames, StringComparer);
            CyTableViewColumn famCol = GetColumn(COLUMN_NAME_CPU);
            this[famCol.Index, rowIndex].Value = collection;
        }

        private void SetPartNumber(int rowIndex, ICyDcDevice device)
        {
            CySortedCellDataCollection collection = new CySortedCellDataCollection();
            collection.Add(device.PartNumber, device.PartNumber, string.Empty, device.PartNumber, PartNumberComparer);
            CyTableViewColumn col = PartNumberColumn;
            this[col.Index, rowIndex].Value = collection;
        }

        /// <summary>
        /// Filter text for a cell entry: a non-empty device series string is used as is, booleans
        /// become the Yes/No resource texts, and anything else uses the display value's text with
        /// each Environment.NewLine replaced by a backslash, so a two-line "ETM" and "4 KB" becomes
        /// "ETM\4 KB" and fits on one filter line.
        /// </summary>
        private static string GetFilterString(CyDevCatRsc res, CyDcResource resource, object displayValue)
        {
            if (res == CyDevCatRsc.DEVICESERIES && resource.StringValue != String.Empty)
            {
                return resource.StringValue;
            }
            
            if (resource.IsBool)
            {
                if (resource.BoolValue)
                {
                    return CyPrjMgmtResource.YesText;
                }
                else
                {
                    return CyPrjMgmtResource.NoText;
                }
            }

            string retval = displayValue.ToString();
            if (retval != null)
                retval = retval.Replace(Environment.NewLine, "\\");
            return retval;
        }

        /// <summary>
        /// Tooltips are given only for a non-empty device series value and for booleans; every
        /// other entry gets an empty tooltip.
        /// </summary>
        private string GetToolTip(CyDevCatRsc res, CyDcResource resource)
        {
            if (res == CyDevCatRsc.DEVICESERIES && resource.StringValue != String.Empty)
            {
                return resource.StringValue;
            }
            
            if (resource.IsBool)
            {
                if (resource.BoolValue)
                {
                    return CyPrjMgmtResource.YesText;
                }
                else
                {
                    return CyPrjMgmtResource.NoText;
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Compares two entries by their shared value type, so numbers order numerically and
        /// booleans as false before true; entries of different types, or of types not listed here,
        /// fall back to StringComparer.
        /// </summary>
        private int GenericComparer(CyCellData x, CyCellData y)
        {
            if (x.DataType == y.DataType)
            {
                switch (x.DataType)
                {
                    case CyDevCatRscValueType.BOOLEAN:
                        return BoolComparer(x, y);
                    case CyDevCatRscValueType.UINT:
                        return UIntComparer(x, y);
                    case CyDevCatRscValueType.INTEGER:
                        return IntComparer(x, y);
                    case CyDevCatRscValueType.DOUBLE:
                        return DoubleComparer(x, y);
                    default:
                        return StringComparer(x, y);
                }
            }
            return StringComparer(x, y);
        }

        /// <summary>
        /// Image columns get a check mark for true and a hyphen otherwise. Flash, SRAM and trace
        /// buffer sizes are returned as uint and are null when zero. Other resources are null when
        /// the string is empty, the uint is zero or the bool is false, and otherwise their
        /// StringValue. A null result means _addDevice adds nothing to the cell.
        /// </summary>
        private object GetDisplayValue(CyDevCatRsc res, CyDcResource resource, bool imgColumn)
        {
            if (imgColumn)
            {
                if (!resource.BoolValue)
                {
                    return ImageHyphen;
                }
                else
                {
                    return ImageCheckMark;
                }
            }
            else
            {
                if (res == CyDevCatRsc.FLASH_KB || res == CyDevCatRsc.SRAM_KB || res == CyDevCatRsc.TRACEBUFF_KB)
                {
                    uint val = resource.UintValue;
                    if (val != 0)
                    {
                        return val;
                    }
                    else
                    {
                        return null;
                    }
                }

                if ((resource.IsString && resource.StringValue == string.Empty) || (resource.IsUint && resource.UintValue == 0) || (resource.IsBool && !resource.BoolValue))
                {
                    return null;
                }

                return resource.StringValue;

            }
        }

        /// <summary>
        /// Yields indexes of rows whose Tag is a device, in Rows order, and skips the filter row;
        /// it is evaluated lazily, so rows changed while iterating affect it.
        /// </summary>
        IEnumerable<int> DeviceRows
        {
            get
            {
                foreach (CyTableViewRow row in this.Rows)
                {
                    if (IsDeviceRow(row))
                    {
                        yield return row.Index;
                    }
                }
            }
        }

		/// <summary>
		/// The filter row and such are not count as device rows
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
        bool IsDeviceRow(CyTableViewRow row)
        {
            ICyDcDevice d = row.Tag as ICyDcDevice;
            return d != null;
        }

        /// <summary>
        /// Out-of-range indexes return false instead of throwing, which lets ClearAllDeviceRows
        /// call it with Rows.Count - 1 when the table is empty.
        /// </summary>
        public bool IsDeviceRow(int rowIndex)
        {
            if (rowIndex < 0 || this.Rows.Count <= rowIndex)
                return false;
            return IsDeviceRow(this.Rows[rowIndex]);
        }

		/// <summary>
		/// Gets a list of only the visible device rows in the table
		/// </summary>
        IEnumerable<int> OrderedVisibleDeviceRows
        {
            // Only rows that GetAllRows returns for the Visible state are checked, in that
            // enumeration's order, and filter-row entries are dropped.
            get
            {
                foreach (CyTableViewRow row in GetAllRows(CyTableViewStates.Visible, CyTableViewStates.None))
                {
                    if (IsDeviceRow(row))
                    {
                        yield return row.Index;
                    }
                }
            }
        }

		/// <summary>
		/// Returns the ICyDcDevice for the specified row
		/// </summary>
		/// <param name="rowIndex"></param>
		/// <returns></returns>
        ICyDcDevice GetDevice(int rowIndex)
		{
			// Meant for device rows; on the filter row the null Tag gives back null.
			return (ICyDcDevice)this.Rows[rowIndex].Tag;
		}

		/// <summary>
		/// Will return the row index for the specified device, -1 if not found
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		int GetRow(ICyDcDevice device)
		{
            // Linear scan comparing references, so the same device object must be passed; another
            // object describing the same part is not found.
            foreach (int rowIndex in DeviceRows)
            {
                ICyDcDevice d = this.GetDevice(rowIndex);
                if (d == device)
                {
                    return rowIndex;
                }
            }
            return -1;
		}


        /// <summary>
        /// Writes four entries in the formats "Name;Name;" for column order and visible columns,
        /// "Col:v1,v2;Col2:v3;" for filters, and "Name;Ascending" or "Name;Descending" for the sort
        /// (empty when unsorted). RestoreState reads the same formats.
        /// </summary>
        public void SaveState(Dictionary<string, string> state)
        {
            state[State_ColumnOrder] = SaveColumnOrder();
            state[State_FilterOptions] = SaveFilterOptions();
            state[State_VisibleCols] = SaveVisibleColumns();
            state[State_Sort] = SaveSort();
        }

        private string SaveColumnOrder()
        {
            // With no state filter, every column is written in GetAllColumns order, visible or
            // not.
            return GetColStateInDispOrder(CyTableViewStates.None);
        }

        private string SaveFilterOptions()
        {
            string opts = string.Empty;
            foreach (CyTableViewColumn col in Columns)
            {
                // Only columns whose filter is narrowed are written; a column with all values
                // checked leaves no entry and so is restored as unfiltered.
                if (HasFilter(col.Index))
                {
                    string valsString = string.Empty;
                    IEnumerable<string> values = GetAppliedFilters(col.Index);
                    foreach (string val in values)
                    {
                        valsString += val.ToString() + ",";
                    }
                    if (valsString.Length > 0)
                    {
                        // Drops the trailing comma, so values "32" and "64" give "32,64".
                        valsString = valsString.Remove(valsString.Length - 1, 1);
                    }
                    opts += string.Format("{0}:{1};", col.Name, valsString);
                }
            }
            return opts;
        }

        /// <summary>
        /// Builds a state that only filters the Series column to the device's series name, as
        /// "Series:&lt;series name&gt;;". Restoring it leaves column order, visibility and sort
        /// untouched, because those keys are absent.
        /// </summary>
        public static CyDeviceSelectorState GenerateFilteringStateForFamily(ICyDcDevice device)
        {
            CyDeviceSelectorState state = new CyDeviceSelectorState();
            state.State[State_FilterOptions] = string.Format("{0}:{1};", COLUMN_NAME_SERIES, device.MarketingSeries.Name);
            return state;
        }

        private string SaveVisibleColumns()
        {
            return GetColStateInDispOrder(CyTableViewStates.Visible);
        }

        private string SaveSort()
        {
            if (SortOrder != CyTableViewSortDirection.None)
            {
                // Stored as ListSortDirection names so RestoreSort can read them back with
                // Enum.Parse.
                ListSortDirection dir = SortOrder == CyTableViewSortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
                return string.Format("{0};{1}", SortedColumn.Name, dir.ToString());
            }
            else
            {
                return String.Empty;
            }
        }

        private string GetColStateInDispOrder(CyTableViewStates inclusionFilter)
        {
            string state = string.Empty;
            foreach (CyTableViewColumn col in GetAllColumns(inclusionFilter))
            {
                state += col.Name + ";";
            }
            return state;
        }

        /// <summary>
        /// Applies saved state in a fixed order: rename fixups, column order, filters, visible
        /// columns, sort. A null state or any exception on the way triggers the defaults below, and
        /// steps that ran before the exception keep their effect. Header height is recomputed in
        /// every case, since visibility may have changed.
        /// </summary>
        public void RestoreState(Dictionary<string, string> state)
        {
            bool isRestored = false;

            if (state != null)
            {
                try
                {
                    FixupSavedState(state);

                    if (state.ContainsKey(State_ColumnOrder))
                    {
                        RestoreColumnOrder(state[State_ColumnOrder]);
                    }
                    if (state.ContainsKey(State_FilterOptions))
                    {
                        RestoreFilterOptions(state[State_FilterOptions]);
                    }
                    if (state.ContainsKey(State_VisibleCols))
                    {
                        RestoreVisibleColumns(state[State_VisibleCols]);
                    }
                    if (state.ContainsKey(State_Sort))
                    {
                        RestoreSort(state[State_Sort]);
                    }
                    isRestored = true;
                }
                catch (Exception)
                {
                    // Fall back to default:
                    // Clear Filter
                    // Make all visible
                    // Sort by Part Number
                }
            }

            // Defaults: every column visible, Design Fits hidden when auto selection is
            // unsupported, all filters cleared, and rows sorted by Part Number ascending.
            if (!isRestored)
            {
                for (int i = 0; i < Columns.Count; i++)
                {
					Columns[i].Visible = true;
                }

                if (!AutoDeviceSelectionSupported)
                {
                    DesignFitsColumn.Visible = false;
                }


                ClearAllAppliedFilters();

                CyTableViewColumn col = GetColumn(COLUMN_NAME_PART_NUMBER);
                this.Sort(col, CyTableViewSortDirection.Ascending);
            }

            AutoResizeColumnHeadersHeight();            
        }

        private void FixupSavedState(Dictionary<string, string> state)
        {
            // Replace saved column names with new ones.
            Dictionary<string, string> colNameMap = new Dictionary<string, string>();
            colNameMap["TEMPERATUREGRADE"] = "AUTOMOTIVE_QUALIFIED"; // Changed Name

            // Each name list is rebuilt entry by entry: names found in colNameMap are replaced by
            // their new name, or dropped when mapped to an empty string, and other names are kept.
            // Splitting on ';' leaves a trailing empty entry, so "A;B;" comes back as "A;B;;"; the
            // readers skip empty names.
            if (state.ContainsKey(State_ColumnOrder))
            {
                string[] savedColumns = state[State_ColumnOrder].Split(new char[] { ';' }) ;
                state[State_ColumnOrder] = string.Empty;
                foreach (string colName in savedColumns)
                {
                    if (colNameMap.ContainsKey(colName))
                    {
                        if (!string.IsNullOrEmpty(colNameMap[colName]))
                        {
                            state[State_ColumnOrder] += colNameMap[colName] + ";";
                        }
                    }
                    else
                    {
                        state[State_ColumnOrder] += colName + ";";
                    }
                }
            }

            // Filter entries for any column listed in colNameMap are dropped rather than renamed,
            // so filters on renamed columns are not restored.
            if (state.ContainsKey(State_FilterOptions))
            {
                string[] savedColumns = state[State_FilterOptions].Split(new char[] { ';' });
                state[State_FilterOptions] = string.Empty;
                foreach (string colName in savedColumns)
                {
                    string column = colName.Split(new char[] { ':' })[0];
                    if (!colNameMap.ContainsKey(column))
                    {
                        state[State_FilterOptions] += colName + ";";
                    }
                }
            }

            if (state.ContainsKey(State_VisibleCols))
            {
                string[] savedColumns = state[State_VisibleCols].Split(new char[] { ';' });
                state[State_VisibleCols] = string.Empty;
                foreach (string colName in savedColumns)
                {
                    if (colNameMap.ContainsKey(colName))
                    {
                        if (!string.IsNullOrEmpty(colNameMap[colName]))
                        {
                            state[State_VisibleCols] += colNameMap[colName] + ";";
                        }
                    }
                    else
                    {
                        state[State_VisibleCols] += colName + ";";
                    }
                }
            }

            // The sort column is renamed by text replacement over the whole "Name;Direction"
            // string, or the sort entry is removed when the new name is empty.
            if (state.ContainsKey(State_Sort))
            {
                string[] savedSort = state[State_Sort].Split(new char[] { ';' });
                if (colNameMap.ContainsKey(savedSort[0]))
                {
                    if (string.IsNullOrEmpty(colNameMap[savedSort[0]]))
                    {
                        state.Remove(State_Sort);
                    }
                    else
                    {
                        state[State_Sort] = state[State_Sort].Replace(savedSort[0], colNameMap[savedSort[0]]);
                    }
                }
            }
        }

        private void RestoreColumnOrder(string state)
        {
            // Columns will be placed in order specified by our column order comparer
            ZalroVio.SuppressUnused(state);
        }

        /// <summary>
        /// Starts by clearing every filter, then applies each non-empty "Col:v1,v2" entry. Entries
        /// that do not split into exactly two parts on ':' are ignored.
        /// </summary>
        private void RestoreFilterOptions(string state)
        {
            ClearAllAppliedFilters();

            string[] columns = state.Split(new char[] { ';' });
            foreach (string column in columns)
            {
                if (string.IsNullOrEmpty(column))
                    continue;

                string[] values = column.Split(new char[] { ':' });
                if (values.Length == 2)
                {
                    CyTableViewColumn col = GetColumn(values[0]);
                    string[] selectedValues = values[1].Split(new char[] { ',' });

                    // SetAppliedFilters keeps only values the column still offers, so saved values
                    // that no loaded device has no longer narrow the filter.
                    SetAppliedFilters(col.Index, selectedValues);
                }
            }
        }

        /// <summary>
        /// Hides every column, then shows those named in the saved list; unknown names are skipped
        /// by GetColumnsFromSavedState. Design Fits stays hidden when auto selection is
        /// unsupported, and Part Number is forced visible whatever was saved.
        /// </summary>
        private void RestoreVisibleColumns(string state)
        {

            // Make all columns invisible
            foreach (CyTableViewColumn col in this.Columns)
            {
                col.Visible = false;
            }

            IEnumerable<CyTableViewColumn> visibleColumns = GetColumnsFromSavedState(state);
            // Make the visible columns visible
            foreach (CyTableViewColumn col in visibleColumns)
            {
                col.Visible = true;
            }

            if (!AutoDeviceSelectionSupported)
            {
                DesignFitsColumn.Visible = false;
            }

            // Keep the device name column always visible
            PartNumberColumn.Visible = true;
        }

        /// <summary>
        /// Expects exactly "Name;Direction". Enum.Parse throws on an unknown direction name, which
        /// RestoreState answers with its defaults, while an unknown column name simply leaves the
        /// current sort in place.
        /// </summary>
        private void RestoreSort(string state)
        {
            if (!string.IsNullOrEmpty(state))
            {
                string[] sortInfo = state.Split(new char[] { ';' });
                if (sortInfo.Length == 2)
                {
                    ListSortDirection lsd = (ListSortDirection)Enum.Parse(typeof(ListSortDirection), sortInfo[1]);

                    CyTableViewSortDirection sortOrder;
                    switch (lsd)
                    {
                        case ListSortDirection.Ascending:
                            sortOrder = CyTableViewSortDirection.Ascending;
                            break;
                        case ListSortDirection.Descending:
                            sortOrder = CyTableViewSortDirection.Descending;
                            break;
                        default:
                            {
                                Debug.Fail("Unrecognized Sort Order");
                                sortOrder = CyTableViewSortDirection.Ascending;
                                break;
                            }
                    }

                    CyTableViewColumn col = GetColumn(sortInfo[0]);
                    if (col != null)
                    {
                        this.Sort(col, sortOrder);
                    }
                }
            }
        }


        /// <summary>
        /// Lazily yields columns for the non-empty names in the saved string, in saved order,
        /// skipping names with no matching column.
        /// </summary>
        private IEnumerable<CyTableViewColumn> GetColumnsFromSavedState(string state)
        {
            string[] visibleCols = state.Split(new char[] { ';' });
            CyTableViewColumn col = null;
            foreach (string colName in visibleCols)
            {
                if (!string.IsNullOrEmpty(colName))
                {
                    col = GetColumn(colName);
                    if (col != null)
                    {
                        yield return col;
                    }
                }
            }
        }
        
        #region Filter Row

        /// <summary>
        /// Adds filter row to the top of the table
        /// </summary>
        private void AddFilterRow()
        {
            // The filter row is not selectable, so clicks on it never change SelectedDevice, but
            // it is editable so its filter button cells can take input.
            CyTableViewRow row = new CyTableViewRow();
            row.Selectable = false;
            row.Readonly = false;

            foreach (CyTableViewColumn col in this.Columns)
            {
                // The Part Number column has no filter; its filter-row cell is a read-only label,
                // which is why GetFilterCell returns null for that column.
                if (col.Name == COLUMN_NAME_PART_NUMBER)
                {
                    CyTableViewTextCell partNumberCell = new CyTableViewTextCell(false);
                    partNumberCell.CellStyle = new CyTableViewStyle();
                    partNumberCell.CellStyle.Alignment = StringAlignment.Far;
                    partNumberCell.CellStyle.LineAlignment = StringAlignment.Center;
                    partNumberCell.CellStyle.ForeColor = m_unfilteredColHeaderForeColor;
                    partNumberCell.Text = CyPrjMgmtResource.FilterRowHeader;
                    partNumberCell.Readonly = true;
                    row.Cells.Add(partNumberCell);
                }
                else
                {
                    CyTVFilterButtonCell cell = new CyTVFilterButtonCell();
                    // Every filter button cell reports user edits to cell_UserChangedValue, which
                    // recolors that column and refilters the rows.
                    cell.UserChangedValue += cell_UserChangedValue;
                    row.Cells.Add(cell);
                }
            }

            // Inserted at index 0 and frozen, so it stays on top and matches m_filterRowIndex.
            this.Rows.Insert(0, row);
            this.Rows[0].Frozen = true;

            // Since this is the first row set the height of the row so we don't encounter any resize issues
            CyTVFilterButtonCell filterCell = new CyTVFilterButtonCell();
            filterCell.CellStyle = base.DefaultCellStyle;
            filterCell.CheckedValues = new string[] { "foo" };
            using (Graphics g = base.CreateGraphics())
            {
                Size sz = filterCell.GetPrefferedContentSize(g, -1, -1);
                Rows[0].MinHeight = sz.Height;
            }
        }

        /// <summary>
        /// Rebuilds a column's filter choices from every device row, hidden rows included. Distinct
        /// entries are collected with sorting suspended and sorted once on resume, and FilterNull
        /// goes first when any row has no entry in this column. Values "2", "4", "2" plus one empty
        /// cell give FilterNull, then the sorted entries for "2" and "4". The column's applied
        /// filter is then reset to all items.
        /// </summary>
        private void UpdateFilterOptions(int colIndex, bool updateFilterData)
        {
            CyTVFilterButtonCell filterCell = GetFilterCell(colIndex);

            if (filterCell == null)
            {
                // No Filter Cell
                return;
            }

            CySortedCellDataCollection col = new CySortedCellDataCollection();
            bool needsNullFilter = false;
            col.SuspendSorting();
            foreach (int rowIndex in DeviceRows)
            {
                int addable = 0;
                foreach (CyCellData data in GetFilterOptions(colIndex, rowIndex))
                {
                    if (!col.Contains(data))
                    {
                        col.Add(data);
                    }
                    addable++;
                }
                if (addable == 0)
                {
                    needsNullFilter = true;
                }
            }
            col.ResumeSorting();

            List<string> retval = new List<string>();
            if (needsNullFilter)
            {
                retval.Add(CyPrjMgmtResource.FilterNull);
            }

            foreach (CyCellData val in col.Items)
            {
                retval.Add(val.FilterDisplayString);
            }

            filterCell.Items = retval;
            ClearAppliedFilter(colIndex, updateFilterData);
        }

        /// <summary>
        /// Returns the filter strings of one cell, or just FilterNull when the cell is empty, so
        /// empty cells match the null item in _updateFilteredData.
        /// </summary>
        private IEnumerable<string> GetFilterOptionsAsStrings(int colIndex, int rowIndex)
        {
            List<string> retval = new List<string>();
            foreach (CyCellData val in GetFilterOptions(colIndex, rowIndex))
            {
                retval.Add(val.FilterDisplayString);
            }

            if (retval.Count == 0)
            {
                retval.Add(CyPrjMgmtResource.FilterNull);
            }
            return retval;
        }

        private IEnumerable<CyCellData> GetFilterOptions(int colIndex, int rowIndex)
        {
            // A cell's value is either null or a CySortedCellDataCollection; a null value yields
            // no options.
            CyTableViewCell cell = this[colIndex, rowIndex];

            if (cell.Value == null)
            {
                return new CyCellData[] { };
            }

            CySortedCellDataCollection cellVal = (CySortedCellDataCollection)cell.Value;
            return cellVal.Items;
        }

        /// <summary>
        /// Returns the CyTVFilterButtonCell at the specified column index on the filter row, null if it does not exist
        /// </summary>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        private CyTVFilterButtonCell GetFilterCell(int colIndex)
        {
            // The 'as' cast yields null for the Part Number column, whose filter-row cell is a
            // plain text cell.
            return this[colIndex, m_filterRowIndex] as CyTVFilterButtonCell;
        }

        /// <summary>
        /// Determines if the specified column has filters on it
        /// </summary>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public bool HasFilter(int colIndex)
        {
            CyTVFilterButtonCell col = GetFilterCell(colIndex);
            // A column counts as filtered when fewer values are checked than offered; 5 items with
            // 3 checked is filtered, and 5 with 5 checked is not.
            return col != null && !(col.CheckedValuesCount == col.ItemsCount);
        }

        /// <summary>
        /// Returns all values filtered on the column
        /// </summary>
        /// <param name="colIndex"></param>
        /// <returns></returns>
        public IEnumerable<string> GetAppliedFilters(int colIndex)
        {
            CyTVFilterButtonCell col = GetFilterCell(colIndex);
            
            if (col == null)
                return new string[] { };
            return col.CheckedValues;
        }

        /// <summary>
        /// Applies filters to the specified column
        /// </summary>
        /// <param name="colIndex"></param>
        /// <param name="filterValue"></param>
        public void SetAppliedFilters(int colIndex, IEnumerable<string> filterValue)
        {
            // Values the cell does not offer are dropped. If none remain, the column's filter,
            // header color and row visibility are left as they were; otherwise the checked set is
            // replaced and rows are refiltered at once.
            CyTVFilterButtonCell col = GetFilterCell(colIndex);
            List<string> checkable = new List<string>();
            foreach (string val in filterValue)
            {
                if (col.Contains(val))
                {
                    checkable.Add(val);
                }
            }

            if (checkable.Count > 0)
            {
                col.CheckedValues = checkable;
                _updateColumnHeaderColor(colIndex);
                _updateFilteredData();
            }
        }

        /// <summary>
        /// Removes all filters off the specified column.
        /// </summary>
        public void ClearAppliedFilter(int colIndex, bool updateFilterData)
        {
            // Checks every offered item, which HasFilter then reports as unfiltered. Refiltering
            // is optional so that callers looping over many columns can refilter once at the end.
            CyTVFilterButtonCell col = GetFilterCell(colIndex);
            col.CheckedValues = col.Items;
            _updateColumnHeaderColor(colIndex);
            if (updateFilterData)
            {
                _updateFilteredData();
            }
        }

        /// <summary>
        /// Colors both the column header and the column's filter-row cell, creating their styles on
        /// first use so the color changes do not go to a shared style.
        /// </summary>
        private void _updateColumnHeaderColor(int colIndex)
        {
            Color backC, foreC;
            if (HasFilter(colIndex))
            {
                backC = m_filteredColHeaderBackColor;
                foreC = m_filteredColHeaderForeColor;
            }
            else
            {
                backC = m_unfilteredColHeaderBackColor;
                foreC = m_unfilteredColHeaderForeColor;
            }

            if (this.Columns[colIndex].HeaderCell.CellStyle == null)
            {
                this.Columns[colIndex].HeaderCell.CellStyle = new CyTableViewStyle();
            }

            this.Columns[colIndex].HeaderCell.CellStyle.ForeColor = foreC;
            this.Columns[colIndex].HeaderCell.CellStyle.BackColor = backC;

            if (this[colIndex, m_filterRowIndex].CellStyle == null)
            {
                this[colIndex, m_filterRowIndex].CellStyle = new CyTableViewStyle();
            }

            this[colIndex, m_filterRowIndex].CellStyle.BackColor = backC;
        }

        /// <summary>
        /// Removes all filters off all columns
        /// </summary>
        public void ClearAllAppliedFilters()
        {
            // The guard skips the loop when the table has no rows at all, not even the filter row.
            // Part Number has no filter cell but still gets its header colored as unfiltered.
            if (this.Rows.Count > 0)
            {
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    CyTVFilterButtonCell col = GetFilterCell(i);
                    if (col != null)
                    {
                        // EnabledItems is reset as well as CheckedValues, so every value is
                        // offered again before _updateFilteredData narrows the enabled set from
                        // the visible rows.
                        col.EnabledItems = col.CheckedValues = col.Items;
                    }
                    _updateColumnHeaderColor(i);
                }
                _updateFilteredData();
            }
        }

        /// <summary>
        /// Retrieve data to display within the view that match the filters
        /// </summary>
        private void _updateFilteredData()
        {
            // Only narrowed columns take part, keyed by column index with their checked values.
            CyDictionary<int, List<string>> filters = new CyDictionary<int, List<string>>();

            for (int i = 0; i < this.Columns.Count; i++)
            {
                if (HasFilter(i))
                {
                    filters.Add(i, new List<string>(GetAppliedFilters(i)));
                }
            }


            // A device row stays visible only if, for every filtered column, at least one of its
            // cell's filter strings is checked: values within a column are ORed and columns are
            // ANDed. With CPU checked as {A} and Flash as {32, 64}, a CPU A device with 128 KB
            // flash is hidden.
            foreach (int rowIndex in DeviceRows)
            {
                // Update Row.Visible
                bool rowMatchesFilter = true;
                foreach (KeyValuePair<int, List<string>> filter in filters)
                {
                    bool filterFound = false;
                    foreach (string val in GetFilterOptionsAsStrings(filter.Key, rowIndex))
                    {
                        if (filter.Value.Contains(val))
                        {
                            filterFound = true;
                            break;
                        }
                    }

                    if (!filterFound)
                    {
                        rowMatchesFilter = false;
                        break;
                    }
                }

                this.Rows[rowIndex].Visible = rowMatchesFilter;
            }
            // Enabled items are recomputed after visibility changes, and OnFilteredDataChanged
            // then clears SelectedDevice if filtering hid the selected row.
            UpdateEnabledFilterItems();

            OnFilteredDataChanged(EventArgs.Empty);
        }
        /// <summary>
        /// Determines what filter options remain available after the table is filtered
        /// </summary>
        private void UpdateEnabledFilterItems()
        {
            // Like UpdateFilterOptions, but only visible device rows are counted and the result
            // goes to EnabledItems, so the offered items and the checked set are left unchanged.
            for (int colIndex = 0; colIndex < this.Columns.Count; colIndex++)
            {
                CyTVFilterButtonCell filterCell = GetFilterCell(colIndex);
                if (filterCell == null)
                {
                    // No Filter Cell
                    continue;
                }

                CySortedCellDataCollection col = new CySortedCellDataCollection();
                bool needsNullFilter = false;
                col.SuspendSorting();
                foreach (int rowIndex in DeviceRows)
                {
                    if (this.Rows[rowIndex].Visible)
                    {
                        int addable = 0;
                        foreach (CyCellData data in GetFilterOptions(colIndex, rowIndex))
                        {
                            if (!col.Contains(data))
                            {
                                col.Add(data);
                            }
                            addable++;
                        }
                        if (addable == 0)
                        {
                            needsNullFilter = true;
                        }
                    }
                }
                col.ResumeSorting();

                List<string> retval = new List<string>();
                if (needsNullFilter)
                {
                    retval.Add(CyPrjMgmtResource.FilterNull);
                }

                foreach (CyCellData val in col.Items)
                {
                        retval.Add(val.FilterDisplayString);
                }

                filterCell.EnabledItems = retval;
            }
        }

        /// <summary>
        /// Raised after every refilter, once row visibility, enabled filter items and the selected
        /// device are all up to date.
        /// </summary>
        public event EventHandler FilteredDataChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_filteredDataChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_filteredDataChanged -= value;
                }
            }
        }
        
        protected virtual void OnFilteredDataChanged(EventArgs e)
        {
            // The selected device is updated before handlers run, so they already see
            // SelectedDevice cleared when filtering hid its row.
            UpdateSelectedDevice();
            CyBasic.RaiseEvent(m_filteredDataChanged, this, e);
        }

        void cell_UserChangedValue(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
        {
            _updateColumnHeaderColor(e.ColumnIndex);
            // Bounds updates are suspended while many rows change visibility, so layout runs once.
            this.SuspendBoundsUpdates();
            _updateFilteredData();
            this.ResumeBoundsUpdates();
        }

        protected override void OnSorted()
        {
            // Header height is recomputed after each sort, then the base class raises its own
            // sorted handling.
            AutoResizeColumnHeadersHeight();
            base.OnSorted();
        }

        #endregion


        // Sort Order Comparers
        #region Sort Comparers

        private int DevSelCellCompare(CyTableViewCell x, CyTableViewCell y)
        {
            // Cell values that are null or not IComparable are treated as missing and sort before
            // all others; two missing values compare equal.
            IComparable xVal = x.Value as IComparable;
            IComparable yVal = y.Value as IComparable;

            if (xVal == null && yVal == null)
            {
                return 0;
            }


            if (xVal == null)
            {
                return -1;
            }
            if (yVal == null)
            {
                return 1;
            }
            
            return xVal.CompareTo(yVal);
        }

        private int StringComparer(CyCellData x, CyCellData y)
        {
            string xVal = x.Value.ToString();
            string yVal = y.Value.ToString();
            return CyBasic.CompareAlphaNumericStrings(xVal, yVal);
        }

        private int PartNumberComparer(CyCellData x, CyCellData y)
        {
            return StringComparer(x, y);
        }

        /// <summary>
        /// The numeric and boolean comparers parse each value's text, so a value that does not
        /// parse as the expected type throws a FormatException during the sort.
        /// </summary>
        private int IntComparer(CyCellData x, CyCellData y)
        {
            int xVal = int.Parse(x.Value.ToString());
            int yVal = int.Parse(y.Value.ToString());
            return xVal.CompareTo(yVal);
        }

        private int UIntComparer(CyCellData x, CyCellData y)
        {
            uint xVal = uint.Parse(x.Value.ToString());
            uint yVal = uint.Parse(y.Value.ToString());
            return xVal.CompareTo(yVal);
        }

        private int DoubleComparer(CyCellData x, CyCellData y)
        {
            double xVal = double.Parse(x.Value.ToString());
            double yVal = double.Parse(y.Value.ToString());
            return xVal.CompareTo(yVal);
        }

        private int BoolComparer(CyCellData x, CyCellData y)
        {
            // bool.Parse accepts "True"/"False" in any letter case, and false sorts before true.
            bool xVal = bool.Parse(x.Value.ToString());
            bool yVal = bool.Parse(y.Value.ToString());
            return xVal.CompareTo(yVal);
        }

        #endregion

        readonly CyTVPartImageHeaderCell m_partHeaderCell;
		bool m_columnsInitialized;

        /// <summary>
        /// The Part Number header shows the device image only while a device is selected.
        /// </summary>
        private void UpdateDisplayedPic()
        {
            m_partHeaderCell.Image = this.SelectedDevice == null ? null : CyPrjMgmtResource.DeviceLegoImage;
        }


        #region Device Selection

        /// <summary>
        /// Raised by OnSelectedDeviceChanged after the header image has been refreshed.
        /// </summary>
        public event EventHandler SelectedDeviceChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedDeviceChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_selectedDeviceChanged -= value;
                }
            }
        }
        protected virtual void OnSelectedDeviceChanged(EventArgs e)
        {
            UpdateDisplayedPic();
            CyBasic.RaiseEvent(m_selectedDeviceChanged, this, e);
        }

        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            UpdateSelectedDevice();
        }

        private bool AtleastOneColumnVisible()
        {
            foreach (CyTableViewColumn col in this.Columns)
            {
                if (col.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        ICyDcDevice m_selectedDevice;

        bool m_selectedRowUpdateNeeded;

        /// <summary>
        /// Derives the selected device from the grid selection. It stays null unless the selected
        /// row is a visible device row and at least one column is visible, and the event is raised
        /// only when the result changes. While a deferred SelectRow is pending the method does
        /// nothing, so the device set through SelectedDevice is not overwritten before the control
        /// becomes visible.
        /// </summary>
        void UpdateSelectedDevice()
        {
            if (!m_selectedRowUpdateNeeded)
            {
                ICyDcDevice newDevice = null;
                if (this.Selection.SelectedItem != null && IsDeviceRow(this.Selection.SelectedItem) && this.Selection.SelectedItem.Visible && AtleastOneColumnVisible())
                {
                    newDevice = this.GetDevice(Selection.SelectedItem.Index);
                }

                if (newDevice != m_selectedDevice)
                {
                    m_selectedDevice = newDevice;
                    OnSelectedDeviceChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// When visible, moves the current cell to the device's row in the first visible column
        /// (column 0 if none) and scrolls it near the top. Scroll failures are swallowed. A missing
        /// or hidden row leaves no current cell. When the control is hidden, the work is deferred
        /// by setting m_selectedRowUpdateNeeded, and OnVisibleChanged replays it.
        /// </summary>
        private void SelectRow(ICyDcDevice device)
        {
            if (Visible)
            {
                this.CurrentCell = null;

                if (device != null)
                {
                    int row = GetRow(device);

                    if (row >= 0 && this.Rows[row].Visible)
                    {
                        int firstVisibleColumn = FirstVisibleColumnIndex;
                        if (firstVisibleColumn == -1)
                            firstVisibleColumn = 0;
                        this.CurrentCell = this.Rows[row].Cells[firstVisibleColumn];
                        
                        try
                        {
                            this.EnsureCurrentCellVisible(CyScrollPosition.Near);
                        }
                        catch (System.Exception)
                        {
                            //failure means that selected device row is not currently visible, hence auto-scroll doesn't
                            //need to be done.
                        }
                    }
                }
                // The flag is cleared only after the current cell is set, so UpdateSelectedDevice
                // does nothing during that step. The deferred path then raises
                // SelectedDeviceChanged unconditionally.
                if (m_selectedRowUpdateNeeded)
                {
                    m_selectedRowUpdateNeeded = false;
                    UpdateDisplayedPic();
                    OnSelectedDeviceChanged(EventArgs.Empty);
                }
            }
            else
            {
                m_selectedRowUpdateNeeded = true;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Replays a deferred selection once the control is shown, unless it is being disposed.
            if (m_selectedRowUpdateNeeded && Visible && !Disposing)
            {
                SelectRow(SelectedDevice);
            }
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Index of the first column GetAllColumns returns for the Visible state, or -1 when every
        /// column is hidden.
        /// </summary>
        private int FirstVisibleColumnIndex
        {
            get
            {
                foreach (CyTableViewColumn col in GetAllColumns(CyTableViewStates.Visible))
                {
                    return col.Index;
                }
                return -1;
            }
        }

        #endregion

		#region Properties
		public ICyDcDevice SelectedDevice
		{
			get
			{
				return m_selectedDevice;
			}
			// The field is set before SelectRow runs, so the getter already returns the new device
			// even when selecting its row is deferred or the device has no row.
			set
			{
				m_selectedDevice = value;
				SelectRow(m_selectedDevice);
			}
		}

		/// <summary>
		/// Counts hidden columns, except that Design Fits is left out when auto selection is
		/// unsupported, because it is hidden on purpose. With Design Fits and two other columns
		/// hidden and support off, the result is 2.
		/// </summary>
		public int NumHiddenColumns
		{
			get
			{
				int hiddenCount = 0;
				foreach (CyTableViewColumn col in Columns)
				{
					// If we don't support auto selection and this column is DesignFits make sure it is not included
					if (!col.Equals(DesignFitsColumn) || AutoDeviceSelectionSupported)
						if (!col.Visible) hiddenCount++;
				}
				return hiddenCount;
			}
		}

        /// <summary>
        /// Counts by enumerating OrderedVisibleDeviceRows each time, so the cost grows with the
        /// number of rows.
        /// </summary>
        public int VisibleDeviceCount
		{
			get
			{
                int count = 0;
                foreach (int rowIndex in OrderedVisibleDeviceRows)
				{
                    count++;
				}
                return count;
			}
		}

        public int TotalDeviceCount
		{
			get { return m_totalDeviceCount; }
		}

		#endregion

        #region AutoDeviceSelection

        internal bool AutoDeviceSelectionSupported
        {
            get
            {
                return m_autoDeviceSelectionSupported;
            }
            // Shows or hides Design Fits to match and recomputes header height; needs the columns
            // to exist already.
            set
            {
                m_autoDeviceSelectionSupported = value;
                DesignFitsColumn.Visible = m_autoDeviceSelectionSupported;
                AutoResizeColumnHeadersHeight();
            }
        }

        /// <summary>
        /// After writing one device's fit result, the rows are re-sorted when Design Fits is the
        /// sort column. The column's filter choices are then rebuilt, which resets its applied
        /// filter and refilters all rows.
        /// </summary>
        internal void SetFitResults(ICyDcDevice device, CyAutoDevSelectorResult result)
        {
            _setFitResults(device, result);

            if (SortedColumn == DesignFitsColumn)
            {
                Sort(SortedColumn, SortOrder);
            }
            UpdateFilterOptions(DesignFitsColumn.Index, true);
        }

        /// <summary>
        /// Writes the same result into every device row, then re-sorts and rebuilds the Design Fits
        /// filter in the same way as SetFitResults.
        /// </summary>
        internal void SetAllFitResults(CyAutoDevSelectorResult result)
        {
            foreach (int rowIndex in DeviceRows)
            {
                _setFitResults(rowIndex, result);
            }

            if (SortedColumn == DesignFitsColumn)
            {
                Sort(SortedColumn, SortOrder);
            }
            UpdateFilterOptions(DesignFitsColumn.Index, true);
        }

        /// <summary>
        /// Replaces the cell's whole collection with one entry holding the result, its image,
        /// tooltip and filter text, and DesignFitsComparer, so earlier results do not pile up.
        /// </summary>
        private void _setFitResults(int rowIndex, CyAutoDevSelectorResult result)
        {
            CyTableViewColumn col = DesignFitsColumn;
            CySortedCellDataCollection beCollection = new CySortedCellDataCollection();
            
            beCollection.Add(result, GetDisplayValue(result),
                    GetToolTip(result), this.GetFilterString(result),
                    DesignFitsComparer);
            this[col.Index, rowIndex].Value = beCollection;
        }

        private void _setFitResults(ICyDcDevice device, CyAutoDevSelectorResult result)
        {
            int rowIndex = GetRow(device);
            _setFitResults(rowIndex, result);
        }

        /// <summary>
        /// Both values are parsed back from their enum names and compared by their underlying
        /// integers, so rows sort in the enum's declared numeric order.
        /// </summary>
        private int DesignFitsComparer(CyCellData x, CyCellData y)
        {
            CyAutoDevSelectorResult xVal = (CyAutoDevSelectorResult)Enum.Parse(typeof(CyAutoDevSelectorResult), x.Value.ToString());
            CyAutoDevSelectorResult yVal = (CyAutoDevSelectorResult)Enum.Parse(typeof(CyAutoDevSelectorResult), y.Value.ToString());
            
            int xInt = (int) xVal;
            int yInt = (int) yVal;
            return xInt.CompareTo(yInt);
        }

        /// <summary>
        /// Maps each result to a tooltip; values outside the four handled cases hit Debug.Fail and
        /// give null.
        /// </summary>
        private string GetToolTip(CyAutoDevSelectorResult result)
        {
            switch (result)
            {
                case CyAutoDevSelectorResult.Compatible:
                    return CyPrjMgmtResource.YesText;
                case CyAutoDevSelectorResult.Incompatible:
                    return CyPrjMgmtResource.NoText;
                case CyAutoDevSelectorResult.Meh:
                    return CyPrjMgmtResource.UnknownText;
                case CyAutoDevSelectorResult.Error:
                    return CyPrjMgmtResource.ErrorText;
                default:
                    Debug.Fail("Invalid Auto Selector Result");
                    return null;
            }
        }

        /// <summary>
        /// Filter texts are separate resource strings from the tooltips, so the filter list can
        /// word results differently from the hover text.
        /// </summary>
        private string GetFilterString(CyAutoDevSelectorResult result)
        {
            switch (result)
            {
                case CyAutoDevSelectorResult.Compatible:
                    return CyPrjMgmtResource.YesFilterText;
                case CyAutoDevSelectorResult.Incompatible:
                    return CyPrjMgmtResource.NoFilterText;
                case CyAutoDevSelectorResult.Meh:
                    return CyPrjMgmtResource.UnknownFilterText;
                case CyAutoDevSelectorResult.Error:
                    return CyPrjMgmtResource.ErrorFilterText;
                default:
                    Debug.Fail("Invalid Auto Selector Result");
                    return null;
            }
        }

        /// <summary>
        /// Incompatible shows ImageNo, not the hyphen used for false boolean cells.
        /// </summary>
        private Image GetDisplayValue(CyAutoDevSelectorResult result)
        {
            switch (result)
            {
                case CyAutoDevSelectorResult.Compatible:
                    return ImageCheckMark;
                case CyAutoDevSelectorResult.Incompatible:
                    return ImageNo;
                case CyAutoDevSelectorResult.Meh:
                    return ImageUnknown;
                case CyAutoDevSelectorResult.Error:
                    return ImageError;
                default:
                    Debug.Fail("Invalid Auto Selector Result");
                    return null;
            }
        }

		/// <summary>
		/// Groups the visible devices by CyDcUtils.GetPreferredMarketingCategory. Each list keeps
		/// the order in which OrderedVisibleDeviceRows visits the rows, and categories with no
		/// visible device are absent.
		/// </summary>
		internal Dictionary<ICyDcContainer, List<ICyDcDevice>> GetVisibleDevicesByMarketingCategory()
		{
			Dictionary<ICyDcContainer, List<ICyDcDevice>> retval = new Dictionary<ICyDcContainer, List<ICyDcDevice>>();
			foreach (int visibleDeviceRow in OrderedVisibleDeviceRows)
			{
				ICyDcDevice device = GetDevice(visibleDeviceRow);
				ICyDcContainer mfg = CyDcUtils.GetPreferredMarketingCategory(device);
				List<ICyDcDevice> devs = null;
				if (!retval.TryGetValue(mfg, out devs))
				{
					devs = new List<ICyDcDevice>();
					retval.Add(mfg, devs);
				}
				devs.Add(device);
			}
			return retval;
		}

		#endregion AutoDeviceSelection

	}
}
