/*
 * Shows the template projects supplied by a CyMyTemplatesMgr as one wizard page: a single-column,
 * read-only table sorted by name without regard to case, with each row's Tag holding its project.
 * The first row is selected while the table is filled. After that, every selection change raises
 * OnDataChanged so the wizard can re-read SelectedProj. InitDisplayImpl moves the table to a
 * project that the wizard data already holds, and dispose removes the selection handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyMyTemplatesPrjBrowserControl : CyNewPrjWizardPanelControl
    {
        /// <summary>
        /// Each row carries its CyMyTemplateProject in Tag, and both SelectedProj accessors find
        /// the project through that Tag.
        /// </summary>
        private CyTableView<CyTableViewRowSelector> m_table;
        private readonly CyMyTemplatesMgr m_mgr;
        private IContainer components;

        public CyMyTemplatesPrjBrowserControl(CyMyTemplatesMgr mgr)
        {
            this.InitializeComponent();
            m_mgr = mgr;

            // Create the table with the entries
            m_table = new CyTableView<CyTableViewRowSelector>();
            m_table.Parent = this;
            m_table.Dock = DockStyle.Fill;

            // With the headers and cell borders turned off, the single column reads as a plain
            // list of project names.
            m_table.RowHeadersVisible = false;
            m_table.ColumnHeadersVisible = false;
            m_table.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
            m_table.CurrentCellRequired = false;

            CyTableViewColumn column = new CyTableViewColumn();
            // There is only one column, so Fill mode stretches the name column across the whole
            // width of the table.
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            m_table.Columns.Add(column);

            this.PopulateTable();
            Controls.Add(m_table);

            // The handler is attached after PopulateTable, so selecting the first row during
            // construction does not raise OnDataChanged.
            m_table.Selection.SelectionChanged += this.Selection_SelectionChanged;
        }


        #region IDisposable override

        private void PerformDispose()
        {
            // Removes the handler attached in the constructor, so the table no longer calls back
            // into this page.
            m_table.Selection.SelectionChanged -= this.Selection_SelectionChanged;
        }

        #endregion

        private void PopulateTable()
        {
            // Sorting uses the invariant culture and ignores case, so "beta", "Alpha" and "gamma"
            // appear as Alpha, beta, gamma.
            var projects = m_mgr.Projects.OrderBy(prj => prj.PrjName, System.StringComparer.InvariantCultureIgnoreCase);

            foreach (CyMyTemplateProject item in projects)
            {
                CyTableViewRow row = new CyTableViewRow();
                row.Cells.Add(new CyTableViewTextCell(false, item.PrjName));
                row.Tag = item;
                m_table.Rows.Add(row);
            }

            // If the manager has no projects, the table stays empty, nothing is selected and
            // SelectedProj returns null.
            if (m_table.Rows.Count > 0)
            {
                m_table.Selection.SelectedItem = m_table.Rows[0];
            }
        }


        public CyMyTemplateProject SelectedProj
        {
            get
            {
                // The checks short-circuit in order. Null is also returned when Tag is not a
                // CyMyTemplateProject, because of the as cast.
                if (m_table.Selection != null && m_table.Selection.SelectedItem != null && m_table.Selection.SelectedItem.Tag != null)
                {
                    return m_table.Selection.SelectedItem.Tag as CyMyTemplateProject;
                }
                else
                    return null;
            }
            private set
            {
                // The comparison is by reference, because row.Tag is typed as object. If no row
                // holds this exact instance, the current cell stays where it was.
                foreach (CyTableViewRow row in m_table.GetAllRows())
                {
                    if (value == row.Tag)
                    {
                        m_table.CurrentCell = row.Cells[0];
                        break;
                    }
                }
            }
        }

        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            this.OnDataChanged(EventArgs.Empty);
        }

        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            // The as cast skips any preselected item that is not a template project, which leaves
            // the first-row selection in place.
            var prj = data.OutputData.NewPrjItem as CyMyTemplateProject;

            if (prj != null)
                this.SelectedProj = prj;

            base.InitDisplayImpl(data);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                this.PerformDispose();

            if (disposing && this.components != null)
            {
                this.m_table.Dispose();
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        #endregion
    }
}
