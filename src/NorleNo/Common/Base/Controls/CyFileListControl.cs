/*
 * Shows a wrapped message above a checkable, headerless list of file paths. The list items
 * themselves hold both the paths and their check state, and every getter and count reads them
 * directly. Setting FilePaths replaces the whole list and checks each new item, so the user starts
 * from "all checked" and unchecks what they don't want. CheckAll and UnCheckAll share one helper
 * that sets every item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A message above a list of file paths, each with a check box (all checked when set).
    /// </summary>
    public class CyFileListControl : UserControl
    {
        private readonly Label m_message;
        private readonly ListView m_list;

        public CyFileListControl()
        {
            m_message = new Label();
            m_message.Dock = DockStyle.Top;
            m_message.AutoSize = true;
            // A maximum height of 0 means no height limit, so the auto-sized label wraps at 600
            // pixels and grows downward.
            m_message.MaximumSize = new System.Drawing.Size(600, 0);
            m_message.Padding = new Padding(0, 0, 0, 6);

            m_list = new ListView();
            m_list.Dock = DockStyle.Fill;
            m_list.View = View.Details;
            m_list.CheckBoxes = true;
            m_list.FullRowSelect = true;
            m_list.HeaderStyle = ColumnHeaderStyle.None;
            // -2 is the ListView auto-size width; for the only, and therefore last, column it
            // stretches to fill the list's width.
            m_list.Columns.Add(string.Empty, -2);

            Controls.Add(m_list);
            // The label is added after the list so docking lays it out first and it takes the top
            // strip; the Fill list then gets the rest. Reversing the order would let the list lie
            // under the label.
            Controls.Add(m_message);
        }

        public string Message
        {
            get { return m_message.Text; }
            set { m_message.Text = value; }
        }

        public IEnumerable<string> FilePaths
        {
            get
            {
                // Builds a fresh list on each call, so later changes to the control do not show up
                // in a list already returned.
                List<string> paths = new List<string>();
                foreach (ListViewItem item in m_list.Items)
                {
                    paths.Add(item.Text);
                }
                return paths;
            }
            set
            {
                m_list.BeginUpdate();
                m_list.Items.Clear();
                // Null only clears the list; duplicate paths in the value each become their own
                // item.
                if (value != null)
                {
                    foreach (string path in value)
                    {
                        m_list.Items.Add(path).Checked = true;
                    }
                }
                // The width is set again after the items change so the column is sized anew.
                m_list.Columns[0].Width = -2;
                m_list.EndUpdate();
            }
        }

        public int FilePathsCount
        {
            get { return m_list.Items.Count; }
        }

        public IEnumerable<string> CheckedFilePaths
        {
            get
            {
                List<string> paths = new List<string>();
                foreach (ListViewItem item in m_list.Items)
                {
                    if (item.Checked)
                    {
                        paths.Add(item.Text);
                    }
                }
                return paths;
            }
        }

        public int CheckedFilePathsCount
        {
            get { return m_list.CheckedItems.Count; }
        }

        public void CheckAll()
        {
            SetAll(true);
        }

        public void UnCheckAll()
        {
            SetAll(false);
        }

        /// <summary>Whether path is listed and checked (paths compared without regard to case).</summary>
        public bool IsChecked(string path)
        {
            foreach (ListViewItem item in m_list.Items)
            {
                // Unlisted or unchecked paths give false; "C:\A.TXT" matches a checked item
                // "c:\a.txt".
                if (item.Checked && string.Equals(item.Text, path, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private void SetAll(bool check)
        {
            foreach (ListViewItem item in m_list.Items)
            {
                item.Checked = check;
            }
        }
    }
}
