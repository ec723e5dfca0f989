/*
 * Collects the archive destination folder and whether to build a zip or a plain copy. The
 * constructor fills the location text box and the browse button with the given destination and
 * ticks the zip checkbox. A path picked with the browse button overwrites the text box, so the
 * text box holds the value that GetLocation returns and that CheckUserLocation validates with
 * CyDirectory.IsValidPath.
 */
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyProjectArchLocationPage : UserControl
    {
        public CyProjectArchLocationPage(string destination)
        {
            InitializeComponent();

            m_locationTextBox.Text = destination;

            // Ticked by default, so GetCopyInsteadOfZip starts out false and a zip is made unless
            // the user unticks the box.
            m_copyOrZipCheckbox.Checked = true;

            m_locationDescriptionTextBox.Text = CyPrjMgmtResource.ArchLocationDescript;

            m_ellipsisFolderBrowseButton1.SelectedPath = destination;

            m_ellipsisFolderBrowseButton1.Selected += new System.EventHandler<CySelectedEventArgs>(m_ellipsisFolderBrowseButton_PathSelected);
        }

        private void m_ellipsisFolderBrowseButton_PathSelected(object sender, CySelectedEventArgs e)
        {
            m_locationTextBox.Text = e.Selected;
        }

        /// <summary>
        /// Inverts the checkbox: ticked (zip) gives false, unticked gives true.
        /// </summary>
        public bool GetCopyInsteadOfZip { get { return !m_copyOrZipCheckbox.Checked; } }       
        public string GetLocation { get { return m_locationTextBox.Text; } }
           
        /// <summary>        
        /// Returns true if user entered an acceptable path
        /// otherwise returns false and out parameter path will contain the invalid one
        /// </summary>
        public bool CheckUserLocation(out string path, out string error)
        {
            // Both outputs start empty, so a valid path returns true with empty path and error;
            // only on failure do they carry the rejected text and the validator's message.
            path = string.Empty;
            error = string.Empty;
            string tmp = m_locationTextBox.Text;
            CyErr err = CyDirectory.IsValidPath(tmp);
            if (err.IsNotOk)
            {
                path = tmp;
                error = err.Message;
                return false;                
            }
           
            m_storedLocation = tmp;

            return true;
        }

        private string m_storedLocation;
    }
}
