/*
 * A table control that shows the variables of a CyUdbModel as rows of name, expression and type,
 * and keeps the model and the editor's undo stack in step with what the user types. Setting
 * UdbModel rebuilds every row from the model, and each row carries its CyUdbVariable in Tag. The
 * placeholder row from CreateRow becomes a real variable once any cell leaves its default, and
 * clearing an existing row's name removes its variable. The m_updatingInternally flag lets the
 * table write its own cells without those writes being treated as user edits. Editor must be set
 * before any edit, because every model change is recorded on its UndoStack.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;

using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// Rows with a null Tag are the placeholder or rows not yet tied to a variable; tagged rows
    /// always hold a CyUdbVariable that is also in m_model.
    /// </summary>
    public class CyUdbVariableTable : CyTableView<CyTableViewCellSelector>
    {
        #region Private Constants
        /// <summary>
        /// These names serve both as column names and as keys into a row's Cells, so they must stay
        /// equal to the Name given to each column in the constructor.
        /// </summary>
        protected const string COLNAME_NAME = "Name";
        protected const string COLNAME_VALUE = "Value";
        protected const string COLNAME_TYPE = "Type";
        #endregion

        #region Private Members

        private CyUdbModel m_model;
        private ValleRixDocument<CyUdbModel> m_editor;
        /// <summary>
        /// True while RecreateRows or the name write-back in OnCellValueChange set cell values, so
        /// OnCellValueChange and OnUserDeletedRow skip model and undo work for those writes.
        /// </summary>
        private bool m_updatingInternally;
        /// <summary>
        /// Set by OnCurrentCellChanging when the next current cell is in the same row, read by
        /// OnCellEndEdit, then reset to false after every end of edit.
        /// </summary>
        private bool m_switchingWithinRow;

        /// <summary>
        /// Index of the variable icon in Images; being readonly it can only be assigned in the
        /// constructor, and rows get it once they are tied to a variable.
        /// </summary>
        private readonly int ROW_IMAGE_INDEX;

        #endregion

        #region Private Methods

        public CyUdbVariableTable()
        {
            Dock = DockStyle.Fill;
            Indent = 0;
            DrawRootShadow = true;
            RootShadowColor = SystemColors.GradientInactiveCaption;
            DefaultCellStyle.BorderColor = SystemColors.GradientInactiveCaption;
            DefaultCellStyle.UnfocusedSelectionBackColor = SystemColors.GradientInactiveCaption;
            // Editing starts on Enter, F2, a double-click or a keystroke.
            CellEditMode = CyTableViewEditModes.OnEnter | CyTableViewEditModes.OnF2 | CyTableViewEditModes.OnDoubleClick | CyTableViewEditModes.OnKeyStroke;
            
            ColumnHeadersVisible = true;
            CurrentCellRequired = false;
            RowHeadersVisible = false;
            RowHeadersWidth = 25;
            RowSizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            ShowLines = false;
            ShowRootLine = false;
            
            BackColor = SystemColors.Window;
            DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            DefaultColumnHeadersStyle.BorderStyle = ButtonBorderStyle.None;
            HideSelection = true;

            OnlyShowContentAsSelected = true;

            SuspendBoundsUpdates();
            
            // The name column takes the remaining width but never less than 70; only its header
            // gets text, the value and type headers are left without text.
            CyTableViewColumn nameColumn = new CyTableViewColumn();
            nameColumn.Name = COLNAME_NAME;
            nameColumn.SizeMode = CyTableViewSizeMode.Fill;
            nameColumn.MinWidth = 70;
            nameColumn.HeaderCell = new CyTableViewColumnHeaderCell();
            nameColumn.HeaderCell.Text = "Variables";
            nameColumn.HeaderCell.AlwaysDisplayInactive = true;
            nameColumn.SortAutomatically = false;
            
            Columns.Add(nameColumn);

            CyTableViewColumn valueColumn = new CyTableViewColumn();
            valueColumn.Name = COLNAME_VALUE;
            valueColumn.SizeMode = CyTableViewSizeMode.AutoSize;
            valueColumn.HeaderCell = new CyTableViewColumnHeaderCell();
            valueColumn.HeaderCell.AlwaysDisplayInactive = true;
            valueColumn.SortAutomatically = false;

            Columns.Add(valueColumn);

            CyTableViewColumn typeColumn = new CyTableViewColumn();
            typeColumn.Name = COLNAME_TYPE;
            typeColumn.MinWidth = 100;
            typeColumn.Width = 100;
            typeColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            typeColumn.HeaderCell = new CyTableViewColumnHeaderCell();
            typeColumn.HeaderCell.AlwaysDisplayInactive = true;
            typeColumn.SortAutomatically = false;

            Columns.Add(typeColumn);

            ResumeBoundsUpdates();

            AllowUserToDeleteRows = true;

            // The table calls CreateRow whenever it needs a fresh placeholder row for adding a
            // variable.
            UserAddRowPlaceHolderCreator = CreateRow;

            Images = new CyTableViewBase.CyImageList();
            ROW_IMAGE_INDEX = Images.AddImage(ValleRixResource.VariablePurpleImage);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds an empty row: name and expression cells show cue text, and the type defaults to
        /// Reg. These defaults matter, because OnCellValueChange treats a row with empty name,
        /// empty expression and type Reg as untouched and creates no variable for it.
        /// </summary>
        private CyTableViewRow CreateRow()
        {
            CyTableViewTextCell nameCell = new CyTableViewTextCell(false, string.Empty);
            nameCell.CueText = COLNAME_NAME;
            CyTableViewSyntaxEditorCell expressionCell = new CyTableViewSyntaxEditorCell(false, string.Empty);
            expressionCell.CueText = "Expression";
            CyTableViewComboBoxCell<CyComboItem<CyUdbVariableType>> typeCell = CreateTypeCell(CyUdbVariableType.Reg);
        
            CyTableViewRow row = new CyTableViewRow(nameCell, expressionCell, typeCell);

            return row;
        }

        /// <summary>
        /// Offers exactly Reg then Wire, so item 0 is Reg and item 1 is Wire; the switch relies on
        /// that order. Any other type raises a debug failure and leaves the cell with no value,
        /// which the casts in OnCellValueChange do not expect.
        /// </summary>
        private CyTableViewComboBoxCell<CyComboItem<CyUdbVariableType>> CreateTypeCell(CyUdbVariableType selectedType)
        {
            CyTableViewComboBoxCell<CyComboItem<CyUdbVariableType>> typeCell = new CyTableViewComboBoxCell<CyComboItem<CyUdbVariableType>>(false);
            typeCell.DropDownStyle = ComboBoxStyle.DropDownList;
            typeCell.DisplayStyle = CyTableViewComboBoxDisplayStyle.DropDown;
            typeCell.Items.Add(new CyComboItem<CyUdbVariableType>(CyUdbVariableType.Reg, CyBasic.GetEnumDisplayName(CyUdbVariableType.Reg)));
            typeCell.Items.Add(new CyComboItem<CyUdbVariableType>(CyUdbVariableType.Wire, CyBasic.GetEnumDisplayName(CyUdbVariableType.Wire)));

            switch (selectedType)
            {
                case CyUdbVariableType.Reg:
                    typeCell.Value = typeCell.Items[0];
                    break;
                case CyUdbVariableType.Wire:
                    typeCell.Value = typeCell.Items[1];
                    break;
                default:
                    System.Diagnostics.Debug.Fail("Unexpected variable type");
                    break;
            }

            return typeCell;
        }

        /// <summary>
        /// For the name cell, checks a new name only when it differs from the variable's canonical
        /// name; for the value cell, clears or checks the expression. A failed name check reports
        /// the message and cancels, keeping the user in the cell.
        /// </summary>
        protected override void OnCellValidating(CyTableViewCellValidatingEventArgs e)
        {
            if (e.Info.Cell == e.Info.Cell.OwningRow.Cells[COLNAME_NAME])
            {
                string st = e.FormattedValue.ToString();
                CyUdbVariable variable = e.Info.Cell.OwningRow.Tag as CyUdbVariable;

                // A row without a variable counts as having an empty expression.
                bool exprWasEmpty = (variable == null) || string.IsNullOrEmpty(variable.Expression);

                if (variable == null || variable.Name.CanonicalName != st)
                {
                    bool oldInvalid = e.Info.Cell.OwningRow.IsPlaceholder;

                    // An empty name skips the check when the row is the placeholder or the
                    // variable had no expression, so an empty row can be cleared freely. Example:
                    // an existing row with expression "a" and its name erased still goes to
                    // ValidateNewName with "", which may refuse it.
                    if ((!string.IsNullOrEmpty(st)) || ((!oldInvalid) && (!exprWasEmpty)))
                    {
                        CyErr err = CyUdbVariable.ValidateNewName(st, variable, m_model);

                        if (err.IsNotOk)
                        {
                            sdb.TermNameValidationErr(CyApp.GetCurrentApp().MessageManager, st, err.Message);
                            e.Cancel = true;
                        }
                    }
                }
            }
            else if (e.Info.Cell == e.Info.Cell.OwningRow.Cells[COLNAME_VALUE])
            {
                string condition = e.FormattedValue.ToString();

                // An empty expression is allowed, so any earlier error marks on the cell are
                // cleared instead of validated.
                if (string.IsNullOrEmpty(condition))
                {
                    CyUdbVldDlg.ClearValidationErrors(null, e.Info.Cell);
                }
                else
                {
                    CyUdbVldDlg.ValidateVlogExpr(null, e.Info.Cell, condition, UdbModel);
                }
            }

            base.OnCellValidating(e);
        }

        /// <summary>
        /// Records whether the user is moving to another cell of the same row, before the base
        /// class changes CurrentCell.
        /// </summary>
        protected override void OnCurrentCellChanging(CyTableViewCancelableEventArgs e)
        {
            if (CurrentCell == null)
            {
                m_switchingWithinRow = false;
            }
            else
            {
                m_switchingWithinRow = (e.Info.Row == CurrentCell.OwningRow);
            }

            base.OnCurrentCellChanging(e);
        }

        /// <summary>
        /// The member list and its images are rebuilt on each edit, so the expression editor offers
        /// the names in the model as it is at that moment.
        /// </summary>
        protected override void OnCellBeginEdit(CyTableViewCancelableCellEventArgs e)
        {
            CyTableViewSyntaxEditorCell cyc = e.Cell as CyTableViewSyntaxEditorCell;
            if (cyc != null)
            {
                cyc.MemberListItems = CyUdbEditor.GetMemberListItems(UdbModel);
                ImageList images = CyUdbEditor.CreateMemberListImages();
                cyc.MemberImageList = images;
            }
            base.OnCellBeginEdit(e);
        }


        /// <summary>
        /// Turns each user edit into a model change with undo. An untagged row becomes a new
        /// variable; a tagged row with an empty name is removed; otherwise all three cells are
        /// copied to the variable, whichever cell changed.
        /// </summary>
        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            if (!m_updatingInternally)
            {
                if (e.Cell.OwningRow.Tag == null)
                {
                    //Need to create a new variable
                    string nameString = e.Cell.OwningRow.Cells[COLNAME_NAME].Value.ToString();
                    string value = e.Cell.OwningRow.Cells[COLNAME_VALUE].Value.ToString();
                    CyComboItem<CyUdbVariableType> cyci = (CyComboItem<CyUdbVariableType>)e.Cell.OwningRow.Cells[COLNAME_TYPE].Value;
                    CyUdbVariableType varType = cyci.Item;

                    // A variable is created as soon as the name or expression is non-empty or the
                    // type is Wire, i.e. as soon as any cell differs from CreateRow's defaults.
                    if (!string.IsNullOrEmpty(nameString) ||
                        (!string.IsNullOrEmpty(value)) ||
                        ((varType != CyUdbVariableType.Reg)))
                    {
                        CyUdbVariable variable = new CyUdbVariable(UdbModel, nameString, value, varType);
                        e.Cell.OwningRow.Tag = variable;
                        e.Cell.OwningRow.ImageIndex = ROW_IMAGE_INDEX;

                        m_model.AddVariable(variable);

                        // If the variable keeps a canonical name that differs from the typed text,
                        // the cell is rewritten to show it, with the flag set so this handler does
                        // not run for that write.
                        if (variable.Name.CanonicalName != e.Cell.OwningRow.Cells[COLNAME_NAME].Value.ToString())
                        {
                            m_updatingInternally = true;
                            e.Cell.OwningRow.Cells[COLNAME_NAME].Value = variable.Name.CanonicalName;
                            m_updatingInternally = false;
                        }
                       
                        // The Add is pushed only after AddVariable, so the undo entry refers to a
                        // variable already in the model.
                        using (ValleRixSessionScope s = ValleRixSessionScope.Create(m_editor.UndoStack))
                        {
                            m_editor.UndoStack.Push(CyUndoAction.Add, variable);
                        }
                    }
                }
                else
                {
                    //Existing variable
                    CyUdbVariable variable = (CyUdbVariable)e.Cell.OwningRow.Tag;
                    string nameString = e.Cell.OwningRow.Cells[COLNAME_NAME].Value.ToString();
                    string value = e.Cell.OwningRow.Cells[COLNAME_VALUE].Value.ToString();
                    if (string.IsNullOrEmpty(nameString))
                    {
                        // Removed variable
                        using (ValleRixSessionScope s = ValleRixSessionScope.Create(m_editor.UndoStack))
                        {
                            // Remove is pushed before RemoveVariable, and Tag is cleared so later
                            // edits of this row create a new variable instead of touching the
                            // removed one.
                            m_editor.UndoStack.Push(CyUndoAction.Remove, variable);
                            m_model.RemoveVariable(variable);
                            e.Cell.OwningRow.Tag = null;
                        }
                    }
                    else
                    {
                        // Changed variable
                        using (ValleRixSessionScope s = ValleRixSessionScope.Create(m_editor.UndoStack))
                        {
                            // PushModify comes before the setters so the undo entry holds the
                            // variable's state from before the change.
                            m_editor.UndoStack.PushModify(variable);
                            variable.SetName(nameString);
                            variable.Expression = value;

                            CyComboItem<CyUdbVariableType> cyci = (CyComboItem<CyUdbVariableType>)e.Cell.OwningRow.Cells[COLNAME_TYPE].Value;
                            variable.Type = cyci.Item;
                        }
                    }
                }
            }

            base.OnCellValueChange(e);
        }

        /// <summary>
        /// When an edit ends on a non-placeholder row whose name is empty and the user is leaving
        /// the row, the selected rows are deleted unless the placeholder edit was canceled, and the
        /// current cell is cleared. Moving from name to expression in the same row keeps the row so
        /// the user can finish it.
        /// </summary>
        protected override void OnCellEndEdit(CyTableViewCellEventArgs e)
        {
            if (!e.Cell.OwningRow.IsPlaceholder)
            {
                string nameString = e.Cell.OwningRow.Cells[COLNAME_NAME].Value.ToString();

                if (string.IsNullOrEmpty(nameString))
                {
                    if (!m_switchingWithinRow)
                    {
                        if (!EditingPlaceholderCanceled)
                        {
                            DeleteSelectedRows(false);
                        }

                        CurrentCell = null;
                    }
                }
            }

            m_switchingWithinRow = false;
            base.OnCellEndEdit(e);
        }

        /// <summary>
        /// Only tagged rows change the model; an untagged row never became a variable or has
        /// already been removed in OnCellValueChange. Remove is pushed before RemoveVariable, as in
        /// OnCellValueChange.
        /// </summary>
        protected override void OnUserDeletedRow(CyTableViewRowEventArgs e)
        {
            if (!m_updatingInternally)
            {
                // User is deleting a variable
                CyUdbVariable variable = (CyUdbVariable)e.Row.Tag;

                // This if governs the whole using block below it.
                if (variable != null)
                using (ValleRixSessionScope s = ValleRixSessionScope.Create(m_editor.UndoStack))
                {
                    m_editor.UndoStack.Push(CyUndoAction.Remove, variable);
                    m_model.RemoveVariable(variable);
                }
            }

            base.OnUserDeletedRow(e);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Must be set before the user edits or reorders rows, since those paths use
        /// m_editor.UndoStack without a null check.
        /// </summary>
        public ValleRixDocument<CyUdbModel> Editor
        {
            get { return m_editor; }
            set { m_editor = value; }
        }

        public CyUdbModel UdbModel
        {
            get { return m_model; }
            // Any non-null model rebuilds all rows; setting null keeps the existing rows on
            // screen.
            set
            {
                m_model = value;
                
                if (m_model != null)
                {
                    RecreateRows();
                }
            }
        }

        /// <summary>
        /// Rows are new objects after a rebuild, so the current variable is found again by
        /// UndoObjId and its cell made current again. If the name column was current it returns
        /// there; a value or type column both return to the value cell.
        /// </summary>
        private void RecreateRows()
        {
            m_updatingInternally = true;

            bool name = false;
            CyUdbVariable currentVar = null;
            if (m_model != null)
            {
                if (CurrentCell != null)
                {
                    name = (CurrentCell.ColumnIndex == Columns[COLNAME_NAME].Index);
                    currentVar = CurrentCell.OwningRow.Tag as CyUdbVariable;
                }
            }

            SuspendBoundsUpdates();

            Selection.SelectedItem = null;
            CurrentCell = null;

            Rows.Clear();

            if (m_model != null)
            {
                AddUdbProps();
            }

            ResumeBoundsUpdates();

            if (currentVar != null)
            {
                // Placeholder rows are excluded so that every Tag cast below yields a variable.
                IEnumerable<CyTableViewRow> allNonPlaceholderRows = GetAllRows(CyTableViewStates.None, CyTableViewStates.IsPlaceholder);
                foreach (CyTableViewRow row in allNonPlaceholderRows)
                {
                    CyUdbVariable v = (CyUdbVariable)row.Tag;
                    if (currentVar.UndoObjId == v.UndoObjId)
                    {
                        CurrentCell = name ? row.Cells[COLNAME_NAME] : row.Cells[COLNAME_VALUE];
                        break;
                    }
                }
            }

            m_updatingInternally = false;
        }

        /// <summary>
        /// Adds one row per model variable in model order, each tagged and given the variable icon,
        /// with cells built from the variable's canonical name, expression and type.
        /// </summary>
        private void AddUdbProps()
        {
            foreach (CyUdbVariable variable in m_model.Variables)
            {
                CyTableViewComboBoxCell<CyComboItem<CyUdbVariableType>> typeCell = CreateTypeCell(variable.Type);
                CyTableViewRow row = new CyTableViewRow(new CyTableViewTextCell(false, variable.Name.CanonicalName),
                    new CyTableViewSyntaxEditorCell(false, variable.Expression), typeCell);
                row.Tag = variable;
                row.ImageIndex = ROW_IMAGE_INDEX;
                Rows.Add(row);
            }
        }

        /// <summary>
        /// Needs a selected cell in a variable row. The variable's state is pushed as a modify in
        /// its own undo session before VariableUp moves it, then the rows are rebuilt so their
        /// order matches the model and the current cell is restored.
        /// </summary>
        internal void RowUp()
        {
            CyUdbVariable variable = Selection.SelectedItem.OwningRow.Tag as CyUdbVariable;
            using (ValleRixSessionScope s = ValleRixSessionScope.Create(m_editor.UndoStack))
            {
                m_editor.UndoStack.PushModify(variable);
            }
            m_model.VariableUp(variable);
            RecreateRows();
        }

        /// <summary>
        /// Same steps as RowUp, with VariableDown moving the variable the other way.
        /// </summary>
        internal void RowDown()
        {
            CyUdbVariable variable = Selection.SelectedItem.OwningRow.Tag as CyUdbVariable;
            using (ValleRixSessionScope s = ValleRixSessionScope.Create(m_editor.UndoStack))
            {
                m_editor.UndoStack.PushModify(variable);
            }
            m_model.VariableDown(variable);
            RecreateRows();
        }

        #endregion
    }
}
