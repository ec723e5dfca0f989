/*
 * Provides a dialog for editing a list of enumeration sets and their items through two linked
 * tables. The left table lists sets by name, and the right table shows the items of whichever set
 * row is selected. The constructor copies the incoming sets into m_types, builds both tables and
 * calls RecreateTables, which fills the set table and then the item table. The CellValueChanged
 * handlers turn cell edits into model changes by replacing the edited set or item and re-sorting,
 * and deletions go through confirm prompts. The shared m_suspend guard stops the handlers from
 * reacting to changes the code makes itself. ValidateAllValues refreshes row error texts after
 * every refresh, and OnFormClosing blocks an OK close while any error remains.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base.Expressions
{
    /// <summary>
    /// The split container and the OK and Cancel buttons come from InitializeComponent, while the
    /// two table views are built in code by the constructor.
    /// </summary>
    public class CyExprTypeEditUi : CyBigDialog
    {
        // Private properties
        // -----------------------------------------------------------------------------
        private CySuspendDisableMethod m_suspend;

        /// <summary>
        /// Working list that the dialog edits directly and that Types returns. It holds the same
        /// set objects that were passed in, so item edits change those objects, while a rename
        /// swaps in a new set object.
        /// </summary>
        private List<CySimpleEnumSet> m_types;
        /// <summary>
        /// Supplies the component name given to newly named sets and the version passed to AddItem
        /// for new items.
        /// </summary>
        private CyCompName m_symbolName;

        /// <summary>
        /// Each row's Tag holds the model object it shows: a CySimpleEnumSet in m_enumSetTv and a
        /// CySimpleEnumItem in m_enumItemsTv. A null Tag marks the user-add placeholder row that
        /// has not been committed yet.
        /// </summary>
        private CyTableView<CyTableViewCellSelector> m_enumSetTv, m_enumItemsTv;

        // set columns
        private readonly int SETS_DELETE_IDX, SETS_NAME_IDX;

        // item columns
        private readonly int ITEMS_DELETE_IDX, ITEMS_NAME_IDX, ITEMS_VALUE_IDX, ITEMS_DISPLAY_NAME_IDX;

        // Constructors
        // -----------------------------------------------------------------------------
        public CyExprTypeEditUi(ICyEnumerable<CySimpleEnumSet> typesCopy, CyCompName symbolName, string helpTopic)
            : base(helpTopic)
        {
            // Must run first, because it creates m_splitContainer, whose panels receive the tables
            // below.
            InitializeComponent();

            m_suspend = new CySuspendDisableMethod();
            // List<T> copies the element references, so adding or removing sets here leaves
            // typesCopy unchanged.
            m_types = new List<CySimpleEnumSet>(typesCopy);
            m_symbolName = symbolName;

            // -----------------------------------------
            // set up sets table
            m_enumSetTv = new CyTableView<CyTableViewCellSelector>();
            m_enumSetTv.Dock = DockStyle.Fill;
            m_enumSetTv.CurrentCellRequired = true;
            m_enumSetTv.DefaultCellStyle.Padding = new Padding(3, 0, 3, 0);
            m_enumSetTv.DefaultCellStyle.ShowDisabledOnReadonly = true;
            m_enumSetTv.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            m_enumSetTv.HideSelection = false;

            m_splitContainer.Panel1.Controls.Add(m_enumSetTv);

            CyTableViewColumn setNameColumn = new CyTableViewColumn();
            setNameColumn.HeaderCell.Text = "Enum Set";
            setNameColumn.SizeMode = CyTableViewSizeMode.Fill;
            setNameColumn.FillWeight = 100;
            setNameColumn.SortAutomatically = false;
            // Columns.Add returns the new column's index. CreateSetPlaceholderRow and
            // CreateRow(set) put the name cell before the delete cell, so their cell order must
            // match the order of these Add calls.
            SETS_NAME_IDX = m_enumSetTv.Columns.Add(setNameColumn);

            CyTableViewColumn setDeleteColumn = new CyTableViewColumn();
            setDeleteColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            setDeleteColumn.SortAutomatically = false;
            setDeleteColumn.DefaultCellStyle = new CyTableViewStyle();
            // Making the selection color equal to the normal background stops the delete-button
            // cell from showing a highlight when it is selected.
            setDeleteColumn.DefaultCellStyle.SelectionBackColor = setDeleteColumn.DefaultCellStyle.BackColor;
            SETS_DELETE_IDX = m_enumSetTv.Columns.Add(setDeleteColumn);

            // -----------------------------------------
            // set up items table
            m_enumItemsTv = new CyTableView<CyTableViewCellSelector>();
            m_enumItemsTv.Dock = DockStyle.Fill;
            m_enumItemsTv.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            m_enumItemsTv.CurrentCellRequired = false;
            m_enumItemsTv.DefaultCellStyle.Padding = new Padding(3, 0, 3, 0);
            m_enumItemsTv.DefaultCellStyle.ShowDisabledOnReadonly = true;

            m_splitContainer.Panel2.Controls.Add(m_enumItemsTv);

            CyTableViewColumn itemNameColumn = new CyTableViewColumn();
            itemNameColumn.HeaderCell.Text = "Enum Item Name";
            itemNameColumn.HeaderCell.ToolTipText = "The enumeration item name";
            itemNameColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            itemNameColumn.SortAutomatically = false;
            // Item columns are added as name, value, display name and delete, and both item row
            // builders list their cells in that same order.
            ITEMS_NAME_IDX = m_enumItemsTv.Columns.Add(itemNameColumn);

            CyTableViewColumn itemValueColumn = new CyTableViewColumn();
            itemValueColumn.HeaderCell.Text = "Value";
            itemValueColumn.HeaderCell.ToolTipText = "The enumeration item value";
            itemValueColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            itemValueColumn.SortAutomatically = false;
            ITEMS_VALUE_IDX = m_enumItemsTv.Columns.Add(itemValueColumn);

            CyTableViewColumn itemDisplayNameColumn = new CyTableViewColumn();
            itemDisplayNameColumn.HeaderCell.Text = "Display Name";
            itemDisplayNameColumn.HeaderCell.ToolTipText = "The enumeration item display name";
            itemDisplayNameColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCellsOrFill;
            itemDisplayNameColumn.SortAutomatically = false;
            ITEMS_DISPLAY_NAME_IDX = m_enumItemsTv.Columns.Add(itemDisplayNameColumn);

            CyTableViewColumn itemDeleteColumn = new CyTableViewColumn();
            itemDeleteColumn.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            itemDeleteColumn.SortAutomatically = false;
            itemDeleteColumn.DefaultCellStyle = new CyTableViewStyle();
            itemDeleteColumn.DefaultCellStyle.SelectionBackColor = itemDeleteColumn.DefaultCellStyle.BackColor;
            ITEMS_DELETE_IDX = m_enumItemsTv.Columns.Add(itemDeleteColumn);

            // -----------------------------------------
            // events
            m_enumSetTv.Selection.SelectionChanged += Selection_SelectionChanged;
            m_enumSetTv.CellValueChanged += m_enumSetTv_CellValueChanged;
            m_enumItemsTv.CellValidating += m_enumItemsTv_CellValidating;
            m_enumItemsTv.CellValueChanged += m_enumItemsTv_CellValueChanged;
            // The set table always offers a placeholder row for typing a new set name. The item
            // table's creator is instead assigned per selection in
            // UpdateItemsTableBasedOnCurrentSelection.
            m_enumSetTv.UserAddRowPlaceHolderCreator = CreateSetPlaceholderRow;

            // Fills both tables from m_types and runs the first validation.
            RecreateTables();
        }

        /// <summary>
        /// Called from Dispose(true) to detach the handlers hooked up in the constructor.
        /// </summary>
        private void PerformDispose()
        {
            m_enumSetTv.Selection.SelectionChanged -= Selection_SelectionChanged;
            m_enumSetTv.CellValueChanged -= m_enumSetTv_CellValueChanged;
            m_enumItemsTv.CellValidating -= m_enumItemsTv_CellValidating;
            m_enumItemsTv.CellValueChanged -= m_enumItemsTv_CellValueChanged;
        }

        /// <summary>
        /// Refreshes the item table when the user picks another set row. It is ignored while the
        /// code itself is rebuilding or editing tables.
        /// </summary>
        void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewCell> e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            UpdateItemsTableBasedOnCurrentSelection();
        }

        /// <summary>
        /// Rebuilds the set table from m_types, sorts it by name, makes the first row current and
        /// then rebuilds the item table for that row. The whole rebuild runs suspended, so the
        /// selection changes caused by clearing rows and setting CurrentCell do not trigger a
        /// second refresh.
        /// </summary>
        private void RecreateTables()
        {
            using (m_suspend.Suspend())
            {
                m_enumSetTv.SuspendBoundsUpdates();

                // Pending edits are cancelled and the current cell is cleared before Rows.Clear,
                // so that no edit or current cell still refers to a removed row.
                m_enumSetTv.CancelEdit();
                m_enumSetTv.CurrentCell = null;
                m_enumSetTv.Rows.Clear();

                foreach (CySimpleEnumSet set in m_types)
                {
                    m_enumSetTv.Rows.Add(CreateRow(set));
                }

                m_enumSetTv.Sort(m_enumSetTv.Columns[SETS_NAME_IDX], CyTableViewSortDirection.Ascending);

                // With no sets, no cell is made current and the item table ends up empty.
                if (m_enumSetTv.Rows.Count > 0)
                {
                    m_enumSetTv.CurrentCell = m_enumSetTv.Rows[0].Cells[SETS_NAME_IDX];
                }

                m_enumSetTv.ResumeBoundsUpdates();

                UpdateItemsTableBasedOnCurrentSelection();
            }
        }

        /// <summary>
        /// Clears the item table and refills it from the set in the selected row, then revalidates
        /// so that the set and item error texts stay current.
        /// </summary>
        private void UpdateItemsTableBasedOnCurrentSelection()
        {
            // This is false when nothing is selected or when the selection is the set table's
            // placeholder row, whose Tag is null.
            bool foundSelection = m_enumSetTv.Selection.SelectedItem != null && m_enumSetTv.Selection.SelectedItem.OwningRow.Tag is CySimpleEnumSet;

            m_enumItemsTv.SuspendBoundsUpdates();
            m_enumItemsTv.CancelEdit();
            m_enumItemsTv.CurrentCell = null;
            m_enumItemsTv.Rows.Clear();
            // When no committed set is selected, the item table gets no placeholder row, so items
            // can only be added to a set that already exists.
            m_enumItemsTv.UserAddRowPlaceHolderCreator = foundSelection ? CreateItemsPlaceholderRow : null;

            if (foundSelection)
            {
                CySimpleEnumSet set = ((CySimpleEnumSet)m_enumSetTv.Selection.SelectedItem.OwningRow.Tag);
                foreach (CySimpleEnumItem item in set.Items)
                {
                    m_enumItemsTv.Rows.Add(CreateRow(item));
                }
            }

            // Items are always ordered by the value column, the same order restored after every
            // item edit.
            m_enumItemsTv.Sort(m_enumItemsTv.Columns[ITEMS_VALUE_IDX], CyTableViewSortDirection.Ascending);
            m_enumItemsTv.ResumeBoundsUpdates();

            ValidateAllValues();
        }

        /// <summary>
        /// Returns the working list itself rather than a copy, so it reflects every edit made in
        /// the dialog.
        /// </summary>
        public IEnumerable<CySimpleEnumSet> Types
        {
            get { return m_types; }
        }

        /// <summary>
        /// Builds the blank row the set table shows for adding a set. Its delete cell has no image
        /// and stays read-only until m_enumSetTv_CellValueChanged commits a name and enables it.
        /// </summary>
        private CyTableViewRow CreateSetPlaceholderRow()
        {
            CyTableViewButtonCell deleteCell = new CyTableViewButtonCell(false);
            deleteCell.Readonly = true;
            deleteCell.ClickedHandler = SetDeleteClicked;

            CyTableViewTextCell nameCell = new CyTableViewTextCell(false);
            nameCell.CueText = "Enter type name...";

            return new CyTableViewRow(new CyTableViewCell[] { nameCell, deleteCell });
        }

        /// <summary>
        /// Builds a set row whose Tag is the set, which is how the handlers map a row back to the
        /// model.
        /// </summary>
        private CyTableViewRow CreateRow(CySimpleEnumSet set)
        {
            CyTableViewButtonCell deleteCell = new CyTableViewButtonCell(false);
            deleteCell.Image = MiroVikResources.DeleteImage;
            deleteCell.ClickedHandler = SetDeleteClicked;

            CyTableViewTextCell nameCell = new CyTableViewTextCell(false, set.Name);

            CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[] { nameCell, deleteCell });
            row.Tag = set;

            return row;
        }

        /// <summary>
        /// Builds a blank item row with three empty text cells. As with the set placeholder, its
        /// delete cell stays read-only and has no image until the row is committed.
        /// </summary>
        private CyTableViewRow CreateItemsPlaceholderRow()
        {
            CyTableViewButtonCell deleteCell = new CyTableViewButtonCell(false);
            deleteCell.Readonly = true;
            deleteCell.ClickedHandler = ItemDeleteClicked;

            CyTableViewRow row = new CyTableViewRow
            (
                new CyTableViewCell[]
                {
                    new CyTableViewTextCell(false),
                    new CyTableViewTextCell(false),
                    new CyTableViewTextCell(false),
                    deleteCell
                }
            );

            return row;
        }

        /// <summary>
        /// The value cell starts out holding the integer's text, and after an edit it is given the
        /// int itself.
        /// </summary>
        private CyTableViewRow CreateRow(CySimpleEnumItem item)
        {
            CyTableViewButtonCell deleteCell = new CyTableViewButtonCell(false);
            deleteCell.Image = MiroVikResources.DeleteImage;
            deleteCell.ClickedHandler = ItemDeleteClicked;

            CyTableViewRow row = new CyTableViewRow
            (
                new CyTableViewCell[]
                {
                    new CyTableViewTextCell(false, item.IdName),
                    new CyTableViewTextCell(false, item.Value.ToString()),
                    new CyTableViewTextCell(false, item.RealDisplayName),
                    deleteCell
                }
            );

            row.Tag = item;

            return row;
        }

        /// <summary>
        /// Deletes a set after confirmation, and the null check skips the placeholder row.
        /// RecreateTables then rebuilds both tables, which moves the current row back to the first
        /// set.
        /// </summary>
        private void SetDeleteClicked(CyTableViewButtonCell cellClicked)
        {
            CyTableViewRow owningRow = cellClicked.OwningRow;
            CySimpleEnumSet set = owningRow.Tag as CySimpleEnumSet;

            if (set != null)
            {
                if (bse.ConfirmDeleteEnum(CyApp.CurrentMsgMgr, String.Format("Deleting enumeration set '{0}'", set.Name)) == CyStsMsgDisp.CyDialogResult.OK)
                {
                    m_types.Remove(set);
                    RecreateTables();
                }
            }
        }

        /// <summary>
        /// After confirmation, removes the item, matched by IdName, from the set selected in the
        /// set table. It then refreshes the item table, which also revalidates.
        /// </summary>
        private void ItemDeleteClicked(CyTableViewButtonCell cellClicked)
        {
            CyTableViewRow owningRow = cellClicked.OwningRow;
            CySimpleEnumItem item = owningRow.Tag as CySimpleEnumItem;
            CySimpleEnumSet set = m_enumSetTv.Selection.SelectedItem.OwningRow.Tag as CySimpleEnumSet;

            if (set != null && item != null)
            {
                if (bse.ConfirmDeleteEnum(CyApp.CurrentMsgMgr, String.Format("Deleting enumeration item '{0}' from '{1}'", item.IdName, set.Name)) == CyStsMsgDisp.CyDialogResult.OK)
                {
                    set.RemoveItem(item.IdName);
                    UpdateItemsTableBasedOnCurrentSelection();
                }
            }
        }

        /// <summary>
        /// Rejects a value-column edit unless its text parses as an int. For example, "12" and "-3"
        /// pass, while "1.5" and "abc" are refused with a message. This check is what int.Parse in
        /// m_enumItemsTv_CellValueChanged relies on.
        /// </summary>
        private void m_enumItemsTv_CellValidating(object sender, CyTableViewCellValidatingEventArgs e)
        {
            int _;

            if (e.Info.Cell.ColumnIndex == ITEMS_VALUE_IDX && !int.TryParse((e.FormattedValue).ToString(), out _))
            {
                bse.InvalidEnum(CyApp.CurrentMsgMgr, "The enumeration item value must be an integer.");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Turns a committed edit in any item cell into a model change. The whole row is read, the
        /// row's old item is removed from the selected set, and a new item is added from the row's
        /// three values.
        /// </summary>
        void m_enumItemsTv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            using (m_suspend.Suspend())
            {
                CyTableViewRow modifiedRow = e.Cell.OwningRow;

                CySimpleEnumSet set = m_enumSetTv.Selection.SelectedItem.OwningRow.Tag as CySimpleEnumSet;

                CyTableViewTextCell nameCell = (CyTableViewTextCell)modifiedRow.Cells[ITEMS_NAME_IDX];
                CyTableViewTextCell valueCell = (CyTableViewTextCell)modifiedRow.Cells[ITEMS_VALUE_IDX];
                CyTableViewTextCell displayCell = (CyTableViewTextCell)modifiedRow.Cells[ITEMS_DISPLAY_NAME_IDX];

                // Values can be null, since were using tableviews, if any value is null then just use the defaults
                string defaultName = GetDefaultEnumItemName(set);
                // The defaults are computed before the old item is removed, so they also avoid the
                // edited item's current name and value.
                int defaultValue = GetDefaultEnumItemValue(set);

                // A cell with no value, such as an untouched cell in a new row, falls back to the
                // default, while a display name with no value becomes empty.
                string name = nameCell.Value == null ? defaultName : nameCell.Value.ToString();
                int value = valueCell.Value == null ? defaultValue : int.Parse(valueCell.Value.ToString());
                string display = displayCell.Value == null ? String.Empty : displayCell.Value.ToString();

                CySimpleEnumItem oldEnumItem = (CySimpleEnumItem)modifiedRow.Tag;
                // A null Tag means the placeholder row was just committed. In that case nothing is
                // removed, and instead the row's delete button gets its image and is enabled.
                if (oldEnumItem != null)
                {
                    set.RemoveItem(oldEnumItem.IdName);
                }
                else
                {
                    CyTableViewButtonCell deleteCell = (CyTableViewButtonCell)e.Cell.OwningRow.Cells[ITEMS_DELETE_IDX];
                    deleteCell.Image = MiroVikResources.DeleteImage;
                    deleteCell.Readonly = false;
                }

                // The cells are rewritten below from the returned item, so the row shows exactly
                // what AddItem stored.
                CySimpleEnumItem newEnumItem = set.AddItem(name, value, display, m_symbolName.Version);

                // Tagging the row with the new item makes the next edit of this row replace that
                // item rather than add another.
                e.Cell.OwningRow.Tag = newEnumItem;

                // These writes happen inside the suspend scope, so the handler does not re-enter
                // for them.
                nameCell.Value = newEnumItem.IdName;
                valueCell.Value = newEnumItem.Value;
                displayCell.Value = newEnumItem.RealDisplayName;

                ValidateAllValues();

                m_enumItemsTv.Sort(m_enumItemsTv.Columns[ITEMS_VALUE_IDX], CyTableViewSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Returns "KEY_" followed by the lowest non-negative number not yet used as a name. For
        /// example, with KEY_0 and KEY_2 present it returns KEY_1, and for an empty set it returns
        /// KEY_0.
        /// </summary>
        private static string GetDefaultEnumItemName(CySimpleEnumSet set)
        {
            HashSet<string> usedNames = new HashSet<string>();

            foreach (CySimpleEnumItem item in set.Items)
            {
                usedNames.Add(item.IdName);
            }

            int nameIndex = 0;
            while (usedNames.Contains("KEY_" + nameIndex))
            {
                ++nameIndex;
            }

            return "KEY_" + nameIndex;
        }

        /// <summary>
        /// Returns the lowest value from 1 upward that no item uses. For example, values 1, 2 and 4
        /// give 3, and an empty set gives 1; zero and negative values are never chosen.
        /// </summary>
        private static int GetDefaultEnumItemValue(CySimpleEnumSet set)
        {
            HashSet<int> usedValues = new HashSet<int>();

            foreach (CySimpleEnumItem item in set.Items)
            {
                usedValues.Add(item.Value);
            }

            int valueIndex = 1;
            while (usedValues.Contains(valueIndex))
            {
                ++valueIndex;
            }

            return valueIndex;
        }

        /// <summary>
        /// Commits a typed set name by building a new set from that name and the dialog's component
        /// name, then putting it into m_types in place of the row's old set. A cell with no value
        /// gives an empty name.
        /// </summary>
        void m_enumSetTv_CellValueChanged(object sender, CyTableViewCellEventArgs e)
        {
            if (m_suspend.IsSuspended)
            {
                return;
            }

            using (m_suspend.Suspend())
            {
                CySimpleEnumSet newSet = new CySimpleEnumSet(e.Cell.Value == null ? String.Empty : e.Cell.Value.ToString(), m_symbolName.ComponentName);

                CySimpleEnumSet oldSet = (CySimpleEnumSet)e.Cell.OwningRow.Tag;
                if (oldSet != null)
                {
                    m_types.Remove(oldSet);
                    // CopyItems carries the items over, so a rename keeps the set's contents. The
                    // new set is appended to m_types, so the list order changes, while the table
                    // order follows the name sort.
                    newSet.CopyItems(oldSet);
                }
                else
                {
                    CyTableViewButtonCell deleteCell = (CyTableViewButtonCell)e.Cell.OwningRow.Cells[SETS_DELETE_IDX];
                    deleteCell.Image = MiroVikResources.DeleteImage;
                    deleteCell.Readonly = false;
                }

                m_types.Add(newSet);

                e.Cell.OwningRow.Tag = newSet;

                m_enumSetTv.Sort(m_enumSetTv.Columns[SETS_NAME_IDX], CyTableViewSortDirection.Ascending);
                // The selected row may now hold a different set object, so the item table is
                // rebuilt from that object.
                UpdateItemsTableBasedOnCurrentSelection();
            }
        }

        /// <summary>
        /// Recomputes every error message and returns true if any set or item has one. Each set row
        /// collects its own errors plus those of all its items, and item errors are also stored in
        /// each item's ErrorMsg. The item table loop copies ErrorMsg to its rows, so the set loop
        /// must run first.
        /// </summary>
        private bool ValidateAllValues()
        {
            m_enumSetTv.SuspendBoundsUpdates();
            m_enumItemsTv.SuspendBoundsUpdates();

            bool hasErrors = false;
            HashSet<string> setNames = new HashSet<string>();

            // Validate all the Enum Sets
            foreach (CyTableViewRow setRow in m_enumSetTv.Rows)
            {
                string errorText = String.Empty;
                CySimpleEnumSet set = setRow.Tag as CySimpleEnumSet;

                if (set != null)
                {
                    CyErr error;
                    if ((error = CyBasic.IsValidIdentifierName(set.Name)).IsNotOk)
                    {
                        errorText += "Invalid enum set name. " + error.Message + Environment.NewLine;
                        hasErrors = true;
                    }

                    // Only later sets with a name already seen get the duplicate message; the
                    // first set with that name does not.
                    if (setNames.Contains(set.Name))
                    {
                        errorText += "Duplicate enum set name found." + Environment.NewLine;
                        hasErrors = true;
                    }
                    else
                    {
                        setNames.Add(set.Name);
                    }

                    // A set with no items counts as an error, so every set needs at least one item
                    // before OK is accepted.
                    if (set.Count == 0)
                    {
                        errorText += String.Format("Type '{0}' has an empty enumeration set.{1}", set.Name, Environment.NewLine);
                        hasErrors = true;
                    }

                    // Validate all the items in the sets
                    foreach (var legacyItem in set.Items)
                    {
                        string itemError = String.Empty;

                        if ((error = CyBasic.IsValidIdentifierName(legacyItem.IdName)).IsNotOk)
                        {
                            itemError += "Invalid enum item name. " + error.Message + Environment.NewLine;
                            hasErrors = true;
                        }

                        // Unlike set names, every item sharing a name is flagged, because the
                        // count includes the item itself.
                        if (set.NumItemsWithName(legacyItem.IdName) > 1)
                        {
                            itemError += "Duplicate enum item name found." + Environment.NewLine;
                            hasErrors = true;
                        }

                        // Empty display names are exempt from the conflict check.
                        if (!string.IsNullOrEmpty(legacyItem.RealDisplayName) && set.NumItemsWithDisplayName(legacyItem.RealDisplayName) > 1)
                        {
                            itemError += "Enum item display name conflicts with another enum item display name." + Environment.NewLine;
                            hasErrors = true;
                        }

                        legacyItem.ErrorMsg = itemError;
                        // An empty item error still adds a line break, and the Trim below removes
                        // any trailing breaks.
                        errorText += itemError + Environment.NewLine;
                    }
                }

                setRow.ErrorText = errorText.Trim();
            }

            // Validate the current set
            foreach (CyTableViewRow row in m_enumItemsTv.Rows)
            {
                // The placeholder row has no item, so it gets an empty error text.
                CySimpleEnumItem item = row.Tag as CySimpleEnumItem;
                string errorText = String.Empty;

                if (item != null)
                {
                    errorText = item.ErrorMsg;
                }

                row.ErrorText = errorText;
            }

            m_enumItemsTv.ResumeBoundsUpdates();
            m_enumSetTv.ResumeBoundsUpdates();

            return hasErrors;
        }

        /// <summary>
        /// Validation blocks only an OK close, and any other close goes through unchecked.
        /// Cancelling the close keeps the dialog open with the row errors shown.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                bool hasErrors = ValidateAllValues();

                if (hasErrors)
                {
                    bse.InvalidEnum(CyApp.CurrentMsgMgr, "On or more values contain errors. Fix the errors before the values can be committed.");
                    e.Cancel = true;
                }
            }

            base.OnFormClosing(e);
        }

        // Component Services
        // -----------------------------------------------------------------------------
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Handlers are detached only on an explicit dispose, before the designer components and
        /// the base dialog are released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
 	        if (disposing)
            {
                PerformDispose();
            }
            
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the split container above the right-anchored OK and Cancel buttons. Both
        /// buttons set DialogResult, which OnFormClosing reads, and the Cancel button has
        /// CausesValidation turned off.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cyCancelButton = new Controls.CyCancelButton();
            this.m_cyOkButton = new Controls.CyOkButton();
            this.m_splitContainer = new System.Windows.Forms.SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).BeginInit();
            this.m_splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_cyCancelButton
            // 
            this.m_cyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyCancelButton.AutoSize = true;
            this.m_cyCancelButton.CausesValidation = false;
            this.m_cyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cyCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyCancelButton.Location = new System.Drawing.Point(670, 515);
            this.m_cyCancelButton.Name = "m_cyCancelButton";
            this.m_cyCancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyCancelButton.TabIndex = 3;
            this.m_cyCancelButton.Text = "Cancel";
            this.m_cyCancelButton.UseVisualStyleBackColor = true;
            // 
            // m_cyOkButton
            // 
            this.m_cyOkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyOkButton.AutoSize = true;
            this.m_cyOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_cyOkButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyOkButton.Location = new System.Drawing.Point(564, 515);
            this.m_cyOkButton.Name = "m_cyOkButton";
            this.m_cyOkButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyOkButton.TabIndex = 2;
            this.m_cyOkButton.Text = "OK";
            this.m_cyOkButton.UseVisualStyleBackColor = true;
            // 
            // m_splitContainer
            // 
            this.m_splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.m_splitContainer.Location = new System.Drawing.Point(12, 12);
            this.m_splitContainer.Name = "splitContainer1";
            this.m_splitContainer.Panel1MinSize = 153;
            this.m_splitContainer.Size = new System.Drawing.Size(758, 495);
            this.m_splitContainer.SplitterDistance = 258;
            this.m_splitContainer.TabIndex = 4;
            // 
            // CyExprTypeEditUi
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(782, 555);
            this.Controls.Add(this.m_splitContainer);
            this.Controls.Add(this.m_cyCancelButton);
            this.Controls.Add(this.m_cyOkButton);
            this.MinimumSize = new System.Drawing.Size(258, 331);
            this.Name = "CyExprTypeEditUi";
            this.Text = "Enumeration Types";
            ((System.ComponentModel.ISupportInitialize)(this.m_splitContainer)).EndInit();
            this.m_splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Created in InitializeComponent. Panel1 of m_splitContainer hosts the set table and
        /// Panel2 hosts the item table.
        /// </summary>
        private CyCancelButton m_cyCancelButton;
        private CyOkButton m_cyOkButton;
        private SplitContainer m_splitContainer;
    }
}
