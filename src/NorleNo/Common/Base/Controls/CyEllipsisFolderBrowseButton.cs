/*
 * Picks a folder with CyFolderBrowserDialog, starting from the deepest part of SelectedPath that
 * passes the directory check.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    public class CyEllipsisFolderBrowseButton : CyEllipsisBrowseButton
    {
        public CyEllipsisFolderBrowseButton()
            : base()
        {
        }

        public string Description { get; set; }

        protected override bool HandleClick()
        {
            var fb = new CyFolderBrowserDialog();

            // Get Initial Path (use SelectedPathValue by default)
            var path = GetLongestExistingPath(SelectedPath, CyPathType.DIRECTORY);

            // This may be empty when no part of SelectedPath is usable.
            fb.SelectedPath = path;
            fb.Description = Description;

            // Cancelling leaves SelectedPath unchanged, and no Selected event is raised.
            if (fb.ShowDialog(FindForm()) == DialogResult.OK)
            {
                SelectedPath = fb.SelectedPath;
                return true;
            }
            return false;
        }
    }
}
