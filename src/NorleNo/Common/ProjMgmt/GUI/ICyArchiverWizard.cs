/*
 * Exposes an archiving wizard's Windows Forms control and its validating and copying displays.
 */
using System.Windows.Forms;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public interface ICyArchiverWizard
    {
        Control Control { get; } 
        void DisplayValidatingFiles();
        void DisplayCopyingFiles(int numFiles);
    }
}
