/*
 * Provides the generic table view for a UDB model's inputs or outputs. Setting UdbModel rebuilds
 * one row per item from Items(model). Cell edits, row deletion and RowUp/RowDown are turned into
 * model changes pushed on the Editor's undo stack. Subclasses supply item creation, add, remove,
 * move and enumeration. The m_updatingInternally flag keeps a rebuild from being read back as user
 * edits. Edits reach the model only once both UdbModel and Editor are set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// The table of the UDB's inputs or outputs (CyUdbInputTable, CyUdbOutputTable), built like
    /// CyUdbVariableTable: one row per item (the row's Tag), a placeholder row to add one, and
    /// undoable add, change, delete and reorder.
    /// </summary>
    public abstract class CyUdbInOutTable<T> : CyTableView<CyTableViewCellSelector> where T : CyUdbInOutVar<T>
    {
        protected const string COLNAME_NAME = "Name";
        protected const string COLNAME_VALUE = "Value";

        private CyUdbModel m_model;
        private ValleRixDocument<CyUdbModel> m_editor;
        /// <summary>
        /// Set while RecreateRows runs, so the cell-change and row-deletion handlers ignore the
        /// rows it creates.
        /// </summary>
        private bool m_updatingInternally;
        /// <summary>
        /// Index of the row image in this table's own image list, given to every row that holds an
        /// item.
        /// </summary>
        private readonly int ROW_IMAGE_INDEX;
        private readonly bool m_hasExpression;

        protected CyUdbInOutTable(string title, Image rowImage, bool hasExpression)
        {
            m_hasExpression = hasExpression;
            Dock = DockStyle.Fill;
            Indent = 0;
            ColumnHeadersVisible = true;
            CurrentCellRequired = false;
            RowHeadersVisible = false;
            ShowLines = false;
            ShowRootLine = false;
            BackColor = SystemColors.Window;
            HideSelection = true;

            SuspendBoundsUpdates();
            CyTableViewColumn nameColumn = new CyTableViewColumn();
            nameColumn.Name = COLNAME_NAME;
            nameColumn.SizeMode = CyTableViewSizeMode.Fill;
            nameColumn.MinWidth = 70;
            nameColumn.HeaderCell = new CyTableViewColumnHeaderCell();
            nameColumn.HeaderCell.Text = title;
            nameColumn.SortAutomatically = false;
            Columns.Add(nameColumn);
            // The value column exists only when hasExpression is true. Every other access to
            // COLNAME_VALUE is guarded by m_hasExpression.
            if (hasExpression)
            {
                CyTableViewColumn valueColumn = new CyTableViewColumn();
                valueColumn.Name = COLNAME_VALUE;
                valueColumn.SizeMode = CyTableViewSizeMode.AutoSize;
                valueColumn.HeaderCell = new CyTableViewColumnHeaderCell();
                valueColumn.SortAutomatically = false;
                Columns.Add(valueColumn);
            }
            ResumeBoundsUpdates();

            AllowUserToDeleteRows = true;
            // The placeholder row comes from CreateRow and has no Tag, so edits to it are treated
            // as a new item.
            UserAddRowPlaceHolderCreator = CreateRow;
            Images = new CyTableViewBase.CyImageList();
            ROW_IMAGE_INDEX = Images.AddImage(rowImage);
        }

        /// <summary>Makes an item of the model from the text of a new row.</summary>
        protected abstract T CreateItem(CyUdbModel model, string name, string expression);
        protected abstract void AddToModel(CyUdbModel model, T item);
        protected abstract void RemoveFromModel(CyUdbModel model, T item);
        protected abstract void MoveUp(CyUdbModel model, T item);
        protected abstract void MoveDown(CyUdbModel model, T item);
        protected abstract System.Collections.Generic.IEnumerable<T> Items(CyUdbModel model);

        private CyTableViewRow CreateRow()
        {
            CyTableViewTextCell nameCell = new CyTableViewTextCell(false, string.Empty);
            nameCell.CueText = COLNAME_NAME;
            if (!m_hasExpression) return new CyTableViewRow(nameCell);
            CyTableViewSyntaxEditorCell expressionCell = new CyTableViewSyntaxEditorCell(false, string.Empty);
            expressionCell.CueText = "Expression";
            return new CyTableViewRow(nameCell, expressionCell);
        }

        private string CellText(CyTableViewRow row, string column)
        {
            object value = row.Cells[column].Value;
            // A null cell value is read as an empty string, so an empty row compares as blank.
            return value == null ? string.Empty : value.ToString();
        }

        protected override void OnCellValidating(CyTableViewCellValidatingEventArgs e)
        {
            // Name cells are checked as names. Any other cell is treated as an expression, but
            // only when an expression column exists.
            if (e.Info.Cell == e.Info.Cell.OwningRow.Cells[COLNAME_NAME])
            {
                string st = e.FormattedValue.ToString();
                T item = e.Info.Cell.OwningRow.Tag as T;
                // Validation is skipped for an empty name and for a name equal to the item's
                // current canonical name. So retyping the same name passes, and clearing it passes
                // here and is handled in OnCellValueChange.
                if (!string.IsNullOrEmpty(st) && (item == null || item.Name.CanonicalName != st))
                {
                    CyErr err = CyUdbInOutVar<T>.ValidateNewName(st, item, m_model);
                    if (err.IsNotOk)
                    {
                        sdb.TermNameValidationErr(CyApp.GetCurrentApp().MessageManager, st, err.Message);
                        // The error is reported through the message manager, and cancelling keeps
                        // the rejected text from being committed.
                        e.Cancel = true;
                    }
                }
            }
            else if (m_hasExpression)
            {
                string expression = e.FormattedValue.ToString();
                // An empty expression clears any earlier error on the cell instead of being
                // parsed.
                if (string.IsNullOrEmpty(expression))
                    CyUdbVldDlg.ClearValidationErrors(null, e.Info.Cell);
                else
                    CyUdbVldDlg.ValidateVlogExpr(null, e.Info.Cell, expression, m_model);
            }
            base.OnCellValidating(e);
        }

        protected override void OnCellValueChange(CyTableViewCellEventArgs e)
        {
            // Nothing is written to the model during a rebuild, or before both the model and the
            // editor have been set.
            if (!m_updatingInternally && m_model != null && m_editor != null)
            {
                CyTableViewRow row = e.Cell.OwningRow;
                string name = CellText(row, COLNAME_NAME);
                string expression = m_hasExpression ? CellText(row, COLNAME_VALUE) : string.Empty;
                T item = row.Tag as T;
                using (ValleRixSessionScope.Create(m_editor.UndoStack))
                {
                    if (item == null)
                    {
                        // A new row whose cells are all empty creates nothing, so leaving the
                        // placeholder untouched adds no item.
                        if (!string.IsNullOrEmpty(name) || !string.IsNullOrEmpty(expression))
                        {
                            item = CreateItem(m_model, name, expression);
                            row.Tag = item;
                            row.ImageIndex = ROW_IMAGE_INDEX;
                            AddToModel(m_model, item);
                            // The Add entry is pushed after the item is in the model. For a
                            // removal, the Remove entry is pushed before the item leaves the
                            // model.
                            m_editor.UndoStack.Push(CyUndoAction.Add, item);
                        }
                    }
                    else if (string.IsNullOrEmpty(name))
                    {
                        m_editor.UndoStack.Push(CyUndoAction.Remove, item);
                        RemoveFromModel(m_model, item);
                        row.Tag = null;
                    }
                    else
                    {
                        // The modify entry is pushed ahead of the changes to the name and
                        // expression.
                        m_editor.UndoStack.PushModify(item);
                        item.SetName(name);
                        if (m_hasExpression) item.Expression = expression;
                    }
                }
            }
            base.OnCellValueChange(e);
        }

        protected internal override void OnUserDeletingRows(CyTableViewCancelableRowsEventArgs e)
        {
            // One read-only row among the selection cancels the whole deletion. For example,
            // deleting the clock together with two other inputs deletes none of them.
            foreach (CyTableViewRow row in e.Rows) e.Cancel |= row.Readonly;
            base.OnUserDeletingRows(e);
        }

        protected override void OnUserDeletedRow(CyTableViewRowEventArgs e)
        {
            T item = e.Row.Tag as T;
            // Rows without an item, such as a blank row, are removed from the view only. During a
            // rebuild, nothing is pushed to the undo stack.
            if (!m_updatingInternally && item != null && m_editor != null)
            {
                using (ValleRixSessionScope.Create(m_editor.UndoStack))
                {
                    m_editor.UndoStack.Push(CyUndoAction.Remove, item);
                    RemoveFromModel(m_model, item);
                }
            }
            base.OnUserDeletedRow(e);
        }

        public ValleRixDocument<CyUdbModel> Editor
        {
            get { return m_editor; }
            set { m_editor = value; }
        }

        public CyUdbModel UdbModel
        {
            get { return m_model; }
            set
            {
                m_model = value;
                // Setting the model always rebuilds the rows, even when the same model is set
                // again.
                RecreateRows();
            }
        }

        private void RecreateRows()
        {
            m_updatingInternally = true;
            SuspendBoundsUpdates();
            // The selection and current cell are cleared before Rows.Clear, so neither refers to a
            // row that has been removed.
            Selection.SelectedItem = null;
            CurrentCell = null;
            Rows.Clear();
            if (m_model != null)
            {
                foreach (T item in Items(m_model))
                {
                    CyTableViewRow row = m_hasExpression
                        ? new CyTableViewRow(new CyTableViewTextCell(false, item.Name.CanonicalName),
                                             new CyTableViewSyntaxEditorCell(false, item.Expression))
                        : new CyTableViewRow(new CyTableViewTextCell(false, item.Name.CanonicalName));
                    row.Tag = item;
                    row.ImageIndex = ROW_IMAGE_INDEX;
                    // A read-only input (the clock) is neither renamed nor deleted, as the toolbar's Delete.
                    CyUdbInput input = item as CyUdbInput;
                    // Only inputs can be read-only, so output rows are never read-only.
                    row.Readonly = input != null && input.IsReadOnly;
                    Rows.Add(row);
                }
            }
            ResumeBoundsUpdates();
            m_updatingInternally = false;
        }

        internal void RowUp()
        {
            Move(MoveUp);
        }

        internal void RowDown()
        {
            Move(MoveDown);
        }

        private void Move(Action<CyUdbModel, T> move)
        {
            // The item comes from the selected cell's row. With nothing selected, or with the
            // placeholder row selected, the method returns without doing anything.
            T item = Selection.SelectedItem == null ? null : Selection.SelectedItem.OwningRow.Tag as T;
            if (item == null || m_editor == null) return;
            using (ValleRixSessionScope.Create(m_editor.UndoStack))
            {
                m_editor.UndoStack.PushModify(item);
            }
            // The move is made after the undo scope has closed. The rows are then rebuilt so the
            // table follows the model's new order, and the rebuild clears the selection.
            move(m_model, item);
            RecreateRows();
        }
    }
}
