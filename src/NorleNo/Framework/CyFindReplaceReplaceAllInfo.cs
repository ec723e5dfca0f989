/*
 * Shows how many occurrences a replace-all changed, keeps a checkbox in step with the
 * DisplayFindInfo setting, and closes its host form on OK.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public partial class CyFindReplaceReplaceAllInfo : UserControl
    {
        public CyFindReplaceReplaceAllInfo()
        {
            InitializeComponent();
        }

        public CyFindReplaceReplaceAllInfo(int occurrences)
        {
            InitializeComponent();
            // Prefixes the count to the designer label text, so 3 gives "3 occurrence(s)
            // replaced."
            m_replaceOccurencesLabel.Text = occurrences.ToString() + " " + m_replaceOccurencesLabel.Text;
        }

        private void CyFindReplaceReplaceAllInfo_Load(object sender, EventArgs e)
        {

            // Loading the setting here fires CheckedChanged, which writes back the same value.
            m_showReplaceInfoCheckbox.Checked = CyApp.AquireSettings<Properties.CyFindReplaceSettings>().DisplayFindInfo;
        }

        private void m_showReplaceOccurrences_CheckedChanged(object sender, EventArgs e)
        {
            CyApp.AquireSettings<Properties.CyFindReplaceSettings>().DisplayFindInfo = m_showReplaceInfoCheckbox.Checked;
        }

        private void cyOkButton1_Click(object sender, EventArgs e)
        {
            ParentForm.Close();
        }
    }
}
