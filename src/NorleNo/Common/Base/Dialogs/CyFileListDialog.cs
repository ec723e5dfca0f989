using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using System.IO;
using System.Drawing;

////
////
////  Implementation of Dialog which shows a list of files with checkboxes and
////  a message to display whatever you would like
////
////-------------------------------------------------------------------------------
namespace NorleNo.Common.Base.Dialogs
{
    public partial class CyFileListDialog : CyBigDialog
    {
        /// <summary>
        /// Constructor for CyFileListDialog
        /// </summary>
        public CyFileListDialog()
            : base(String.Empty)
        {
            InitializeComponent();

            //we start showing checkboxes
            m_filesListView.CheckBoxes = true;

            // hook up events
            m_checkAllToolStripButton.Click += new EventHandler(m_selectAllToolStripButton_Click);
            m_uncheckAllToolStripButton.Click += new EventHandler(m_deselectAllToolStripButton_Click);
        }

        /// <summary>
        /// Constructor for CyFileListDialog
        /// </summary>
        /// <param name="msg">Message to display above yes/no button</param>
        /// <param name="files">List of files to be displayed</param>
        /// <param name="helpTopic">The help topic for this dialog</param>
        public CyFileListDialog(string msg, IEnumerable<string> files, string helpTopic)
            : this()
        {
            //setup the message
            Message = msg;

            //setup the files
            FilePaths = files;

            AddHelp(helpTopic);
        }

        /// <summary>
        /// This destroys the dialog and unhooks window events
        /// </summary>
        private void PerformDispose()
        {
            // dehook events
            m_checkAllToolStripButton.Click -= new EventHandler(m_selectAllToolStripButton_Click);
            // Removing a fresh delegate works because delegates with the same target and method
            // compare equal. This mirrors the two hooks added in the constructor.
            m_uncheckAllToolStripButton.Click -= new EventHandler(m_deselectAllToolStripButton_Click);
        }

        /// <summary>
        /// Called when this dialog is being Loaded
        /// </summary>
        /// <param name="e">event data</param>
        protected override void OnLoad(EventArgs e)
        {
            // move focus to the Yes button
            m_yesButton.Select();

            // this calls the parent class as well
            base.OnLoad(e);
        }

        /// <summary>
        /// Property which controls whether the Cancel button is attached / visible
        /// </summary>
        public bool ShowCancelButton
        {
            get
            {
                // Visible reads false while the form itself is hidden, so before the dialog is
                // shown this returns false even after being set to true.
                return m_cancelButton.Visible;
            }

            set
            {
                m_cancelButton.Visible = value;
            }
        }

        /// <summary>
        /// Property which controls whether the No button is attached / visible
        /// </summary>
        public bool ShowNoButton
        {
            get
            {
                // As with ShowCancelButton, this reads false until the dialog is on screen.
                return m_noButton.Visible;
            }

            set
            {
                m_noButton.Visible = value;
            }
        }

        /// <summary>
        /// Property that controls the language of the "Yes" Button
        /// </summary>
        public string YesButtonText
        {
            get
            {
                return m_yesButton.Text;
            }

            set
            {
                m_yesButton.Text = value;
            }
        }

        /// <summary>
        /// Property which controls language of the "No" Button
        /// </summary>
        public string NoButtonText
        {
            get
            {
                return m_noButton.Text;
            }
            set
            {
                m_noButton.Text = value;
            }
        }

        /// <summary>
        /// Property which controls language of the "Cancel" Button
        /// </summary>
        public string CancelButtonText
        {
            get
            {
                return m_cancelButton.Text;
            }
            set
            {
                m_cancelButton.Text = value;
            }
        }

        /// <summary>
        /// Property which shows the ChechBoxes in the file list or not
        /// </summary>
        public bool ShowCheckboxes
        {
            get
            {
                return m_filesListView.CheckBoxes;
            }
            set
            {
                // The constructor turns check boxes on, so a first assignment of true changes
                // nothing. The layout shift below runs only on a real change, so repeated
                // assignments do not move the list again.
                if (m_filesListView.CheckBoxes != value)
                {
                    m_filesListView.CheckBoxes = value;
                    // The check-all buttons only act on check boxes, so they are hidden and
                    // disabled together with them.
                    m_checkAllToolStripButton.Enabled = m_checkAllToolStripButton.Visible = value;
                    m_uncheckAllToolStripButton.Enabled = m_uncheckAllToolStripButton.Visible = value;
                    m_toolStrip.Visible = value;
                    // move up the controls
                    int top;
                    if (value)
                    {
                        top = m_toolStrip.Bottom + 3;
                    }
                    else
                    {
                        top = tableLayoutPanel1.Location.X;
                    }
                    // Height changes by the same amount the top moves, so the bottom edge stays
                    // fixed. With the designer values, a top of 28 moved to 30 gives -2, and the
                    // height goes from 473 to 471, keeping the bottom at 501.
                    int increasedHeight = tableLayoutPanel1.Location.Y - top;
                    tableLayoutPanel1.Location = new Point(tableLayoutPanel1.Location.X, top);
                    tableLayoutPanel1.Height += increasedHeight;
                }
            }
        }

