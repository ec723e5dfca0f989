using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A message box for information the user may choose not to see again: its check box
    /// ("Show this message") starts as given and OptionMessageChecked tells the choice.
    /// </summary>
    public class CyInfoBox : CyMessageBox
    {
        private readonly CheckBox m_option;

        public CyInfoBox(string message, CyStsMsgType type, CyStsMsgResult result, bool optionChecked,
            string okText, string cancelText, string yesText, string noText, string retryText)
            : base(string.Empty, message, null, type, result, okText, cancelText, yesText, noText, retryText, ShowDetail.OFF)
        {
            m_option = new CheckBox();
            m_option.AutoSize = true;
            m_option.Text = "Show this message";
            m_option.Checked = optionChecked;
            AddOptionControl(m_option);
        }

        public bool OptionMessageChecked
        {
            get { return m_option.Checked; }
        }
    }
}
