/*
 * Hosts the properties panel for a UDB editor document: a right-docked tool window with a toolbar
 * and nested split panels holding the input, output and variable tables above a datapath property
 * grid. RegisterEditor attaches one document, hands it and its model to all four views and
 * registers the undo, redo, delete-row and move-row command handlers; UnregisterEditor detaches it
 * and removes those handlers. Before any of those commands runs, IsValid gates it by which table
 * has keyboard focus and a selected cell. The click handlers then act on that same table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Udb
{
    class CyUdbPropWindow : CyToolWindow
    {
        /// <summary>
        /// Null until RegisterEditor runs and again after UnregisterEditor is called with the same
        /// document. The command handlers that read it are registered only while it is set.
        /// </summary>
        private ValleRixDocument<CyUdbModel> m_editor;
        /// <summary>
        /// These IDs tie the toolbar buttons, the handler registrations in RegisterEditor and the
        /// checks in IsValid together. The category and name strings must stay identical across all
        /// three.
        /// </summary>
        private readonly CyCommandID m_deleteRowId = CyCommandID.ObtainID("UDB Editor Property Window", "Delete Row");
        private readonly CyCommandID m_rowUpId = CyCommandID.ObtainID("UDB Editor Property Window", "Row Up");
        private readonly CyCommandID m_rowDownId = CyCommandID.ObtainID("UDB Editor Property Window", "Row Down");
        private readonly WellaTo m_fmk;
        private readonly CyToolBar m_toolBar;
        private readonly CyUdbInputTable m_udbInputPropGrid;
        private readonly CyUdbOutputTable m_udbOutputPropGrid;
        private readonly CyUdbVariableTable m_udbVarPropGrid;
        private readonly CyDatapathPropertyGrid m_datapathPropGrid;

        public CyDatapathPropertyGrid DatapathPropGrid
        {
            get { return m_datapathPropGrid; }
        }

        public ValleRixDocument<CyUdbModel> Editor {
            get { return m_editor; }
        }

        /// <summary>
        /// The name column. GoTo reads Cells[0] and then selects Cells[NAME_COL], so the two must
        /// stay equal.
        /// </summary>
        private const int NAME_COL = 0;

        public CyUdbPropWindow(WellaTo fmk)
            : base(fmk, new CyUniqueID("CyUdbEditor", new Guid("8D02F543-8465-4aae-B7D2-FFE5D0C1BD1F"), "Datapath Properties Window"), "Properties")
        {
            Name = "UdbProperties";
            AddHelp("GDE/UDB_Properties.htm");

            m_udbInputPropGrid = new CyUdbInputTable() { Dock = DockStyle.Fill };
            // Nesting: the outer container's top panel holds this split, whose top is the input
            // table and whose bottom is a second split of output over variables. The outer
            // container's bottom panel holds the datapath grid.
            var inputVarContainer = new SplitContainer()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Dock = DockStyle.Fill,
                Orientation = Orientation.Horizontal
            };

            m_udbOutputPropGrid = new CyUdbOutputTable() { Dock = DockStyle.Fill };
            var outputVarContainer = new SplitContainer()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Dock = DockStyle.Fill,
                Orientation = Orientation.Horizontal
            };

            m_udbVarPropGrid = new CyUdbVariableTable() { Dock = DockStyle.Fill };

            var container = new SplitContainer()
            {
                BorderStyle = BorderStyle.FixedSingle,
                Dock = DockStyle.Fill,
                Orientation = Orientation.Horizontal
            };

            m_datapathPropGrid = new CyDatapathPropertyGrid { Dock = DockStyle.Fill };

            Controls.Add(container);
            container.Panel2.Controls.Add(m_datapathPropGrid);
            container.Panel1.Controls.Add(inputVarContainer);

            inputVarContainer.Panel1.Controls.Add(m_udbInputPropGrid);
            inputVarContainer.Panel2.Controls.Add(outputVarContainer);

            outputVarContainer.Panel1.Controls.Add(m_udbOutputPropGrid);
            outputVarContainer.Panel2.Controls.Add(m_udbVarPropGrid);

            // Uses the grid's height at construction time, before the window is docked or sized,
            // so the starting split depends on the control's default height.
            inputVarContainer.SplitterDistance = m_datapathPropGrid.Height / 3;
            outputVarContainer.SplitterDistance = m_datapathPropGrid.Height / 3;
            m_datapathPropGrid.BringToFront();

            // Docks to the right at 300 pixels wide. The zero height leaves the vertical size to
            // the dock manager.
            GlobalDefaultDockInfo = new CyDefaultDockInfo(fmk.DockManager, DockOperationType.Right)
            {
                DockedSize = new Size(300, 0)
            };

            // The panel cannot be closed, floated, turned into a document or dragged. It stays in
            // the dock position set just above, which InitializeDefaultGlobalDock applies once
            // these values are assigned.
            CanClose = DefaultableBoolean.False;
            CanFloat = DefaultableBoolean.False;
            CanBecomeDocument = DefaultableBoolean.False;
            CanDrag = DefaultableBoolean.False;

            InitializeDefaultGlobalDock();

            m_fmk = fmk;

            // It is added after the Fill container, so it sits later in the Controls collection.
            // WinForms docks from the end of that collection first, so the toolbar takes the top
            // strip and the container fills the rest.
            m_toolBar = new CyToolBar(fmk) { Dock = DockStyle.Top };
            Controls.Add(m_toolBar);

            // Each button is obtained under the same ID that RegisterEditor registers a handler
            // for, so a click reaches DeleteClicked, RowUpClicked or RowDownClicked.
            var deleteRowButton = CyButtonCommand.Obtain(fmk, m_deleteRowId, "Delete Row");
            var rowUpButton = CyButtonCommand.Obtain(fmk, m_rowUpId, "Row Up");
            var rowDownButton = CyButtonCommand.Obtain(fmk, m_rowDownId, "Row Down");

            deleteRowButton.Image = ValleRixResource.DeleteImage;
            deleteRowButton.ToolTipText = "Delete selected input, output, or variable.";
            rowUpButton.Image = ValleRixResource.MoveUpImage;
            rowUpButton.ToolTipText = "Move selected input, output, or variable up.";
            rowDownButton.Image = ValleRixResource.MoveDownImage;
            rowDownButton.ToolTipText = "Move selected input, output, or variable down.";

            m_toolBar.CommandLinks.Add(deleteRowButton.CreateCommandLink());
            m_toolBar.CommandLinks.Add(rowUpButton.CreateCommandLink(true));
            m_toolBar.CommandLinks.Add(rowDownButton.CreateCommandLink());
        }

        /// <summary>
        /// Tables are tried in the order input, output, variables, the same order IsValid checks.
        /// Only the focused table with a selection is acted on, and a click with none of them
        /// focused does nothing.
        /// </summary>
        private void DeleteClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Called through IDrateZaupporter to reach PushRemove. Each branch returns after one
            // table, so at most one row set is deleted per click.
            IDrateZaupporter editorSupporter = m_editor;

            if (IsValidTable(m_udbInputPropGrid))
            {
                // The removal is recorded on the document's undo stack inside a session scope, so
                // undo can restore the row. The grid rows are deleted only after the scope is
                // disposed.
                using (ValleRixSessionScope.Create(m_editor.UndoStack, null))
                {
                    editorSupporter.PushRemove(m_udbInputPropGrid.Selection.SelectedItem.OwningRow.Tag as CyUdbInput);
                }
                // Any pending cell edit is cancelled before and after the row deletion, so a
                // half-typed value is neither committed into a removed row nor left pending
                // afterwards.
                m_udbInputPropGrid.CancelEdit();
                m_udbInputPropGrid.DeleteSelectedRows(true);
                m_udbInputPropGrid.CancelEdit();
                return;
            }

            if (IsValidTable(m_udbOutputPropGrid))
            {
                using (ValleRixSessionScope.Create(m_editor.UndoStack, null))
                {
                    editorSupporter.PushRemove(m_udbOutputPropGrid.Selection.SelectedItem.OwningRow.Tag as CyUdbOutput);
                }
                m_udbOutputPropGrid.CancelEdit();
                m_udbOutputPropGrid.DeleteSelectedRows(true);
                m_udbOutputPropGrid.CancelEdit();
                return;
            }

            if (IsValidTable(m_udbVarPropGrid))
            {
                using (ValleRixSessionScope.Create(m_editor.UndoStack, null))
                {
                    editorSupporter.PushRemove(m_udbVarPropGrid.Selection.SelectedItem.OwningRow.Tag as CyUdbVariable);
                }
                m_udbVarPropGrid.CancelEdit();
                m_udbVarPropGrid.DeleteSelectedRows(true);
                m_udbVarPropGrid.CancelEdit();
            }
        }

        /// <summary>
        /// The edit is committed before moving so that typed text is written to the current row
        /// first. If the commit fails, for example on a rejected value, the row stays where it is.
        /// </summary>
        private void RowUpClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (IsValidTable(m_udbInputPropGrid))
            {
                var commit = m_udbInputPropGrid.CommitEdit();
                if (commit)
                {
                    m_udbInputPropGrid.RowUp();
                    // A second commit follows the move in this handler, while RowDownClicked does
                    // not repeat it.
                    m_udbInputPropGrid.CommitEdit();
                }
            }
            else if (IsValidTable(m_udbOutputPropGrid))
            {
                var commit = m_udbOutputPropGrid.CommitEdit();
                if (commit)
                {
                    m_udbOutputPropGrid.RowUp();
                    m_udbOutputPropGrid.CommitEdit();
                }
            }
            else if (IsValidTable(m_udbVarPropGrid))
            {
                var commit = m_udbVarPropGrid.CommitEdit();
                if (commit)
                {
                    m_udbVarPropGrid.RowUp();
                    m_udbVarPropGrid.CommitEdit();
                }
            }
        }

        /// <summary>
        /// This mirrors RowUpClicked: it commits first and moves the row down only when the commit
        /// succeeds. IsValid has already ensured the row is neither a placeholder nor among the
        /// last two row indices.
        /// </summary>
        private void RowDownClicked(object sender, CyCommandClickedEventArgs e)
        {
            if (IsValidTable(m_udbInputPropGrid))
            {
                var commit = m_udbInputPropGrid.CommitEdit();
                if (commit)
                    m_udbInputPropGrid.RowDown();
            }
            else if (IsValidTable(m_udbOutputPropGrid))
            {
                var commit = m_udbOutputPropGrid.CommitEdit();
                if (commit)
                    m_udbOutputPropGrid.RowDown();
            }
            else if (IsValidTable(m_udbVarPropGrid))
            {
                var commit = m_udbVarPropGrid.CommitEdit();
                if (commit)
                    m_udbVarPropGrid.RowDown();
            }
        }

        /// <summary>
        /// Removes every command handler this window registered with the framework, so none fires
        /// against a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Framework.UnregisterAllCommandHandlers(this);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Call this with a non-null document, because its Model is read straight away. Registering
        /// the same document twice first unregisters it and then registers it again.
        /// </summary>
        public void RegisterEditor(ValleRixDocument<CyUdbModel> editor)
        {
            // This detaches the current document and its handlers before the new ones are
            // registered. When m_editor is null the call does nothing.
            UnregisterEditor(m_editor);
            m_editor = editor;
            m_datapathPropGrid.Editor = m_editor;
            m_udbVarPropGrid.Editor = m_editor;
            m_udbInputPropGrid.Editor = m_editor;
            m_udbOutputPropGrid.Editor = m_editor;

            var model = m_editor.Model;
            m_udbVarPropGrid.UdbModel = model;
            m_udbInputPropGrid.UdbModel = model;
            m_udbOutputPropGrid.UdbModel = model;

            m_fmk.RegisterCommandHandler(CyCommandIDs.EditUndo, this, UndoClicked, true);
            m_fmk.RegisterCommandHandler(CyCommandIDs.EditRedo, this, RedoClicked, true);
            m_fmk.RegisterCommandHandler(m_deleteRowId, this, DeleteClicked, true);
            m_fmk.RegisterCommandHandler(m_rowUpId, this, RowUpClicked, true);
            m_fmk.RegisterCommandHandler(m_rowDownId, this, RowDownClicked, true);
        }

        /// <summary>
        /// Does nothing unless the given document is the one currently registered. A stale or null
        /// argument leaves the current registration in place.
        /// </summary>
        public void UnregisterEditor(ValleRixDocument<CyUdbModel> editor)
        {
            if (m_editor != null && editor == m_editor)
            {
                // Removes all of this window's handlers at once, including the undo and redo
                // handlers, and clears the editor and model from every view.
                m_fmk.UnregisterAllCommandHandlers(this);
                m_editor = null;
                m_datapathPropGrid.Editor = null;
                m_datapathPropGrid.Datapath = null;
                m_udbVarPropGrid.Editor = null;
                m_udbVarPropGrid.UdbModel = null;
                m_udbInputPropGrid.Editor = null;
                m_udbInputPropGrid.UdbModel = null;
                m_udbOutputPropGrid.Editor = null;
                m_udbOutputPropGrid.UdbModel = null;
            }
        }

        /// <summary>
        /// This handler is registered only while an editor is set, and IsValid has already asked
        /// that editor whether undo is possible.
        /// </summary>
        private void UndoClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_editor.Undo();
        }

        private void RedoClicked(object sender, CyCommandClickedEventArgs e)
        {
            m_editor.Redo();
        }

        /// <summary>
        /// For the row commands, the first focused table with a selection decides the answer. If no
        /// table qualifies, control falls through to the base class check.
        /// </summary>
        public override bool IsValid(CyCommandID commandId)
        {
            if (commandId == m_deleteRowId)
            {
                // Only input rows can be read-only, and those refuse deletion. Output and variable
                // rows only need to be something other than the placeholder row.
                if (IsValidTable(m_udbInputPropGrid))
                {
                    var input = m_udbInputPropGrid.Selection.SelectedItem.OwningRow.Tag as CyUdbInput;
                    return (input != null && !input.IsReadOnly && !m_udbInputPropGrid.Selection.SelectedItem.OwningRow.IsPlaceholder);
                }

                if (IsValidTable(m_udbOutputPropGrid))
                {
                    return !m_udbOutputPropGrid.Selection.SelectedItem.OwningRow.IsPlaceholder;
                }

                if (IsValidTable(m_udbVarPropGrid))
                {
                    return !m_udbVarPropGrid.Selection.SelectedItem.OwningRow.IsPlaceholder;
                }
            }
            else if (commandId == m_rowUpId)
            {
                // Row 0 cannot move up. Any other non-placeholder row can.
                if (IsValidTable(m_udbInputPropGrid))
                    return (!m_udbInputPropGrid.Selection.SelectedItem.OwningRow.IsPlaceholder) && (m_udbInputPropGrid.Selection.SelectedItem.OwningRow.Index > 0);

                if (IsValidTable(m_udbOutputPropGrid))
                    return (!m_udbOutputPropGrid.Selection.SelectedItem.OwningRow.IsPlaceholder) && (m_udbOutputPropGrid.Selection.SelectedItem.OwningRow.Index > 0);

                if (IsValidTable(m_udbVarPropGrid))
                    return (!m_udbVarPropGrid.Selection.SelectedItem.OwningRow.IsPlaceholder) && (m_udbVarPropGrid.Selection.SelectedItem.OwningRow.Index > 0);
            }
            else if (commandId == m_rowDownId)
            {
                if (IsValidTable(m_udbInputPropGrid))
                {
                    var row = m_udbInputPropGrid.Selection.SelectedItem.OwningRow;
                    // The row at Index must satisfy Index + 2 < Rows.Count. With 4 rows, indices 0
                    // and 1 pass, while 2 (since 4 < 4 is false) and 3 fail, so the last two
                    // indices can never move down.
                    return (!row.IsPlaceholder) && (row.Index + 2 < m_udbInputPropGrid.Rows.Count);
                }

                if (IsValidTable(m_udbOutputPropGrid))
                {
                    var row = m_udbOutputPropGrid.Selection.SelectedItem.OwningRow;
                    return (!row.IsPlaceholder) && (row.Index + 2 < m_udbOutputPropGrid.Rows.Count);
                }

                if (IsValidTable(m_udbVarPropGrid))
                {
                    var row = m_udbVarPropGrid.Selection.SelectedItem.OwningRow;
                    return (!row.IsPlaceholder) && (row.Index + 2 < m_udbVarPropGrid.Rows.Count);
                }
            }
            else if (commandId == CyCommandIDs.EditUndo || commandId == CyCommandIDs.EditRedo)
            {
                // No document step while a table's cell holds typed text not yet committed: Ctrl+Z / Ctrl+Y go to its text box.
                return m_editor != null && m_editor.IsValid(commandId) &&
                    !(m_udbInputPropGrid.IsCurrentCellDirty || m_udbOutputPropGrid.IsCurrentCellDirty || m_udbVarPropGrid.IsCurrentCellDirty);
            }

            // Commands other than these, and row commands with no focused table selection, are
            // left to the base window.
            return base.IsValid(commandId);
        }

        /// <summary>
        /// A table qualifies only if it or a child holds focus and a cell is selected. This is why
        /// the toolbar commands affect just the table the user is working in.
        /// </summary>
        private static bool IsValidTable(CyTableView<CyTableViewCellSelector> table)
        {
            return table.ContainsFocus && (table.Selection.SelectedItem != null);
        }

        /// <summary>
        /// Finds the row in the table chosen by src whose first cell text equals name, then focuses
        /// that table and selects the name cell. The callback runs before focusing, so the caller
        /// can bring the right sheet forward first.
        /// </summary>
        internal void GoTo(CyUdbNameSrc src, string name, Action focusFirstSheetIfRequired)
        {
            CyTableView<CyTableViewCellSelector> table = null;
            // A src value other than these three leaves table null, and nothing happens.
            switch (src)
            {
                case CyUdbNameSrc.Input:
                    table = m_udbInputPropGrid;
                    break;
                case CyUdbNameSrc.Output:
                    table = m_udbOutputPropGrid;
                    break;
                case CyUdbNameSrc.Variable:
                    table = m_udbVarPropGrid;
                    break;
            }

            if (table != null)
            {
                // The loop does not stop at a match. With duplicate names, each match repeats the
                // focus steps and the last matching row ends up current.
                foreach (var row in table.Rows)
                {
                    if (row.Cells[0].Value.ToString() == name)
                    {
                        // Any edit in progress is ended before the current cell moves, so its
                        // value is applied first.
                        table.EndEdit();
                        focusFirstSheetIfRequired();
                        table.Focus();
                        table.CurrentCell = row.Cells[NAME_COL];
                    }
                }
            }
        }

    }
}
