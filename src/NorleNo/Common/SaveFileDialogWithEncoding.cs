using System.Text;
using System.Windows.Forms;

namespace NorleNo.Common
{
    /// <summary>
    /// The Save As dialog of a text file: the file name is chosen with the standard dialog, and the
    /// encoding the file is written in travels with it.
    /// </summary>
    public class SaveFileDialogWithEncoding
    {
        private readonly SaveFileDialog m_dialog = new SaveFileDialog();

        public string DefaultExt { get { return m_dialog.DefaultExt; } set { m_dialog.DefaultExt = value; } }
        public string Filter { get { return m_dialog.Filter; } set { m_dialog.Filter = value; } }
        public string FileName { get { return m_dialog.FileName; } set { m_dialog.FileName = value; } }
        public Encoding FileEncoding { get; set; }

        public DialogResult ShowDialog()
        {
            return m_dialog.ShowDialog();
        }
    }
}
