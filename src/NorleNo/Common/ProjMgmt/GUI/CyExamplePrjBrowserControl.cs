using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    /// <summary>
    /// Lists the example projects (the installed ones by workspace, and those the download
    /// service offers), filtered by keywords and by the components asked for; shows the
    /// description of the selected one and creates a project from it.
    /// </summary>
    public class CyExamplePrjBrowserControl : CyNewPrjWizardPanelControl
    {
        private readonly CyExamplePrjMgr m_controller;
        private readonly string[] m_componentNames;
        private readonly TextBox m_filterBox = new TextBox { Dock = DockStyle.Top };
        private readonly TreeView m_tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox m_description = new TextBox { Dock = DockStyle.Bottom, Multiline = true, ReadOnly = true, Height = 90, ScrollBars = ScrollBars.Vertical };
        private CyBrowserItems m_items;

        /// <summary>
        /// The selection changed.
        /// </summary>
        public event EventHandler ExamplePrjChanged;

        /// <summary>
        /// A project was chosen to be created through the new-project wizard.
        /// </summary>
        public event EventHandler DirectToNewPrjWiz;

        public CyExamplePrjBrowserControl(CyExamplePrjMgr controller, string[] componentNames)
        {
            m_controller = controller;
            m_componentNames = componentNames;

            // Docking takes the last added first: the label, the filter box under it, the
            // description at the bottom, and the tree fills what is left.
            Controls.Add(m_tree);
            Controls.Add(m_description);
            Controls.Add(m_filterBox);
            Controls.Add(new Label { Text = "Filter by keywords:", Dock = DockStyle.Top, AutoSize = true });

            m_filterBox.TextChanged += (s, e) => Populate();
            m_tree.AfterSelect += (s, e) => SelectionChanged();
            m_tree.NodeMouseDoubleClick += (s, e) => { if (SelectedProj != null) CreateNewClicked(); };
        }

        public string KeywordFilterText
        {
            get { return m_filterBox.Text; }
            set { m_filterBox.Text = value; }
        }

        public CyExamplePrjItem SelectedProj
        {
            get { return m_tree.SelectedNode != null ? m_tree.SelectedNode.Tag as CyExamplePrjItem : null; }
        }

        /// <summary>
        /// The workspace file of the selected workspace node, or null.
        /// </summary>
        public string SelectedWrkspc
        {
            get { return m_tree.SelectedNode != null ? m_tree.SelectedNode.Tag as string : null; }
        }

        /// <summary>
        /// The selected example the download service offers, or null.
        /// </summary>
        public CyWcdBrowserExample SelectedParcel
        {
            get { return m_tree.SelectedNode != null ? m_tree.SelectedNode.Tag as CyWcdBrowserExample : null; }
        }

        protected override void InitDisplayImpl(CyNewPrjWizardData data)
        {
            if (!string.IsNullOrEmpty(data.OutputData.ExampleFilterText))
                m_filterBox.Text = data.OutputData.ExampleFilterText;
            Populate();
            // The example chosen in the browser (or on an earlier visit of this page) stays chosen.
            foreach (TreeNode node in m_tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())))
                if (node.Tag != null && node.Tag == data.OutputData.NewPrjItem)
                    m_tree.SelectedNode = node;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (m_items == null)
                Populate();
        }

        private string[] Keywords
        {
            get { return m_filterBox.Text.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        /// <summary>
        /// Every keyword of the examples that pass the component filter.
        /// </summary>
        public IEnumerable<string> AllKeywords(string[] componentNames)
        {
            var keywords = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var list in m_controller.WorkspaceDict.Values)
            {
                foreach (var item in list)
                {
                    string matched;
                    if (item.PassesComponentFilter(componentNames, out matched) && item.PrjDisplayedKeywords != null)
                        keywords.UnionWith(item.PrjDisplayedKeywords);
                }
            }
            return keywords;
        }

        private void Populate()
        {
            m_items = new CyBrowserItems(m_controller.WorkspaceDict);
            var filter = new NorleNo.JalneMex.CyAutoPmExPrjFilterInfo { KeywordsFilter = Keywords };
            string matched;
            m_items.FilterResult(filter, m_componentNames, out matched);

            m_tree.BeginUpdate();
            m_tree.Nodes.Clear();
            foreach (var pair in m_items.LocalItems.OrderBy(p => p.Key))
            {
                TreeNode parent = null;
                if (!string.IsNullOrEmpty(pair.Key))
                {
                    parent = new TreeNode(System.IO.Path.GetFileNameWithoutExtension(pair.Key)) { Tag = pair.Key };
                    m_tree.Nodes.Add(parent);
                }
                foreach (var item in pair.Value.OrderBy(i => i.PrjName))
                {
                    var node = new TreeNode(item.PrjName) { Tag = item };
                    if (!item.Compatible)
                        node.ForeColor = System.Drawing.SystemColors.GrayText;
                    if (parent != null)
                        parent.Nodes.Add(node);
                    else
                        m_tree.Nodes.Add(node);
                }
            }
            foreach (var example in m_items.OnlineItems)
                m_tree.Nodes.Add(new TreeNode(example.Example.Name + " (download)") { Tag = example });
            m_tree.ExpandAll();
            m_tree.EndUpdate();
            SelectionChanged();
        }

        private void SelectionChanged()
        {
            var item = SelectedProj;
            if (item != null)
                m_description.Text = string.IsNullOrEmpty(item.PrjDescription) ? item.PrjShortDescription : item.PrjDescription;
            else if (SelectedParcel != null)
                m_description.Text = SelectedParcel.Example.Description;
            else
                m_description.Text = string.Empty;

            if (ExamplePrjChanged != null)
                ExamplePrjChanged(this, EventArgs.Empty);
            OnDataChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Downloads and installs the parcel of an offered example, then shows it as installed.
        /// </summary>
        public CyErr DownloadParcel(string parcelName)
        {
            var parcel = SelectedParcel != null && SelectedParcel.Example.Parcel.Name == parcelName ? SelectedParcel.Example.Parcel : null;
            if (parcel == null)
                return new CyErr(string.Format("The example package '{0}' is not offered.", parcelName));

            CyAbsPath installDir = CyExamplePrjMgr.GetUserInstallDir();
            CyErr err = CyAutoPmWcdMgr.DownloadAndInstallParcels(installDir, new[] { parcel });
            if (err.IsOk)
            {
                m_controller.PopulateRecentlyInstalledParcel(installDir);
                Populate();
            }
            return err;
        }

        /// <summary>
        /// Starts the new-project wizard on the selected example (or workspace of examples).
        /// </summary>
        public void CreateNewClicked()
        {
            // Taken before the browser closes, which clears the tree's selection.
            var selectedProj = SelectedProj;
            var selectedWrkspc = SelectedWrkspc;
            if (selectedProj == null && selectedWrkspc == null)
                return;
            if (DirectToNewPrjWiz != null)
                DirectToNewPrjWiz(this, EventArgs.Empty);

            var prjMgr = CyPrjMgr.GetAppPlugin();
            if (selectedWrkspc != null)
            {
                prjMgr.ShowNewPrjDialog(null, selectedWrkspc, KeywordFilterText);
            }
            else
            {
                var info = new CyExamplePrjInfo(selectedProj, null, CyWkspAction.AddToNewWksp, null);
                prjMgr.ShowNewPrjDialog(info, null, KeywordFilterText);
            }
        }
    }
}
