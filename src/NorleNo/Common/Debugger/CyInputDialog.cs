/*
 * Shows a titled message with a text box and keeps the typed text only when the optional validator
 * accepts it. Input stays empty unless OK succeeds.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Debugger
{
    public partial class CyInputDialog : CyDialog
    {
        private string m_input;
        private ICyInputValidator m_validator;

        public CyInputDialog(string title, string message, ICyInputValidator validator, string help)
        {
            InitializeComponent();

            CreateControl();

            AddHelp(help);

            Text = title;
            m_lblText.Text = message;
            m_validator = validator;

            m_input = String.Empty;
        }

        public string Input
        {
            get { return m_input; }
        }

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            // A null validator accepts any text, including an empty box.
            if (m_validator == null || m_validator.IsValid(m_txtInput.Text))
            {
                m_input = m_txtInput.Text;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                MessageBox.Show(String.Format(zalroviomsg.invalid_input_desc, m_txtInput.Text), zalroviomsg.invalid_input, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Resetting DialogResult to None overrides the OK button's own DialogResult.OK, so
                // the dialog stays open and the user can correct the entry.
                this.DialogResult = DialogResult.None;
            }
        }
    }


}
