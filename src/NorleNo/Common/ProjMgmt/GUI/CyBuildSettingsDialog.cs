/*
 * Shows the build settings of a project-management item as a tree beside a property grid, with a
 * read-only command-line preview below the grid. The constructor reads global and per-context
 * toolchain settings once, fills the processor and configuration pickers, and builds the tree
 * through UpdateProperties. Changing the configuration, toolchain or processors rebuilds the tree;
 * a processor change also narrows the toolchain list to those every selected processor supports.
 * Selecting a node shows either a tool's custom control or a grid bound to a category bag. Apply
 * and OK hand the same setting collections back through CommitBuildSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;


namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyBuildSettingsDialog : CyBigDialog
    {
        private const string HELP_TOPIC = "build/Code_Generation_Properties.htm";

        /// <summary>
        /// Maps each grid descriptor to the setting it was built from; it is cleared and refilled
        /// on every tree rebuild, because descriptors are recreated each time.
        /// </summary>
        private readonly Dictionary<CyPropDescriptor, CyToolChainSetting> m_propToSettingMap =
            new Dictionary<CyPropDescriptor, CyToolChainSetting>();

        private readonly CyPrjMgmtItem m_item;
        private readonly ICyPrjMgmtItemProperties m_itemProperties;
        /// <summary>
        /// Both setting collections stay null when the dialog is given no item properties; later
        /// code checks for null before using them.
        /// </summary>
        private IList<JalvaLorettings> m_globalSettings;
        private Dictionary<CyBuildContext, IList<JalvaLorettings>> m_toolchainSettings;
        private CyMultiSelectComboBox<CyDcProcessor> m_processorComboBox;
        private ErrorProvider m_processorErrorProvider;

        /// <summary>
        /// Event handlers are attached before the processor selection and configuration items are
        /// set, because the toolchain combo is filled only by the processor handler. When a default
        /// page is given, it is selected after the tree exists.
        /// </summary>
        public CyBuildSettingsDialog(CyPrjMgmtItem item, ICyPrjMgmtItemProperties properties, CyPropertyPagesEnums defaultSelectedSetting = CyPropertyPagesEnums.None)
            : base(HELP_TOPIC)
        {
            InitializeComponent();

            m_item = item;
            m_itemProperties = properties;
            if (m_itemProperties != null)
            {
                m_globalSettings = m_itemProperties.GetGlobalSettings();
                m_toolchainSettings = m_itemProperties.GetToolchainSettings();
            }
            m_toolchainLabel.Text = CyPrjMgmtResource.Platforms;
            m_configLabel.Text = CyPrjMgmtResource.Configuration;
            Text = CyPrjMgmtResource.BuildSettings;

            m_treeView.HideSelection = false;
            m_cyButtonApply.Enabled = false;

            m_propertyGrid.PropertySort = PropertySort.Categorized;
            m_propertyGrid.PropertyValueChanged += ActiveGrid_PropertyValueChanged;
            m_treeView.AfterSelect += m_treeView_AfterSelect;
            m_treeView.NodeMouseDoubleClick += m_treeView_MouseDoubleClick;
            cyOkButton1.Click += cyOkButton1_Click;
            cyCancelButton1.Click += cyCancelButton1_Click;
            m_cyButtonApply.Click += m_cyButtonApply_Click;

            // The toolchain picker starts disabled; only the processor handler enables it, and
            // only when there is a real choice.
            m_toolchainLabel.Enabled = m_toolchainComboBox.Enabled = false;

            m_processorComboBox = new CyMultiSelectComboBox<CyDcProcessor>();
            m_processorComboBox.Dock = DockStyle.Fill;
            m_processorPanel.Controls.Add(m_processorComboBox);

            if (m_itemProperties != null && m_item.Project != null)
            {
                foreach (var proc in m_item.Project.SupportedProcessors)
                {
                    m_processorComboBox.Add(proc, proc.ToString());
                }
            }

            m_processorErrorProvider = new ErrorProvider();
            m_processorErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            m_processorErrorProvider.SetIconAlignment(m_processorPanel, ErrorIconAlignment.MiddleLeft);

            AddEvents();
            // The processor picker is shown only for library projects, and CommitBuildSettings
            // writes the processor selection back only when it is visible.
            bool showProcessorDropDown = false;
            if (m_itemProperties != null && m_item.Project != null)
            {
                m_processorComboBox.SelectedItems = m_item.Project.SelectedProcessors.ToList();
                showProcessorDropDown = m_item is CyPrjMgmtProjectLib;
            }
            m_processorTypeLabel.Visible = m_processorComboBox.Visible = showProcessorDropDown;

            // Each workspace configuration becomes a combo item, and the workspace's current one
            // is preselected. Because handlers are already attached, that selection can trigger a
            // tree rebuild before the explicit call below.
            foreach (string s in m_item.Workspace.WorkspaceConfigurations)
            {
                bool isActive = s == m_item.Workspace.CurrentConfig;
                var comboItem = new ToolChainConfig(s, isActive);
                m_configComboBox.Items.Add(comboItem);
                if (isActive)
                {
                    m_configComboBox.SelectedItem = comboItem;
                }
            }
            // Picking a configuration makes sense only when there are at least two.
            m_configLabel.Enabled = m_configComboBox.Enabled = m_configComboBox.Items.Count > 1;
            UpdateProperties();

            if (defaultSelectedSetting != CyPropertyPagesEnums.None)
            {
                SelectSetting(defaultSelectedSetting);
            }
        }

        /// <summary>
        /// Selects the first node in the tree whose tag is a settings group with the given ID. If
        /// none matches, the selection is left as UpdateProperties set it.
        /// </summary>
        private void SelectSetting(CyPropertyPagesEnums id)
        {
            foreach (var node in m_treeView.GetAllNodesInTree())
            {
                var settings = node.Tag as JalvaLorettings;
                if (settings != null && settings.ID == id)
                {
                    m_treeView.SelectedNode = node;
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole tree: a root for the item, its global groups, then one node per build
        /// context that has toolchain settings. Saved view state is restored when the tree was not
        /// empty before, so the user's position survives a rebuild.
        /// </summary>
        private void UpdateProperties()
        {
            var viewState = m_treeView.Nodes.Count > 0 ? m_treeView.SaveState() : null;
            m_treeView.BeginUpdate();

            var rootNode = new CyTreeNode(m_item.DisplayName);
            m_treeView.Nodes.Clear();
            m_treeView.Nodes.Add(rootNode);
            rootNode.Expand();
            m_propToSettingMap.Clear();

            if (m_globalSettings != null)
            {
                foreach (var settings in m_globalSettings)
                {
                    CreateSettingNodes(settings, rootNode);
                }
            }

            // Contexts are sorted so toolchain nodes keep a stable order whatever order the
            // processors were selected in.
            List<CyBuildContext> contexts = GetBuildContexts();
            contexts.Sort();
            foreach (var context in contexts)
            {
                IList<JalvaLorettings> settingsCollection;
                if (m_toolchainSettings != null && m_toolchainSettings.TryGetValue(context, out settingsCollection))
                {
                    CyToolchainMgr toolchainMgr = CyToolchainMgr.GetAppPlugin();
                    string toolchainName = toolchainMgr.GetToolchain(context.ToolchainID).Name;
                    // With several processors, or in a library project, each context node is
                    // prefixed by its processor type. For example, two selected processors give
                    // two nodes named "<type> <toolchain name>" instead of one node with just the
                    // toolchain name.
                    bool multipleProcSelected = m_item.Project.SelectedProcessors.Count() > 1 ||
                        m_item is CyPrjMgmtProjectLib;
                    string nodeText = multipleProcSelected ? string.Format("{0} {1}", context.Processor.Type.ToShortString(false), toolchainName) : toolchainName;
                    var toolchainNode = new CyTreeNode(nodeText);
                    rootNode.Nodes.Add(toolchainNode);

                    foreach (var settings in settingsCollection)
                    {
                        CreateSettingNodes(settings, toolchainNode);
                    }

                    toolchainNode.Expand();
                }
            }

            // Without item properties there is nothing to edit, so a placeholder child is shown
            // and the configuration picker is disabled.
            if (m_itemProperties == null)
            {
                m_configLabel.Enabled = m_configComboBox.Enabled = false;
                rootNode.Nodes.Add(CyPrjMgmtResource.PropDialogNoPlatformSelected);
            }

            // On the first build there is no state to restore, so the root node is selected.
            if (viewState == null)
            {
                m_treeView.EndUpdate();
                m_treeView.SelectedNode = rootNode;
                return;
            }

            m_treeView.RestoreState(viewState);
            // The restored state may not select a node, for example when the old selection no
            // longer exists, so the code falls back to the root.
            if (m_treeView.SelectedNode == null)
            {
                m_treeView.SelectedNode = rootNode;
            }
        }

        /// <summary>
        /// Adds a node for one settings group, tagged with the group so later lookups can find it,
        /// and sorts its settings into category bags under that node. Groups with no settings get
        /// no node. A group with a custom control gets a single node and no bags, because the
        /// control replaces the grid when that node is selected.
        /// </summary>
        private void CreateSettingNodes(JalvaLorettings tool, CyTreeNode parent)
        {
            if (tool.Settings.Count > 0)
            {
                var propBags = new Dictionary<string, CyPropBag>();
                var toolNode = new CyTreeNode(tool.Name) {Tag = tool};
                parent.Nodes.Add(toolNode);
                toolNode.Collapse();

                if (tool.CustomControl != null)
                {
                    return;
                }

                foreach (var setting in tool.Settings)
                {
                    CyPropBag catProps;
                    // Several groups share the "General" bag, and so does any group not listed.
                    // Category nodes appear in the order their first setting is met.
                    switch (setting.Category)
                    {
                        case CyToolChainSetting.Group.GENERAL:
                        case CyToolChainSetting.Group.CODE_GEN:
                        case CyToolChainSetting.Group.LISTING:
                        case CyToolChainSetting.Group.FITTER:
                        case CyToolChainSetting.Group.SYNTHESIS:
                            catProps = GetOrCreateBag("General", propBags, toolNode);
                            break;
                        case CyToolChainSetting.Group.DEBUG:
                            catProps = GetOrCreateBag("Debugging", propBags, toolNode);
                            break;
                        case CyToolChainSetting.Group.COMMAND_LINE:
                            catProps = GetOrCreateBag("Command Line", propBags, toolNode);
                            break;
                        case CyToolChainSetting.Group.OPTIMIZATION:
                            catProps = GetOrCreateBag("Optimization", propBags, toolNode);
                            break;
                        case CyToolChainSetting.Group.USER_COMMANDS:
                            catProps = GetOrCreateBag("User Commands", propBags, toolNode);
                            break;
                        default:
                            catProps = GetOrCreateBag("General", propBags, toolNode);
                            break;
                    }
                    // Settings for which no descriptor is created are skipped; they do not appear
                    // in the grid or the map.
                    CyPropDescriptor desc = CyToolChainSettingPropDescriptor.CreatePropDescriptor(setting, m_item.Project.VirtualDirectoryName);
                    if (desc != null)
                    {
                        catProps.AddProp(desc);
                        m_propToSettingMap[desc] = setting;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the bag for a category name and creates it, with a collapsed child node tagged
        /// with the bag, on first use. The dictionary is local to one CreateSettingNodes call, so
        /// bags are per tool.
        /// </summary>
        private static CyPropBag GetOrCreateBag(string name, Dictionary<string, CyPropBag> bags, CyTreeNode parent)
        {
            CyPropBag bag;
            if (!bags.TryGetValue(name, out bag))
            {
                bag = new CyPropBag();
                bags.Add(name, bag);
                var node = new CyTreeNode(name) {Tag = bag};
                parent.Nodes.Add(node);
                node.Collapse();
            }
            return bag;
        }

        void AddEvents()
        {
            m_toolchainComboBox.SelectedIndexChanged += m_toolchainComboBox_SelectedIndexChanged;
            m_configComboBox.SelectedIndexChanged += m_configComboBox_SelectedIndexChanged;
            m_processorComboBox.SelectedIndexChanged += m_processorComboBox_SelectedIndexChanged;
        }

        /// <summary>
        /// Called from Dispose. The processor combo is created in the constructor rather than in
        /// InitializeComponent, so it is checked for null.
        /// </summary>
        void RemoveEvents()
        {
            m_toolchainComboBox.SelectedIndexChanged -= m_toolchainComboBox_SelectedIndexChanged;
            m_configComboBox.SelectedIndexChanged -= m_configComboBox_SelectedIndexChanged;
            if (m_processorComboBox != null)
            {
                m_processorComboBox.SelectedIndexChanged -= m_processorComboBox_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Returns one context per selected processor, all sharing the selected toolchain and
        /// configuration. For example, two processors with toolchain T and config "Debug" give two
        /// contexts. The list is empty when either combo has no items.
        /// </summary>
        private List<CyBuildContext> GetBuildContexts()
        {
            var contexts = new List<CyBuildContext>();
            if (m_configComboBox.Items.Count > 0 && m_toolchainComboBox.Items.Count > 0)
            {
                string config = ((ToolChainConfig) m_configComboBox.SelectedItem).Config;
                Guid toolchain = ((CyComboItem<Guid>) m_toolchainComboBox.SelectedItem).Item;
                foreach (CyDcProcessor proc in m_processorComboBox.SelectedItems)
                {
                    contexts.Add(new CyBuildContext(toolchain, proc, config));
                }
            }
            return contexts;
        }

        /// <summary>
        /// Writes settings back only when item properties and toolchain settings exist and the item
        /// can be modified; otherwise it returns false without writing. The writes are bracketed by
        /// StartingLargeUpdate and EndingLargeUpdate.
        /// </summary>
        private bool CommitBuildSettings()
        {
            bool retval = true;

            if (m_itemProperties != null && m_toolchainSettings != null && m_itemProperties.CanModify())
            {
                CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
                prjMgr.StartingLargeUpdate();

                if (m_globalSettings != null)
                {
                    // Only the result of saving global settings affects the return value.
                    retval &= m_itemProperties.SetGlobalSettings(m_globalSettings);
                }
                m_itemProperties.SetToolChainSettings(m_toolchainSettings);
                if (m_processorComboBox.Visible)
                {
                    m_item.Project.SelectedProcessors = m_processorComboBox.SelectedItems;
                }
                if (m_toolchainComboBox.SelectedItem != null)
                {
                    m_itemProperties.SetToolChainID(((CyComboItem<Guid>) m_toolchainComboBox.SelectedItem).Item);
                }

                prjMgr.EndingLargeUpdate();
            }
            else
                retval = false;
            
            // The achievement is logged only when the commit succeeded.
            if (retval)
                WellaTo.LogAchievement(CyAchievement.PROJ_BUILDSETTINGSCHANGED);
            return retval;
        }

        /// <summary>
        /// Walks from the node up through its ancestors to the nearest settings group and shows
        /// that group's command line. A category node therefore shows its tool's command line. When
        /// no ancestor holds a group, as for the root, the text is left unchanged.
        /// </summary>
        private void UpdateCmdLineTextBox(CyTreeNode node)
        {
            CyTreeNode cnode = node;
            while (cnode != null)
            {
                var settings = cnode.Tag as JalvaLorettings;
                if (settings != null)
                {
                    m_cmdLineTextBox.Text = CyProcess.MakeCommandLine(settings.GetCommandLine(m_item.Project));
                    return;
                }
                cnode = cnode.Parent;
            }
        }

        /// <summary>
        /// Combo item for a configuration. Config holds the raw name that GetBuildContexts reads,
        /// while ToString, which the combo displays, adds " (Active)" for the workspace's current
        /// configuration.
        /// </summary>
        class ToolChainConfig
        {
            public readonly string Config;
            private readonly bool Active;
            public ToolChainConfig(string config, bool active)
            {
                Config = config;
                Active = active;
            }

            public override string ToString()
            {
                return Active ? Config + " (Active)" : Config;
            }
        }

        #region Event Handlers

        /// <summary>
        /// Switching configuration only changes which settings are shown, so Apply is not enabled
        /// here.
        /// </summary>
        private void m_configComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateProperties();
        }

        /// <summary>
        /// A toolchain change is something to commit, so Apply is enabled before the tree is
        /// rebuilt.
        /// </summary>
        private void m_toolchainComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_cyButtonApply.Enabled = true;
            UpdateProperties();
        }

        /// <summary>
        /// Rebuilds the toolchain list from the toolchains supported by every selected processor.
        /// The current choice, or the project's toolchain when none is selected, is kept if it is
        /// still in the list.
        /// </summary>
        private void m_processorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Guid selectedToolchain = m_toolchainComboBox.SelectedIndex >= 0
                ? ((CyComboItem<Guid>) m_toolchainComboBox.SelectedItem).Item
                : m_item.Project.ToolchainID;

            m_toolchainComboBox.Items.Clear();

            CyToolchainMgr toolchainMgr = CyToolchainMgr.GetAppPlugin();
            IEnumerable<ICyToolChain> filteredToolchains;
            // The intersection starts from all supported toolchains. For example, if processor A
            // supports {X, Y} and B supports {Y}, only Y remains. With no processors selected, the
            // list is empty.
            if (m_processorComboBox.SelectedItems.Count() > 0)
            {
                filteredToolchains = toolchainMgr.GetSupportedToolchains().ToList();
                foreach (CyDcProcessor proc in m_processorComboBox.SelectedItems)
                {
                    filteredToolchains = filteredToolchains.Intersect(toolchainMgr.GetSupportedToolchains(proc.Type));
                }
            }
            else
            {
                filteredToolchains = new ICyToolChain[0];
            }

            //We must make sure the current selected toolchain is supported!
            foreach (var tc in filteredToolchains)
            {
                m_toolchainComboBox.Items.Add(new CyComboItem<Guid>(tc.Guid, tc.Name));
                if (selectedToolchain == tc.Guid)
                {
                    // Setting SelectedIndex can raise the toolchain handler, which enables Apply
                    // and rebuilds the tree.
                    m_toolchainComboBox.SelectedIndex = m_toolchainComboBox.Items.Count - 1;
                }
            }
            if (m_toolchainComboBox.SelectedItem == null)
            {
                if (m_toolchainComboBox.Items.Count > 0)
                {
                    //Select the first item.
                    m_toolchainComboBox.SelectedIndex = 0;
                }
                else
                {
                    m_toolchainComboBox.SelectedIndex = -1;
                }
            }
            // The toolchain can be changed only when there are at least two choices and the dialog
            // edits the project itself rather than another item in it.
            m_toolchainLabel.Enabled = m_toolchainComboBox.Enabled = m_toolchainComboBox.Items.Count > 1 &&
                                                                     m_item == m_item.Project;

            // Selected processors that share no toolchain disable OK and Apply and show an error
            // icon beside the processor picker. An empty selection or a shared toolchain clears
            // the error.
            if (m_processorComboBox.SelectedItems.Count() == 0 || filteredToolchains.Count() > 0)
            {
                //Set this to true so the user can still get to the OK Button
                m_cyButtonApply.Enabled = true;
                cyOkButton1.Enabled = true;
                m_processorErrorProvider.SetError(m_processorPanel, string.Empty);
            }
            else
            {
                m_cyButtonApply.Enabled = false;
                cyOkButton1.Enabled = false;
                m_processorErrorProvider.SetError(m_processorPanel, CyPrjMgmtResource.ProcessorSetDoesNotShareToolchain);
            }

            UpdateProperties();
        }

        private void cyCancelButton1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Commits only when Apply is enabled, meaning there are uncommitted changes, and closes
        /// whether or not the commit succeeded.
        /// </summary>
        private void cyOkButton1_Click(object sender, EventArgs args)
        {
            if (m_cyButtonApply.Enabled)
            {
                m_cyButtonApply_Click(sender, args);
            }
            Close();
        }

        /// <summary>
        /// Apply disables itself only after a successful commit, so a failed commit can be retried.
        /// </summary>
        private void m_cyButtonApply_Click(object sender, EventArgs args)
        {
            bool success = CommitBuildSettings();
            if (success)
            {
                this.m_cyButtonApply.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the editor for the selected node, then points the help provider at the topic of
        /// the nearest settings group, falling back to the default topic.
        /// </summary>
        private void m_treeView_AfterSelect(object sender, CyTreeViewEventArgs e)
        {
            if (e.Node == null)
                return;

            string helpFile = HELP_TOPIC;
            var settings = e.Node.Tag as JalvaLorettings;
            if (settings != null && settings.CustomControl != null)
            {
                // A custom control replaces the panel contents, and the command-line pane is
                // collapsed.
                m_splitter2.Panel1.Controls.Clear();
                m_splitter2.Panel2Collapsed = true;
                m_splitter2.Panel2.Hide();
                // Widens the right side when the control needs more room than the current minimum.
                // For example, with a total width of 760, a 4-pixel splitter and a required width
                // of 600, the splitter moves to 760 - 4 - 600 = 156. The new minimum then keeps
                // the pane at least that wide.
                if (settings.CustomControl.RequiredMinimumWidth > m_splitter1.Panel2MinSize)
                {
                    if (m_splitter1.Panel2.Width < settings.CustomControl.RequiredMinimumWidth)
                    {
                        m_splitter1.SplitterDistance = m_splitter1.Width - m_splitter1.SplitterWidth - settings.CustomControl.RequiredMinimumWidth;
                    }
                    m_splitter1.Panel2MinSize = settings.CustomControl.RequiredMinimumWidth;
                }
                m_splitter2.BorderStyle = BorderStyle.FixedSingle;

                m_splitter2.Panel1.AutoScroll = true;
                // Removing the handler before adding it keeps reselection of the same node from
                // attaching it twice.
                settings.CustomControl.PropertyValueChanged -= CustomControl_PropertyValueChanged;
                settings.CustomControl.PropertyValueChanged += CustomControl_PropertyValueChanged;
                m_splitter2.Panel1.Controls.Add(settings.CustomControl);
            }
            else
            {
                // Category nodes carry a bag directly. A tool or context node uses the first bag
                // found among its descendants, so selecting it still fills the grid.
                var properties = e.Node.Tag as CyPropBag;
                if (properties == null)
                {
                    //If we didn't find any custom property bag in the current node, let's look in it's children.
                    foreach (var n in new TraverseTreeNodeByLevel<CyTreeNode>(e.Node, GetChildren))
                    {
                        properties = n.Tag as CyPropBag;
                        if (properties != null)
                        {
                            break;
                        }
                    }
                }
                if (properties != null)
                {
                    // If a custom control was shown, the grid, the command-line pane and the
                    // default minimum width are restored before binding.
                    if (!(m_splitter2.Panel1.Controls[0] is PropertyGrid))
                    {
                        m_splitter2.Panel1.Controls.Clear();
                        m_splitter2.Panel2Collapsed = false;
                        m_splitter2.Panel2.Show();
                        m_splitter2.BorderStyle = BorderStyle.None;
                        m_splitter2.Panel1.AutoScroll = false;
                        m_splitter2.Panel1.Controls.Add(m_propertyGrid);
                        m_splitter1.Panel2MinSize = PANEL2_MIN_SIZE;
                    }
                    properties.ActiveGrid = m_propertyGrid;
                    // Clearing SelectedObject first makes the grid rebind even when the same bag
                    // is selected again.
                    m_propertyGrid.SelectedObject = null;
                    m_propertyGrid.SelectedObject = properties;
                }
                UpdateCmdLineTextBox(e.Node);
            }

            CyTreeNode node = e.Node;
            while (node != null)
            {
                settings = node.Tag as JalvaLorettings;
                if (settings != null)
                {
                    helpFile = settings.HelpTopic;
                    break;
                }
                node = node.Parent;
            }
            // An empty topic from a settings group is skipped, leaving the previous help topic in
            // place.
            if (!string.IsNullOrEmpty(helpFile) && HelpProvider != null)
            {
                HelpProvider.ChangeHelpTopic(helpFile);
            }
        }

        /// <summary>
        /// Double-clicking a node that has children toggles it between expanded and collapsed;
        /// other nodes are ignored.
        /// </summary>
        private void m_treeView_MouseDoubleClick(object sender, CyTreeNodeMouseClickEventArgs e)
        {
            var node = e.Node;

            //toggle the node if it has children, otherwise ignore.
            if (node != null && node.Nodes.Count > 0)
            {
                if (node.IsExpanded)
                {
                    node.Collapse();
                }
                else
                {
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// Supplies child nodes to TraverseTreeNodeByLevel when AfterSelect searches for a property
        /// bag.
        /// </summary>
        private static IEnumerable<CyTreeNode> GetChildren(CyTreeNode node)
        {
            return node.Nodes;
        }

        /// <summary>
        /// Refreshes the command-line preview, since an edited property can change the generated
        /// command line.
        /// </summary>
        private void ActiveGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            UpdateCmdLineTextBox(m_treeView.SelectedNode);

            // Always enable apply button on property change
            m_cyButtonApply.Enabled = true;
        }

        private void CustomControl_PropertyValueChanged(object s, EventArgs e)
        {
            // Always enable apply button on property change
            m_cyButtonApply.Enabled = true;
        }

        #endregion

        /// <summary>
        /// Minimum width of the right-hand pane while the property grid is shown; AfterSelect
        /// raises it for wide custom controls and resets it to this value when returning to the
        /// grid.
        /// </summary>
        private const int PANEL2_MIN_SIZE = 25;
    }
}
