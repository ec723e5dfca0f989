/*
 * Shows a dialog that lists disabled items being merged back into a schematic sheet whose names
 * clash with names already in the schematic, and lets the user rename them. The constructor
 * gathers merge info for each enableable item, groups the entries by current name, and sorts each
 * one through GetConflictType into no conflict, silent rename, soft conflict or hard conflict.
 * Items with no conflict reserve their final name in m_forbiddenNames. Hard and soft conflicts
 * become child rows under two coloured parent rows, and ValidateTable rechecks their editable
 * new-name cells at construction and after each edit; any error disables OK. When the form closes,
 * OnFormClosed copies the chosen names, plus the silent renames, into Renames for the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Schematic
{
    public class CyMergeDisabled:CyDialog
    {
        /// <summary>
        /// Cells in a row are looked up by these column names. Only the COL_NEW column is editable.
        /// </summary>
        private const string COL_TYPE = "type";
        private const string COL_CURRENT = "currentName";
        private const string COL_NEW = "newName";
        /// <summary>
        /// Set by ShowCellError and reset at the start of every ValidateTable pass, so it is true
        /// only while some cell shows an error.
        /// </summary>
        public bool HardConflictsExist { get; private set; }
        /// <summary>
        /// Set when GetConflicts finds a soft conflict or ShowCellWarning runs. Nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool SoftConflictsExist { get; private set; }
        /// <summary>
        /// True once GetConflicts has given at least one item a generated replacement name.
        /// </summary>
        public bool SilentRenamesExist { get; private set; }
        /// <summary>
        /// Filled only in OnFormClosed, so it stays empty until the dialog has closed.
        /// </summary>
        public List<CyMergeInfo> Renames { get; private set; }
        public List<CyMergeInfo> SilentRenames { get { return m_silentRenames; } }

        private List<CyMergeInfo> m_hardConflicts;
        private List<CyMergeInfo> m_softConflicts;
        /// <summary>
        /// Maps each original name to every merge info that had it. ValidateTable uses this to
        /// accept duplicate new names among hard rows that already shared a name.
        /// </summary>
        private Dictionary<string, List<CyMergeInfo>> m_priorAgreement;
        private List<CyMergeInfo> m_silentRenames;
        /// <summary>
        /// Names the conflict rows may not take. It is built from the schematic and gets the final
        /// name of every item that had no conflict.
        /// </summary>
        private NorleNo.Common.Db.GarreTec.Udb.CyExtraNameProvider m_forbiddenNames;
        private CyTableView<CyTableViewCellSelector> m_table;
        private CySchematic m_schematic;
        /// <summary>
        /// Set by AddParentRow. The child rows of these two parents hold the conflicts, and they
        /// are what ValidateTable and OnFormClosed walk.
        /// </summary>
        private CyTableViewRow m_hardConflictParent;
        private CyTableViewRow m_softConflictRow;

        private System.ComponentModel.IContainer components;
        private CyOkButton m_cyOkButton;
        private CyCancelButton m_cyCancelButton;
        private Label m_lblExplanitoryText;
        private TableLayoutPanel m_tableLayoutPanel;
        private ErrorProvider m_errorProvider;

        /// <summary>
        /// The order of steps matters. GetAgreements and GetConflicts must fill the lists before
        /// any rows are built. Each AddParentRow must run before its AddConflictRows, because it
        /// assigns the parent field that is passed in.
        /// </summary>
        public CyMergeDisabled(CySchematic schematic, CySheet sheet)
        {
            InitializeComponent();
            AddHelp("GDE/Merge_Dialog.htm");

            this.m_schematic            = schematic;
            m_hardConflicts             = new List<CyMergeInfo>();
            m_softConflicts             = new List<CyMergeInfo>();
            m_priorAgreement            = new Dictionary<string, List<CyMergeInfo>>();
            m_silentRenames             = new List<CyMergeInfo>();
            m_forbiddenNames            = new NorleNo.Common.Db.GarreTec.Udb.CyExtraNameProvider(schematic);
            List<CyMergeInfo> preexist  = new List<CyMergeInfo>();
            Renames                     = new List<CyMergeInfo>();

            foreach (ICyDisableable item in schematic.GetEnableableItems(sheet))
            {
                CyMergeInfo mergeInfo = item.GetMergeInfo(schematic);
                // Entries without merge info or without a current name are skipped, so the keys of
                // m_priorAgreement are never null.
                if (mergeInfo != null && mergeInfo.CurrentName != null)
                {
                    preexist.Add(mergeInfo);
                }
            }
            GetAgreements(preexist);
            GetConflicts(preexist);

            m_table                     = new CyTableView<CyTableViewCellSelector>();
            SetupTopText();
            // Bounds updates stay suspended while all rows are added and validated, and resume
            // once at the end.
            m_table.SuspendBoundsUpdates();
            SetupTable();
            AddParentRow(CyConflictType.HARD);
            AddConflictRows(m_hardConflicts, m_hardConflictParent);
            AddParentRow(CyConflictType.SOFT);
            AddConflictRows(m_softConflicts, m_softConflictRow);
            // Each new-name cell starts equal to its current name, so this first pass flags
            // conflicts the user has not yet resolved.
            ValidateTable();
            m_table.ResumeBoundsUpdates();
        }

        private void SetupTopText()
        {
            m_lblExplanitoryText.Text   = ValleRixResource.MergeDisabledExplanitoryText;
        }

        /// <summary>
        /// Builds three fill-sized columns that are not sorted automatically; type and current name
        /// are read-only. The table goes into row 1 of the layout panel, below the explanatory
        /// label.
        /// </summary>
        private void SetupTable()
        {
            try
            {
                SuspendLayout();
                m_table.RowHeadersVisible        = false;
                CyTableViewColumn typeCol        = new CyTableViewColumn();
                typeCol.Name                     = COL_TYPE;
                typeCol.SizeMode                 = CyTableViewSizeMode.Fill;
                typeCol.SortAutomatically        = false;
                typeCol.HeaderCell               = new CyTableViewColumnHeaderCell();
                typeCol.HeaderCell.Text          = ValleRixResource.MergeDisabledTypeColumn;
                typeCol.HeaderCell.CellStyle     = new CyTableViewStyle();
                typeCol.HeaderCell.CellStyle.Alignment = StringAlignment.Near;
                typeCol.Readonly                 = true;
                m_table.Columns.Add(typeCol);

                CyTableViewColumn currentCol     = new CyTableViewColumn();
                currentCol.Name                  = COL_CURRENT;
                currentCol.SizeMode              = CyTableViewSizeMode.Fill;
                currentCol.SortAutomatically     = false;
                currentCol.HeaderCell            = new CyTableViewColumnHeaderCell();
                currentCol.HeaderCell.Text       = ValleRixResource.MergeDisabledCurrentNameColumn;
                currentCol.HeaderCell.CellStyle  = new CyTableViewStyle();
                currentCol.HeaderCell.CellStyle.Alignment = StringAlignment.Near;
                currentCol.Readonly              = true;
                m_table.Columns.Add(currentCol);

                CyTableViewColumn newCol         = new CyTableViewColumn();
                newCol.Name                      = COL_NEW;
                newCol.SizeMode                  = CyTableViewSizeMode.Fill;
                newCol.SortAutomatically         = false;
                newCol.HeaderCell                = new CyTableViewColumnHeaderCell();
                newCol.HeaderCell.Text           = ValleRixResource.MergeDisabledNewNameColumn;
                newCol.HeaderCell.CellStyle      = new CyTableViewStyle();
                newCol.HeaderCell.CellStyle.Alignment = StringAlignment.Near;
                m_table.Columns.Add(newCol);

                // Every committed edit re-runs the name checks and the full table validation.
                m_table.CellValidated           += TableOnCellValidated;

                m_table.Dock                     = DockStyle.Fill;
                m_tableLayoutPanel.Controls.Add(m_table, 0, 1);
            }
            finally
            {
                ResumeLayout();
            }
        }

        /// <summary>
        /// Builds a coloured row holding one text cell with the group's explanation and stores it
        /// in the matching field. Any value other than HARD is treated as the soft group.
        /// </summary>
        private void AddParentRow(CyConflictType group)
        {
            CyTableViewRow parentRow        = new CyTableViewRow();
            parentRow.DefaultCellStyle      = new CyTableViewStyle();
            parentRow.DefaultCellStyle.BackColor = Color.FromArgb(198, 208, 221);
            parentRow.DefaultCellStyle.ForeColor = Color.FromArgb(0, 0, 0);

            CyTableViewTextCell parentCell;
            if (group == CyConflictType.HARD)
            {
                parentCell                   = new CyTableViewTextCell(true, ValleRixResource.EnableSchematicHardCommentText);
                m_hardConflictParent         = parentRow;
            }
            else
            {
                parentCell                   = new CyTableViewTextCell(true, ValleRixResource.EnableSchematicSoftCommentText);
                m_softConflictRow            = parentRow;
            }
            parentRow.Cells.Add(parentCell);

            m_table.Rows.Add(parentRow);
        }

        /// <summary>
        /// Each conflict becomes a child row whose new-name cell starts as the current name, so an
        /// untouched row proposes keeping that name. The merge info rides in the row's Tag. The
        /// source list is cleared afterwards, which leaves the rows as the only record of the
        /// conflicts.
        /// </summary>
        private void AddConflictRows(List<CyMergeInfo> conflicts, CyTableViewRow parent)
        {
            foreach (CyMergeInfo info in conflicts)
            {
                CyTableViewRow conflictRow  = new CyTableViewRow();
                CyTableViewTextCell typeCell = new CyTableViewTextCell(false, info.TypeName);
                conflictRow.Cells.Add(typeCell);
                CyTableViewTextCell currentCell = new CyTableViewTextCell(false, info.CurrentName);
                conflictRow.Cells.Add(currentCell);
                CyTableViewTextCell newCell = new CyTableViewTextCell(false, info.CurrentName);
                conflictRow.Cells.Add(newCell);

                SetMergeInfo(conflictRow, info);
                parent.Rows.Add(conflictRow);
            }
            conflicts.Clear();
        }

        private CyMergeInfo GetMergeInfo(CyTableViewRow row)
        {
            return row.Tag as CyMergeInfo;
        }

        private void SetMergeInfo(CyTableViewRow row, CyMergeInfo mergeInfo)
        {
            row.Tag = mergeInfo;
        }

        /// <summary>
        /// Every hard row goes into Renames even if it is unchanged, while a soft row goes in only
        /// when its text differs from the current name. For example, a soft row "clk" left as "clk"
        /// is skipped, but one edited to "clk_1" is added with NewName "clk_1". Silent renames are
        /// appended last.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (CyTableViewRow row in m_hardConflictParent.Rows)
            {
                CyTableViewTextCell newCell = row.Cells[COL_NEW] as CyTableViewTextCell;
                CyMergeInfo mergeInfo       = GetMergeInfo(row);
                mergeInfo.NewName           = newCell.Text;
                Renames.Add(mergeInfo);
            }
            foreach (CyTableViewRow row in m_softConflictRow.Rows)
            {
                CyTableViewTextCell newCell = row.Cells[COL_NEW] as CyTableViewTextCell;
                CyMergeInfo mergeInfo       = GetMergeInfo(row);
                if (newCell.Text != mergeInfo.CurrentName)
                {
                    mergeInfo.NewName       = newCell.Text;
                    Renames.Add(mergeInfo);
                }
            }
            foreach (CyMergeInfo mergeInfo in m_silentRenames)
            {
                Renames.Add(mergeInfo);
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Checks the edited text first for a legal base name, then against the reserved names.
        /// Only text that passes both checks is written to the row's merge info. The whole table is
        /// then revalidated.
        /// </summary>
        private void TableOnCellValidated(object sender, CyTableViewEventArgs e)
        {
            CyTableViewTextCell myCell = e.Info.Cell as CyTableViewTextCell;
            string text                = myCell.Text;
            if (!GarreTecName.IsNormalBaseName(text))
            {
                ShowCellError(myCell, ValleRixResource.MergeDisabledIllegalName);
            }
            else if (m_forbiddenNames.IsInUseHdlName(text) != CyErr.Ok)
            {
                ShowCellError(myCell, ValleRixResource.MergeDisabledNameInUse);
            }
            else
            {
                CyMergeInfo mergeInfo = GetMergeInfo(myCell.OwningRow);
                mergeInfo.NewName     = text;
            }
            ValidateTable();
        }

        /// <summary>
        /// Begins from a clean state, then flags duplicate new names among the hard rows and
        /// collisions between hard and soft rows. Last, it checks every child row against the
        /// reserved names and against the schematic.
        /// </summary>
        private void ValidateTable()
        {
            ClearAllErrors();

            // Look for hard conflict problems
            foreach (CyTableViewRow mainOne in m_hardConflictParent.Rows)
            {
                CyTableViewTextCell currentCheck = mainOne.Cells[COL_NEW] as CyTableViewTextCell;
                string check                     = currentCheck.Text;

                // Each pair is visited from both sides, and both cells are flagged. Two hard rows
                // may share a new name only if both are listed under the first row's original
                // name. For example, two rows originally "data" both left as "data" pass, but rows
                // from "a" and "b" both renamed "x" are flagged.
                foreach (CyTableViewRow compareOne in m_hardConflictParent.Rows)
                {
                    if (mainOne != compareOne)
                    {
                        CyTableViewTextCell nextCheck = compareOne.Cells[COL_NEW] as CyTableViewTextCell;
                        string compare                = nextCheck.Text;
                        if (check == compare)
                        {
                            CyMergeInfo checkInfo     = GetMergeInfo(mainOne);
                            CyMergeInfo nextInfo      = GetMergeInfo(compareOne);
                            string checkName          = checkInfo.CurrentName;
                            List<CyMergeInfo> prior;
                            if (!m_priorAgreement.TryGetValue(checkName, out prior)
                                || !prior.Contains(checkInfo) || !prior.Contains(nextInfo))
                            {
                                ShowCellError(currentCheck, ValleRixResource.MergeDisabledNameInUse);
                                ShowCellError(nextCheck, ValleRixResource.MergeDisabledNameInUse);
                            }
                        }
                    }
                }

                // Also look for soft conflict problems
                foreach (CyTableViewRow softRow in m_softConflictRow.Rows)
                {
                    CyTableViewTextCell softCheck = softRow.Cells[COL_NEW] as CyTableViewTextCell;
                    string soft                   = softCheck.Text;
                    if (check == soft)
                    {
                        ShowCellError(currentCheck, ValleRixResource.MergeDisabledNameInUse);
                        ShowCellError(softCheck, ValleRixResource.MergeDisabledNameInUse);
                    }
                }
            }

            // Look for other errors
            foreach (CyTableViewRow topRow in m_table.Rows)
            {
                foreach (CyTableViewRow innerRow in topRow.Rows)
                {
                    CyTableViewTextCell newCell  = innerRow.Cells[COL_NEW] as CyTableViewTextCell;
                    if (GarreTecName.IsNormalBaseName(newCell.Text) && m_forbiddenNames.IsInUseHdlName(newCell.Text) != CyErr.Ok)
                    {
                        string ignored;
                        // The conflict type is recomputed from the row's merge info, which is
                        // classified by its current name, not by the edited text.
                        if (GetConflictType(GetMergeInfo(innerRow), out ignored) == CyConflictType.SOFT)
                        {
                            ShowCellWarning(newCell, ValleRixResource.MergeDisabledNameInUse);
                        }
                        else
                        {
                            ShowCellError(newCell, ValleRixResource.MergeDisabledNameInUse);
                        }
                    }
                    else if (!m_schematic.IsAvailableHdlName(newCell.Text))
                    {
                        ShowCellError(newCell, ValleRixResource.MergeDisabledIllegalName);
                    }
                }
            }
        }

        /// <summary>
        /// An error disables OK, and OK stays disabled until a later validation pass starts over in
        /// ClearAllErrors.
        /// </summary>
        private void ShowCellError(CyTableViewTextCell changedCell, string errorText)
        {
            HardConflictsExist           = true;
            m_cyOkButton.Enabled         = false;
            changedCell.ErrorType        = CyTableViewCell.CyErrType.Error;
            changedCell.ErrorText        = errorText;
        }

        /// <summary>
        /// A warning leaves OK enabled, so a soft clash can still be accepted.
        /// </summary>
        private void ShowCellWarning(CyTableViewTextCell changedCell, string errorText)
        {
            SoftConflictsExist           = true;
            changedCell.ErrorType        = CyTableViewCell.CyErrType.Warning;
            changedCell.ErrorText        = errorText;
        }

        /// <summary>
        /// Empties the message text of every new-name cell and re-enables OK. ValidateTable calls
        /// this first, so each pass rebuilds all flags from scratch.
        /// </summary>
        private void ClearAllErrors()
        {
            foreach (CyTableViewRow parentRow in m_table.Rows)
            {
                foreach (CyTableViewRow innerRow in parentRow.Rows)
                {
                    CyTableViewCell cell     = innerRow.Cells[COL_NEW];
                    cell.ErrorText           = string.Empty;
                }
            }
            HardConflictsExist               = false;
            m_cyOkButton.Enabled             = true;
        }

        /// <summary>
        /// Entries with the same current name are appended to one shared list, so each name's list
        /// holds every item that had it.
        /// </summary>
        private void GetAgreements(IEnumerable<CyMergeInfo> incomingList)
        {
            foreach (CyMergeInfo theseInfo in incomingList)
            {
                if (!m_priorAgreement.ContainsKey(theseInfo.CurrentName))
                {
                    m_priorAgreement[theseInfo.CurrentName] = new List<CyMergeInfo>();
                }
                m_priorAgreement[theseInfo.CurrentName].Add(theseInfo);
            }
        }

        /// <summary>
        /// For no conflict, a generated replacement name makes the entry a silent rename and
        /// reserves that name; otherwise the current name is reserved. Hard and soft conflicts go
        /// to the lists that AddConflictRows later turns into rows.
        /// </summary>
        private void GetConflicts(IEnumerable<CyMergeInfo> incomingList)
        {
            string checkReplacementName;
            foreach (CyMergeInfo mergeInfo in incomingList)
            {
                CyConflictType hasConflict = GetConflictType(mergeInfo, out checkReplacementName);
                switch (hasConflict)
                {
                    case CyConflictType.NONE:
                        if (!string.IsNullOrEmpty(checkReplacementName))
                        {
                            mergeInfo.NewName = checkReplacementName;
                            m_silentRenames.Add(mergeInfo);
                            SilentRenamesExist = true;
                            m_forbiddenNames.Add(checkReplacementName);
                        }
                        else
                        {
                            m_forbiddenNames.Add(mergeInfo.CurrentName);
                        }
                    break;
                    case CyConflictType.HARD:
                        m_hardConflicts.Add(mergeInfo);
                    break;
                    case CyConflictType.SOFT:
                        m_softConflicts.Add(mergeInfo);
                        SoftConflictsExist = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Classifies one entry by item type and returns its conflict type. newName stays empty
        /// except when an auto-named wire needs a fresh net name. A null entry counts as no
        /// conflict.
        /// </summary>
        private CyConflictType GetConflictType(CyMergeInfo mergeInfo, out string newName)
        {
            newName = string.Empty;
            if (mergeInfo == null)
            {
                return CyConflictType.NONE;
            }

            CyConflictType type;
            string srcName = mergeInfo.CurrentName;
            if (mergeInfo.Type == CyMergeInfo.InfoType.WIRE)
            {
                // Wires are special in that they can use the .N notation to share a user named wire with another of
                // compatible vectorwidth.  We need to allow N dot M or N vector.
                CyWire wire = mergeInfo.Item as CyWire;
                // An auto-named wire never conflicts. It keeps its name if the schematic reports
                // it available; otherwise it takes a new net name from the schematic and becomes a
                // silent rename.
                if (wire.WireShape.UserName == null)
                {
                    // This was an auto-generated wire on re-enable
                    if (m_schematic.IsAvailableHdlName(srcName))
                    {
                        type = CyConflictType.NONE;
                    }
                    else
                    {
                        newName = m_schematic.GetAvailableNetName();
                        type     = CyConflictType.NONE;
                    }
                }
                else if (m_schematic.IsAssignableWireName(srcName))
                {
                    if (m_schematic.IsAvailableHdlName(srcName))
                    {
                        type = CyConflictType.NONE;
                    }
                    else
                    {
                        type = CyConflictType.SOFT;
                    }
                }
                else
                {
                    type = CyConflictType.HARD;
                }
            }
            else if (mergeInfo.Type == CyMergeInfo.InfoType.SCH_TERM)
            {
                // A terminal whose name is mergeable is soft only if the schematic rejects it as a
                // terminal name. A terminal whose name is not mergeable is hard.
                CySchematicTerminal term = mergeInfo.Item as CySchematicTerminal;
                if (term.IsMergableName(srcName, m_schematic) == CyErr.Ok)
                {
                    if (m_schematic.IsAvailableTermName(srcName) != CyErr.Ok)
                    {
                        type              = CyConflictType.SOFT;
                    } else {
                        type              = CyConflictType.NONE;
                    }
                }
                else
                {
                    type                  = CyConflictType.HARD;
                }
            }
            else if (mergeInfo.Type == CyMergeInfo.InfoType.INSTANCE)
            {
                // HDL name
                if (!m_schematic.IsAvailableHdlName(srcName))
                {
                    type                  = CyConflictType.HARD;
                }
                else
                {
                    type                  = CyConflictType.NONE;
                }
            }
            else
            {
                // Should never get here
                type = CyConflictType.NONE;
            }
            return type;
        }

        /// <summary>
        /// Disposes the designer container, which owns the error provider, before the base dialog.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a one-column panel: the auto-sized label sits in row 0, and row 1 takes the
        /// remaining height for the table that SetupTable adds. OK and Cancel are the accept and
        /// cancel buttons and set their DialogResult values.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_cyOkButton = new CyOkButton();
            this.m_cyCancelButton = new CyCancelButton();
            this.m_lblExplanitoryText = new Label();
            this.m_tableLayoutPanel = new TableLayoutPanel();
            this.m_errorProvider = new ErrorProvider(this.components);
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cyOkButton
            // 
            this.m_cyOkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_cyOkButton.AutoSize = true;
            this.m_cyOkButton.DialogResult = DialogResult.OK;
            this.m_cyOkButton.FlatStyle = FlatStyle.System;
            this.m_cyOkButton.Location = new Point(404, 395);
            this.m_cyOkButton.Name = "m_cyOkButton";
            this.m_cyOkButton.Size = new Size(100, 28);
            this.m_cyOkButton.TabIndex = 1;
            this.m_cyOkButton.Text = "OK";
            this.m_cyOkButton.UseVisualStyleBackColor = true;
            // 
            // m_cyCancelButton
            // 
            this.m_cyCancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_cyCancelButton.AutoSize = true;
            this.m_cyCancelButton.CausesValidation = false;
            this.m_cyCancelButton.DialogResult = DialogResult.Cancel;
            this.m_cyCancelButton.FlatStyle = FlatStyle.System;
            this.m_cyCancelButton.Location = new Point(510, 395);
            this.m_cyCancelButton.Name = "m_cyCancelButton";
            this.m_cyCancelButton.Size = new Size(100, 28);
            this.m_cyCancelButton.TabIndex = 2;
            this.m_cyCancelButton.Text = "Cancel";
            this.m_cyCancelButton.UseVisualStyleBackColor = true;
            // 
            // m_lblExplanitoryText
            // 
            this.m_lblExplanitoryText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_lblExplanitoryText.AutoSize = true;
            this.m_lblExplanitoryText.Location = new Point(3, 0);
            this.m_lblExplanitoryText.Name = "m_lblExplanitoryText";
            this.m_lblExplanitoryText.Padding = new Padding(6);
            this.m_lblExplanitoryText.Size = new Size(592, 29);
            this.m_lblExplanitoryText.TabIndex = 2;
            this.m_lblExplanitoryText.Text = "Explanatory Text";
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_lblExplanitoryText, 0, 0);
            this.m_tableLayoutPanel.Location = new Point(12, 12);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 2;
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Size = new Size(598, 377);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // CyMergeDisabled
            // 
            this.AcceptButton = this.m_cyOkButton;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_cyCancelButton;
            this.ClientSize = new Size(622, 435);
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Controls.Add(this.m_cyCancelButton);
            this.Controls.Add(this.m_cyOkButton);
            this.Name = "CyMergeDisabled";
            this.Text = "Merge Disabled Elements";
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// NONE means the item keeps its name or is silently renamed. A SOFT item may keep a
        /// reserved name with only a warning, while a HARD item gets an error for it.
        /// </summary>
        private enum CyConflictType
        {
            NONE,
            HARD,
            SOFT,
        }
    }
}
