/*
 * Lets the user review and change the build type of each given file before the files are used. The
 * constructor fills one grid row per file, holding the file object itself, its canonical name and
 * a drop-down of every known build type with the file's current type selected, then sorts the rows
 * by build type. When the form closes, each row's chosen type name is looked up again and written
 * back onto its file unless the result is Cancel. Escape sets Cancel before closing, so no edits
 * are applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyBuildTypeDialog : CyDialog
    {
        /// <summary>
        /// These indices follow the order in which the designer adds the columns (file, canonical
        /// name, build type), so reordering the columns there means changing these too.
        /// </summary>
        private const int FileNameColumn = 0;
        private const int CanonicalNameColumn = 1;
        private const int BuildTypeColumn = 2;

        public CyBuildTypeDialog(IEnumerable<CyPrjMgmtFile> files)
        {
            InitializeComponent();
            AddHelp("build/Build_Types.htm");
            Text = CyPrjMgmtResource.BuildTypeDialogText;

            // The build types are copied into an array so that each row's combo cell can take the
            // whole set with one AddRange call.
            CyBuildType[] bts = new CyBuildType[CyBuildTypeMgr.GetAllBuildTypes().Count];
            CyBuildTypeMgr.GetAllBuildTypes().CopyTo(bts, 0);

            ((DataGridViewComboBoxColumn) m_dataGridView.Columns[BuildTypeColumn]).ValueMember = "Name";
            ((DataGridViewComboBoxColumn) m_dataGridView.Columns[BuildTypeColumn]).DisplayMember = "Name";

            foreach (CyPrjMgmtFile file in files)
            {
                int rowNumber = m_dataGridView.Rows.Add();
                // The file object itself is the cell value, so OnFormClosed can cast it back;
                // after the sort the object moves with its row, so the write-back stays paired
                // correctly.
                m_dataGridView[FileNameColumn, rowNumber].Value = file;
                m_dataGridView[CanonicalNameColumn, rowNumber].Value = file.CanonicalName;
                ((DataGridViewComboBoxCell) m_dataGridView[BuildTypeColumn, rowNumber]).Items.AddRange(bts);
                ((DataGridViewComboBoxCell)m_dataGridView[BuildTypeColumn, rowNumber]).Value = file.BuildType.Name;
            }

            m_dataGridView.Sort(m_dataGridView.Columns[BuildTypeColumn], ListSortDirection.Ascending);
        }

        /// <summary>
        /// Runs on every close; edits are written back unless the dialog was cancelled.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // DialogResult is part of the loop condition, so after a Cancel no row is written back
            // and the files keep their old build types.
            for (int i = 0; DialogResult != DialogResult.Cancel && i < m_dataGridView.RowCount; i++)
            {
                ((CyPrjMgmtFile) m_dataGridView[FileNameColumn, i].Value).BuildType =
                    CyBuildTypeMgr.GetBuildType((String) m_dataGridView[BuildTypeColumn, i].Value.ToString ());
            }

            base.OnFormClosed(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                // Cancel is set before Close so that OnFormClosed skips the write-back; returning
                // true marks Escape as handled.
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
