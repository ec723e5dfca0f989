/*
 * Shows a table of component terminals grouped under Clocks, Interrupts and Terminals headings,
 * each row with a drop-down of connection modes, and keeps each terminal's mode in an instance
 * parameter. Setting Clocks, Interrupts or Other copies the sequence and rebuilds that heading's
 * child rows through PopulateRow, which also records each terminal by name so its parameter name
 * can be found later. Each row's shown mode is read from the committed parameter; choosing a new
 * mode writes it as an integer expression, commits it and raises TerminalModeChanged. GetErrors
 * reports the errors of every committed parameter of the edited instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Toolkit.TableView_v1;
using System.Drawing;

namespace NorleNo.Toolkit.TerminalControl_v1
{
    public partial class CyTerminalControl_v1 : UserControl, ICyParamEditingControl
    {
        #region Events

        /// <summary>
        /// Raised after the new mode has been written and committed, both for drop-down edits and
        /// for SetTerminalMode calls, carrying the terminal name and mode; it fires even when the
        /// mode is unchanged.
        /// </summary>
        public event System.EventHandler<CyTerminalControlEventArgs_v1> TerminalModeChanged;

        #endregion

        #region Properties

        public IEnumerable<CyTermControlRow_v1> Clocks
        {
            get { return m_clockTerms; }
            set
            {
                // The List constructor copies the caller's sequence, so later changes to it do not
                // reach the table; a null value throws here before any row is touched.
                m_clockTerms = new List<CyTermControlRow_v1>(value);
                PopulateRow(m_clockRow, m_clockTerms);
            }
        }

        public IEnumerable<CyTermControlRow_v1> Interrupts
        {
            get { return m_interruptTerms; }
            set
            {
                m_interruptTerms = new List<CyTermControlRow_v1>(value);
                PopulateRow(m_interruptRow, m_interruptTerms);
            }
        }

        public IEnumerable<CyTermControlRow_v1> Other
        {
            get { return m_otherTerminals; }
            set
            {
                m_otherTerminals = new List<CyTermControlRow_v1>(value);
                PopulateRow(m_terminalRow, m_otherTerminals);
            }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run before InitializeFormComponents because it creates
        /// m_TVPanel, and m_edit and m_nameToRow must exist before the final UpdateAllRows.
        /// </summary>
        public CyTerminalControl_v1(ICyInstEdit_v1 edit)
        {
            m_edit = edit;
            m_nameToRow = new Dictionary<string, CyTermControlRow_v1>();
            Dock = DockStyle.Fill;

            InitializeComponent();
            InitializeFormComponents();
        }

        void InitializeFormComponents()
        {
            // Instantiate table view.
            m_tableView = new CyTableView<CyTableViewRowSelector>();
            m_TVPanel.Controls.Add(m_tableView);

            // Bounds updates stay suspended while settings, columns and rows are added, and are
            // resumed just before UpdateAllRows.
            m_tableView.SuspendBoundsUpdates();

            m_tableView.AllowUserToDeleteRows = false;
            m_tableView.ShowScrollbars = true;
            m_tableView.CellEditMode = CyTableViewEditModes.OnEnter;
            m_tableView.RowSizeMode = CyTableViewSizeMode.Fixed;
            m_tableView.Dock = DockStyle.Fill;
            m_tableView.LineColor = System.Drawing.Color.FromArgb(172, 168, 153);
            m_tableView.Location = new System.Drawing.Point(0, 0);
            m_tableView.Margin = new System.Windows.Forms.Padding(4);
            m_tableView.Name = "m_tableView";
            m_tableView.ShowLines = true;
            m_tableView.Size = new System.Drawing.Size(632, 428);
            m_tableView.TabIndex = 0;

            // Configure table view.
            m_tableView.DefaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            m_tableView.DefaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            m_tableView.DefaultCellStyle.UnfocusedSelectionBackColor = SystemColors.ControlDark;

            m_tableView.DefaultColumnHeadersStyle.SelectionBackColor = m_tableView.DefaultColumnHeadersStyle.BackColor;

            // don't want shit to show up before our stuff in the table
            m_tableView.RowHeadersVisible = false;
            m_tableView.CausesValidation = false;

            m_tableView.DefaultColumnHeadersStyle.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
            // Every cell value change in the table arrives here; ComboBoxValueChanged ignores all
            // but mode drop-down cells.
            m_tableView.CellValueChanged += ComboBoxValueChanged;

            m_tableView.ShowPlusMinus = false;
            m_tableView.ShowLines = false;
            m_tableView.Indent = 0;
            m_tableView.ShowRootPlusMinus = false;
            m_tableView.ShowRootLine = false;

            // columns
            {
                // Name. Readonly.
                CyTableViewColumn nameColumn = new CyTableViewColumn(100);
                nameColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
                nameColumn.FillWeight = 150;
                nameColumn.Readonly = true;
                nameColumn.SortAutomatically = false;

                nameColumn.HeaderCell.Text = "Name";
                nameColumn.HeaderCell.CellStyle = new CyTableViewStyle() { Alignment = StringAlignment.Near };

                m_tableView.Columns.Add(nameColumn);
            }
            {
                // Mode.
                CyTableViewColumn modeColumn = new CyTableViewColumn(100);
                modeColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
                modeColumn.FillWeight = 130;
                modeColumn.Readonly = false;
                modeColumn.SortAutomatically = false;

                modeColumn.HeaderCell.Text = "Connection";
                modeColumn.HeaderCell.CellStyle = new CyTableViewStyle() { Alignment = StringAlignment.Near };

                m_tableView.Columns.Add(modeColumn);
            }
            {
                // Columns are added as name, connection, description, the same order in which
                // CreateTerminalRow adds each row's cells; this one fills the remaining width.
                CyTableViewColumn descColumn = new CyTableViewColumn(100);
                descColumn.SizeMode = CyTableViewSizeMode.Fill;
                descColumn.FillWeight = 130;
                descColumn.SortAutomatically = false;

                descColumn.HeaderCell.Text = "Description";
                descColumn.HeaderCell.CellStyle = new CyTableViewStyle() { Alignment = StringAlignment.Near };

                m_tableView.Columns.Add(descColumn);
            }

            // load the terminals
            m_clockTerms = new List<CyTermControlRow_v1>();
            m_interruptTerms = new List<CyTermControlRow_v1>();
            m_otherTerminals = new List<CyTermControlRow_v1>();

            // One style object is shared by all four heading rows.
            var rowGroupStyle = new CyTableViewStyle
            {
                BackColor = Color.LightGray
            };

            m_clockRow = new CyTableViewRow
            {
                DefaultCellStyle = rowGroupStyle
            };
            m_clockRow.Cells.Add(new CyTableViewTextCell(true) { Text = "Clocks" });
            m_tableView.Rows.Add(m_clockRow);

            m_interruptRow = new CyTableViewRow
            {
                DefaultCellStyle = rowGroupStyle
            };
            m_interruptRow.Cells.Add(new CyTableViewTextCell(true) { Text = "Interrupts" });
            m_tableView.Rows.Add(m_interruptRow);

            m_terminalRow = new CyTableViewRow
            {
                DefaultCellStyle = rowGroupStyle
            };
            m_terminalRow.Cells.Add(new CyTableViewTextCell(true) { Text = "Terminals" });
            m_tableView.Rows.Add(m_terminalRow);

            m_noTermsRow = new CyTableViewRow
            {
                DefaultCellStyle = rowGroupStyle
            };
            m_noTermsRow.Cells.Add(new CyTableViewTextCell(true) { Text = "This component has no configurable interconnect" });
            m_tableView.Rows.Add(m_noTermsRow);
            // This is only an initial value; UpdateAllRows then shows each heading only when it
            // has child rows and shows m_noTermsRow when none does, so at start only the no-terms
            // row is visible.
            m_terminalRow.Visible = m_interruptRow.Visible = m_clockRow.Visible;

            m_tableView.ResumeBoundsUpdates();
            UpdateAllRows();
        }

        /// <summary>
        /// Builds one child row of name, mode drop-down and description, storing the source in Tag
        /// so ComboBoxValueChanged can find which terminal was edited.
        /// </summary>
        CyTableViewRow CreateTerminalRow(CyTermControlRow_v1 source)
        {
            // name cell
            var nameCell = new CyTableViewTextCell(false)
            {
                Value = source.DisplayName,
                Readonly = true
            };

            // mode cell
            var modeCell = new CyTableViewComboBoxCell<CyComboItem_v1<CyTermMode_v1>>(false);
            foreach (var mode in source.ValidModes)
            {
                // Schematic mode is left out of the choices when editing in the system builder.
                if (mode == CyTermMode_v1.Schematic && m_edit.IsInSystemBuilder) continue;
                modeCell.Items.Add(new CyComboItem_v1<CyTermMode_v1>(mode, mode.ToString()));
            }
            var termMode = GetTerminalMode(source.TermName);
            // The selection is a new item built from the committed parameter value rather than one
            // taken from Items.
            modeCell.SelectedItem = new CyComboItem_v1<CyTermMode_v1>(termMode, termMode.ToString());

            if (modeCell.Items.Count < 2)
            {
                modeCell.Readonly = true;
            }

            modeCell.DropDownStyle = ComboBoxStyle.DropDownList;

            // description cell
            var descCell = new CyTableViewTextCell(false)
            {
                Value = source.Description,
                Readonly = true
            };

            // put them together in a row.
            var row = new CyTableViewRow();
            row.Tag = source;
            row.Cells.Add(nameCell);
            row.Cells.Add(modeCell);
            row.Cells.Add(descCell);

            // With zero or one choice there is nothing to pick, so the drop-down is also hidden;
            // two or more choices leave the cell editable.
            if (modeCell.Items.Count <= 1)
            {
                modeCell.Readonly = true;
                modeCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.Nothing;
            }

            return row;
        }

        /// <summary>
        /// Rebuilds every group so each drop-down again reflects the committed parameter values.
        /// </summary>
        void UpdateAllRows()
        {
            PopulateRow(m_clockRow, m_clockTerms);
            PopulateRow(m_interruptRow, m_interruptTerms);
            PopulateRow(m_terminalRow, m_otherTerminals);
        }

        /// <summary>
        /// Replaces the heading's child rows with one per terminal and registers each in
        /// m_nameToRow; a repeated name keeps the last one, and entries are never removed, so a
        /// terminal dropped from a group keeps its mapping. For example, two clocks make the Clocks
        /// heading visible and hide the no-terms row.
        /// </summary>
        void PopulateRow(CyTableViewRow row, IEnumerable<CyTermControlRow_v1> terminals)
        {
            m_tableView.SuspendBoundsUpdates();

            row.Rows.Clear();
            foreach (var term in terminals)
            {
                m_nameToRow[term.TermName] = term;
                row.Rows.Add(CreateTerminalRow(term));
            }
            row.Visible = (row.Rows.Count > 0);

            bool visible = m_clockRow.Visible || m_interruptRow.Visible || m_terminalRow.Visible;
            m_noTermsRow.Visible = !visible;
            m_tableView.ResumeBoundsUpdates();
        }

        void ComboBoxValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (e.Cell is CyTableViewComboBoxCell<CyComboItem_v1<CyTermMode_v1>>)
            {
                var modeCell = e.Cell as CyTableViewComboBoxCell<CyComboItem_v1<CyTermMode_v1>>;
                var term = (CyTermControlRow_v1)modeCell.OwningRow.Tag;
                var mode = ((CyComboItem_v1<CyTermMode_v1>)modeCell.Value).Item;

                // Rows are not rebuilt here, since the edited cell already shows the new choice.
                _SetTerminalMode(term.TermName, mode);
            }
        }

        #region ICyParamEditingControl Members

        public Control DisplayControl
        {
            get { return this; }
        }

        /// <summary>
        /// Walks every parameter name, reads its committed value and wraps each of its errors;
        /// returns an empty list when none has errors.
        /// </summary>
        public IEnumerable<CyCustErr> GetErrors()
        {
            // Check for any generic parameter errors.
            List<CyCustErr> errs = new List<CyCustErr>();
            foreach (var p in m_edit.GetParamNames())
            {
                var param = m_edit.GetCommittedParam(p);
                if (param.ErrorCount > 0)
                {
                    foreach (var err in param.Errors)
                    {
                        errs.Add(new CyCustErr(err));
                    }
                }
            }
            return errs;
        }

        #endregion

        // Find the param name for the given terminal's mode.
        string LookupParamName(string termName)
        {
            CyTermControlRow_v1 tcr;
            if (m_nameToRow.TryGetValue(termName, out tcr))
            {
                return tcr.ParamName;
            }
            return CyTermControlRow_v1.GetParamName(termName);
        }

        /// <summary>
        /// Reads the committed value, so expressions set but not yet committed are not reflected.
        /// </summary>
        public CyTermMode_v1 GetTerminalMode(string termName)
        {
            String paramName = LookupParamName(termName);
            var param = m_edit.GetCommittedParam(paramName);

            return param.GetValueAs<CyTermMode_v1>();
        }

        /// <summary>
        /// Unlike the drop-down path, this also rebuilds all rows so the table shows the mode set
        /// from outside.
        /// </summary>
        public void SetTerminalMode(string termName, CyTermMode_v1 mode)
        {
            _SetTerminalMode(termName, mode);
            UpdateAllRows();
        }

        private void _SetTerminalMode(string termName, CyTermMode_v1 mode)
        { 
            String paramName = LookupParamName(termName);
            // The mode is stored as its integer value in text, so a mode whose value is 2 is
            // written as "2".
            m_edit.SetParamExpr(paramName, ((int)mode).ToString());
            // Committing before raising the event lets handlers that call GetTerminalMode see the
            // new value.
            m_edit.CommitParamExprs();
            var args = new CyTerminalControlEventArgs_v1(termName, mode);

            if (TerminalModeChanged != null)
            {
                TerminalModeChanged(this, args);
            }
        }

        #region Private Component Declarations...

        ICyInstEdit_v1 m_edit;
        /// <summary>
        /// Maps terminal name to the source row last registered by PopulateRow, used by
        /// LookupParamName.
        /// </summary>
        private Dictionary<string, CyTermControlRow_v1> m_nameToRow;
        private IEnumerable<CyTermControlRow_v1> m_clockTerms;
        private IEnumerable<CyTermControlRow_v1> m_interruptTerms;
        private IEnumerable<CyTermControlRow_v1> m_otherTerminals;
        CyTableView<CyTableViewRowSelector> m_tableView;
        /// <summary>
        /// Heading rows for each group, plus the row shown when no group has terminals; terminal
        /// rows are added as their children.
        /// </summary>
        CyTableViewRow m_clockRow;
        CyTableViewRow m_interruptRow;
        CyTableViewRow m_terminalRow;
        CyTableViewRow m_noTermsRow;
        private System.Windows.Forms.Panel m_TVPanel;

        #endregion
    }
}
