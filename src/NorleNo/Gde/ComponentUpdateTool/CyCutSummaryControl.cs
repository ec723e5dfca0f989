/*
 * Lists the pending component version changes, one row per instance to update, ordered by project
 * and then document as the output data yields them. It also offers the archive choice as a
 * checkbox. PopulateTable clears the list before refilling it, so it can be called again whenever
 * the output changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.ComponentUpdateTool
{
    /// <summary>
    /// The last page of the component update tool: the pending changes (document, instance, old
    /// and new version) and whether the projects are archived before they are changed.
    /// </summary>
    public class CyCutSummaryControl : UserControl
    {
        private readonly ListView m_table;
        private readonly CheckBox m_archive;

        public CyCutSummaryControl()
        {
            m_table = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
                Dock = DockStyle.Fill,
            };
            m_table.Columns.Add("Document", 220);
            m_table.Columns.Add("Instance", 120);
            m_table.Columns.Add("Current Version", 140);
            m_table.Columns.Add("New Version", 140);

            m_archive = new CheckBox
            {
                Text = "Archive the projects before updating them",
                Dock = DockStyle.Bottom,
                Height = 24,
            };
            // The fill-docked table is added before the bottom-docked checkbox. Docking lays out
            // the later-added checkbox first, so the table fills only the space left above it.
            Controls.Add(m_table);
            Controls.Add(m_archive);
        }

        public bool ArchiveChecked
        {
            get { return m_archive.Checked; }
            set { m_archive.Checked = value; }
        }

        public void PopulateTable(ICyCutOutputData data)
        {
            // Redraw is held off until EndUpdate, so the list repaints once rather than after
            // every added row.
            m_table.BeginUpdate();
            m_table.Items.Clear();
            ICyCutOutputDataInstanceInfo instances = data.Instances;
            foreach (ICyComponentManager mgr in instances.CompMgrs)
            {
                foreach (CyCutDocument doc in instances.GetDocumentsFor(mgr))
                {
                    // Each pair maps an instance to the component name it will change to. The key
                    // gives the current name and the value gives the new one.
                    foreach (KeyValuePair<ICyCutInst, CyCompName> update in instances.GetUpdateInfoFor(mgr, doc))
                    {
                        m_table.Items.Add(new ListViewItem(new[]
                        {
                            doc.CanonicalName,
                            update.Key.GetUserGivenName(),
                            update.Key.ComponentName,
                            update.Value.ComponentName,
                        }));
                    }
                }
            }
            m_table.EndUpdate();
        }
    }
}
