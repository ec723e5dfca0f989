/*
 * Edits a symbol's list of context menu items in a modal dialog that shows them as a grouped
 * table. Each item is a read-only parent row with six child rows for text, open target, arguments,
 * image, visible expression and enabled expression. The constructor searches the symbol file's
 * folder and its subfolders for image and documentation files to fill the combo boxes, builds a
 * two-column table and wires the toolbar. The Data setter rebuilds the rows from a
 * CySymContextMenuItems, and the getter reads them back by child position, so AddMenuItemRows,
 * Data and ValidateCells must agree on that order. Cell validation always goes through
 * m_suspendValidateCells, whose Suspend scope wraps bulk changes.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

#endregion

namespace NorleNo.Common.Db.GarreTec
{
// ReSharper disable CoVariantArrayConversion
    public class CySymContextMenuEditor : CyDialog
    {
        #region Constructors

        /// <summary>
        /// Requires a symbol whose FileName has a directory part, because that folder is scanned
        /// recursively with Directory.GetFiles before any table exists.
        /// </summary>
        public CySymContextMenuEditor ( CySymbol symbol )
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent ();

            // Save off the symbol for use in this dialog
            m_symbol = symbol;

            // Both file scans are rooted at this folder, and each path found is converted with
            // this folder as its base.
            var imageFolder = Path.GetDirectoryName ( m_symbol.FileName );
            var compName = Path.GetFileNameWithoutExtension ( m_symbol.FileName );

            // Appends the symbol file's name without its extension, so a symbol file named Foo
            // gives the title "Custom Context Menu Items [Foo]".
            Text += " [" + compName + "]";

            // Get all of the image files to fill combobox
            m_imageFileCollection = new List<String> ();
            // Each pattern is searched on its own, so one file can be returned more than once.
            // With .NET's three-character extension matching, "*.jpe" also returns photo.jpeg,
            // which "*.jpeg" returns again; the Contains check keeps a single entry.
            foreach ( string ext in IMAGE_EXTS )
            {
                string[] files = Directory.GetFiles ( imageFolder, ext, SearchOption.AllDirectories );
                foreach ( string f in files )
                {
                    // Duplicates are checked on the converted path, which is also the text the
                    // combo boxes offer and the value Data returns.
                    string stdPathFile = CyApp.Current.PathUtil.CreatePersistent ( f, imageFolder );
                    if ( !m_imageFileCollection.Contains ( stdPathFile ) )
                        m_imageFileCollection.Add ( stdPathFile );
                }
            }

            // Get all of the documentation files to fill the combobox
            m_documentationFileCollection = new List<String> ();
            // Same scan as above for documentation files, which fill the Open drop-down; "*.htm"
            // likewise also returns .html files.
            foreach ( string ext in DOCUMENTATION_EXTS )
            {
                string[] files = Directory.GetFiles ( imageFolder, ext, SearchOption.AllDirectories );
                foreach ( string f in files )
                {
                    string stdPathFile = CyApp.Current.PathUtil.CreatePersistent ( f, imageFolder );
                    if ( !m_documentationFileCollection.Contains ( stdPathFile ) )
                        m_documentationFileCollection.Add ( stdPathFile );
                }
            }

            // Create the parameters table
            m_table = new CyTableView<CyTableViewCellSelector>
                      {
                          Dock = DockStyle.Fill,
                          AllowUserToDeleteRows = false,
                          RowHeadersVisible = false,
                          ColumnHeadersVisible = false,
                          CurrentCellRequired = false,
                          DefaultColumnHeadersStyle = {Alignment = StringAlignment.Near},
                          DefaultCellStyle =
                          {
                              ShowDisabledOnReadonly = true
                          }
                      };
            // Read-only cells are drawn as disabled, so giving the disabled color the normal fore
            // color keeps read-only labels from looking greyed out.
            m_table.DefaultCellStyle.DisabledForeColor = m_table.DefaultCellStyle.ForeColor;
            m_table.ShowRootLine = false;
            m_table.ShowCellErrors = true;
            // Column additions are wrapped in a suspend/resume pair of bounds updates.
            m_table.SuspendBoundsUpdates ();

            // Add in the columns to the parameters table
            var column = new CyTableViewColumn {SizeMode = CyTableViewSizeMode.Auto, Readonly = true};
            // The label column is read-only so the fixed captions such as "Text" and "Open" cannot
            // be edited.
            m_nameColIdx = m_table.Columns.Add ( column );

            column = new CyTableViewColumn {SizeMode = CyTableViewSizeMode.AutoSizeAllCells};
            // The value column index is what Data and ValidateCells use to read each child row's
            // value.
            m_valueColIdx = m_table.Columns.Add ( column );

            m_table.ResumeBoundsUpdates ();

            // The table fills the designer's placeholder panel, which stretches with the dialog.
            m_placeHolderPanel.Controls.Add ( m_table );

            // Setup button images and events
            m_addToolStripButton.Image = CyCmBaseResources.Add;
            // Every handler attached here is detached in PerformDispose; add and remove them in
            // pairs.
            m_addToolStripButton.Click += m_addToolStripButton_Click;

            m_removeToolStripButton.Image = CyCmBaseResources.Remove;
            m_removeToolStripButton.Click += m_deleteToolStripButton_Click;

            m_moveDownToolStripButton.Image = CyCmBaseResources.MoveDownImage;
            m_moveDownToolStripButton.Click += m_moveDownToolStripButton_Click;

            m_moveUpToolStripButton.Image = CyCmBaseResources.MoveUpImage;
            m_moveUpToolStripButton.Click += m_moveUpToolStripButton_Click;

            // Finally, hook into events to know when we need to update buttons
            m_table.Selection.SelectionChanged += Selection_SelectionChanged;
            // Any edit to a cell requests revalidation of every item.
            m_table.CellValueChanged += m_table_CellValueChanged;

            // Init our button enabled states
            UpdateButtonEnabledStates ();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Mirrors the constructor's subscriptions, one detach per attach, so the table and buttons
        /// hold no references to this dialog after disposal.
        /// </summary>
        private void PerformDispose ()
        {
            m_addToolStripButton.Click -= m_addToolStripButton_Click;
            m_removeToolStripButton.Click -= m_deleteToolStripButton_Click;
            m_moveDownToolStripButton.Click -= m_moveDownToolStripButton_Click;
            m_moveUpToolStripButton.Click -= m_moveUpToolStripButton_Click;

            m_table.Selection.SelectionChanged -= Selection_SelectionChanged;
            m_table.CellValueChanged -= m_table_CellValueChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new CySymContextMenuItems from the table, taking one item per top-level row in
        /// its current order and reading child rows 0 to 5 by position.
        /// </summary>
        public CySymContextMenuItems Data
        {
            get
            {
                var items = new List<CySymContextMenuItem> ();
                foreach ( CyTableViewRow menuRow in m_table.Rows )
                {
                    // Child row 3 is the image combo; any value starting with "[" is one of the
                    // placeholder entries ("[None]" or the no-image notice), so it becomes a null
                    // image path.
                    string path = ( menuRow.Rows[3].Cells[m_valueColIdx].Value ).ToString ();
                    if ( path.StartsWith ( "[" ) ) path = null;
                    // Arguments follow the constructor's order: text, open, arguments, image path,
                    // visible expression, enabled expression, the same order used by the Add
                    // button.
                    var item = new CySymContextMenuItem ( ( menuRow.Rows[0].Cells[m_valueColIdx].Value ).ToString (),
                                                          ( menuRow.Rows[1].Cells[m_valueColIdx].Value ).ToString (),
                                                          ( menuRow.Rows[2].Cells[m_valueColIdx].Value ).ToString (),
                                                          path,
                                                          ( menuRow.Rows[4].Cells[m_valueColIdx].Value ).ToString (),
                                                          ( menuRow.Rows[5].Cells[m_valueColIdx].Value ).ToString () );

                    items.Add ( item );
                }

                var data = new CySymContextMenuItems ( items );
                return ( data );
            }
            // Replaces every row with one group per item in value.Items, keeping bounds updates
            // and validation suspended for the whole rebuild.
            set
            {
                m_table.SuspendBoundsUpdates ();
                using ( SuspendValidateCells () )
                {
                    // Cancelling the edit and clearing the current cell before Clear keeps no edit
                    // or current cell pointing at rows that are about to be removed.
                    m_table.CancelEdit ();
                    m_table.CurrentCell = null;
                    m_table.Rows.Clear ();

                    foreach ( CySymContextMenuItem item in value.Items )
                    {
                        AddMenuItemRows ( item );
                    }
                }
                m_table.ResumeBoundsUpdates ();
            }
        }

        #endregion

        #region Parameter Value Methods

        /// <summary>
        /// Appends one item as a read-only parent row with six child rows. The child order here is
        /// the layout that Data and ValidateCells read by index.
        /// </summary>
        private void AddMenuItemRows ( CySymContextMenuItem item )
        {
            // True only when nothing had suspended bounds updates yet; when the Data setter is the
            // caller it already holds the suspension, so this call leaves the resume to it.
            bool bUpdatesSuspendedMostRecently = !m_table.BoundsUpdatesSuspended;

            if (bUpdatesSuspendedMostRecently)
            {    m_table.SuspendBoundsUpdates ();}

            // Create menu entry container row
            var menuEntryRow = new CyTableViewRow ( new CyTableViewCell[]
                                                    {
                                                        new CyTableViewTextCell ( true, "Menu Item" )
                                                    } ) {Readonly = true};          
            // The parent row is added to the table first, and the child rows are then added to the
            // parent's own Rows.
            m_table.Rows.Add ( menuEntryRow );

            #region Menu Text Row

            var textRow = new CyTableViewRow ( new CyTableViewCell[]
                                               {
                                                   new CyTableViewTextCell ( false, "Text" ),
                                                   new CyTableViewTextCell ( false, item.MenuText )
                                               } );
            menuEntryRow.Rows.Add ( textRow );

            #endregion

            #region Open Action Row

            // Setup combobox cell
            var openActionComboboxCell = new CyTableViewComboBoxCell ( false )
                                         {
                                             DropDownStyle = ComboBoxStyle.DropDown,
                                             DisplayStyle =
                                                 CyTableViewComboBoxDisplayStyle.Text
                                         };

            // Add documentation file paths to dropdowns
            openActionComboboxCell.Items.AddRange ( m_documentationFileCollection );
            // The DropDown style lets the user type a value that is not in the list, such as a web
            // address, and the item's stored Open value is shown even when no scanned file matches
            // it.
            openActionComboboxCell.Value = item.Open;

            // Create row
            var openActionRow = new CyTableViewRow ( new CyTableViewCell[]
                                                     {
                                                         new CyTableViewTextCell ( false, "Open" ),
                                                         openActionComboboxCell
                                                     } );
            menuEntryRow.Rows.Add ( openActionRow );

            #endregion

            #region Args Row

            CyTableViewRow argsRow = new CyTableViewRow ( new CyTableViewCell[]
                                                          {
                                                              new CyTableViewTextCell ( false, "Arguments" ),
                                                              new CyTableViewTextCell ( false, item.Arguments ??
                                                                                               String.Empty )
                                                          } );
            menuEntryRow.Rows.Add ( argsRow );

            #endregion

            #region Image Row

            // Setup combobox cell
            var imageComboboxCell = new CyTableViewComboBoxCell ( false )
                                    {
                                        DisplayStyle = CyTableViewComboBoxDisplayStyle.Text
                                    };
            // "[None]" comes first so an item can have no image; Data maps it back to null because
            // it starts with "[".
            imageComboboxCell.Items.Add ( "[None]" );

            // Add image paths to dropdown
            imageComboboxCell.Items.AddRange ( m_imageFileCollection );
            // A null or empty ImagePath selects "[None]"; any other path is shown as stored.
            imageComboboxCell.Value = String.IsNullOrEmpty ( item.ImagePath )
                                          ? "[None]"
                                          : item.ImagePath;

            // Check for no images
            if ( m_imageFileCollection.Count == 0 )
            {
                imageComboboxCell.Readonly = true;
                imageComboboxCell.Items.Add ( "[Add an image to the component to use this feature.]" );
                imageComboboxCell.SelectedItem = "[Add an image to the component to use this feature.]";
            }

            // Create row
            var imageRow = new CyTableViewRow ( new CyTableViewCell[]
                                                {
                                                    new CyTableViewTextCell ( false, "Image" ),
                                                    imageComboboxCell
                                                } );
            menuEntryRow.Rows.Add ( imageRow );

            #endregion

            #region Visible Row

            CyTableViewRow visibleRow = new CyTableViewRow ( new CyTableViewCell[]
                                                             {
                                                                 new CyTableViewTextCell ( false, "Visible" ),
                                                                 new CyTableViewTextCell ( false, item.VisibleExpr )
                                                             } );
            menuEntryRow.Rows.Add ( visibleRow );

            #endregion

            #region Enabled Row

            CyTableViewRow enabledRow = new CyTableViewRow ( new CyTableViewCell[]
                                                             {
                                                                 new CyTableViewTextCell ( false, "Enabled" ),
                                                                 new CyTableViewTextCell ( false, item.EnabledExpr )
                                                             } );
            menuEntryRow.Rows.Add ( enabledRow );
            #endregion

            // Error icons go on the left for every cell of the six child rows; the parent row's
            // own cell is not included in this loop.
            foreach ( CyTableViewRow row in menuEntryRow.Rows )
            {
                foreach ( CyTableViewCell cell in row.Cells )
                {
                    cell.ErrorIconAlignment = ContentAlignment.MiddleLeft;
                } // foreach ( column )
            } // foreach ( row )

            // Resumes only when this call did the suspending, so nested suspensions stay balanced.
            if (bUpdatesSuspendedMostRecently)
            {    m_table.ResumeBoundsUpdates ();}

            // Validation is requested after each added item and runs over all rows, not just the
            // new one.
            m_suspendValidateCells.CallOrDeferMethod ( ValidateCells );
        }

        /// <summary>
        /// Returns a scope object; dispose it, usually with using, to end the suspension.
        /// </summary>
        private IDisposable SuspendValidateCells ()
        {
            return ( m_suspendValidateCells.Suspend ( "CySymContextMenuEditor.SuspendValidateCells" ) );
        }

        /// <summary>
        /// Any cell edit requests a full validation pass through the suspend gate.
        /// </summary>
        private void m_table_CellValueChanged ( object sender, CyTableViewCellEventArgs e )
        {
            m_suspendValidateCells.CallOrDeferMethod ( ValidateCells );
        }

        /// <summary>
        /// The buttons depend on which item the current cell belongs to, so they are refreshed on
        /// every selection change.
        /// </summary>
        private void Selection_SelectionChanged ( object sender, CyTableViewSelectionEventArgs<CyTableViewCell> e )
        {
            UpdateButtonEnabledStates ();
        }

        /// <summary>
        /// Add is never disabled here. Remove needs a current item, and the move buttons also check
        /// its position among top-level rows. With three items and the last selected (index 2),
        /// Move Down is off because 2 is not less than 2, and Move Up is on.
        /// </summary>
        private void UpdateButtonEnabledStates ()
        {
            CyTableViewRow menuEntryRow = GetMenuItemRowFromCurrentCell ();

            m_removeToolStripButton.Enabled = null != menuEntryRow;
            m_moveDownToolStripButton.Enabled = null != menuEntryRow && menuEntryRow.Index < (m_table.Rows.Count - 1);
            m_moveUpToolStripButton.Enabled = null != menuEntryRow && menuEntryRow.Index > 0;
        }


        /// <summary>
        /// Sets or clears ErrorText on the value cells of every item, where an empty string clears
        /// the error. Text and Open must be non-empty, the image must equal one of its combo
        /// entries unless the cell is read-only, and both expressions must pass the symbol's
        /// boolean expression check.
        /// </summary>
        private void ValidateCells ()
        {
            foreach ( CyTableViewRow menuRow in m_table.Rows )
            {
                // Update menu text cell
                CyTableViewCell valueCell = menuRow.Rows[0].Cells[m_valueColIdx];
                var menuText = ( valueCell.Value ).ToString ();
                valueCell.ErrorText = String.IsNullOrEmpty ( menuText )
                                          ? "Enter the text to display in the context menu for this item."
                                          : String.Empty;

                // Update open text cell
                valueCell = menuRow.Rows[1].Cells[m_valueColIdx];
                string open = ( valueCell.Value ).ToString ();
                valueCell.ErrorText = String.IsNullOrEmpty ( open )
                                          ? "Enter a file path relative to the component folder or a web address to open."
                                          : String.Empty;

                // Update image
                var comboBoxValueCell = (CyTableViewComboBoxCell) menuRow.Rows[3].Cells[m_valueColIdx];
                string image = (comboBoxValueCell.Value).ToString ();
                bool bFoundImage = false;
                // The match is an exact, case-sensitive comparison against the combo's entries, so
                // a typed path that differs from a scanned one in any character is reported.
                foreach ( string item in comboBoxValueCell.Items )
                    if ( item == image )
                    {
                        bFoundImage = true;
                        break;
                    }
                
                comboBoxValueCell.ErrorText = !bFoundImage && !comboBoxValueCell.Readonly ? "Image path entered doesn't exist in the component." : string.Empty;

                // Update visible column
                valueCell = menuRow.Rows[4].Cells[m_valueColIdx];
                string boolExpr = ( valueCell.Value ).ToString ();
                // A fresh types chain and bind context are built from the symbol for each
                // expression checked, and a failed check shows the returned error's message in the
                // cell.
                CyErr err = CySymContextMenuItem.ValidateBooleanExpression ( boolExpr, new CySymbolWithTypesChain ( m_symbol ), new CySymExprEvalBindContext ( m_symbol ) );
                valueCell.ErrorText = err.IsNotOk ? err.Message : String.Empty;


                // Update enabled column
                valueCell = menuRow.Rows[5].Cells[m_valueColIdx];
                // The enabled expression is checked the same way as the visible expression.
                boolExpr = (valueCell.Value).ToString ();
                err = CySymContextMenuItem.ValidateBooleanExpression ( boolExpr, new CySymbolWithTypesChain ( m_symbol ), new CySymExprEvalBindContext ( m_symbol ) );
                valueCell.ErrorText = err.IsNotOk ? err.Message : String.Empty;
            }
        }

        /// <summary>
        /// These name the child row positions; Data and ValidateCells use the same numbers 0 to 5
        /// as literals, so a reorder must change all three places.
        /// </summary>
        private const int MENU_TEXT_SUB_ROW_IDX = 0;
        private const int OPEN_SUB_ROW_IDX = 1;
        private const int ARGS_SUB_ROW_IDX = 2;
        private const int IMAGE_SUB_ROW_IDX = 3;
        private const int VISIBLE_SUB_ROW_IDX = 4;
        private const int ENABLED_SUB_ROW_IDX = 5;

        /// <summary>
        /// Maps the current cell to its top-level item row. A cell in a child row yields the
        /// parent, a cell on a parent row yields that row itself, and no current cell yields null.
        /// Only two levels of rows exist in this table.
        /// </summary>
        private CyTableViewRow GetMenuItemRowFromCurrentCell ()
        {
            CyTableViewRow menuEntryRow = null;
            if ( null != m_table.CurrentCell )
            {
                menuEntryRow = null != m_table.CurrentCell.OwningRow.ParentRow
                                   ? m_table.CurrentCell.OwningRow.ParentRow
                                   : m_table.CurrentCell.OwningRow;
            }
            return menuEntryRow;
        }

        /// <summary>
        /// Reached only while the button is enabled, which guarantees a current item with index
        /// above 0. For an item at index 2, newIdx is 1; it is removed and reinserted there, and
        /// selecting its first cell keeps it current so the button states refresh.
        /// </summary>
        private void m_moveUpToolStripButton_Click ( object sender, EventArgs e )
        {
            CyTableViewRow menuEntryRow = GetMenuItemRowFromCurrentCell ();

            int newIdx = menuEntryRow.Index - 1;

            m_table.SuspendBoundsUpdates ();
            m_table.Rows.Remove ( menuEntryRow );
            m_table.Rows.Insert ( newIdx, menuEntryRow );
            m_table.CurrentCell = menuEntryRow.Cells[0];
            m_table.ResumeBoundsUpdates ();
        }


        /// <summary>
        /// newIdx is taken before removal. For an item at index 1 of 3, newIdx is 2; after removal
        /// two rows remain, and inserting at 2 places it last. Enabled only when the item is not
        /// already last.
        /// </summary>
        private void m_moveDownToolStripButton_Click ( object sender, EventArgs e )
        {
            CyTableViewRow menuEntryRow = GetMenuItemRowFromCurrentCell ();

            int newIdx = menuEntryRow.Index + 1;

            m_table.SuspendBoundsUpdates ();
            m_table.Rows.Remove ( menuEntryRow );
            m_table.Rows.Insert ( newIdx, menuEntryRow );
            m_table.CurrentCell = menuEntryRow.Cells[0];
            m_table.ResumeBoundsUpdates ();
        }


        /// <summary>
        /// Does nothing without a current item. Afterwards the buttons are refreshed because the
        /// deleted item may have held the current cell.
        /// </summary>
        private void m_deleteToolStripButton_Click ( object sender, EventArgs e )
        {
            CyTableViewRow menuEntryRow = GetMenuItemRowFromCurrentCell ();

            if ( null != menuEntryRow )
            {
                // Always select the top-left corner of the table.  In doing so, the whole row is 
                // always selected, which is preferred to just one cell.
                m_table.CurrentCell = menuEntryRow.Cells[0];
                m_table.DeleteSelectedRows ( true );

                UpdateButtonEnabledStates ();
            }
        }


        /// <summary>
        /// Appends a blank item under a validation suspension. Its empty text and empty open target
        /// show errors, its image shows "[None]", and visible and enabled start as "true".
        /// </summary>
        private void m_addToolStripButton_Click ( object sender, EventArgs e )
        {
            using ( SuspendValidateCells () )
            {
                AddMenuItemRows ( new CySymContextMenuItem ( String.Empty, String.Empty, String.Empty, String.Empty, "true", "true" ) );
                UpdateButtonEnabledStates ();
            }
        }

        #endregion

        #region Form overrides

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose ( bool disposing )
        {
            // Handlers are detached only on explicit disposal, before the designer components are
            // released.
            if ( disposing )
            {
                PerformDispose ();
            }

            if ( disposing && ( components != null ) )
            {
                components.Dispose ();
            }

            base.Dispose ( disposing );
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            // Designer setup; the toolbar images loaded from resources here are replaced in the
            // constructor by CyCmBaseResources images.
            ComponentResourceManager resources = new ComponentResourceManager ( typeof ( CySymContextMenuEditor ) );
            cyOkButton1 = new CyOkButton ();
            cyCancelButton1 = new CyCancelButton ();
            m_placeHolderPanel = new Panel ();
            toolStrip1 = new ToolStrip ();
            m_addToolStripButton = new ToolStripButton ();
            m_removeToolStripButton = new ToolStripButton ();
            m_moveUpToolStripButton = new ToolStripButton ();
            m_moveDownToolStripButton = new ToolStripButton ();
            toolStrip1.SuspendLayout ();
            SuspendLayout ();
            // 
            // cyOkButton1
            // 
            cyOkButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cyOkButton1.AutoSize = true;
            cyOkButton1.DialogResult = DialogResult.OK;
            cyOkButton1.FlatStyle = FlatStyle.System;
            cyOkButton1.Location = new Point ( 404, 395 );
            cyOkButton1.Name = "cyOkButton1";
            cyOkButton1.Size = new Size ( 100, 28 );
            cyOkButton1.TabIndex = 2;
            cyOkButton1.Text = "OK";
            cyOkButton1.UseVisualStyleBackColor = true;
            // 
            // cyCancelButton1
            // 
            cyCancelButton1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            cyCancelButton1.AutoSize = true;
            // Cancel does not trigger control validation, so the dialog can be dismissed while
            // cells still show errors.
            cyCancelButton1.CausesValidation = false;
            cyCancelButton1.DialogResult = DialogResult.Cancel;
            cyCancelButton1.FlatStyle = FlatStyle.System;
            cyCancelButton1.Location = new Point ( 510, 395 );
            cyCancelButton1.Name = "cyCancelButton1";
            cyCancelButton1.Size = new Size ( 100, 28 );
            cyCancelButton1.TabIndex = 3;
            cyCancelButton1.Text = "Cancel";
            cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // m_placeHolderPanel
            // 
            m_placeHolderPanel.Anchor = ( AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right );
            m_placeHolderPanel.Location = new Point ( 12, 28 );
            m_placeHolderPanel.Name = "m_placeHolderPanel";
            m_placeHolderPanel.Size = new Size ( 598, 361 );
            m_placeHolderPanel.TabIndex = 1;
            // 
            // toolStrip1
            // 
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.ImageScalingSize = new Size ( 20, 20 );
            // The toolbar order is add, remove, move up, move down, which matches the button
            // names.
            toolStrip1.Items.AddRange ( new ToolStripItem[] {m_addToolStripButton, m_removeToolStripButton, m_moveUpToolStripButton, m_moveDownToolStripButton} );
            toolStrip1.Location = new Point ( 0, 0 );
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size ( 622, 27 );
            toolStrip1.TabIndex = 0;
            toolStrip1.Text = "toolStrip1";
            // 
            // m_addToolStripButton
            // 
            m_addToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_addToolStripButton.Image = (Image) resources.GetObject ( "m_addToolStripButton.Image" );
            m_addToolStripButton.ImageTransparentColor = Color.Magenta;
            m_addToolStripButton.Name = "m_addToolStripButton";
            m_addToolStripButton.Size = new Size ( 24, 24 );
            m_addToolStripButton.Text = "Add context menu item";
            // 
            // m_removeToolStripButton
            // 
            m_removeToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_removeToolStripButton.Image = (Image) resources.GetObject ( "m_removeToolStripButton.Image" );
            m_removeToolStripButton.ImageTransparentColor = Color.Magenta;
            m_removeToolStripButton.Name = "m_removeToolStripButton";
            m_removeToolStripButton.Size = new Size ( 24, 24 );
            m_removeToolStripButton.Text = "Remove context menu item";
            // 
            // m_moveUpToolStripButton
            // 
            m_moveUpToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_moveUpToolStripButton.Image = (Image) resources.GetObject ( "m_moveUpToolStripButton.Image" );
            m_moveUpToolStripButton.ImageTransparentColor = Color.Magenta;
            m_moveUpToolStripButton.Name = "m_moveUpToolStripButton";
            m_moveUpToolStripButton.Size = new Size ( 24, 24 );
            m_moveUpToolStripButton.Text = "Move up";
            // 
            // m_moveDownToolStripButton
            // 
            m_moveDownToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            m_moveDownToolStripButton.Image = (Image) resources.GetObject ( "m_moveDownToolStripButton.Image" );
            m_moveDownToolStripButton.ImageTransparentColor = Color.Magenta;
            m_moveDownToolStripButton.Name = "m_moveDownToolStripButton";
            m_moveDownToolStripButton.Size = new Size ( 24, 24 );
            m_moveDownToolStripButton.Text = "Move down";
            // 
            // CySymContextMenuEditor
            // 
            AutoScaleDimensions = new SizeF ( 8F, 16F );
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size ( 622, 435 );
            Controls.Add ( toolStrip1 );
            Controls.Add ( m_placeHolderPanel );
            Controls.Add ( cyCancelButton1 );
            Controls.Add ( cyOkButton1 );
            // The minimum size bounds how far the dialog can shrink; the anchored placeholder
            // panel and buttons follow resizing.
            MinimumSize = new Size ( 294, 118 );
            Name = "CySymContextMenuEditor";
            Text = "Custom Context Menu Items";
            toolStrip1.ResumeLayout ( false );
            toolStrip1.PerformLayout ();
            ResumeLayout ( false );
            PerformLayout ();
        }

        #endregion

        #region Members

        private readonly int m_nameColIdx;
        private readonly int m_valueColIdx;

        /// <summary>
        /// Gate through which every ValidateCells request passes; SuspendValidateCells opens its
        /// scope around bulk changes.
        /// </summary>
        private CySuspendResumeMethod m_suspendValidateCells = new CySuspendResumeMethod ();
        private CyTableView<CyTableViewCellSelector> m_table;
        private readonly CySymbol m_symbol;

        /// <summary>
        /// Search patterns passed to Directory.GetFiles; images fill the Image combo, and documents
        /// fill the Open drop-down.
        /// </summary>
        private String[] IMAGE_EXTS = { "*.bmp", "*.dib", "*.gif", "*.exif", "*.jpg", "*.jpeg", "*.jpe", "*.jfif", "*.png", "*.tif", "*.tiff" };
        private String[] DOCUMENTATION_EXTS = { "*.pdf", "*.htm", "*.html", "*.xhtml", "*.chm" };
        /// <summary>
        /// Both lists are built once in the constructor and given to every item's combo boxes, so
        /// files added to the folder later appear only when a new dialog is opened.
        /// </summary>
        private List<String> m_imageFileCollection;
        private List<String> m_documentationFileCollection;

        private IContainer components;
        private CyOkButton cyOkButton1;
        private CyCancelButton cyCancelButton1;
        private Panel m_placeHolderPanel;
        private ToolStrip toolStrip1;
        private ToolStripButton m_addToolStripButton;
        private ToolStripButton m_removeToolStripButton;
        private ToolStripButton m_moveUpToolStripButton;
        private ToolStripButton m_moveDownToolStripButton;
    
        #endregion
    }
    // ReSharper restore CoVariantArrayConversion
}
