/*
 * Dialog that offers extra dependency projects, each in a checkbox row. The list constructor calls
 * the default constructor first, so the list view exists before ProjectNames fills it. Each row
 * keeps the passed-in string as its Name and shows the short name in column two. CheckedProjects
 * returns the Names of the checked rows, and Escape cancels and closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CySubDepDialog : NorleNo.Common.Base.Controls.CyDialog
    {
        #region Constructors

        public CySubDepDialog()
        {
            InitializeComponent();
            AddHelp("build/Project_Dependencies.htm");
        }

        public CySubDepDialog(List<String> projList)
            : this()
        {
            ProjectNames = projList; 
        }

        #endregion

        #region Public Interface
        /// <summary>
        /// The project names shown in the ListView items. These are the project short names.
        /// </summary>
        public IEnumerable<String> ProjectNames
        {
            get
            {
                foreach (ListViewItem item in this.m_subDepsListView.Items)
                {
                    // The getter returns the short names from column two, not the strings given to
                    // the setter, so set then get does not give back the same values.
                    yield return item.SubItems[1].Text;
                }
            }
            set
            {
                // Clearing first makes each assignment replace the list rather than append to it.
                this.m_subDepsListView.Items.Clear();
                foreach (String proj in value)
                {
                    // add a list view item with a checkbox to select the project in setup
                    ListViewItem lvItem = new ListViewItem();
                    lvItem.Checked = true;
                    ListViewItem.ListViewSubItem lvSubItem = new ListViewItem.ListViewSubItem();
                    NorleNo.Common.Base.CyErr err;
                    // The error from the short-name lookup is ignored, so the row shows whatever
                    // text the factory returns.
                    lvSubItem.Text = CyPrjMgmtPrjFactory.GetProjectShortName(proj, out err);
                    // The full string is kept as the Name so CheckedProjects can return it.
                    lvItem.Name = proj;
                    lvItem.SubItems.Add(lvSubItem);
                    this.m_subDepsListView.Items.Add(lvItem);
                }
            }
        }
        /// <summary>
        /// Projects which have been 'checked' in the list.
        /// </summary>
        public IEnumerable<String> CheckedProjects
        {
            get
            {
                List<String> projs = new List<String>();
                foreach (ListViewItem item in this.m_subDepsListView.Items)
                {
                    if (item.Checked)
                        projs.Add(item.Name);
                }
                if (projs.Count == 0)
                    return new List<String>();
                return projs;
            }
        }
        #endregion

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape is handled before the base processing, so it always sets Cancel and closes
            // the dialog.
            if (keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
