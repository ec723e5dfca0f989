/*
 * Shows a search text that could not be found, with an OK button that closes the hosting form and
 * a checkbox that mirrors the shared DisplayFindInfo find/replace setting, read when the control
 * loads and written back on each toggle.
 */
using System;
using System.Windows.Forms;
using NorleNo.Framework.Properties;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public partial class CyFindReplaceInfoTextNotFound : UserControl
    {
        #region Constructor

        public CyFindReplaceInfoTextNotFound()
        {
            InitializeComponent();
        }
        public CyFindReplaceInfoTextNotFound(string text)
        {
            InitializeComponent();
            // The label auto-sizes, so long search texts widen it.
            this.m_failedSearchText.Text = text;
        }
        #endregion
        #region Methods

        private void CyFindReplaceFindInfo_Load(object sender, EventArgs e)
        {
            // Setting Checked raises CheckedChanged only when the value differs, which just writes
            // the same value back.
            m_showFindInfoCheckbox.Checked = CyApp.AquireSettings<CyFindReplaceSettings>().DisplayFindInfo;
        }
        #endregion
        #region Event Handlers
        private void m_showMessageCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CyApp.AquireSettings<CyFindReplaceSettings>().DisplayFindInfo = m_showFindInfoCheckbox.Checked;
        }

        #endregion
        #region Event Handlers

        private void cyOkButton1_Click(object sender, EventArgs e)
        {
            // Closes the whole hosting form, not only this control.
            this.ParentForm.Close();
        }
        #endregion
    }
}