        /// <summary>
        /// Property which sets the message above the yes/no and cancel buttons
        /// </summary>
        public string Message
        {
            get
            {
                return m_msgLabel.Text;
            }
            set
            {
                m_msgLabel.Text = value;
            }
        }

        /// <summary>
        /// Property which tells how many files are in the List View
        /// </summary>
        public int FilePathsCount
        {
            get
            {
                return m_filesListView.Items.Count;
            }
        }

        /// <summary>
        /// Property to get/set the list of file paths in the ListView
        /// </summary>
        public IEnumerable<string> FilePaths
        {
            get
            {
                // This is lazy: items are read when the result is enumerated, not when the
                // property is read. Every item must carry the path in sub-item 1, which the setter
                // always adds; an item added through List without it makes this throw.
                foreach (ListViewItem item in m_filesListView.Items)
                {
                    yield return item.SubItems[1].Text;
                }
            }

            set
            {
                // Setting replaces the whole list. A null value throws once enumeration starts,
                // and duplicate paths become separate rows.
                m_filesListView.Items.Clear();
                ListViewItem item;
                foreach (string path in value)
                {
                    item = new ListViewItem();
                    // This fills the name column only. A path ending in a separator gives an empty
                    // name, and in .NET Framework 4.0 invalid path characters make GetFileName
                    // throw.
                    item.Text = Path.GetFileName(path);
                    ListViewItem.ListViewSubItem subItem = new ListViewItem.ListViewSubItem();
                    subItem.Text = path;
                    item.SubItems.Add(subItem);
                    m_filesListView.Items.Add(item);
                }

                // Resizing after all rows are in makes the widths fit the longest name and path
                // instead of the designer widths.
                m_filesListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
        }

        /// <summary>
        /// Property which says how many files are checked in the listview
        /// </summary>
        public int CheckedFilePathsCount
        {
            get
            {
                // The result always equals the number of paths CheckedFilePaths yields.
                int count = 0;
                foreach (ListViewItem item in m_filesListView.Items)
                {
                    if (item.Checked)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Property which returns a list of files path which are checked in the listview
        /// </summary>
        public IEnumerable<string> CheckedFilePaths
        {
            get
            {
                foreach (ListViewItem item in m_filesListView.Items)
                {
                    if (item.Checked)
                    {
                        yield return item.SubItems[1].Text;
                    }
                }
            }
        }

        /// <summary>
        /// Methods to check all the files in the list view
        /// </summary>
        public void CheckAll()
        {
            foreach (ListViewItem item in m_filesListView.Items)
            {
                item.Checked = true;
            }
        }

        /// <summary>
        /// Method to uncheck all the file paths in the list view
        /// </summary>
        public void UnCheckAll()
        {
            foreach (ListViewItem item in m_filesListView.Items)
            {
                item.Checked = false;
            }
        }

        /// <summary>
        /// Method which given a path returns true if the path is checked
        /// </summary>
        /// <param name="path">path of file to check</param>
        /// <returns>true if the path is checked else false</returns>
        public bool IsChecked(string path)
        {
            foreach (ListViewItem item in m_filesListView.Items)
            {
                // This is an ordinal, case-sensitive match on the full path, so a difference in
                // case or separators counts as a different file. With duplicate rows, one checked
                // copy is enough.
                if (item.Checked && item.SubItems[1].Text == path)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Event hook
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event data</param>
        private void m_selectAllToolStripButton_Click(object sender, EventArgs e)
        {
            CheckAll();
        }

        /// <summary>
        /// Event hook
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">event data</param>
        private void m_deselectAllToolStripButton_Click(object sender, EventArgs e)
        {
            UnCheckAll();
        }

        /// <summary>
        /// Property to access the internal ListView
        /// </summary>
        protected ListView List
        {
            // Rows added through this must follow the setter's layout: file name as text and full
            // path as sub-item 1. Otherwise the path properties fail.
            get 
            { 
                return m_filesListView; 
            }
        }

        /// <summary>
        /// Releases the resources used by the dialog
        /// </summary>
        /// <param name="disposing">tells us if we are being disposed</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Event unhooking runs only on the managed disposal path.
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
