/*
 * Lets the user define a symbol's terminals in an editable two-column table (name and terminal
 * type per row), pick a header color and type a label, and rebuilds a preview shape from those
 * inputs after each change. Every table edit, add, delete or move calls UpdatePreview, which
 * passes Terminals, TitleColor and SymbolLabel to CySymbolBuilder.GeneratePreviewShape and redraws
 * the canvas. Name edits and row adds and deletes also run UpdateErrors, which marks rows whose
 * names the symbol rejects or that repeat another row's name. OnFormClosing uses the same check to
 * block an OK close while errors remain. Callers read SymbolLabel, TitleColor and Terminals
 * afterwards. The class also serves as an ICyHdlNameProvider, so default names for new rows avoid
 * both table names and names the symbol already uses.
 */
#region Using CY

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.GdeGfxlib;

#endregion Using CY

using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace NorleNo.Gde.Symbol.Symbolwizard
{
	public partial class CySymbolWizard : CyDialog, ICyHdlNameProvider
	{
		#region members

		/// <summary>
		/// Symbol the terminal names are checked against and that is passed to the preview builder.
		/// </summary>
		private CySymbol m_symbol;
        /// <summary>
        /// Cell indexes within a row; they must match the column order in InitTable and the cell
        /// order in NewRowCreator.
        /// </summary>
        private const int IDX_NAME = 0;
        private const int IDX_TYPE = 1;
        
        /// <summary>
        /// Starts as white until the user picks a color; read by the preview and exposed through
        /// TitleColor.
        /// </summary>
        private Color m_titleColor = Color.White;

        /// <summary>
        /// Rows read as terminals come from GetAllRows with the add-row placeholder excluded.
        /// </summary>
        private CyTableView<CyTableViewRowSelector> m_table;
		private CyCanvas m_previewCanvas;

		#endregion members

		/// <summary>
		/// The order matters: the table must exist before InitTableRelatedButtons reads its
		/// selection, and the canvas must exist before the first UpdatePreview.
		/// </summary>
		public CySymbolWizard(CySymbol symbol)
		{
			InitializeComponent();

            AddHelp("GDE/Symbol_Wizard.htm");

			m_symbol = symbol;

            InitColorButton();
			InitTable();
			InitPreviewCanvas();
			InitTableRelatedButtons();

            m_paramLabelTextBox.TextChanged += new EventHandler(m_paramLabelTextBox_TextChanged);

			// Draws the preview and sets row error text for whatever rows exist at this point,
			// placeholder excluded.
			UpdatePreview();
			UpdateErrors();
		}

        /// <summary>
        /// Replaces the designer's FlatStyle.System with Standard, because WinForms does not draw a
        /// button's Image in System style.
        /// </summary>
        private void InitTableRelatedButtons()
        {
            m_moveDownButton.FlatStyle = FlatStyle.Standard;
            m_moveUpButton.FlatStyle = FlatStyle.Standard;
            m_deleteButton.FlatStyle = FlatStyle.Standard;

            m_deleteButton.Click += m_deleteButton_Click;
            m_moveUpButton.Click += m_moveUpButton_Click;
            m_moveDownButton.Click += m_moveDownButton_Click;

            // Sets the initial enabled states from the current selection.
            UpdateButtonStates();
        }

        /// <summary>
        /// Each preset menu item gets its own swatch image and a handler that applies that preset;
        /// the custom entry opens a color prompt instead.
        /// </summary>
        private void InitColorButton()
        {
            m_colorSplitButton.ShowImageMargin = true;

            m_colorSplitButton.Items.Add("Analog", CreateColorImage(CySymbolBuilder.ANALOG_HEADER_COLOR), SetColorForAnalog);
            m_colorSplitButton.Items.Add("Digital", CreateColorImage(CySymbolBuilder.DIGITAL_HEADER_COLOR), SetColorForDigital);
            m_colorSplitButton.Items.Add("Communication", CreateColorImage(CySymbolBuilder.COMMUNICATION_HEADER_COLOR), SetColorForCommunication);
            m_colorSplitButton.Items.Add("Display", CreateColorImage(CySymbolBuilder.DISPLAY_HEADER_COLOR), SetColorForDisplay);
            m_colorSplitButton.Items.Add("System", CreateColorImage(CySymbolBuilder.SYSTEM_HEADER_COLOR), SetColorForSystem);
            m_colorSplitButton.Items.Add(new ToolStripSeparator());
            m_colorSplitButton.Items.Add("Custom color...", null, SetCustomColor);

            // The split button face shows a swatch of the current title color, which starts as
            // white.
            m_colorSplitButton.Image = CreateColorImage(m_titleColor);
        }

        /// <summary>
        /// Builds the terminal table and docks it into the designer's m_terminalProperties panel.
        /// </summary>
        private void InitTable()
        {
            m_table = new CyTableView<CyTableViewRowSelector>();
            m_table.Dock = DockStyle.Fill;
            m_table.CellEditMode = CyTableViewEditModes.OnEnter;
            // Header selection color is set equal to the normal header color, so selecting a
            // column does not change how its header looks.
            m_table.DefaultColumnHeadersStyle.SelectionBackColor = m_table.DefaultColumnHeadersStyle.BackColor;
            m_table.AllowUserToDeleteRows = true;


            // columns
            var column1 = new CyTableViewColumn();
            // Column 0 (IDX_NAME) fills the spare width; column 1 (IDX_TYPE) keeps a fixed width
            // of at least 75.
            column1.HeaderCell.Text = "Terminal name";
            column1.SortAutomatically = false;
            column1.SizeMode = CyTableViewSizeMode.Fill;
            m_table.Columns.Add(column1);

            var column2 = new CyTableViewColumn();
            column2.HeaderCell.Text = "Type";
            column2.SortAutomatically = false;
            column2.SizeMode = CyTableViewSizeMode.Fixed;
            column2.MinWidth = 75;
            m_table.Columns.Add(column2);

            // table logic
            m_table.UserAddRowPlaceHolderCreator = NewRowCreator;
            // New rows are produced by NewRowCreator; the handlers below keep errors, preview and
            // button states in step with the table.
            m_table.UserAddedRow += m_tableView_UserAddedRow;
            m_table.CellValueChanged += m_tableView_CellValueChanged;
            m_table.CellValidating += m_tableView_CellValidating;
            m_table.MouseDoubleClickedTable += m_tableView_MouseDoubleClickedTable;
            m_table.MouseClickedTable += m_tableView_MouseClickedTable;
            m_table.Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);
            m_table.UserDeletedRow += m_table_UserDeletedRow;

            m_terminalProperties.Controls.Add(m_table);
        }

        /// <summary>
        /// Read-only canvas that only displays the generated preview shape; the grid is hidden and
        /// it is kept out of the tab order.
        /// </summary>
        private void InitPreviewCanvas()
        {
            this.m_previewCanvas = new CyCanvas(50);
            this.m_previewCanvas.AutoScroll = true;
            this.m_previewCanvas.GridUnit = 6;
            this.m_previewCanvas.PageUnits = GraphicsUnit.Point;
            this.m_previewCanvas.Grid.Visible = false;

            this.m_previewCanvas.Dock = DockStyle.Fill;
            this.m_previewCanvas.Name = "Preview Canvas";
            this.m_previewCanvas.BorderStyle = BorderStyle.None;
            this.m_previewCanvas.TabStop = false;

            m_symbolPreview.Controls.Add(m_previewCanvas);
        }

		/// <summary>
		/// Detaches every handler attached in the constructor and the Init methods before the base
		/// class disposes the controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
            {
                m_deleteButton.Click -= m_deleteButton_Click;
                m_moveUpButton.Click -= m_moveUpButton_Click;
                m_moveDownButton.Click -= m_moveDownButton_Click;

                m_table.UserAddedRow -= m_tableView_UserAddedRow;
                m_table.CellValueChanged -= m_tableView_CellValueChanged;
                m_table.CellValidating -= m_tableView_CellValidating;
                m_table.MouseDoubleClickedTable -= m_tableView_MouseDoubleClickedTable;
                m_table.MouseClickedTable -= m_tableView_MouseClickedTable;
                // Removing with a newly created delegate works because C# delegates compare equal
                // when target and method match.
                m_table.Selection.SelectionChanged -= new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(Selection_SelectionChanged);

                m_table.UserDeletedRow -= m_table_UserDeletedRow;

                m_paramLabelTextBox.TextChanged -= m_paramLabelTextBox_TextChanged;
                
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


        public System.Drawing.Color TitleColor{ get { return m_titleColor; } }

        #region Title Color

        /// <summary>
        /// Returns a new 16x16 bitmap filled with the color and framed by a one-pixel black border;
        /// a rectangle of width 15 from 0 covers pixels 0 to 15, so the border fits. The caller
        /// owns the bitmap.
        /// </summary>
        private Bitmap CreateColorImage(Color color)
        {
            Bitmap retVal = new Bitmap(16, 16);

            using (var graphics = Graphics.FromImage(retVal))
            {
                graphics.Clear(color);
                graphics.DrawRectangle(Pens.Black, 0, 0, 15, 15);
            }

            return retVal;
        }

        /// <summary>
        /// The old image is disposed only after the new one is assigned, so the button never holds
        /// a disposed bitmap.
        /// </summary>
        private void UpdateColorButtonImage()
        {
            Image oldImage = m_colorSplitButton.Image;
            m_colorSplitButton.Image = CreateColorImage(m_titleColor);
            if (oldImage != null)
            {
                oldImage.Dispose();
            }
        }

        /// <summary>
        /// Each preset handler follows the same steps: store the preset, refresh the swatch,
        /// rebuild the preview.
        /// </summary>
        private void SetColorForAnalog(object sender, EventArgs e)
        {
            m_titleColor = CySymbolBuilder.ANALOG_HEADER_COLOR;
            UpdateColorButtonImage();

            UpdatePreview();
        }

        private void SetColorForDigital(object sender, EventArgs e)
        {
            m_titleColor = CySymbolBuilder.DIGITAL_HEADER_COLOR;
            UpdateColorButtonImage();

            UpdatePreview();
        }

        private void SetColorForCommunication(object sender, EventArgs e)
        {
            m_titleColor = CySymbolBuilder.COMMUNICATION_HEADER_COLOR;
            UpdateColorButtonImage();

            UpdatePreview();
        }

        private void SetColorForDisplay(object sender, EventArgs e)
        {
            m_titleColor = CySymbolBuilder.DISPLAY_HEADER_COLOR;
            UpdateColorButtonImage();

            UpdatePreview();
        }

        private void SetColorForSystem(object sender, EventArgs e)
        {
            m_titleColor = CySymbolBuilder.SYSTEM_HEADER_COLOR;
            UpdateColorButtonImage();

            UpdatePreview();
        }

        /// <summary>
        /// If the prompt's result is not Ok, the color, the swatch and the preview stay as they
        /// were.
        /// </summary>
        private void SetCustomColor(object sender, EventArgs e)
        {
            CyRsltOrErr<Color> resultOfColorPrompt = WellaTo.MainFramework.PromptForCustomColor(this, m_titleColor);
            if (resultOfColorPrompt.IsOk)
            {
                m_titleColor = resultOfColorPrompt.Value;
                UpdateColorButtonImage();

                UpdatePreview();
            }
        }

        #endregion Title Color

        /// <summary>
        /// Both values are read fresh on each access; Terminals builds a new list from the current
        /// table rows every time.
        /// </summary>
        public string SymbolLabel { get { return m_paramLabelTextBox.Text; } }
        public IEnumerable<CySymbolBuilder.CyTermInfo> Terminals { get { return CreateTermInfoFromTable(); } }

        /// <summary>
        /// Checks every row except the add-row placeholder, sets or clears its ErrorText, and
        /// returns one error whose message joins all row messages with newlines, or Ok. With two
        /// rows both named "a", both rows get the duplicate message and the result has two lines.
        /// </summary>
        private CyErr UpdateErrors()
        {
            var rowErrors = new List<string>();

            foreach (CyTableViewRow row in m_table.GetAllRows(CyTableViewStates.None, CyTableViewStates.IsPlaceholder))
            {
                CyErr err = _updateErrors(row);
                if (err.IsNotOk)
                {
                    row.ErrorText = err.Message;
                    rowErrors.Add(err.Message);
                }
                else
                {
                    row.ErrorText = String.Empty;
                }
            }

            if (rowErrors.Count > 0)
            {
                return new CyErr(String.Join(Environment.NewLine, rowErrors.ToArray()));
            }
            else
            {
                return CyErr.Ok;
            }
        }

        /// <summary>
        /// The symbol's check comes first; rows are compared with each other only when it succeeds,
        /// and the first matching row gives a DuplicateName error. The row itself is skipped by
        /// reference comparison.
        /// </summary>
        private CyErr _updateErrors(CyTableViewRow row)
        {
            CyErr retVal;

            string name = GetTermName(row);
            if ((retVal = m_symbol.IsAvailableTermName(name)).IsOk)
            {
                foreach (CyTableViewRow otherRow in m_table.GetAllRows(CyTableViewStates.None, CyTableViewStates.IsPlaceholder))
                {
                    if (otherRow == row)
                    {
                        continue;
                    }

                    string otherName = GetTermName(otherRow);
                    if (CyBasic.StringEqual(name, otherName))
                    {
                        retVal = new CyErr(String.Format(cysymwizardstrings.DuplicateName, name));
                        break;
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Rechecking after a delete can clear the error on a row whose duplicate was just removed.
        /// </summary>
        private void m_table_UserDeletedRow(object sender, CyTableViewRowEventArgs e)
        {
            UpdateErrors();
            UpdatePreview();
        }

        #region Delete Rows
        /// <summary>
        /// Deletes only when the table allows deleting the current selection, then rechecks names
        /// and rebuilds the preview.
        /// </summary>
        void m_deleteButton_Click(object sender, EventArgs e)
        {
            if(m_table.CanUserDeleteSelectedRows)
            {
                m_table.DeleteSelectedRows(false);
                UpdateErrors();
                UpdatePreview();
            }
        }

        /// <summary>
        /// Needs a double-click on a row legend cell, a deletable selection and an OK from the
        /// confirmation prompt before it deletes.
        /// </summary>
        private void m_tableView_MouseDoubleClickedTable(object sender, CyTableViewMouseEventArgs e)
        {
            // delete row on double click over legend cell
            if (e.Info.Type == CyTableViewBase.CyHitTestType.RowLegend &&
                m_table.CanUserDeleteSelectedRows &&
                gde.ConfirmDeleteRow(CyApp.CurrentMsgMgr, "Deleting terminal") == CyStsMsgDisp.CyDialogResult.OK)
            {
                m_table.DeleteSelectedRows(false);
                UpdateErrors();
                UpdatePreview();
            }
        }        
        #endregion Delete Rows

        #region Moving Rows
        /// <summary>
        /// Relies on UpdateButtonStates enabling this button only when the selected row's Index is
        /// above 0, so newRowIndex is never negative. A row at 2 is removed and reinserted at 1.
        /// </summary>
        void m_moveUpButton_Click(object sender, EventArgs e)
        {
            CyTableViewRow selectedRow = m_table.Selection.SelectedItem;

            int newRowIndex = selectedRow.Index - 1;


            // Bounds updates are suspended so the remove and insert are applied as one step.
            m_table.SuspendBoundsUpdates();
            {
                m_table.Rows.Remove(selectedRow);

                m_table.Rows.Insert(newRowIndex, selectedRow);

                m_table.CurrentCell = selectedRow.Cells[0];
            }
            m_table.ResumeBoundsUpdates();

            // Names do not change when rows move, so only the preview, whose terminal order
            // follows row order, is rebuilt.
            UpdatePreview();
        }

        /// <summary>
        /// After the remove, later rows shift up by one, so inserting at Index + 1 places the row
        /// after its former next neighbour: with A, B, C and A selected, removing A gives B, C and
        /// inserting at 1 gives B, A, C.
        /// </summary>
        void m_moveDownButton_Click(object sender, EventArgs e)
        {
            CyTableViewRow selectedRow = m_table.Selection.SelectedItem;

            int newRowIndex = selectedRow.Index + 1;


            m_table.SuspendBoundsUpdates();
            {
                m_table.Rows.Remove(selectedRow);

                m_table.Rows.Insert(newRowIndex, selectedRow);

                m_table.CurrentCell = selectedRow.Cells[0];
            }
            m_table.ResumeBoundsUpdates();

            UpdatePreview();
        }
        #endregion Moving Rows

        void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// With no selection, or with the add-row placeholder selected, all three buttons are
        /// disabled.
        /// </summary>
        private void UpdateButtonStates()
        {
            CyTableViewRow selectedRow = m_table.Selection.SelectedItem;

            if (selectedRow == null || selectedRow.IsPlaceholder)
            {
                m_deleteButton.Enabled = false;
                m_moveDownButton.Enabled = false;
                m_moveUpButton.Enabled = false;
            }
            else
            {
                m_deleteButton.Enabled = true;
                // Down is enabled only while Index < Rows.Count - 2; with Rows.Count 4, indexes 0
                // and 1 qualify. Up is enabled for any index above 0.
                m_moveDownButton.Enabled = selectedRow.Index < m_table.Rows.Count - 2;
                m_moveUpButton.Enabled = selectedRow.Index > 0;
            }
        }

        /// <summary>
        /// Null cell text becomes an empty string, so name checks and comparisons always receive a
        /// string.
        /// </summary>
        private string GetTermName(CyTableViewRow row)
        {
            CyTableViewTextCell cell = row.Cells[IDX_NAME] as CyTableViewTextCell;
            string value = cell.Text;
            return value ?? String.Empty;
        }

        /// <summary>
        /// A combo with nothing selected falls back to its first item, digital input, the same
        /// default UserAddedRow assigns.
        /// </summary>
        private CyTermItem GetTermType(CyTableViewRow row)
        {
            var cell = row.Cells[IDX_TYPE] as CyTableViewComboBoxCell<CyTermItem>;

            CyTermItem cti = cell.SelectedItem;

            if (cti == null)
            {
                return cell.Items[0];
            }
            else
            {
                return cti;
            }
        }

        /// <summary>
        /// Feeds the table-side check in IsInUseHdlName.
        /// </summary>
        private List<string> CreateTermNamesListFromTable()
        {
            var ret = new List<string>();

            foreach (CyTableViewRow row in m_table.GetAllRows(CyTableViewStates.None, CyTableViewStates.IsPlaceholder))
            {
                ret.Add(GetTermName(row));
            }
            return ret;
        }

        /// <summary>
        /// Terminals are produced in table row order, so moving rows changes the order given to the
        /// symbol builder.
        /// </summary>
        private IEnumerable<CySymbolBuilder.CyTermInfo> CreateTermInfoFromTable()
        {
            var res = new List<CySymbolBuilder.CyTermInfo>();
            foreach (CyTableViewRow row in m_table.GetAllRows(CyTableViewStates.None, CyTableViewStates.IsPlaceholder))
            {
                string termName = GetTermName(row);
                CyTermItem termType = GetTermType(row);
                res.Add(new CySymbolBuilder.CyTermInfo(
                    termName, termType.TermType, termType.TermDir, termType.IsClockTerm));

            }
            return res;
        }

		#region Add Rows
		/// <summary>
		/// Setting the current cell even when it is already selected lets a legend click start
		/// editing.
		/// </summary>
		private void m_tableView_MouseClickedTable(object sender, CyTableViewMouseEventArgs e)
		{
			// set current cell on mouse click over legend cell to provide edit mode also if the cell is already selected
			if (e.Info.Type == CyTableViewBase.CyHitTestType.RowLegend)
			{
				m_table.CurrentCell = e.Info.Row.Cells[0];
			}
		}

		/// <summary>
		/// Builds the cell layout every terminal row uses: a name text cell, then a type combo with
		/// six choices.
		/// </summary>
		private CyTableViewRow NewRowCreator()
		{
			CyTableViewRow newRow = new CyTableViewRow();

			// text cell
			newRow.Cells.Add(new CyTableViewTextCell(false));

			// combo cell
			var cell = new CyTableViewComboBoxCell<CyTermItem>(false);
			cell.Items.Add(new CyTermItem(CyTermType.Digital, CyTermDir.Input, ValleRixResource.TermDigitalInput));
            cell.Items.Add(new CyTermItem(CyTermType.Digital, CyTermDir.Output, ValleRixResource.TermDigitalOutput));
            cell.Items.Add(new CyTermItem(CyTermType.Digital, CyTermDir.Inout, ValleRixResource.TermDigitalInout));
            cell.Items.Add(new CyTermItem(CyTermType.Analog, CyTermDir.Inout, ValleRixResource.TermAnalog));
            // The clock entry has the same type and direction as digital input; only its display
            // string tells them apart, which is what CyTermItem.IsClockTerm checks.
            cell.Items.Add(new CyTermItem(CyTermType.Digital, CyTermDir.Input, ValleRixResource.TermClock));
            cell.Items.Add(new CyTermItem(CyTermType.Annotation, CyTermDir.Inout, ValleRixResource.TermAnnotation));
			newRow.Cells.Add(cell);

			return newRow;
		}

		private void m_tableView_UserAddedRow(object sender, CyTableViewRowEventArgs e)
		{
			// CellValueChanged is detached while defaults are filled, so the two assignments do
			// not each run UpdateErrors and UpdatePreview; they run once below and the handler is
			// reattached at the end.
			m_table.CellValueChanged -= m_tableView_CellValueChanged;

			CyTableViewRow newRow = e.Row;

			// set initial value in first cell but only if the user didn't immediately began editing
			if (!newRow.Cells[0].IsInEditMode)
			{
                // Skipped while the user is already typing, so their input is not overwritten. The
                // helper takes this dialog as its name provider, so the proposed name avoids names
                // already in the table and names the symbol reports as in use.
                newRow.Cells[0].Value = CyCentralHdlNameHelper.GetAvailableTerminalName(this);
			}

			// set some initial value in second cell
			if (!newRow.Cells[1].IsInEditMode)
			{
				var cell = newRow.Cells[1] as CyTableViewComboBoxCell<CyTermItem>;
				cell.SelectedItem = cell.Items[0];
			}


            UpdateButtonStates();
            UpdateErrors();
            UpdatePreview();

            m_table.CellValueChanged += m_tableView_CellValueChanged;
		}
		#endregion Add Rows

        /// <summary>
        /// The label is not validated; a change only rebuilds the preview.
        /// </summary>
        void m_paramLabelTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdatePreview();
        }

        /// <summary>
        /// Regenerates the whole shape from the current inputs; rendering is suspended so the
        /// canvas does not draw the cleared or unscaled state between steps.
        /// </summary>
        void UpdatePreview()
        {
            CyShape as_gfxlibShape = CySymbolBuilder.GeneratePreviewShape(m_symbol, this.Terminals, this.TitleColor, this.SymbolLabel);
            m_previewCanvas.SuspendRendering();
            m_previewCanvas.Clear();
            m_previewCanvas.Add(as_gfxlibShape);
            m_previewCanvas.ZoomToFit(1f, 100f);
            m_previewCanvas.ResumeRendering();
        }


	    #region Terminal Name Validation
		/// <summary>
		/// Applies only to the name column: " clk " is written back as "clk", and a value with no
		/// surrounding spaces is left untouched.
		/// </summary>
		void m_tableView_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
		{
			// remove leading and trailing spaces
			if (e.Info.Cell != null && e.Info.Cell.ColumnIndex == IDX_NAME)
			{
				string originalValue = e.FormattedValue != null ? e.FormattedValue.ToString() : String.Empty;
				string modifiedValue = originalValue.Trim();
				if (modifiedValue.Length != originalValue.Length) // because white spaces...
				{
					// set modified value directly in the cell
					e.Info.Cell.Value = modifiedValue;
				}
			}
		}

		/// <summary>
		/// Any cell change, name or type, rechecks errors and rebuilds the preview.
		/// </summary>
		void m_tableView_CellValueChanged(object sender, CyTableViewCellEventArgs e)
		{
			// check for new errors
            UpdateErrors();
			UpdatePreview();
		}
        #endregion Terminal Name Validation
        
        /// <summary>
        /// Only an OK close is checked; any other close goes through unchecked.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // With errors, the close is cancelled and a message box lists every row message
                // under the general error text.
                CyErr err = UpdateErrors();
                if (err.IsNotOk)
                {
                    // prevent closing of dialog if errors exist
                    e.Cancel = true;
                    MessageBox.Show(cysymwizardstrings.err_errors_exist + Environment.NewLine + err.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The table names are matched with List.Contains, an exact, case-sensitive comparison; if
        /// none matches, the symbol's own answer is returned.
        /// </summary>
        CyErr ICyHdlNameProvider.IsInUseHdlName(string canonicalBaseName)
        {
            List<string> terminalNames = CreateTermNamesListFromTable();

            if (terminalNames.Contains(canonicalBaseName))
            {
                return new CyErr(String.Format("The name '{0}' is in already in use in this dialog.", canonicalBaseName));
            }
            return m_symbol.IsInUseHdlName(canonicalBaseName);
        }

        /// <summary>
        /// Combo item for the type column; ToString supplies the text the combo shows.
        /// </summary>
        private class CyTermItem
        {
            public readonly CyTermType TermType;
            public readonly CyTermDir TermDir;
            private readonly string DisplayString;

            public CyTermItem(CyTermType termType, CyTermDir termDir, string displayString)
            {
                TermType = termType;
                TermDir = termDir;
                DisplayString = displayString;
            }

            /// <summary>
            /// Compares the display string with the clock resource text, since clock and digital
            /// input share TermType and TermDir.
            /// </summary>
            public bool IsClockTerm
            {
                get { return CyBasic.StringEqual(DisplayString, ValleRixResource.TermClock); }
            }

            public override string ToString()
            {
                return DisplayString;
            }
        }

    }


}
