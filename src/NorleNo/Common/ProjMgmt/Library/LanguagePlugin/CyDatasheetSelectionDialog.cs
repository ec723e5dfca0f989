/*
 * Modal dialog that lists a component's available datasheets when the preferred language is not
 * among them, and returns the one the user picks. The constructor builds the designer controls,
 * then InitializeTableView fills a three-column table (language name, dotted version, path) with
 * each datasheet kept in its row's Tag. It preselects the first row and subscribes to selection
 * changes. The label names the component and the display name of
 * CyLanguagePlugin.DatasheetLanguage. ShowDatasheetSelection returns m_selectedDatasheet when the
 * dialog closes with OK and null otherwise, and Dispose unhooks the selection handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Library.LanguagePlugin
{
    /// <summary>
    /// This class is to show a dialog box for user to select a datasheet if a datasheet with target language
    /// is not available. This is following decisions specified in SWDS.
    /// </summary>
    class CyDatasheetSelectionDialog : CyDialog 
    {
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="datasheets">The collection of available datasheets</param>
        /// <param name="component">The component which the datasheet comes from. Used only to show component
        /// name and version.</param>
        public CyDatasheetSelectionDialog(List<CyDatasheetProvider.Datasheet> datasheets, CyCompName component)
        {
            // Both fields must be set before InitializeTableView, which reorders m_datasheets and
            // compares each version against m_component.Version.
            m_datasheets = datasheets;
            m_component = component;
            // This must precede InitializeTableView and the label text, because both use panel1
            // and m_dsLabel, which are created here.
            InitializeComponent();
            InitializeTableView();
            AddHelp("Welcome.htm");
            // Despite its name, this holds a display name, not a code. It falls back to the code
            // itself when no culture matches.
            string prefLangCode = CyLanguagePlugin.GetLanguageDisplayFromCode(
                CyLanguagePlugin.DatasheetLanguage);
            m_dsLabel.Text = String.Format(cylibresource.DsLanguageUnavailable,
                m_component.ComponentName, prefLangCode);
        }
        #endregion //Constructors

        #region Event handlers
        private void PerformDispose()
        {
            // The new delegate equals the one added in InitializeTableView, so this removes that
            // subscription.
            m_tableView.Selection.SelectionChanged -= new
                EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(
                Selection_SelectionChanged);
        }
        #endregion //Event handlers

        #region Private methods
        private void InitializeTableView()
        {
            m_tableView = new CyTableView<CyTableViewRowSelector>();
            m_tableView.Location = new Point(15, 30);
            m_tableView.Dock = DockStyle.Fill;
            m_tableView.RowHeadersVisible = false;
            m_tableView.DefaultCellStyle.Alignment = StringAlignment.Near;
            m_tableView.DefaultColumnHeadersStyle.Alignment = StringAlignment.Near;
            m_tableView.DefaultColumnHeadersStyle.Padding = new Padding(3, 0, 3, 0);

            // The columns are read-only and not auto-sorted, so rows keep the order built below,
            // with English first when it matches.
            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            column.SortAutomatically = false;
            column.HeaderCell.Text = cylibresource.Language;
            m_tableView.Columns.Add(column);

            column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            column.SortAutomatically = false;
            column.HeaderCell.Text = cylibresource.Version;
            m_tableView.Columns.Add(column);

            column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.Fill;
            column.Readonly = true;
            column.SortAutomatically = false;
            column.HeaderCell.Text = cylibresource.Path;
            m_tableView.Columns.Add(column);

            //Move English to top
            for (int i = 0; i < m_datasheets.Count; i++)
            {
                // Only an English datasheet whose version equals the component's is promoted, and
                // only the first one found. The break is needed because RemoveAt and Insert shift
                // the indices. For example, [fr 1.0, en 2.0, en 1.0] with component 1.0 becomes
                // [en 1.0, fr 1.0, en 2.0]. The caller's list is reordered in place, since
                // m_datasheets is the same reference.
                if (m_datasheets[i].Language == CyLanguagePlugin.EnglishLanguageCode
                    && m_datasheets[i].VersionName.Version.CompareTo(m_component.Version)==0)
                {
                    CyDatasheetProvider.Datasheet ds = m_datasheets[i];
                    m_datasheets.RemoveAt(i);
                    m_datasheets.Insert(0, ds);
                    break;
                }
            }
            //Populate table view
            foreach (CyDatasheetProvider.Datasheet ds in m_datasheets)
            {
                string langDisplay = CyLanguagePlugin.GetLanguageDisplayFromCode(ds.Language);
                CyTableViewRow row = new CyTableViewRow();
                row.Cells.Add(new CyTableViewTextCell(false, langDisplay));
                row.Cells.Add(new CyTableViewTextCell(false, ds.VersionName.DottedVersion));
                row.Cells.Add(new CyTableViewTextCell(false, ds.Path));
                // The Tag carries the datasheet so that the selection handler can recover it from
                // the row.
                row.Tag = ds;
                m_tableView.Rows.Add(row);
            }

            // Needs at least one datasheet, since the first row is selected unconditionally.
            m_tableView.Selection.SelectedItem = m_tableView.Rows[0];
            // Set directly, because the handler is attached only afterwards and so does not see
            // this preselection.
            m_selectedDatasheet = m_tableView.Rows[0].Tag as CyDatasheetProvider.Datasheet;
            m_tableView.Selection.SelectionChanged +=
                new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>(
                Selection_SelectionChanged);
            panel1.Controls.Add(m_tableView);
        }

        private void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            // With nothing selected, OK is disabled and the early return leaves
            // m_selectedDatasheet at its last value.
            if (e.CurrentSelectedItem == null)
            {
                m_cyOkButton.Enabled = false;
                return;
            }
            else
            {
                m_cyOkButton.Enabled = true;
            }
            m_selectedDatasheet = e.CurrentSelectedItem.Tag as CyDatasheetProvider.Datasheet;
        }
        #endregion //Private methods

        #region Public methods
        /// <summary>
        /// Show the dialog box.
        /// </summary>
        /// <returns>Datasheet selected by user, or null if cancelled.</returns>
        public CyDatasheetProvider.Datasheet ShowDatasheetSelection()
        {
            // OK is the OK button's DialogResult and the AcceptButton. Cancel, Escape or closing
            // the window yields null.
            if (ShowDialog() == DialogResult.OK)
            {
                return m_selectedDatasheet;
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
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
        #endregion //Dispose

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_cyOkButton = new CyOkButton();
            this.m_cyCancelButton = new CyCancelButton();
            this.m_dsLabel = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout(); 
            // 
            // m_cyOkButton
            // 
            this.m_cyOkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyOkButton.AutoSize = true;
            this.m_cyOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_cyOkButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyOkButton.Location = new System.Drawing.Point(180, 310);
            this.m_cyOkButton.Name = "m_cyOkButton";
            this.m_cyOkButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyOkButton.TabIndex = 0;
            this.m_cyOkButton.Text = "OK";
            this.m_cyOkButton.UseVisualStyleBackColor = true;
            // 
            // m_cyCancelButton
            // 
            this.m_cyCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_cyCancelButton.AutoSize = true;
            this.m_cyCancelButton.CausesValidation = false;
            this.m_cyCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cyCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_cyCancelButton.Location = new System.Drawing.Point(286, 310);
            this.m_cyCancelButton.Name = "m_cyCancelButton";
            this.m_cyCancelButton.Size = new System.Drawing.Size(100, 28);
            this.m_cyCancelButton.TabIndex = 4;
            this.m_cyCancelButton.Text = "Cancel";
            this.m_cyCancelButton.UseVisualStyleBackColor = true;
            // 
            // m_dsLabel
            // 
            this.m_dsLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_dsLabel.Location = new System.Drawing.Point(3, 0);
            this.m_dsLabel.Name = "m_dsLabel";
            this.m_dsLabel.Size = new System.Drawing.Size(368, 74);
            this.m_dsLabel.TabIndex = 2;
            this.m_dsLabel.Text = "The preferred language version of the datasheet is not available. Please choose a suitable alternative from the following list of available datasheets:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(12, 302);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(374, 2);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 77);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(368, 210);
            this.panel1.TabIndex = 4;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_dsLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(374, 290);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // CyDatasheetSelectionDialog
            // 
            this.AcceptButton = this.m_cyOkButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.m_cyCancelButton;
            this.ClientSize = new System.Drawing.Size(398, 350);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_cyCancelButton);
            this.Controls.Add(this.m_cyOkButton);
            this.MinimumSize = new System.Drawing.Size(300, 250);
            this.Name = "CyDatasheetSelectionDialog";
            this.Text = "Select Datasheet";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Fields
        private CyTableView<CyTableViewRowSelector> m_tableView;
        /// <summary>
        /// The caller's list, reordered in place by InitializeTableView.
        /// </summary>
        private List<CyDatasheetProvider.Datasheet> m_datasheets;
        private System.ComponentModel.IContainer components;
        private CyOkButton m_cyOkButton;
        private CyCancelButton m_cyCancelButton;
        private System.Windows.Forms.Label m_dsLabel;
        private System.Windows.Forms.GroupBox groupBox1;
        private CyCompName m_component;
        /// <summary>
        /// Datasheet from the most recently selected row. It is returned only when the dialog
        /// closes with OK.
        /// </summary>
        private CyDatasheetProvider.Datasheet m_selectedDatasheet;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        #endregion //Fields
    }

}
