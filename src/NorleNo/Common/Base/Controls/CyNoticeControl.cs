/*
 * Holds a private list of status messages and rebuilds a details-view ListView from it whenever
 * the notices or a filter change. The list items are therefore only a filtered view, and each
 * item's Tag leads back to its message. A notice is listed when its kind is shown and, unless the
 * whole workspace is shown, when it has no project or the current message manager calls its
 * project active. Double-click and the Go To and Show/Hide Highlighting menu items send the source
 * locations of all selected notices. A selection change sends the new and previous locations
 * together with the first selected notice. The counts read the held notices, not the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The list of notices (errors, warnings and notes) of the error list and the device selector.
    /// Each kind can be hidden; unless ShowAllWorkspace is set, only notices of the active project
    /// (or of no project) are listed. Double-click and the context menu report the locations of the
    /// selected notices; the owner goes to them.
    /// </summary>
    public class CyNoticeControl : UserControl
    {
        /// <summary>
        /// Held without duplicates, in the order added, which is also the order of the listed rows.
        /// </summary>
        private readonly List<CyStsMsg> m_notices = new List<CyStsMsg>();
        private readonly ListView m_list;
        private readonly ContextMenuStrip m_menu;
        private bool m_showErrors = true;
        private bool m_showWarnings = true;
        private bool m_showNotes = true;
        private bool m_showAllWorkspace = true;
        /// <summary>
        /// The locations sent by the last selection change, passed along as the previous set by the
        /// next one.
        /// </summary>
        private List<CyDocLoc> m_prevRowSources = new List<CyDocLoc>();

        public event EventHandler<CyNoticeSourcesEventArgs> ItemDoubleClicked;
        public event EventHandler<CyNoticeSourcesEventArgs> ShowHideHighLightingCMClicked;
        public event EventHandler<CyNoticeSourcesEventArgs> GoToErrCMClicked;
        public event EventHandler<CyNoticeRowsChangedEventArgs> SelectedItemChanged;

        public CyNoticeControl()
            : this(true)
        {
        }

        /// <param name="showProjectColumn">False where notices belong to no project.</param>
        public CyNoticeControl(bool showProjectColumn)
        {
            m_list = new ListView();
            m_list.Dock = DockStyle.Fill;
            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.HideSelection = false;
            // The first column shows only the kind icon; the item text is left empty.
            m_list.Columns.Add(string.Empty, 24);
            m_list.Columns.Add("Description", 420);
            m_list.Columns.Add("File", 200);
            m_list.Columns.Add("Location", 80);
            // The project column is the fifth, and RefreshAllNotices fills it only when there are
            // more than four columns; another column added here would get the project names
            // instead.
            if (showProjectColumn)
            {
                m_list.Columns.Add("Project", 120);
            }

            // The order must match ImageIndex: 0 error, 1 warning, 2 information.
            ImageList images = new ImageList();
            images.Images.Add(SystemIcons.Error);
            images.Images.Add(SystemIcons.Warning);
            images.Images.Add(SystemIcons.Information);
            m_list.SmallImageList = images;

            m_menu = new ContextMenuStrip();
            m_menu.Items.Add("Go To", null, delegate { Raise(GoToErrCMClicked); });
            m_menu.Items.Add("Show/Hide Highlighting", null, delegate { Raise(ShowHideHighLightingCMClicked); });
            // Details shows only the first selected notice; Go To and highlighting send all
            // selected ones.
            m_menu.Items.Add("Details", null, delegate { DisplayDetails(SelectedNotice); });
            m_list.ContextMenuStrip = m_menu;

            // Raise sends nothing when no row is selected.
            m_list.DoubleClick += delegate { Raise(ItemDoubleClicked); };
            m_list.SelectedIndexChanged += List_SelectedIndexChanged;
            Controls.Add(m_list);
        }

        public string DetailsHelpTopic { get; set; }

        public bool ShowErrors
        {
            get { return m_showErrors; }
            // Each filter setter rebuilds the list at once, even when the value is unchanged.
            set { m_showErrors = value; RefreshAllNotices(); }
        }

        public bool ShowWarnings
        {
            get { return m_showWarnings; }
            set { m_showWarnings = value; RefreshAllNotices(); }
        }

        public bool ShowNotes
        {
            get { return m_showNotes; }
            set { m_showNotes = value; RefreshAllNotices(); }
        }

        /// <summary>
        /// True lists the notices of the whole workspace, false those of the active project only.
        /// </summary>
        public bool ShowAllWorkspace
        {
            get { return m_showAllWorkspace; }
            set { m_showAllWorkspace = value; RefreshAllNotices(); }
        }

        /// <summary>The counts cover the project filter, not the kind filters.</summary>
        public int ErrorCount { get { return Count(CyStsMsgType.ERROR); } }
        public int WarningCount { get { return Count(CyStsMsgType.WARNING); } }
        /// <summary>
        /// Counts every kind other than error and warning, matching the kind filter's default
        /// branch.
        /// </summary>
        public int NoteCount { get { return Count(CyStsMsgType.INFORMATION); } }

        /// <summary>The notices listed now, in list order.</summary>
        public IEnumerable<CyStsMsg> GetCurrentlyVisibleErrors
        {
            get
            {
                List<CyStsMsg> visible = new List<CyStsMsg>();
                foreach (ListViewItem item in m_list.Items)
                {
                    visible.Add((CyStsMsg)item.Tag);
                }
                return visible;
            }
        }

        public void AddRange(IEnumerable<CyStsMsg> notices)
        {
            foreach (CyStsMsg n in notices)
            {
                // A notice the list already contains (by Equals) is skipped, so adding the same
                // batch twice lists each notice once.
                if (!m_notices.Contains(n))
                {
                    m_notices.Add(n);
                }
            }
            // Rebuilds once per batch, even when nothing new was added.
            RefreshAllNotices();
        }

        public void Remove(CyStsMsg notice)
        {
            // Only a notice that was actually held causes a rebuild.
            if (m_notices.Remove(notice))
            {
                RefreshAllNotices();
            }
        }

        /// <summary>
        /// Rebuilds the list from the held notices with the current filters, keeping the selection
        /// where the selected notices are still listed.
        /// </summary>
        public void RefreshAllNotices()
        {
            // The selection is read before the items are cleared, because clearing drops it; rows
            // whose notices are filtered out lose their selection.
            HashSet<CyStsMsg> selected = new HashSet<CyStsMsg>(SelectedNotices());
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (CyStsMsg n in m_notices)
            {
                if (!PassesProjectFilter(n) || !PassesKindFilter(n.MsgType))
                {
                    continue;
                }
                ListViewItem item = new ListViewItem(string.Empty, ImageIndex(n.MsgType));
                item.Tag = n;
                item.SubItems.Add(n.MsgSummary);
                item.SubItems.Add(n.FileNames);
                item.SubItems.Add(n.LocsString);
                if (m_list.Columns.Count > 4)
                {
                    // With no message manager or no name for the id, the cell is empty; otherwise
                    // it shows the file name without its extension, e.g. "C:\work\Demo.proj" gives
                    // "Demo".
                    string project = CyApp.CurrentMsgMgr == null ? null
                        : CyApp.CurrentMsgMgr.GetProjectCanonicalNameForId(n.ProjectId);
                    item.SubItems.Add(project == null ? string.Empty : System.IO.Path.GetFileNameWithoutExtension(project));
                }
                item.Selected = selected.Contains(n);
                m_list.Items.Add(item);
            }
            m_list.EndUpdate();
        }

        /// <summary>
        /// Shows the summary and description of a notice in a message box; nothing for null.
        /// </summary>
        public void DisplayDetails(CyStsMsg msg)
        {
            if (msg == null)
            {
                return;
            }
            // Always uses an OK button and ShowDetail.ON, so the description shows as soon as the
            // box opens.
            using (CyMessageBox box = new CyMessageBox(msg.MsgIdDisplayString, msg.MsgSummary, msg.MsgDesc,
                msg.MsgType, CyStsMsgResult.OK, null, null, null, null, null, CyMessageBox.ShowDetail.ON))
            {
                box.Text = "Notice Details";
                // A help provider is made only when a topic is set, and it is disposed after the
                // box closes.
                CyApp.CyHelpProvider help = string.IsNullOrEmpty(DetailsHelpTopic) ? null
                    : CyApp.CreateHelpProvider(box, DetailsHelpTopic);
                box.ShowDialog(this);
                if (help != null)
                {
                    help.Dispose();
                }
            }
        }

        private CyStsMsg SelectedNotice
        {
            // The first selected row's notice, or null when nothing is selected.
            get { return m_list.SelectedItems.Count == 0 ? null : (CyStsMsg)m_list.SelectedItems[0].Tag; }
        }

        private List<CyStsMsg> SelectedNotices()
        {
            List<CyStsMsg> selected = new List<CyStsMsg>();
            foreach (ListViewItem item in m_list.SelectedItems)
            {
                selected.Add((CyStsMsg)item.Tag);
            }
            return selected;
        }

        private List<CyDocLoc> SelectedSources()
        {
            List<CyDocLoc> locs = new List<CyDocLoc>();
            foreach (CyStsMsg n in SelectedNotices())
            {
                // Notices without locations add nothing; the locations of several notices are
                // joined in selection order.
                if (n.Locs != null)
                {
                    locs.AddRange(n.Locs);
                }
            }
            return locs;
        }

        private void Raise(EventHandler<CyNoticeSourcesEventArgs> handler)
        {
            if (m_list.SelectedItems.Count > 0)
            {
                CyBasic.RaiseEvent(handler, this, new CyNoticeSourcesEventArgs(SelectedSources()));
            }
        }

        private void List_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on every selection change, deselection included, when the current list is
            // empty.
            List<CyDocLoc> current = SelectedSources();
            CyBasic.RaiseEvent(SelectedItemChanged, this,
                new CyNoticeRowsChangedEventArgs(current, m_prevRowSources, SelectedNotice));
            // Updated only after raising, so handlers receive the old set as the previous one.
            m_prevRowSources = current;
        }

        private bool PassesProjectFilter(CyStsMsg n)
        {
            // Passes when the whole workspace is shown, the notice has no project, or there is no
            // message manager; otherwise the manager decides.
            return m_showAllWorkspace || !n.ProjectId.HasValue || CyApp.CurrentMsgMgr == null
                || CyApp.CurrentMsgMgr.GetIsActive(n.ProjectId);
        }

        private bool PassesKindFilter(CyStsMsgType type)
        {
            switch (type)
            {
                case CyStsMsgType.ERROR:
                    return m_showErrors;
                case CyStsMsgType.WARNING:
                    return m_showWarnings;
                default:
                    return m_showNotes;
            }
        }

        private int Count(CyStsMsgType type)
        {
            int count = 0;
            foreach (CyStsMsg n in m_notices)
            {
                // A notice of any kind other than error or warning counts as a note.
                bool isNote = type == CyStsMsgType.INFORMATION
                    && n.MsgType != CyStsMsgType.ERROR && n.MsgType != CyStsMsgType.WARNING;
                if ((n.MsgType == type || isNote) && PassesProjectFilter(n))
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Indexes into the image list built in the constructor.
        /// </summary>
        private static int ImageIndex(CyStsMsgType type)
        {
            switch (type)
            {
                case CyStsMsgType.ERROR:
                    return 0;
                case CyStsMsgType.WARNING:
                    return 1;
                default:
                    return 2;
            }
        }
    }
}
