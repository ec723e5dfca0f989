/*
 * Shows the digital-input logical pins of a pin model in a tree table and lets the user pick one
 * as a clock source through ICyClockSourceControl. The constructor builds four read-only columns,
 * fills the table, and subscribes to model changes, table selection changes and the checkbox.
 * Model and checkbox events both rebuild the whole table through PopulateTree. Each pin's split
 * display name becomes a chain of nested rows, and the row at the end of that chain holds the pin
 * in its Tag, which is what the selection, ID and name members read. A clock ID is the segment's
 * GUID path followed by the pin index in parentheses, and DeconstructClockID parses that form
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Device.FitLib.DesignWideResources.Pins;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
	public class CyPinClockSource : UserControl, ICyClockSourceControl
	{
		#region Column Names
		const string COL_PIN_NAME = @"PinName";
		const string COL_PIN_ALIAS = @"PinAlias";
		const string COL_PIN_PORT_ASSIGNMENT = @"PortAssignment";
		const string COL_PIN_PIN_ASSIGNMENT = @"DevicePinNumberAssignment";
		#endregion

		readonly CyTableView<CyTableViewRowSelector> m_table;
	    readonly CyPinModel m_pinModel;
		/// <summary>
		/// Image-list index of the pin icon; it is set once in the constructor and given to every
		/// pin row in PopulateTree.
		/// </summary>
		readonly int PinImageIndex;

		private System.ComponentModel.IContainer components = null;
		private CheckBox m_showUnlockedPinsCheckBox;
		private Panel m_tablePanel;

		public CyPinClockSource(CyPinModel pinModel)
		{
			// Must run first: it creates the checkbox and panel that the rest of the constructor
			// uses.
			InitializeComponent();
			
			Dock = DockStyle.Fill;

			// Create new tree
			m_table = new CyTableView<CyTableViewRowSelector>();
			m_table.ShowLines = true;
			m_table.ShowPlusMinus = true;
			m_table.HideSelection = false;
			m_table.ColumnHeadersVisible = true;
			m_table.RowHeadersVisible = false;
			m_table.BackColor = System.Drawing.SystemColors.Window;

			PinImageIndex = m_table.Images.AddImage(ralrilor.PinImage);
			m_table.DefaultCellStyle.BorderStyle = System.Windows.Forms.ButtonBorderStyle.None;
			m_table.DefaultCellStyle.Padding = new Padding(10, 0, 10, 0);
			m_table.AlternatingRowStyle = new CyTableViewStyle(m_table.DefaultCellStyle);
			m_table.AlternatingRowStyle.BackColor = System.Drawing.Color.FromArgb(246, 246, 249);
			m_table.DefaultColumnHeadersStyle.Padding = new Padding(10, 0, 10, 0);
			m_table.Dock = DockStyle.Fill;

			// Columns are added in the order Name, Port, Pin, Alias, and AddPath builds its four
			// cells in that same order, so changing a column here means changing AddPath too.
			CyTableViewColumn column = new CyTableViewColumn();
			column.Reorderable = false;
			column.Resizable = false;
			column.SortAutomatically = false;
			column.HeaderCell.Text = @"Name";
			column.Name = COL_PIN_NAME;
			column.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
			column.Readonly = true;
			m_table.Columns.Add(column);

			column = new CyTableViewColumn();
			column.Reorderable = false;
			column.Resizable = false;
			column.SortAutomatically = false;
			column.HeaderCell.Text = @"Port";
			column.Name = COL_PIN_PORT_ASSIGNMENT;
			column.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
			column.Readonly = true;
			m_table.Columns.Add(column);

			column = new CyTableViewColumn();
			column.Reorderable = false;
			column.Resizable = false;
			column.SortAutomatically = false;
			column.HeaderCell.Text = @"Pin";
			column.Name = COL_PIN_PIN_ASSIGNMENT;
			column.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
			column.Readonly = true;
			m_table.Columns.Add(column);

            column = new CyTableViewColumn();
            column.Reorderable = false;
            column.Resizable = false;
            column.SortAutomatically = false;
            column.HeaderCell.Text = @"Alias";
            column.Name = COL_PIN_ALIAS;
            // Only the Alias column fills the leftover width; the others size to their content.
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            m_table.Columns.Add(column);

            m_tablePanel.Controls.Add(m_table);

            m_pinModel = pinModel;
            // Subscribing before the first fill keeps the table in step with the model from
            // construction on.
            m_pinModel.ModelChanged += this.m_pinModel_ModelChanged;
			PopulateTree();

			// These handlers are hooked after the first fill, so that fill never reaches
			// Selection_SelectionChanged.
			m_table.Selection.SelectionChanged += this.Selection_SelectionChanged;
			m_showUnlockedPinsCheckBox.CheckedChanged += new System.EventHandler(this.m_showUnlockedPinsCheckBox_CheckedChanged);
		}

		/// <summary>
		/// Called from Dispose(true) and removes the three subscriptions made in the constructor.
		/// Removing a freshly built EventHandler works because delegates compare equal by target
		/// and method.
		/// </summary>
		private void PerformDispose()
		{
			m_pinModel.ModelChanged -= this.m_pinModel_ModelChanged;
			m_table.Selection.SelectionChanged -= this.Selection_SelectionChanged;
			m_showUnlockedPinsCheckBox.CheckedChanged -= new System.EventHandler(this.m_showUnlockedPinsCheckBox_CheckedChanged);
		}

		private bool ShowUnlockedPins
		{
			get { return m_showUnlockedPinsCheckBox.Checked; }
		}

		/// <summary>
		/// Rebuilds every row from the model and keeps only pins that are digital-input variants.
		/// Pins in a segment whose assignment is not locked appear only while the checkbox is
		/// ticked. For example, with the box clear, an unlocked segment adds no rows at all.
		/// </summary>
		private void PopulateTree()
		{
			// The selection is saved before Rows.Clear discards the rows, and it is restored after
			// sorting.
			CyTableViewRowSelectState selectState = CyTableViewRowSelectState.Save(m_table);
            m_table.SuspendBoundsUpdates();
			m_table.Rows.Clear();

            foreach (CyContiguousLogicalSegment contigSegment in this.m_pinModel.ContiguousLogicalSegments)
            {
                foreach (CyLogicalPin logicalPin in contigSegment.LogicalPins)
                {
                    if (logicalPin.IsDigitalInputVarient)
                    {
                        if (this.ShowUnlockedPins || contigSegment.AssignmentIsLocked)
                        {
                            String[] parts = CyRTLUtils.SplitRTLName(logicalPin.DisplayName);
                            // The assignment can be null; AddPath then leaves the Port and Pin
                            // cells empty.
                            CyPad assignment = contigSegment.GetAssignment(logicalPin.Index);
                            CyTableViewRow newRow = AddPath(parts, logicalPin.Alias, assignment, contigSegment.AssignmentIsLocked);
                            newRow.ImageIndex = PinImageIndex;
                            newRow.Tag = logicalPin;
                        }
                    }
                }
            }

			// Sorting by name happens after every row is added, so the insertion order of segments
			// does not show.
			m_table.Sort(m_table.Columns[COL_PIN_NAME], CyTableViewSortDirection.Ascending);
			selectState.Restore(m_table);
		}

		/// <summary>
		/// Walks the name parts one level at a time, reusing a row whose Name cell equals the part
		/// or creating one, and returns the last row. For example, parts [a, b] and then [a, c]
		/// share row a, which gets children b and c. If two pins split to the same parts, the
		/// second call returns the same row and overwrites its values.
		/// </summary>
		private CyTableViewRow AddPath(String[] parts, String alias, CyPad assignment, bool isLocked)
		{
			CyTableViewRow childRow = null;
			var baseRows = m_table.Rows;
			foreach (String part in parts)
			{
				bool found = false;
				foreach (CyTableViewRow row in baseRows)
				{
					// The string == operator compares by value, so any row whose text matches is
					// reused.
					if ((String)row.Cells[COL_PIN_NAME].Value == part)
					{
						found = true;
						childRow = row;
						baseRows = childRow.Rows;
						break;
					}
				}
				if (!found)
				{
					CyTableViewRow item = new CyTableViewRow(new CyTableViewCell[] {
					    new CyTableViewTextCell(false, part),
					    new CyTableViewTextCell(false, String.Empty),
					    new CyTableViewTextCell(false, String.Empty),
					    new CyTableViewTextCell(false, String.Empty)
					});
					baseRows.Add(item);
					childRow = item;
					baseRows = childRow.Rows;
				}
			}

            if (assignment != null)
            {
                Tuple<String, String> pinDisplayString = GetPinDisplayString(assignment);

                // Pins from unlocked segments get the marker on their port text, so they stand out
                // when the checkbox shows them.
                childRow.Cells[COL_PIN_PORT_ASSIGNMENT].Value = pinDisplayString.Item1 + (isLocked ? String.Empty : @" <unlocked>");
                childRow.Cells[COL_PIN_PIN_ASSIGNMENT].Value = pinDisplayString.Item2;
            }

            childRow.Cells[COL_PIN_ALIAS].Value = alias;

			return childRow;
		}

	    /// <summary>
	    /// Collects every package pin for the pad and joins names and IDs separately with ", ". For
	    /// example, pins A and B with IDs 1 and 2 give ("A, B", "1, 2").
	    /// </summary>
	    private Tuple<String, String> GetPinDisplayString(CyPad assignment)
	    {
	        IList<CyPin> pinList = m_pinModel.PinPackage.GetPins(assignment);
	        IEnumerable<String> names = pinList.Select(o => o.Name);
	        IEnumerable<String> ids = pinList.Select(o => o.ID);

	        return Tuple.Create(String.Join(@", ", names), String.Join(@", ", ids));
	    }

	    void m_showUnlockedPinsCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			PopulateTree();
		}

		void m_pinModel_ModelChanged(object sender, EventArgs e)
		{
			PopulateTree();
		}

		/// <summary>
		/// Forwards each selection change to the host's callback stored in
		/// SelectedSourceClockChanged.
		/// </summary>
		void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
		{
			ICyClockSourceControl th = this;
			th.SelectedSourceClockChanged();
		}

		#region ICyClockSourceControl Members

		Control ICyClockSourceControl.DisplayControl
		{
			get { return this; }
		}

		void ICyClockSourceControl.UpdateDisplay(CySchematic elabedSchematic)
		{
		}

		/// <summary>
		/// Callback set by the host; it is invoked from Selection_SelectionChanged.
		/// </summary>
		MethodInvoker ICyClockSourceControl.SelectedSourceClockChanged { get; set; }

		/// <summary>
		/// Returns null when nothing is selected or the selected row is a name group without a pin
		/// in its Tag.
		/// </summary>
		string ICyClockSourceControl.SelectedSourceClockID
		{
			get
			{
			    CyLogicalPin pin = GetSelectedPin();

			    return pin != null ? CreateClockID(pin) : null;
			}

			// Takes the first row whose pin gives the same clock ID. If no row matches, including
			// a pin hidden by the unlocked filter, the selection stays as it was.
			set
			{
                CyTableViewRow row = null;
			    foreach (var r in m_table.GetAllRows())
			    {
			        CyLogicalPin pin = r.Tag as CyLogicalPin;
				    if (pin != null)
				    {
                        string candidateId = CreateClockID(pin);
					    if (candidateId == value)
					    {
						    row = r;
						    break;
					    }
				    }
			    }
			    if (row != null)
			    {
				    // The current cell is moved before the row is selected, and then the name cell
				    // is scrolled into view.
				    m_table.CurrentCell = row.Cells[0];
				    m_table.Selection.SelectedItem = row;
				    m_table.Selection.SelectedItem.Cells[COL_PIN_NAME].EnsureCellVisible(CyScrollPosition.Near);
			    }
			}
		}

        /// <summary>
        /// For example, GUID path X and pin index 3 give "X(3)".
        /// </summary>
        private static string CreateClockID(CyLogicalPin pin)
        {
            return pin.Segment.ID.InstGuidPath + "(" + pin.Index + ")";
        }

	    public static CyErr DeconstructClockID(string clockID, out string pinGuidPath, out int index)
	    {
	        // Splitting "X(3)" on both parentheses and dropping empty entries gives [X, 3]. A GUID
	        // path that itself contains a parenthesis yields more than two parts and is rejected.
	        string[] parts = clockID.Split(new[] {"(", ")"}, StringSplitOptions.RemoveEmptyEntries);
	        if (parts.Length == 2 && int.TryParse(parts[1], out index))
	        {
	            pinGuidPath = parts[0];
	            return CyErr.Ok;
	        }

            pinGuidPath = null;
	        index = 0;
	        return new CyErr("invalid pin clock id");
	    }

        private CyLogicalPin GetSelectedPin()
        {
            return GetPin(m_table.Selection.SelectedItem);
        }

        private CyLogicalPin GetPin(CyTableViewRow row)
        {
            return row != null ? row.Tag as CyLogicalPin : null;
        }

        string ICyClockSourceControl.SelectedSourceClockName
		{
			get
			{
                CyLogicalPin pin = GetSelectedPin();
			    return pin != null ? pin.DisplayName : null;
			}
		}

		/// <summary>
		/// The netlist name comes from CyPinModel.CreateRtlName, not from the split display name
		/// shown in the table.
		/// </summary>
		string ICyClockSourceControl.SelectedSourceClockNetListName
		{
			get
			{
                CyLogicalPin pin = GetSelectedPin();
                return pin != null ? CyPinModel.CreateRtlName(pin) : null;
			}
		}

		bool ICyClockSourceControl.SupportsExpandingCollapsing
		{
			get { return true; }
		}

		void ICyClockSourceControl.CollapseAll()
		{
			m_table.CollapseAll();
		}

		void ICyClockSourceControl.ExpandAll()
		{
			m_table.ExpandAll();
		}

        /// <summary>
        /// Matches the exact display name against rows now in the table and uses the first hit.
        /// Pins filtered out because they are unlocked are not found, and the method returns false.
        /// </summary>
        bool ICyClockSourceControl.GetSourceClkInfoFromName(string srcClkName, out string srcClkId, out string srcClkNetlistName)
        {
            foreach (CyTableViewRow r in m_table.GetAllRows())
            {
                CyLogicalPin pin = GetPin(r);
                if (pin != null && pin.DisplayName == srcClkName)
                {
                    srcClkId = CreateClockID(pin);
                    srcClkNetlistName = CyPinModel.CreateRtlName(pin);
                    return true;
                }
            }
            srcClkId = null;
            srcClkNetlistName = null;
            return false;
        }

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Event handlers are removed before the designer components and the base control are
		/// disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				PerformDispose();
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The panel is anchored on all four sides and the checkbox to the bottom left under it, so
		/// the table takes up any extra height when the control resizes.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_showUnlockedPinsCheckBox = new System.Windows.Forms.CheckBox();
			this.m_tablePanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// m_showUnlockedPinsCheckBox
			// 
			this.m_showUnlockedPinsCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.m_showUnlockedPinsCheckBox.AutoSize = true;
			this.m_showUnlockedPinsCheckBox.Location = new System.Drawing.Point(0, 248);
			this.m_showUnlockedPinsCheckBox.Name = "m_showUnlockedPinsCheckBox";
			this.m_showUnlockedPinsCheckBox.Size = new System.Drawing.Size(155, 21);
			this.m_showUnlockedPinsCheckBox.TabIndex = 0;
			this.m_showUnlockedPinsCheckBox.Text = "Show unlocked pins";
			this.m_showUnlockedPinsCheckBox.UseVisualStyleBackColor = true;
			// 
			// m_tablePanel
			// 
			this.m_tablePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_tablePanel.Location = new System.Drawing.Point(0, 0);
			this.m_tablePanel.Name = "m_tablePanel";
			this.m_tablePanel.Size = new System.Drawing.Size(331, 242);
			this.m_tablePanel.TabIndex = 1;
			// 
			// CyPinClockSource
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_tablePanel);
			this.Controls.Add(this.m_showUnlockedPinsCheckBox);
			this.Name = "CyPinClockSource";
			this.Size = new System.Drawing.Size(331, 269);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
