/*
 * Picks a file with an OpenFileDialog, opening it on the folder and name of the current
 * SelectedPath where that part still exists.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace NorleNo.Common.Base.Controls
{
    [ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true)]
    public class CyEllipsisFileBrowseButton : CyEllipsisBrowseButton
    {
        public string Title { get; set; }
        public string Filter { get; set; }

        public CyEllipsisFileBrowseButton()
            : base()
        {
        }

        protected override bool HandleClick()
        {
            using (var openFileDialog1 = new OpenFileDialog())
            {
                // Restores the process's current directory after the dialog closes, since browsing
                // would otherwise change it.
                openFileDialog1.RestoreDirectory = true;

                // Set Title?
                if (!string.IsNullOrEmpty(Title))
                {
                    openFileDialog1.Title = Title;
                }

                // Set Filter?
                if (!string.IsNullOrEmpty(Filter))
                {
                    openFileDialog1.Filter = Filter;
                }

                // Splits the usable part of SelectedPath into a starting folder and a file name.
                // Each is applied only when non-empty; otherwise the dialog keeps its own default.
                var path = GetLongestExistingPath(SelectedPath, CyPathType.FILE);
                var dir = string.IsNullOrEmpty(path)
                    ? string.Empty
                    : Path.GetDirectoryName(path);
                var file = string.IsNullOrEmpty(path)
                    ? string.Empty
                    : Path.GetFileName(path);

                if (!string.IsNullOrEmpty(dir))
                {
                    openFileDialog1.InitialDirectory = dir;
                }

                if (!string.IsNullOrEmpty(file))
                {
                    openFileDialog1.FileName = file;
                }

                // The containing form is passed as owner. SelectedPath changes only on OK.
                if (openFileDialog1.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    SelectedPath = openFileDialog1.FileName;
                    return true;
                }

                return false;
            }
        }
    }
}
