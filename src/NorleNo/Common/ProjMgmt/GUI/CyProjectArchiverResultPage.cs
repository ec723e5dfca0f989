/*
 * Shows the result of a successful archive. The success label is taken from a resource, the
 * archive type is put into the ArchiverSuccessHeader format string, and the location is shown in a
 * read-only text box.
 */
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyProjectArchiverResultPage : UserControl
    {
        public CyProjectArchiverResultPage()
        {
            InitializeComponent();
        }

        public CyProjectArchiverResultPage(string type, string location)
            : this()
        {
            m_successLabel.Text = CyPrjMgmtResource.ArchiverSuccessLabel;
            m_typeLabel.Text = string.Format(CyPrjMgmtResource.ArchiverSuccessHeader, type);
            m_pathTextBox.Text = location;          
        }
    }
}
