/*
 * Shows a read-only list of the actions an export will perform, in a wizard page. On entering the
 * page, it asks CyIDEExportManager.GetActions for those actions and rebuilds a one-column table.
 * Each action gets a bulleted title row, and a wrapped child row for its description when it has
 * one. OnPageEntering relabels the wizard's Next button with the export text, and OnNext and
 * OnBack restore the normal label. The table is created in code after InitializeComponent and
 * placed in the second row of the designer-built layout panel, under the label.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using ActiproSoftware.Wizard;
using NorleNo.Common.Base.Controls;
using System.Drawing;

namespace NorleNo.Common.ProjMgmt.IDE
{
    internal class CyIDEReviewPage : WizardPage, ICyIDEWizardPage
    {
        /// <summary>
        /// Created in the constructor rather than in the designer code; it sits in row 1 of
        /// m_tableLayoutPanel.
        /// </summary>
        CyTableView<CyTableViewNoSelect> m_reviewControl;

        private IContainer components;
        private TableLayoutPanel m_tableLayoutPanel;
        private Label m_lbExport;


        #region Constructors

        public CyIDEReviewPage()
        {
            InitializeComponent();

            this.PageCaption = "Review export details";
            this.PageDescription = "Review the details of what will happen when the export is performed.";
                       
            // Must come after InitializeComponent, because m_tableLayoutPanel and m_lbExport only
            // exist once that call has run.
            this.m_reviewControl  = new CyTableView<CyTableViewNoSelect>();            
            this.m_reviewControl.Dock = DockStyle.Fill;
            this.m_reviewControl.RowHeadersVisible = false;
            this.m_reviewControl.ColumnHeadersVisible = false;
            this.m_reviewControl.ShowLines = false;
            this.m_reviewControl.ShowPlusMinus = false;
            this.m_reviewControl.ShowRootLine = false;
            this.m_reviewControl.ShowRootPlusMinus = false;
            this.m_reviewControl.BackColor = SystemColors.Control;
            this.m_reviewControl.DefaultCellStyle.BackColor = SystemColors.Control;
            this.m_reviewControl.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
            this.m_reviewControl.DefaultCellStyle.LineWrap = true;
            // Unhooked again in PerformDispose.
            this.m_reviewControl.CurrentCellChanging += new EventHandler<CyTableViewCancelableEventArgs>(m_reviewControl_CurrentCellChanging);
            // Rows grow to fit their wrapped text, so long descriptions are not clipped.
            this.m_reviewControl.RowSizeMode = CyTableViewSizeMode.AutoSizeAllCellsExceptHeader;

            this.m_lbExport.Font = SystemFonts.MessageBoxFont;

            CyTableViewColumn column = new CyTableViewColumn();
            // A single read-only column that fills the table width.
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            this.m_reviewControl.Columns.Add(column);

            m_tableLayoutPanel.Controls.Add(this.m_reviewControl, 0, 1);
        }

        /// <summary>
        /// Runs only when Dispose is called with disposing true. Removing a new delegate instance
        /// works because delegates compare equal by target and method.
        /// </summary>
        void PerformDispose()
        {
            this.m_reviewControl.CurrentCellChanging -= new EventHandler<CyTableViewCancelableEventArgs>(m_reviewControl_CurrentCellChanging);
        }

        #endregion


        #region Event Handlers

        void m_reviewControl_CurrentCellChanging(object sender, CyTableViewCancelableEventArgs e)
        {
            // Cancelling every change keeps any cell from becoming current, so the list cannot be
            // selected or edited.
            e.Cancel = true;
        }

        #endregion

        #region ICyIDEWizardPage interface

        void ICyIDEWizardPage.OnPageEntering(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            // Relabels Next with the export text while this page is shown; OnNext and OnBack set
            // it back.
            base.Wizard.NextButtonText = CyPrjMgmtResource.ExportButtonText;
        }

        void ICyIDEWizardPage.OnPageEnter(CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
        {
            this.m_reviewControl.SuspendBoundsUpdates();
            // Clearing first means re-entering the page, for example after Back, does not
            // duplicate rows.
            this.m_reviewControl.Rows.Clear();

            foreach (ICyIDEAction action in CyIDEExportManager.GetActions(proj, data))
            {
                CyTableViewRow row = new CyTableViewRow(new CyTableViewCell[]
                {
                    new CyTableViewTextCell(true, "• " + action.Title)
                });
                this.m_reviewControl.Rows.Add(row);

                // An action with a null or empty description gets only its title row.
                if (!string.IsNullOrEmpty(action.Description))
                {
                    CyTableViewRow childRow = new CyTableViewRow(new CyTableViewCell[]
                    {

                        new CyTableViewTextCell(true, action.Description)
                    });
                    childRow.DefaultCellStyle = new CyTableViewStyle();
                    childRow.DefaultCellStyle.LineWrap = true;
                    // Leaves 2 px above the description and 10 px below, which separates it from
                    // the next action's title.
                    childRow.DefaultCellStyle.Padding = new Padding(0, 2, 0, 10);
                    // The description is nested under its title row rather than added at top
                    // level.
                    row.Rows.Add(childRow);
                }
            }
            // Pairs with SuspendBoundsUpdates above so the table updates once after all rows are
            // added.
            this.m_reviewControl.ResumeBoundsUpdates();
        }

        CyErr ICyIDEWizardPage.OnNext(CyIDEData data, WizardPageCancelEventArgs e)
        {
            base.Wizard.NextButtonText = CyPrjMgmtResource.NextButtonText;
            // Always returns Ok, so this page never blocks moving forward.
            return CyErr.Ok;
        }

        void ICyIDEWizardPage.OnBack(CyIDEData data)
        {
            base.Wizard.NextButtonText = CyPrjMgmtResource.NextButtonText;
        }

        void ICyIDEWizardPage.OnFinish(CyIDEData data)
        {
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            // disposing is false when called from a finalizer, and then the event handler and
            // components are left alone.
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_tableLayoutPanel = new TableLayoutPanel();
            this.m_lbExport = new Label();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_lbExport, 0, 0);
            this.m_tableLayoutPanel.Dock = DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new Point(0, 0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 2;
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Size = new Size(501, 290);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_lbExport
            // 
            this.m_lbExport.AutoSize = true;
            this.m_lbExport.Location = new Point(3, 0);
            this.m_lbExport.Name = "m_lbExport";
            this.m_lbExport.Size = new Size(102, 17);
            this.m_lbExport.TabIndex = 0;
            this.m_lbExport.Text = "The export will:";
            // 
            // CyIDEReviewPage
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Name = "CyIDEReviewPage";
            this.Size = new Size(501, 290);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
