using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>An "OK" button that closes its dialog with DialogResult.OK.</summary>
    public class CyOkButton : CyButton
    {
        public CyOkButton()
        {
            Text = "OK";
            DialogResult = DialogResult.OK;
        }
    }

    /// <summary>A "Cancel" button that closes its dialog with DialogResult.Cancel.</summary>
    public class CyCancelButton : CyButton
    {
        public CyCancelButton()
        {
            Text = "Cancel";
            DialogResult = DialogResult.Cancel;
        }
    }

    /// <summary>A "Yes" button that closes its dialog with DialogResult.Yes.</summary>
    public class CyYesButton : CyButton
    {
        public CyYesButton()
        {
            Text = "Yes";
            DialogResult = DialogResult.Yes;
        }
    }

    /// <summary>
    /// A "..." button that asks for a folder; SelectedPath is where the dialog starts and what
    /// the user chose, PathSelected is raised when the user chose one.
    /// </summary>
    public class CyBrowseButton : CyButton
    {
        public CyBrowseButton()
        {
            Text = "...";
        }

        /// <summary>The text shown above the folder tree.</summary>
        public string Description { get; set; }

        public string SelectedPath { get; set; }

        public event EventHandler<CySelectedEventArgs> PathSelected;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Description ?? string.Empty;
                if (false == string.IsNullOrEmpty(SelectedPath) && Directory.Exists(SelectedPath))
                {
                    dialog.SelectedPath = SelectedPath;
                }
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    SelectedPath = dialog.SelectedPath;
                    CyBasic.RaiseEvent(PathSelected, this, new CySelectedEventArgs(SelectedPath));
                }
            }
        }
    }

    /// <summary>A sizable dialog whose help topic is given when it is made.</summary>
    public class CyBigDialog : CyDialog
    {
        protected CyBigDialog()
        {
            FormBorderStyle = FormBorderStyle.Sizable;
            ShowIcon = false;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = true;
            SizeGripStyle = SizeGripStyle.Show;
            StartPosition = FormStartPosition.CenterParent;
        }

        protected CyBigDialog(string helpTopic)
            : this()
        {
            if (false == string.IsNullOrEmpty(helpTopic))
            {
                AddHelp(helpTopic);
            }
        }
    }

    public class CyColorEventArgs : EventArgs
    {
        public CyColorEventArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }
    }
}
