/*
 * Edits one state of a UDB finite state machine: its name and encoding, whether it is the start
 * state (with a machine name and a reset condition), a table of named variable assignments, and
 * the priority order of its outbound transitions. Callers load the dialog through the Set* methods
 * and property setters, then call PushComplete, which snapshots the loaded names and only then
 * attaches the validators and change handlers; results are read back through the getters.
 * Validation goes through CyUdbVldDlg helpers that write to ErrorProvider and WarningProvider, and
 * CyUdbTblDlg wires the expression table's buttons. The start-state checkbox drives the machine
 * fields by data binding and swaps the encoding between a forced value and a saved one.
 * Transitions that cannot be shown stay as hidden rows, so their ids survive reordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Udb
{
    public class CyUdbFsmStateDialog : CyBigDialog, ICyUdbFsmState, ICyUdbValidatingDialog, ICyHdlNameExtraProvider, ICyUdbTableDialog, ICyHdlNameProvider
    {
        /// <summary>
        /// Variable assignment table with Name and Expr columns, also exposed as Table so the
        /// shared table and validation helpers can work on it.
        /// </summary>
        private readonly CyTableView<CyTableViewCellSelector> m_exprTable;
        /// <summary>
        /// One row per outbound transition, with the transition's unique id in the row Tag and the
        /// row order giving the priority order.
        /// </summary>
        private readonly CyTableView<CyTableViewRowSelector> m_transTable;
        /// <summary>
        /// Names present when PushComplete ran, compared ignoring case, so IsNameFiltered can keep
        /// the dialog's own loaded names from counting as clashes.
        /// </summary>
        private readonly ISet<string> m_originalNames;
        /// <summary>
        /// Id of the state being edited, used by SetOutboundTransitionOrder to test which
        /// transitions this state can start, so it must be set before that call.
        /// </summary>
        private string m_uniqueId;
        /// <summary>
        /// Shown in the title only; SetDerivedMachineName updates the title at once.
        /// </summary>
        private string m_derivedMachineName;
        /// <summary>
        /// Machine name given through SetUserMachineName, copied into the box each time the
        /// start-state box is checked.
        /// </summary>
        private string m_userGivenMachineName;
        /// <summary>
        /// Last non-null expression given through the ResetCondition setter, copied into the box
        /// each time the start-state box is checked.
        /// </summary>
        private string m_resetCondition;
        /// <summary>
        /// Encoding to put back when the start-state box is unchecked; captured in PushComplete and
        /// again each time the box is checked.
        /// </summary>
        private string m_nonStartStateEncoding;
        /// <summary>
        /// Member list and images handed to each syntax editor cell as its editing begins; both
        /// stay null until the Set methods are called.
        /// </summary>
        private IntelliPromptMemberListItem[] m_items;
        private ImageList m_imageList;
        #region CreateComponents
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.GroupBox m_grpDivider;
        private CyCancelButton m_btnCancel;
        private CyOkButton m_btnOk;
        private CheckBox m_chkIsStartState;
        private SplitContainer m_splitter;
        private Label m_lblVariableAssignments;
        private CyButton m_btnRowDown;
        private CyButton m_btnRowRowUp;
        private CyButton m_btnRowAdd;
        private CyButton m_btnRowDel;
        private Panel m_tablePanel;
        private CyButton m_btnTransDown;
        private CyButton m_btnTransUp;
        private Panel m_transitionPanel;
        private Label m_lblTransOrder;
        private GroupBox m_grpMachine;
        private GroupBox m_grpState;
        private CyIntelliPromptEditor m_txtEncoding;
        private Label m_lblEncoding;
        private CyIntelliPromptEditor m_txtStateName;
        private Label m_lblStateName;
        private Label m_lblTableDescr;
        private CyIntelliPromptEditor m_txtResetCondition;
        private CyIntelliPromptEditor m_txtMachineName;
        private Label m_lblResetCondition;
        private Label m_lblMachineName;
        private CheckBox m_chkShowAssignments;
        #endregion

        /// <summary>
        /// Controls must exist before anything else, because CreateTransTable configures the
        /// designer-made transition buttons.
        /// </summary>
        public CyUdbFsmStateDialog(CyUdbModel model) : base("GDE/UDB_State_Machine.htm")
        {
            InitializeComponent();

            UdbModel = model;

            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);
            // ToolTip must be created before CreateTransTable, which sets the Up/Down button tips
            // on it.
            ToolTip = new ToolTip();
            // Names compare without case, so "Idle" and "IDLE" count as the same name.
            m_originalNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            m_exprTable = CreateExprTable();
            // The table takes its panel's tab index so it keeps the panel's place in the tab
            // order.
            m_exprTable.TabIndex = m_tablePanel.TabIndex;
            m_tablePanel.Controls.Add(m_exprTable);

            m_transTable = CreateTransTable();
            m_transTable.TabIndex = m_transitionPanel.TabIndex;
            // The transition table is left out of the tab order.
            m_transTable.TabStop = false;
            m_transitionPanel.Controls.Add(m_transTable);

            // Setup Transition Table Buttons
            UpdateTransButtonStates();

            // Set enabled based off whether or not this is the start state.
            m_txtMachineName.DataBindings.Add("Enabled", m_chkIsStartState, "Checked");
            // Labels follow the same binding, so the whole machine section greys out together when
            // the box is cleared.
            m_lblMachineName.DataBindings.Add("Enabled", m_chkIsStartState, "Checked");
            m_txtResetCondition.DataBindings.Add("Enabled", m_chkIsStartState, "Checked");
            m_lblResetCondition.DataBindings.Add("Enabled", m_chkIsStartState, "Checked");

            // Both helpers need the tables and the bindings above, so they must run last.
            CyUdbTblDlg.SetupTableAndButtons(this);
            CyUdbVldDlg.SetupValidatingDialog(this);
        }

        /// <summary>
        /// Detaches the handler hooked in CreateExprTable.
        /// </summary>
        private void PerformDispose()
        {
            m_exprTable.CellBeginEdit -= m_exprTable_CellBeginEdit;
        }

        #region Expr Table Functions

        /// <summary>Create the table used to list expressions</summary>
        private CyTableView<CyTableViewCellSelector> CreateExprTable()
        {
            // Cells enter edit mode on Enter, and the row headers give each row a handle for
            // selection.
            var table = new CyTableView<CyTableViewCellSelector>
                { 
                    Dock = DockStyle.Fill,
                    CellEditMode = CyTableViewEditModes.OnEnter,
                    ColumnHeadersVisible = true,
                    CurrentCellRequired = false,
                    RowHeadersVisible = true,
                    RowHeadersWidth = 25,
                    RowSizeMode = CyTableViewSizeMode.Fill,
                    DefaultColumnHeadersStyle =
                        {
                            Alignment = StringAlignment.Near,
                            BorderStyle = ButtonBorderStyle.None
                        },
                    HideSelection = true
                };

            // Hook intelliprompt events
            table.CellBeginEdit += m_exprTable_CellBeginEdit;

            // Create and add the name column
            var name = new CyTableViewColumn
            {
                Name = "Name",
                SizeMode = CyTableViewSizeMode.Fill,
                MinWidth = 50,
                Width = 100,
                HeaderCell = new CyTableViewColumnHeaderCell { Text = "Name" },
                SortAutomatically = false,
                Resizable = true
            };
            table.Columns.Add(name);

            // Create and add the Expr column
            var expr = new CyTableViewColumn
            {
                Name = "Expr",
                SizeMode = CyTableViewSizeMode.AutoSize,
                MinWidth = 50,
                HeaderCell = new CyTableViewColumnHeaderCell { Text = "Expression" },
                SortAutomatically = false,
                Resizable = true,
            };
            table.Columns.Add(expr);

            // Tune table.
            table.AllowUserToDeleteRows = true;

            // Create placeholder
            table.UserAddRowPlaceHolderCreator = delegate
            {
                // The placeholder that users type into to add a row is the same blank
                // name/expression row that CreateRow returns.
                return CyUdbTblDlg.CreateExprRow(String.Empty, String.Empty);
            };

            return table;
        }

        #endregion

        #region Transition Table Functions

        /// <summary>Create the table used to display outbound transitions</summary>
        private CyTableView<CyTableViewRowSelector> CreateTransTable()
        {
            // The edit mode set here is replaced by OnEnter further down.
            var table = new CyTableView<CyTableViewRowSelector>
            {
                Dock = DockStyle.Fill,
                CellEditMode = CyTableViewEditModes.Programmatically,
                ColumnHeadersVisible = true,
                CurrentCellRequired = false,
                RowSizeMode = CyTableViewSizeMode.Fill,
                DefaultColumnHeadersStyle =
                {
                    Alignment = StringAlignment.Near,
                    BorderStyle = ButtonBorderStyle.None
                },
                HideSelection = true
            };

            // Create columns
            var expr = new CyTableViewColumn
            {
                Name = "Expr",
                SizeMode = CyTableViewSizeMode.AutoSize,
                MinWidth = 50,
                HeaderCell = new CyTableViewColumnHeaderCell { Text = "Transition Expr." },
                SortAutomatically = false,
                Resizable = true,
            };

            var name = new CyTableViewColumn
                {
                    Name = "Name",
                    SizeMode = CyTableViewSizeMode.Fill,
                    MinWidth = 50,
                    Width = 100,
                    HeaderCell = new CyTableViewColumnHeaderCell { Text = "State" },
                    SortAutomatically = false,
                    Resizable = true,
                };

            // Transition rows can only be reordered, never deleted from this dialog.
            table.AllowUserToDeleteRows = false;
            table.CellEditMode = CyTableViewEditModes.OnEnter;
            // Column order is Expr then Name, matching the cell order that CreateTransRow builds.
            table.Columns.Add(expr);
            table.Columns.Add(name);

            // Set up up/down buttons
            m_btnTransUp.Image = ValleRixResource.MoveUpImage;
            m_btnTransUp.FlatStyle = FlatStyle.Standard;
            ToolTip.SetToolTip(m_btnTransUp, "Move row up");
            // Moves are done by RowUpClicked and RowDownClicked, which work on m_transTable after
            // it has been assigned in the constructor.
            m_btnTransUp.Click += delegate { RowUpClicked(); };

            m_btnTransDown.Image = ValleRixResource.MoveDownImage;
            m_btnTransDown.FlatStyle = FlatStyle.Standard;
            ToolTip.SetToolTip(m_btnTransDown, "Move row down");
            m_btnTransDown.Click += delegate { RowDownClicked(); };

            table.RowHeadersVisible = false;
            table.Dock = DockStyle.Fill;
            table.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            // Each selection change refreshes which move buttons are enabled.
            table.Selection.SelectionChanged += delegate { TableSelectionChanged(); };

            return table;
        }

        /// <summary>Toggle the Up/Down button states based on the curently selected row</summary>
        private void UpdateTransButtonStates()
        {
            // Up is disabled on the first row and on the placeholder row. Down is disabled on the
            // last row, which may be hidden, so Down can stay enabled while only hidden rows lie
            // below.
            m_btnTransUp.Enabled = m_transTable.Selection != null &&
                                   m_transTable.Selection.SelectedItem != null &&
                                   m_transTable.Selection.SelectedItem.Index > 0 &&
                                   !m_transTable.Selection.SelectedItem.IsPlaceholder;
            // On an empty table this is -1, so no index is below it and Down stays disabled; with
            // no selection both buttons are disabled.
            int lastRowIndex = m_transTable.Rows.Count - 1;
            m_btnTransDown.Enabled = m_transTable.Selection != null &&
                                     m_transTable.Selection.SelectedItem != null &&
                                     m_transTable.Selection.SelectedItem.Index < lastRowIndex;
        }

        /// <summary>
        /// Relies on a selected row, which the Up button's enabled state requires.
        /// </summary>
        private void RowUpClicked()
        {
            // Ends any edit first, so the cell value is committed before the row is removed and
            // reinserted.
            m_transTable.EndEdit();
            var selected = m_transTable.Selection.SelectedItem;

            int curIndex = selected.Index;
            // Decremented once for each row passed, so it ends as the index just above the nearest
            // visible row above.
            int newIndex = curIndex;       // store the new index

            CyTableViewRow rowAbove = m_transTable.Rows.GetPreviousItem(selected);

            bool isVisible = false;

            // Walks upward past hidden rows until a second visible row is met, so the row lands
            // just above the nearest visible row above it. Example: rows A(visible), B(hidden),
            // C(selected) give newIndex 0, so C is placed before A and B.
            while (rowAbove != null)
            {
                if (rowAbove.Visible)
                {
                    if (isVisible)
                    {
                        break;
                    }
                    isVisible = true;
                }
                newIndex--;
                rowAbove = m_transTable.Rows.GetPreviousItem(rowAbove);
            }
            // Move the row
            m_transTable.Rows.Remove(selected);
            // All rows passed lie above the selection, so removing it does not shift newIndex; if
            // the selection is the first row, newIndex equals curIndex and the row goes back in
            // place.
            m_transTable.Rows.Insert(newIndex, selected);

            // Ensure that the row remains selected after the reordering
            m_transTable.Selection.SelectedItem = selected;

            m_transTable.EndEdit();

            // Toggle the buttons as appropriate
            UpdateTransButtonStates();
        }

        /// <summary>
        /// Relies on a selected row that is not the last one, which the Down button's enabled state
        /// requires.
        /// </summary>
        private void RowDownClicked()
        {
            m_transTable.EndEdit();
            var selected = m_transTable.Selection.SelectedItem;

            int curIndex = selected.Index;
            // Incremented once for each row passed, hidden rows included.
            int newIndex = curIndex;       // store the new index
            CyTableViewRow rowBelow = m_transTable.Rows.GetNextItem(selected);

            bool isVisible = false;

            // Mirror of the upward walk: skips hidden rows and stops before the second visible row
            // below, so the row ends up just below the next visible row. Hidden rows between stay
            // in their relative order.
            while (rowBelow != null)
            {
                if (rowBelow.Visible)
                {
                    if (isVisible)
                    {
                        break;
                    }
                    isVisible = true;
                }
                newIndex++;
                rowBelow = m_transTable.Rows.GetNextItem(rowBelow);
            }

            // Move the row
            m_transTable.Rows.Remove(selected);
            // The passed rows sit at curIndex to newIndex-1 once the selection is removed, so
            // inserting at newIndex puts it just after them. Example: C(0, selected), D(1), H(2,
            // hidden), E(3) give newIndex 2; removing C leaves D, H, E, and inserting at 2 gives
            // D, H, C, E.
            m_transTable.Rows.Insert(newIndex, selected);

            // Ensure that the row remains selected after the reordering
            m_transTable.Selection.SelectedItem = selected;

            m_transTable.EndEdit();

            // Toggle the buttons as appropriate
            UpdateTransButtonStates();
        }

        #endregion

        private void TableSelectionChanged()
        {
            UpdateTransButtonStates();
        }

        /// <summary>
        /// Each editing cell gets the current member list and images when editing starts, so later
        /// SetMemberList* calls reach cells that are edited afterwards.
        /// </summary>
        private void m_exprTable_CellBeginEdit(object sender, CyTableViewCancelableCellEventArgs e)
        {
            // Cells of other types get no member list.
            var cell = e.Cell as CyTableViewSyntaxEditorCell;
            if (cell != null)
            {
                // Done on each edit start, so lists set after the table was built still reach
                // cells edited later.
                cell.MemberListItems = m_items;
                cell.MemberImageList = m_imageList;
            }
        }

        public void SetMemberListItems(IntelliPromptMemberListItem[] items)
        {
            // Takes effect on the next cell edit; a cell already being edited keeps what it was
            // given.
            m_items = items;
        }

        public void SetMemberListImages(ImageList imageList)
        {
            m_imageList = imageList;
        }

        /// <summary>
        /// Names currently in use in the dialog: state, machine, then every expression row. The
        /// Name cell of every row must hold a non-null value, or ToString throws.
        /// </summary>
        private IEnumerable<string> CurrentNames
        {
            get
            {
                yield return m_txtStateName.Text;
                yield return m_txtMachineName.Text;
                foreach (CyTableViewRow row in Table.Rows)
                {
                    // Blank rows are included, so an empty name is yielded for them.
                    yield return row.Cells["Name"].Value.ToString();
                }
            }
        }

        #region Properties

        public GarreTecName StateName
        {
            get
            {
                // A new name object is built from the current box text on every read.
                return new GarreTecName(m_txtStateName.Text);
            }
        }

        public void SetStateName(string name)
        {
            // Setting the text raises TextChanged, but the title follows it only after
            // PushComplete has attached that handler.
            m_txtStateName.Text = name;
        }

        public string UniqueId
        {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }

        public bool IsStartState
        {
            get { return m_chkIsStartState.Checked; }
            // Before PushComplete the checkbox handler is not attached, so this does not fill the
            // machine fields or swap the encoding; set it before ResetCondition and
            // SetUserMachineName, or those values are stored but not shown.
            set { m_chkIsStartState.Checked = value; }
        }

        public CyUdbExpr ResetCondition
        {
            // An empty box gives null, not an empty expression.
            get
            {
                CyUdbExpr resetCondtion = null;
                // Reads the box, not m_resetCondition, so when the state is not the start state
                // the box is empty and null is returned even if a condition was stored.
                if (!String.IsNullOrEmpty(m_txtResetCondition.Text))
                {
                    resetCondtion = new CyUdbExpr(null, m_txtResetCondition.Text, CyUdbNameSrc.FsmStateReset);
                }
                return resetCondtion;
            }
            // A null value is ignored and keeps the previous stored condition. The text box is
            // filled only while this is the start state. Otherwise the value waits in
            // m_resetCondition for the checkbox handler.
            set
            {
                if (value != null)
                {
                    m_resetCondition = value.Expression;
                    if (IsStartState)
                    {
                        m_txtResetCondition.Text = value.Expression;
                    }
                }
            }
        }

        public GarreTecName UserMachineName
        {
            // Read from the box, which is empty while the state is not the start state.
            get { return new GarreTecName(m_txtMachineName.Text); }
        }

        public GarreTecName DerivedMachineName
        {
            get { return new GarreTecName(m_derivedMachineName); }
        }

        /// <summary>
        /// Same deferral as ResetCondition: the name is stored, and it is shown only while the
        /// start-state box is checked.
        /// </summary>
        public void SetUserMachineName(string name)
        {
            m_userGivenMachineName = name;
            // Checks the box state at call time, so the order of loading calls matters here as in
            // ResetCondition.
            if (IsStartState)
            {
                m_txtMachineName.Text = name;
            }
        }

        public void SetDerivedMachineName(string name)
        {
            m_derivedMachineName = name;
            // The title changes at once, unlike the text box fields, whose title handlers are
            // attached only in PushComplete.
            UpdateTitleText();
        }

        public IEnumerable<CyUdbNamedExpr> Expressions
        {
            get
            {
                // Rows whose name and expression are both empty are skipped, so blank rows are not
                // returned.
                foreach (CyTableViewRow row in m_exprTable.GetAllRows())
                {
                    var expr = new CyUdbNamedExpr(null, row.Cells["Name"].Value.ToString(), row.Cells["Expr"].Value.ToString(), CyUdbNameSrc.FsmAssign);
                    // Example: a row with name "" and expression "a & b" is returned; a row with
                    // both cells empty is not.
                    if (!String.IsNullOrEmpty(expr.Name.CanonicalName) || !String.IsNullOrEmpty(expr.Expression))
                    {
                        yield return expr;
                    }
                }
            }
        }

        /// <summary>
        /// Counts all rows, including blank ones that Expressions leaves out.
        /// </summary>
        public int ExpressionCount
        {
            get { return m_exprTable.Rows.Count; }
        }

        public void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs)
        {
            m_exprTable.SuspendBoundsUpdates();
            try
            {
                // Replaces the existing rows. Bounds updates stay suspended until the finally
                // block, even if a row throws.
                m_exprTable.Rows.Clear();
                foreach (CyUdbNamedExpr ex in exprs)
                {
                    // Names are written back in canonical form.
                    CyTableViewRow row = CyUdbTblDlg.CreateExprRow(ex.Name.CanonicalName, ex.Expression);
                    m_exprTable.Rows.Add(row);
                }
            }
            finally
            {
                // Resuming in finally keeps the table from staying in the suspended state if an
                // enumeration or row creation throws.
                m_exprTable.ResumeBoundsUpdates();
            }
        }

        public string EncodingExpr
        {
            get
            {
                return m_txtEncoding.Text;
            }
            set
            {
                m_txtEncoding.Text = value;
                // The tooltip shows the encoding in hex. This runs on every set, including the
                // forced start-state value.
                ICyWidthRestrictedVerilogInt val = CyUdbVldDlg.GetVerilogInt(value, UdbModel);
                ToolTip.SetToolTip(m_txtEncoding, val.ToString(CyVerilogInt.CyFormat.Hex));
            }
        }

        /// <summary>Get list of unique ids for the outbound transitions in order</summary>
        public IEnumerable<string> OutboundTransitionIdsInOrder
        {
            get
            {
                foreach (CyTableViewRow row in m_transTable.Rows)
                {
                    // Hidden placeholder rows are included, so every id passed to
                    // SetOutboundTransitionOrder comes back, in the order the user left them.
                    var uniqueId = row.Tag as string;
                    yield return uniqueId;
                }
            }
        }

        public void SetOutboundTransitionOrder(IEnumerable<string> outboundTransitionsInOrder)
        {
            // Bounds updates are suspended on Table, which is the expression table, while rows go
            // into m_transTable.
            Table.SuspendBoundsUpdates();
            try
            {
                // Rows are appended; rows already in the table are not cleared first.
                foreach (string uniqueId in outboundTransitionsInOrder)
                {
                    // Needs UdbModel and m_uniqueId to be set, since both decide whether a row is
                    // shown.
                    CyUdbFsmTransition trans = UdbModel.GetTransitionByUniqueId(uniqueId);
                    // Unknown ids, and transitions that this state cannot start, are kept as
                    // hidden placeholder rows and are not dropped.
                    if (trans == null || !trans.IsValidStartState(m_uniqueId))
                    {
                        m_transTable.Rows.Add(CreateTransRow(null, null, uniqueId));
                    }
                    else
                    {
                        // A transition with no end state shows "N/A" rather than null, so its row
                        // stays visible.
                        string name = trans.FirstEndState != null ? trans.FirstEndState.StateName.CanonicalName : "N/A";
                        string expr = trans.Transition.Expression;
                        m_transTable.Rows.Add(CreateTransRow(name, expr, uniqueId));
                    }
                }
            }
            finally
            {
                Table.ResumeBoundsUpdates();
            }
        }

        private CyTableViewRow CreateTransRow(string tgtStateName, string expr, string uniqueId)
        {
            var cell = new CyTableViewTextCell();
            // The first cell is the Expr column and the second the target state column.
            cell.Value = expr;

            var cell1 = new CyTableViewTextCell();
            cell1.Value = tgtStateName;

            var row = new CyTableViewRow();
            row.Cells.Add(cell);
            row.Cells.Add(cell1);
            row.Tag = uniqueId;

            // A null target name marks a transition that could not be resolved for this state. The
            // row stays hidden but keeps its id in Tag, so OutboundTransitionIdsInOrder still
            // returns every id in its original relative order.
            if (tgtStateName == null)
            {
                row.Visible = false;
            }

            return row;
        }

        /// <summary>
        /// Must run only after all Set* calls have loaded the dialog. It snapshots the loaded names
        /// so they do not clash with themselves, records the encoding to restore, and only then
        /// wires the validators, so loading does not trigger validation. Running it twice would
        /// attach every handler twice.
        /// </summary>
        public void PushComplete()
        {
            // Runs the shared helper's step before the dialog's own snapshot and wiring.
            CyUdbVldDlg.PushComplete(this);

            // Names are compared ignoring case, matching the OrdinalIgnoreCase set built in the
            // constructor.
            m_originalNames.Clear();
            // The set is rebuilt on each call, so it always reflects the latest load.
            m_originalNames.Add(m_txtStateName.Text);
            m_originalNames.Add(m_txtMachineName.Text);
            foreach (CyUdbNamedExpr ex in Expressions)
            {
                m_originalNames.Add(ex.Name.CanonicalName);
            }

            UpdateTitleText();

            // Saves the loaded encoding before the checkbox handler exists, so unchecking the box
            // can restore it.
            m_nonStartStateEncoding = EncodingExpr;
            AddValidators();

            // Runs every Validating handler just attached, so errors in the loaded values show at
            // once.
            ValidateChildren();
        }

        private void AddValidators()
        {
            // Attached only now, so loading the start-state flag did not run the encoding swap.
            m_chkIsStartState.CheckedChanged += m_chkIsStartState_CheckedChanged;
            m_txtStateName.Validating += ValidateName;
            // These handlers are attached here and never removed. Only CellBeginEdit is detached
            // on dispose.
            m_txtStateName.TextChanged += delegate { UpdateTitleText(); };
            m_txtMachineName.TextChanged += delegate { UpdateTitleText(); };
            m_txtEncoding.Validating += delegate { ValidateEncoding(); };

            m_exprTable.CellValidating += ValidateTableCells;
            // New rows are validated whether they are added by code or typed in by the user.
            m_exprTable.RowAdded += (sender, e) => CyUdbTblDlg.ValidateExprTableRow(e.Row, this, UdbModel);
            m_exprTable.UserAddedRow += (sender, e) => CyUdbTblDlg.ValidateExprTableRow(e.Row, this, UdbModel);

            // Brings the machine-field validators in line with the loaded start-state flag.
            UpdateStartStateValidators();
        }

        /// <summary>
        /// The machine-name field reuses ValidateName, so both name boxes also get the
        /// state/machine name clash check.
        /// </summary>
        private void UpdateStartStateValidators()
        {
            // Uses the checkbox state as the switch, so the validators follow the field's enabled
            // state.
            CyUdbVldDlg.ToggleFieldAndValidator(m_chkIsStartState.Checked, ValidateName, m_txtMachineName, ErrorProvider);
            CyUdbVldDlg.ToggleFieldAndValidator(m_chkIsStartState.Checked, ValidateResetCondition, m_txtResetCondition, ErrorProvider);
            ValidateStateAndMachineNameDiffer();
        }

        void m_chkIsStartState_CheckedChanged(object sender, EventArgs e)
        {
            if (m_chkIsStartState.Checked)
            {
                // Shows the values given by the loading calls, not edits made earlier in this
                // dialog.
                m_txtMachineName.Text = m_userGivenMachineName;
                m_txtResetCondition.Text = m_resetCondition;

                // Trick it into letting us change the encoding
                m_nonStartStateEncoding = EncodingExpr;
                // A one-bit Verilog zero, so a newly marked start state has the zero encoding that
                // the reset warning checks for.
                EncodingExpr = "1'b0";
                // The arguments are not used, so nulls are passed.
                ValidateResetCondition(null, null);
            }
            else
            {
                // Clearing both fields on uncheck discards what was typed. Checking again reloads
                // m_userGivenMachineName and m_resetCondition, the values given through the
                // setters, not any edits made in the dialog.
                m_txtMachineName.Text = m_txtResetCondition.Text = String.Empty;
                // Restores the encoding saved when the box was checked, or the one from
                // PushComplete.
                EncodingExpr = m_nonStartStateEncoding;
                // IsStartState is now false, so this also clears any start-state encoding warning.
                ValidateEncoding();
            }
            UpdateStartStateValidators();
        }

        private void ValidateResetCondition(object sender, CancelEventArgs args)
        {
            CyUdbVldDlg.ValidateVlogExpr(this, m_txtResetCondition, UdbModel);
        }

        /// <summary>
        /// The generic name check runs only when the clash check passes, so the clash error is not
        /// overwritten. sender must be a CySingleLineSyntaxEditor or the cast throws.
        /// </summary>
        private void ValidateName(object sender, CancelEventArgs args)
        {
            CyErr err = ValidateStateAndMachineNameDiffer();
            if (err.IsOk)
            {
                // The same handler serves both name boxes, so the cast takes whichever box raised
                // the event.
                CyUdbVldDlg.ValidateName(this, (CySingleLineSyntaxEditor)sender);
            }
        }

        private CyErr ValidateStateAndMachineNameDiffer()
        {
            CyErr err = CyErr.Ok;
            // The check applies only while the machine-name box is enabled, which through data
            // binding follows the start-state checkbox. The comparison ignores case.
            if (m_txtMachineName.Enabled &&
                m_txtMachineName.Text.Equals(m_txtStateName.Text, StringComparison.InvariantCultureIgnoreCase))
            {
                err = new CyErr("State machine name cannot match state name");
            }
            // The same result is written to both boxes, so fixing either one clears the error on
            // both.
            CyUdbVldDlg.UpdateErrorProvider(this, m_txtStateName, err);
            CyUdbVldDlg.UpdateErrorProvider(this, m_txtMachineName, err);
            return err;
        }

        private void ValidateEncoding()
        {
            // Reports syntax errors through ErrorProvider and refreshes the hex tooltip on the
            // box.
            CyUdbVldDlg.ValidateVlogInt(this, m_txtEncoding, ToolTip, CyVerilogInt.CyFormat.Hex, UdbModel);

            // The start-state encoding warning is checked only once the encoding has no syntax
            // error. It goes to WarningProvider, so it does not block OK.
            if (string.IsNullOrEmpty(ErrorProvider.GetError(m_txtEncoding)))
            {
                // Skipped while the encoding has a syntax error, so it runs only on a value that
                // parsed.
                ValidateStartStateResetEncoding();
            }
        }

        private void ValidateStartStateResetEncoding()
        {
            ICyWidthRestrictedVerilogInt encoding = CyUdbVldDlg.GetVerilogInt(EncodingExpr, UdbModel);
            // Example: "2'b01" gives 1, which raises the warning on a start state; "1'b0" gives 0
            // and clears it.
            uint val = encoding.Value;
            // Any start-state encoding that is not zero raises the warning, because after sleep or
            // hibernate the macrocells reset to zero.
            if (IsStartState && val != 0)
            {
                WarningProvider.SetIconAlignment(m_txtEncoding, ErrorIconAlignment.MiddleLeft);
                WarningProvider.SetError(m_txtEncoding,
                    String.Format("Encoding of start state is not {0}.\nNote: When a device returns from sleep\\hibernate it resets its macrocells to {0}", 0u));
            }
            else
            {
                // An empty string clears any warning shown before.
                WarningProvider.SetError(m_txtEncoding, String.Empty);
            }
        }

        public bool ShowAssignments
        {
            get
            {
                return m_chkShowAssignments.Checked;
            }
            set
            {
                m_chkShowAssignments.Checked = value;
            }
        }

        /// <summary>Function used to filter ourselves out of IsInUse calls</summary>
        public bool IsNameFiltered(string canonicalName)
        {
            // Matching ignores case because of the set's comparer.
            return m_originalNames.Contains(canonicalName);
        }

        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            // Checks against the live values in the dialog, not the snapshot taken in
            // PushComplete.
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, CurrentNames, lookingForNewName);
        }

        #region ICySchematic Members

        public string FileName
        {
            get { return UdbModel.FileName; }
        }

        #endregion

        #endregion

        #region ICyHdlNameProvider Members

        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            // Passes false as the default for lookingForNewName.
            return IsInUseHdlName(canonicalBaseName, false);
        }

        #endregion

        #region ICyIsInUseExtraProvider Members

        public ICyComponentManager Project
        {
            get { return UdbModel.Project; }
        }

        #endregion

        #region ICyUdbValidatingDialog Members

        public ErrorProvider ErrorProvider
        {
            get;
            private set;
        }

        public ErrorProvider WarningProvider
        {
            get;
            private set;
        }

        public CyOkButton OkButton
        {
            get { return m_btnOk; }
        }

        public CyUdbModel UdbModel { get; set; }

        /// <summary>
        /// Kept for the shared validating helper, which reads and writes it through the interface.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        #endregion

        #region ICyUdbTableDialog Members

        public CyTableView<CyTableViewCellSelector> Table
        {
            get { return m_exprTable; }
        }

        public CyButton ButtonRowAdd
        {
            get { return m_btnRowAdd; }
        }

        public CyButton ButtonRowDel
        {
            get { return m_btnRowDel; }
        }

        public CyButton ButtonRowUp
        {
            get { return m_btnRowRowUp; }
        }

        public CyButton ButtonRowDown
        {
            get { return m_btnRowDown; }
        }

        public ToolTip ToolTip
        {
            get; 
            private set;
        }

        /// <summary>
        /// Zero is returned as the row limit for the expression table.
        /// </summary>
        public int MaxRows
        {
            get { return 0; }
        }

        public CyTableViewRow CreateRow(CyFilteredNameProvider provider)
        {
            return CyUdbTblDlg.CreateExprRow(String.Empty, String.Empty);
        }

        #endregion


        private void ValidateTableCells(object sender, CyTableViewCellValidatingEventArgs e)
        {
            // Uses the selected cell and the live editor text, not e.Cell, because the committed
            // value is not yet updated during validation.
            CyTableViewCell tableCell = m_exprTable.Selection.SelectedItem;
            string newData = m_exprTable.EditingControl.EditingControl.Text;

            // Cells outside the Name and Expr columns are not validated.
            if (CyUdbTblDlg.IsCellInColumn(tableCell, "Name"))
            {
                CyUdbVldDlg.ValidateNameSyntax(this, tableCell, newData);
            }
            else if (CyUdbTblDlg.IsCellInColumn(tableCell, "Expr"))
            {
                CyUdbVldDlg.ValidateVlogExpr(this, tableCell, newData, UdbModel);
            }
        }

        private void UpdateTitleText()
        {
            // Starts from the derived name given by SetDerivedMachineName, which may be null if it
            // was never set.
            string machineName = m_derivedMachineName;
            // A start state whose derived machine name is "<unknown>" shows the name typed in the
            // dialog instead.
            if (machineName == "<unknown>" && IsStartState)
            {
                machineName = m_txtMachineName.Text;
            }
            // Example: state "S0" in machine "Main" gives "Configure State 'S0' in Machine
            // 'Main'".
            Text = String.Format("Configure State '{0}' in Machine '{1}'", m_txtStateName.Text, machineName);
        }

        #region Misc Dialog Functions

        /// <summary>Clean up any resources being used. </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the edit handler before the designer components and the base form are
                // disposed.
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Lays out the state group on the left, the machine group on the right with the
        /// start-state checkbox on its top edge, and a splitter below holding the assignment table
        /// on the left and the transition list on the right; Cancel has CausesValidation off, so it
        /// can close the dialog without running the Validating handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document2 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document3 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document4 = new ActiproSoftware.SyntaxEditor.Document();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyUdbFsmStateDialog));
            this.m_grpDivider = new System.Windows.Forms.GroupBox();
            this.m_btnCancel = new NorleNo.Common.Base.Controls.CyCancelButton();
            this.m_btnOk = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_chkIsStartState = new System.Windows.Forms.CheckBox();
            this.m_splitter = new System.Windows.Forms.SplitContainer();
            this.m_lblVariableAssignments = new System.Windows.Forms.Label();
            this.m_btnRowDown = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnRowRowUp = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnRowAdd = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnRowDel = new NorleNo.Common.Base.Controls.CyButton();
            this.m_tablePanel = new System.Windows.Forms.Panel();
            this.m_btnTransDown = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnTransUp = new NorleNo.Common.Base.Controls.CyButton();
            this.m_transitionPanel = new System.Windows.Forms.Panel();
            this.m_lblTransOrder = new System.Windows.Forms.Label();
            this.m_grpMachine = new System.Windows.Forms.GroupBox();
            this.m_txtResetCondition = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_txtMachineName = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lblResetCondition = new System.Windows.Forms.Label();
            this.m_lblMachineName = new System.Windows.Forms.Label();
            this.m_grpState = new System.Windows.Forms.GroupBox();
            this.m_txtEncoding = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lblEncoding = new System.Windows.Forms.Label();
            this.m_txtStateName = new NorleNo.Common.Base.Controls.CyIntelliPromptEditor();
            this.m_lblStateName = new System.Windows.Forms.Label();
            this.m_lblTableDescr = new System.Windows.Forms.Label();
            this.m_chkShowAssignments = new System.Windows.Forms.CheckBox();
            this.m_splitter.Panel1.SuspendLayout();
            this.m_splitter.Panel2.SuspendLayout();
            this.m_splitter.SuspendLayout();
            this.m_grpMachine.SuspendLayout();
            this.m_grpState.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_grpDivider
            // 
            this.m_grpDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpDivider.Location = new System.Drawing.Point(12, 377);
            this.m_grpDivider.Name = "m_grpDivider";
            this.m_grpDivider.Size = new System.Drawing.Size(691, 2);
            this.m_grpDivider.TabIndex = 5;
            this.m_grpDivider.TabStop = false;
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.AutoSize = true;
            this.m_btnCancel.CausesValidation = false;
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(603, 385);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(100, 28);
            this.m_btnCancel.TabIndex = 0;
            this.m_btnCancel.Text = "Cancel";
            this.m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOk.AutoSize = true;
            this.m_btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(497, 385);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.Size = new System.Drawing.Size(100, 28);
            this.m_btnOk.TabIndex = 6;
            this.m_btnOk.Text = "OK";
            this.m_btnOk.UseVisualStyleBackColor = true;
            // 
            // m_chkIsStartState
            // 
            this.m_chkIsStartState.AutoSize = true;
            this.m_chkIsStartState.Location = new System.Drawing.Point(9, -1);
            this.m_chkIsStartState.Name = "m_chkIsStartState";
            this.m_chkIsStartState.Size = new System.Drawing.Size(107, 21);
            this.m_chkIsStartState.TabIndex = 0;
            this.m_chkIsStartState.Text = "Is start state";
            this.m_chkIsStartState.UseVisualStyleBackColor = true;
            // 
            // m_splitter
            // 
            this.m_splitter.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_splitter.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_splitter.Location = new System.Drawing.Point(12, 190);
            this.m_splitter.Name = "m_splitter";
            // 
            // m_splitter.Panel1
            // 
            this.m_splitter.Panel1.Controls.Add(this.m_chkShowAssignments);
            this.m_splitter.Panel1.Controls.Add(this.m_lblVariableAssignments);
            this.m_splitter.Panel1.Controls.Add(this.m_btnRowDown);
            this.m_splitter.Panel1.Controls.Add(this.m_btnRowRowUp);
            this.m_splitter.Panel1.Controls.Add(this.m_btnRowAdd);
            this.m_splitter.Panel1.Controls.Add(this.m_btnRowDel);
            this.m_splitter.Panel1.Controls.Add(this.m_tablePanel);
            // 
            // m_splitter.Panel2
            // 
            this.m_splitter.Panel2.Controls.Add(this.m_btnTransDown);
            this.m_splitter.Panel2.Controls.Add(this.m_btnTransUp);
            this.m_splitter.Panel2.Controls.Add(this.m_transitionPanel);
            this.m_splitter.Panel2.Controls.Add(this.m_lblTransOrder);
            this.m_splitter.Size = new System.Drawing.Size(691, 181);
            this.m_splitter.SplitterDistance = 342;
            this.m_splitter.TabIndex = 4;
            this.m_splitter.TabStop = false;
            // 
            // m_lblVariableAssignments
            // 
            this.m_lblVariableAssignments.AutoSize = true;
            this.m_lblVariableAssignments.Location = new System.Drawing.Point(3, 3);
            this.m_lblVariableAssignments.Name = "m_lblVariableAssignments";
            this.m_lblVariableAssignments.Size = new System.Drawing.Size(147, 17);
            this.m_lblVariableAssignments.TabIndex = 0;
            this.m_lblVariableAssignments.Text = "Variable assignments:";
            // 
            // m_btnRowDown
            // 
            this.m_btnRowDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnRowDown.AutoSize = true;
            this.m_btnRowDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnRowDown.Image = ValleRixResource.MoveDownImage;
            this.m_btnRowDown.Location = new System.Drawing.Point(111, 146);
            this.m_btnRowDown.Name = "m_btnRowDown";
            this.m_btnRowDown.Size = new System.Drawing.Size(28, 28);
            this.m_btnRowDown.TabIndex = 5;
            this.m_btnRowDown.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnRowDown.UseVisualStyleBackColor = true;
            // 
            // m_btnRowRowUp
            // 
            this.m_btnRowRowUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnRowRowUp.AutoSize = true;
            this.m_btnRowRowUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnRowRowUp.Image = ValleRixResource.MoveUpImage;
            this.m_btnRowRowUp.Location = new System.Drawing.Point(75, 146);
            this.m_btnRowRowUp.Name = "m_btnRowRowUp";
            this.m_btnRowRowUp.Size = new System.Drawing.Size(28, 28);
            this.m_btnRowRowUp.TabIndex = 4;
            this.m_btnRowRowUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnRowRowUp.UseVisualStyleBackColor = true;
            // 
            // m_btnRowAdd
            // 
            this.m_btnRowAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnRowAdd.AutoSize = true;
            this.m_btnRowAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnRowAdd.Location = new System.Drawing.Point(3, 146);
            this.m_btnRowAdd.Name = "m_btnRowAdd";
            this.m_btnRowAdd.Size = new System.Drawing.Size(28, 28);
            this.m_btnRowAdd.TabIndex = 2;
            this.m_btnRowAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnRowAdd.UseVisualStyleBackColor = true;
            // 
            // m_btnRowDel
            // 
            this.m_btnRowDel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnRowDel.AutoSize = true;
            this.m_btnRowDel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnRowDel.Image = ValleRixResource.DeleteImage;
            this.m_btnRowDel.Location = new System.Drawing.Point(39, 146);
            this.m_btnRowDel.Name = "m_btnRowDel";
            this.m_btnRowDel.Size = new System.Drawing.Size(28, 28);
            this.m_btnRowDel.TabIndex = 3;
            this.m_btnRowDel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnRowDel.UseVisualStyleBackColor = true;
            // 
            // m_tablePanel
            // 
            this.m_tablePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tablePanel.Location = new System.Drawing.Point(3, 23);
            this.m_tablePanel.Name = "m_tablePanel";
            this.m_tablePanel.Size = new System.Drawing.Size(332, 117);
            this.m_tablePanel.TabIndex = 1;
            // 
            // m_btnTransDown
            // 
            this.m_btnTransDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnTransDown.AutoSize = true;
            this.m_btnTransDown.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnTransDown.Image = ValleRixResource.MoveDownImage;
            this.m_btnTransDown.Location = new System.Drawing.Point(39, 146);
            this.m_btnTransDown.Name = "m_btnTransDown";
            this.m_btnTransDown.Size = new System.Drawing.Size(28, 28);
            this.m_btnTransDown.TabIndex = 3;
            this.m_btnTransDown.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnTransDown.UseVisualStyleBackColor = true;
            // 
            // m_btnTransUp
            // 
            this.m_btnTransUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnTransUp.AutoSize = true;
            this.m_btnTransUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnTransUp.Image = ValleRixResource.MoveUpImage;
            this.m_btnTransUp.Location = new System.Drawing.Point(3, 146);
            this.m_btnTransUp.Name = "m_btnTransUp";
            this.m_btnTransUp.Size = new System.Drawing.Size(28, 28);
            this.m_btnTransUp.TabIndex = 2;
            this.m_btnTransUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.m_btnTransUp.UseVisualStyleBackColor = true;
            // 
            // m_transitionPanel
            // 
            this.m_transitionPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_transitionPanel.Location = new System.Drawing.Point(6, 23);
            this.m_transitionPanel.Name = "m_transitionPanel";
            this.m_transitionPanel.Size = new System.Drawing.Size(332, 117);
            this.m_transitionPanel.TabIndex = 1;
            // 
            // m_lblTransOrder
            // 
            this.m_lblTransOrder.AutoSize = true;
            this.m_lblTransOrder.Location = new System.Drawing.Point(3, 3);
            this.m_lblTransOrder.Name = "m_lblTransOrder";
            this.m_lblTransOrder.Size = new System.Drawing.Size(222, 17);
            this.m_lblTransOrder.TabIndex = 0;
            this.m_lblTransOrder.Text = "Outbound transition priority order:";
            // 
            // m_grpMachine
            // 
            this.m_grpMachine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_grpMachine.Controls.Add(this.m_txtResetCondition);
            this.m_grpMachine.Controls.Add(this.m_txtMachineName);
            this.m_grpMachine.Controls.Add(this.m_lblResetCondition);
            this.m_grpMachine.Controls.Add(this.m_lblMachineName);
            this.m_grpMachine.Controls.Add(this.m_chkIsStartState);
            this.m_grpMachine.Location = new System.Drawing.Point(278, 12);
            this.m_grpMachine.Name = "m_grpMachine";
            this.m_grpMachine.Size = new System.Drawing.Size(425, 79);
            this.m_grpMachine.TabIndex = 2;
            this.m_grpMachine.TabStop = false;
            // 
            // m_txtResetCondition
            // 
            this.m_txtResetCondition.AcceptsTab = false;
            this.m_txtResetCondition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            document1.Multiline = false;
            this.m_txtResetCondition.Document = document1;
            this.m_txtResetCondition.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtResetCondition.HideSelection = true;
            this.m_txtResetCondition.IndicatorMarginVisible = false;
            this.m_txtResetCondition.LineNumberMarginFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtResetCondition.Location = new System.Drawing.Point(160, 51);
            this.m_txtResetCondition.MinimumDisplayLineHeight = 0;
            this.m_txtResetCondition.Name = "m_txtResetCondition";
            this.m_txtResetCondition.SelectionMarginWidth = 6;
            this.m_txtResetCondition.Size = new System.Drawing.Size(259, 21);
            this.m_txtResetCondition.TabIndex = 4;
            // 
            // m_txtMachineName
            // 
            this.m_txtMachineName.AcceptsTab = false;
            this.m_txtMachineName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            document2.Multiline = false;
            this.m_txtMachineName.Document = document2;
            this.m_txtMachineName.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtMachineName.HideSelection = true;
            this.m_txtMachineName.IndicatorMarginVisible = false;
            this.m_txtMachineName.LineNumberMarginFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtMachineName.Location = new System.Drawing.Point(160, 21);
            this.m_txtMachineName.MinimumDisplayLineHeight = 0;
            this.m_txtMachineName.Name = "m_txtMachineName";
            this.m_txtMachineName.SelectionMarginWidth = 6;
            this.m_txtMachineName.Size = new System.Drawing.Size(259, 21);
            this.m_txtMachineName.TabIndex = 2;
            // 
            // m_lblResetCondition
            // 
            this.m_lblResetCondition.Location = new System.Drawing.Point(27, 52);
            this.m_lblResetCondition.Name = "m_lblResetCondition";
            this.m_lblResetCondition.Size = new System.Drawing.Size(128, 20);
            this.m_lblResetCondition.TabIndex = 3;
            this.m_lblResetCondition.Text = "Reset condition:";
            // 
            // m_lblMachineName
            // 
            this.m_lblMachineName.Location = new System.Drawing.Point(28, 25);
            this.m_lblMachineName.Name = "m_lblMachineName";
            this.m_lblMachineName.Size = new System.Drawing.Size(128, 20);
            this.m_lblMachineName.TabIndex = 1;
            this.m_lblMachineName.Text = "Machine name:";
            // 
            // m_grpState
            // 
            this.m_grpState.Controls.Add(this.m_txtEncoding);
            this.m_grpState.Controls.Add(this.m_lblEncoding);
            this.m_grpState.Controls.Add(this.m_txtStateName);
            this.m_grpState.Controls.Add(this.m_lblStateName);
            this.m_grpState.Location = new System.Drawing.Point(12, 11);
            this.m_grpState.Name = "m_grpState";
            this.m_grpState.Size = new System.Drawing.Size(260, 80);
            this.m_grpState.TabIndex = 0;
            this.m_grpState.TabStop = false;
            this.m_grpState.Text = "State settings";
            // 
            // m_txtEncoding
            // 
            this.m_txtEncoding.AcceptsTab = false;
            this.m_txtEncoding.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            document3.Multiline = false;
            this.m_txtEncoding.Document = document3;
            this.m_txtEncoding.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtEncoding.HideSelection = true;
            this.m_txtEncoding.IndicatorMarginVisible = false;
            this.m_txtEncoding.LineNumberMarginFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtEncoding.Location = new System.Drawing.Point(99, 52);
            this.m_txtEncoding.MinimumDisplayLineHeight = 0;
            this.m_txtEncoding.Name = "m_txtEncoding";
            this.m_txtEncoding.SelectionMarginWidth = 6;
            this.m_txtEncoding.Size = new System.Drawing.Size(152, 21);
            this.m_txtEncoding.TabIndex = 3;
            // 
            // m_lblEncoding
            // 
            this.m_lblEncoding.AutoSize = true;
            this.m_lblEncoding.Location = new System.Drawing.Point(6, 53);
            this.m_lblEncoding.Name = "m_lblEncoding";
            this.m_lblEncoding.Size = new System.Drawing.Size(71, 17);
            this.m_lblEncoding.TabIndex = 2;
            this.m_lblEncoding.Text = "Encoding:";
            // 
            // m_txtStateName
            // 
            this.m_txtStateName.AcceptsTab = false;
            this.m_txtStateName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            document4.Multiline = false;
            this.m_txtStateName.Document = document4;
            this.m_txtStateName.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtStateName.HideSelection = true;
            this.m_txtStateName.IndicatorMarginVisible = false;
            this.m_txtStateName.LineNumberMarginFont = new System.Drawing.Font("Microsoft Sans Serif", 7.8F);
            this.m_txtStateName.Location = new System.Drawing.Point(99, 22);
            this.m_txtStateName.MinimumDisplayLineHeight = 0;
            this.m_txtStateName.Name = "m_txtStateName";
            this.m_txtStateName.SelectionMarginWidth = 6;
            this.m_txtStateName.Size = new System.Drawing.Size(152, 21);
            this.m_txtStateName.TabIndex = 1;
            // 
            // m_lblStateName
            // 
            this.m_lblStateName.AutoSize = true;
            this.m_lblStateName.Location = new System.Drawing.Point(6, 26);
            this.m_lblStateName.Name = "m_lblStateName";
            this.m_lblStateName.Size = new System.Drawing.Size(49, 17);
            this.m_lblStateName.TabIndex = 0;
            this.m_lblStateName.Text = "Name:";
            // 
            // m_lblTableDescr
            // 
            this.m_lblTableDescr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblTableDescr.Location = new System.Drawing.Point(12, 94);
            this.m_lblTableDescr.Name = "m_lblTableDescr";
            this.m_lblTableDescr.Size = new System.Drawing.Size(691, 93);
            this.m_lblTableDescr.TabIndex = 3;
            this.m_lblTableDescr.Text = resources.GetString("m_lblTableDescr.Text");
            // 
            // m_chkShowAssignments
            // 
            this.m_chkShowAssignments.AutoSize = true;
            this.m_chkShowAssignments.Location = new System.Drawing.Point(156, 2);
            this.m_chkShowAssignments.Name = "m_chkShowAssignments";
            this.m_chkShowAssignments.Size = new System.Drawing.Size(139, 21);
            this.m_chkShowAssignments.TabIndex = 6;
            this.m_chkShowAssignments.Text = "Display on sheet.";
            this.m_chkShowAssignments.UseVisualStyleBackColor = true;
            // 
            // CyUdbFsmStateDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(715, 425);
            this.Controls.Add(this.m_lblTableDescr);
            this.Controls.Add(this.m_grpState);
            this.Controls.Add(this.m_grpMachine);
            this.Controls.Add(this.m_splitter);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_grpDivider);
            this.MinimumSize = new System.Drawing.Size(640, 380);
            this.Name = "CyUdbFsmStateDialog";
            this.Text = "Configure State";
            this.m_splitter.Panel1.ResumeLayout(false);
            this.m_splitter.Panel1.PerformLayout();
            this.m_splitter.Panel2.ResumeLayout(false);
            this.m_splitter.Panel2.PerformLayout();
            this.m_splitter.ResumeLayout(false);
            this.m_grpMachine.ResumeLayout(false);
            this.m_grpMachine.PerformLayout();
            this.m_grpState.ResumeLayout(false);
            this.m_grpState.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion

        #region ICyUdbValidatingDialog Explicit Interface Implementation

        /// <summary>
        /// Gives the validating helper the form's own control collection through the interface.
        /// </summary>
        Control.ControlCollection ICyUdbValidatingDialog.Controls
        {
            get { return base.Controls; }
        }

        DialogResult ICyUdbValidatingDialog.DialogResult
        {
            get { return base.DialogResult; }
        }

        /// <summary>
        /// Forwards the interface event to the form's FormClosing, so the helper can hook closing
        /// without a reference to the form type.
        /// </summary>
        event FormClosingEventHandler ICyUdbValidatingDialog.FormClosing
        {
            add { FormClosing += value; }
            remove { FormClosing -= value; }
        }

        #endregion
    }
}
