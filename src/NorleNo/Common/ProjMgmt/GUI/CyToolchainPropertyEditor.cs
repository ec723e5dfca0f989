/*
 * Options page for a processor family's toolchains. A drop-down picks the family's default from
 * its user-visible toolchains, and each user-visible generic toolchain gets a label, a path text
 * box and a browse button for its bin directory. Controls are built once in the constructor and
 * filled from CyToolchainMgr and the family, again on each load. Edits pass through UIChanged,
 * which consults m_UIUpdateSynchronizer (built over UpdateUI, the refresh of labels, tooltips and
 * errors) and may raise Dirty. OnApplyOk writes paths and default back and saves; ResetToDefaults
 * changes stored values and reloads the controls.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyToolchainPropertyEditor : CyUserControl, ICyOptionsControl
    {
        /// <summary>
        /// Guards the m_dirty handler list in the Dirty accessors.
        /// </summary>
        readonly object m_lock = new object();

        /// <summary>
        /// Source of the toolchains and of the stored default; OnApplyOk and ResetToDefaults write
        /// its DefaultToolChain.
        /// </summary>
        readonly CyProcessorFamily m_family;
        readonly CyPrjMgmtSettings m_settings;
        /// <summary>
        /// Code that fills controls holds a NewScope open, and OnDirty raises Dirty only when
        /// EmptyScope is true.
        /// </summary>
        readonly CyScopedExecutor m_UIUpdateSynchronizer;

        private IContainer components;
        private TableLayoutPanel m_tableLayout;
        private ToolTip m_toolTip;
        private ErrorProvider m_errorProvider;
        private Label label1;
        private ComboBox m_toolchainDropDown;
        private TableLayoutPanel tableLayoutPanel1;

        public CyToolchainPropertyEditor(CyProcessorFamily family, CyPrjMgmtSettings settings)
        {
            m_family = family;
            m_settings = settings;

            InitializeComponent();
            AutoScroll = true;

            m_UIUpdateSynchronizer = new CyScopedExecutor(UpdateUI);
            m_toolchainDropDown.SelectedIndexChanged += UIChanged;

            InitializeTable();

			AddHelp("understanding_norleno/framework/project_management_options.htm");
        }

        private void InitializeTable()
        {
            using (var dc = m_UIUpdateSynchronizer.NewScope())
            {
				// Each pair's First is the toolchain and Second the shown text; non-generic
				// toolchains get a provider suffix, and only generic ones get an editable row
				// below.
				List<CyPair<ICyToolChain,String>> toolchainPairs
                    = new List<CyPair<ICyToolChain,String>>();
                List<ICyToolChain> genericToolchains = new List<ICyToolChain>();

                foreach (ICyToolChain toolchain in m_family.SupportedToolchains)
                    if (toolchain.IsUserVisible)
                    {
                        if (toolchain.IsGeneric)
                        {
                            toolchainPairs.Add(new CyPair<ICyToolChain, string>(toolchain, toolchain.Name));
                            genericToolchains.Add(toolchain);
                        }
                        else
                            toolchainPairs.Add(new CyPair<ICyToolChain, string>(toolchain, toolchain.Name + " (Galdenia provided)"));
                    }

                // With ValueMember First, SelectedValue returns the ICyToolChain itself, which
                // DefaultToolchain and UpdateControlValuesFromSettings rely on.
                m_toolchainDropDown.ValueMember = "First";
                m_toolchainDropDown.DisplayMember = "Second";
                m_toolchainDropDown.DataSource = toolchainPairs;

                m_tableLayout.AutoSize = true;
                m_tableLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                // Two rows per generic toolchain, label then text box: with three generic
                // toolchains RowCount is 6 and the toolchain at index 1 uses rows 2 and 3.
                m_tableLayout.RowCount = genericToolchains.Count * 2;

                m_tableLayout.RowStyles.Clear();
                for (int i = 0; i < genericToolchains.Count; i++)
                {
                    m_tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    m_tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                    InitializeToolchainEntry(genericToolchains[i], i);
                }

                UpdateControlValuesFromSettings();
            }
        }

        private void InitializeToolchainEntry(ICyToolChain toolchain, int index)
        {
            // The label docks to the bottom of its row with no bottom margin and the text box
            // below has no top margin, so the two sit together.
            var label = new Label()
                {
                    Text = toolchain.Name + ":",
                    Dock = DockStyle.Bottom,
                    Tag = toolchain,
                    Margin = new Padding(Margin.Left, Margin.Top, Margin.Right, 0),
                    Padding = new Padding(Padding.Left, Padding.Top, Padding.Right, 0),
                };
            m_tableLayout.Controls.Add(label, 0, index * 2);

            var textBox = new TextBox()
                {
                    TabIndex = index * 2,
                    ReadOnly = !toolchain.IsGeneric,
                    Tag = toolchain,
                    Anchor = AnchorStyles.Left | AnchorStyles.Right,
                    Margin = new Padding(Margin.Left, 0, Margin.Right, Margin.Bottom),
                };
			textBox.TextChanged += UIChanged;
            m_tableLayout.Controls.Add(textBox, 0, index * 2 + 1);

            if (toolchain.IsGeneric)
            {
				// A square button sized to the text box height, placed in the auto-sized second
				// column of the text box row.
				CyBrowseButton browseStyleButton
                    = new CyBrowseButton()
                          {
                              Text = "...",
                              TabIndex = index * 2 + 1,
                              Tag = toolchain,
                              Size = new Size(textBox.Height, textBox.Height),
                              Anchor = AnchorStyles.Right,
                              Margin = new Padding(Margin.Left, 0, Margin.Right, Margin.Bottom),
                              Padding = new Padding(Padding.Left, 0, Padding.Right, Padding.Bottom),
                          };
                browseStyleButton.PathSelected += BrowseButtonPathSelected;

                // Set a reasonable description like:
                //     Select the <target td>/bin directory where gcc.exe, as, objcopy.exe, etc. exist.
                // First list the tools:
                List<String> toolChainTools = new List<string>();
                // Lower-cased exe names of the assemble, compile, library and link tools, each
                // added once; if compile and link share one exe name the list has three entries.
                toolChainTools.Add(toolchain.GetToolExeName(CyToolChainTool.ASSEMBLE).ToLowerInvariant());
                String compile = toolchain.GetToolExeName(CyToolChainTool.COMPILE);
                if (!toolChainTools.Contains(compile.ToLowerInvariant())) toolChainTools.Add(compile.ToLowerInvariant());
                String libGen = toolchain.GetToolExeName(CyToolChainTool.LIBRARY_GEN);
                if (!toolChainTools.Contains(libGen.ToLowerInvariant())) toolChainTools.Add(libGen.ToLowerInvariant());
                String link = toolchain.GetToolExeName(CyToolChainTool.LINK);
                if (!toolChainTools.Contains(link.ToLowerInvariant())) toolChainTools.Add(link.ToLowerInvariant());
                // now build the formatted string:
                StringBuilder toolChainToolsDescription = new StringBuilder();
                // Every name is followed by a comma and space, so two names give "(a, b, etc.)".
                toolChainToolsDescription.Append("("); 
                for (int i = 0; i < toolChainTools.Count; i++)
                {
                    toolChainToolsDescription.Append(toolChainTools[i]);
                    toolChainToolsDescription.Append(", ");
                }
                toolChainToolsDescription.Append("etc.)");
                // The example resource is used when a default bin location exists, and that path
                // is then preselected in the button; the format gets name, tool list and location
                // as arguments 0, 1 and 2.
                String description = String.IsNullOrEmpty(toolchain.DefaultBinLocation) ? CyPrjMgmtResource.ToolChainBrowseDescription : CyPrjMgmtResource.ToolChainBrowseDescriptionExample;
                browseStyleButton.Description = String.Format(description, toolchain.Name, toolChainToolsDescription.ToString(), toolchain.DefaultBinLocation);
                if(!String.IsNullOrEmpty(toolchain.DefaultBinLocation)) {
                    browseStyleButton.SelectedPath = toolchain.DefaultBinLocation;
                }
                m_tableLayout.Controls.Add(browseStyleButton, 1, index * 2 + 1);
            }
        }
        private void UIChanged(object sender, EventArgs e)
        {
            // Dirty is raised only when TryExecute returns true.
            if (m_UIUpdateSynchronizer.TryExecute())
                OnDirty(e);
        }

        private void UpdateUI()
        {
            // Errors are rebuilt on each pass; passing an empty string to SetError clears the
            // default toolchain's box once it has text.
            m_errorProvider.Clear();

            foreach (var textBox in GetControls<TextBox>())
            {
                if (textBox.Tag == DefaultToolchain)
                {
                    m_errorProvider.SetError(textBox,  String.IsNullOrEmpty(textBox.Text) ?
                        String.Format(CyPrjMgmtResource.EmptyPathForDefaultToolchain, DefaultToolchain.Name) : "");
                }
                // The full path becomes a tooltip only when its measured width exceeds the box
                // width.
                SizeF resultSize;
                using (Graphics graphics = textBox.CreateGraphics())
                    resultSize = graphics.MeasureString(textBox.Text, textBox.Font);
                if (resultSize.Width > textBox.Width)
                    m_toolTip.SetToolTip(textBox, textBox.Text);
                else
                    m_toolTip.SetToolTip(textBox, null);
            }

            // Only labels in m_tableLayout are seen, so the header label in tableLayoutPanel1 is
            // not rewritten and every label here has a toolchain Tag.
            foreach (Label label in GetControls<Label>())
            {
                ICyToolChain toolchain = label.Tag as ICyToolChain;

                // A label for toolchain X reads "X (default):" when X is selected in the
                // drop-down, else "X:".
                label.Text = String.Format("{0}{1}:", toolchain.Name, toolchain == DefaultToolchain ? " (default)" : "");
            }
        }

        private ICyToolChain DefaultToolchain
        {
            // Null when nothing is selected.
            get { return m_toolchainDropDown.SelectedValue as ICyToolChain; }
        }

        /// <summary>
        /// Matches Tag by reference and returns the first control of the type found, or null.
        /// </summary>
        TControlType GetTaggedControl<TControlType>(ICyToolChain toolchain)
            where TControlType : Control
        {
            foreach (Control curControl in m_tableLayout.Controls)
            {
                TControlType typedControl = curControl as TControlType;
                if (typedControl != null && typedControl.Tag == toolchain)
                    return typedControl;
            }

            return null;
        }

        /// <summary>
        /// Lazily yields controls from m_tableLayout only, not from the header table.
        /// </summary>
        IEnumerable<TControlType> GetControls<TControlType>()
            where TControlType : Control
        {

            foreach (Control control in m_tableLayout.Controls)
            {
                TControlType typedControl = control as TControlType;
                if (typedControl != null)
                    yield return typedControl;
            }
        }

        /// <summary>
        /// Reloads stored values each time the control loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            UpdateControlValuesFromSettings();

            base.OnLoad(e);
        }

        private void UpdateControlValuesFromSettings()
        {
            using (var dc = m_UIUpdateSynchronizer.NewScope())
            {
                // Selects by value, relying on ValueMember being the toolchain.
                m_toolchainDropDown.SelectedValue = m_family.DefaultToolChain;

                foreach (var textBox in GetControls<TextBox>())
                {
                    ICyToolChain curToolchain = textBox.Tag as ICyToolChain;
                    // Each text box is tied to its toolchain by Tag and filled with the stored bin
                    // directory for that toolchain's Guid.
                    textBox.Text = CyToolchainMgr.GetGenericToolchainBinDir(curToolchain.Guid);
                }
            }
        }

        protected virtual void OnDirty(EventArgs e)
        {
            // Checks only EmptyScope; UIChanged has already called TryExecute.
            if ( m_UIUpdateSynchronizer.EmptyScope )
                CyBasic.RaiseEvent(m_dirty, this, e);
        }

        private void BrowseButtonPathSelected(object sender, CySelectedEventArgs e)
        {
            CyBrowseButton button = sender as CyBrowseButton;
            TextBox textBox = GetTaggedControl<TextBox>(button.Tag as ICyToolChain);
            // Setting Text fires TextChanged, which goes through UIChanged just as a typed edit
            // does.
            textBox.Text = e.Selected;
        }

        private event EventHandler m_dirty;
        /// <summary>
        /// Handlers are added and removed under m_lock.
        /// </summary>
        public event EventHandler Dirty
        {
            add { lock (m_lock) m_dirty += value; }
            remove { lock (m_lock) m_dirty -= value; }
        }

        public Control Control
        {
            get { return this; }
        }

        /// <summary>
        /// Writes every path text box, then the default toolchain, then saves the settings.
        /// </summary>
        public void OnApplyOk()
        {
            foreach (TextBox textBox in GetControls<TextBox>())
            {
                ICyToolChain curToolchain = textBox.Tag as ICyToolChain;
                CyToolchainMgr.SetGenericToolchainBinDir(curToolchain.Guid, textBox.Text);
            }

            m_family.DefaultToolChain = DefaultToolchain;
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // Clears the bin directory of each generic toolchain, user-visible or not, and assigns
            // each non-generic one as default in turn, so the last non-generic toolchain in
            // SupportedToolchains wins; with none, the default is unchanged. Settings are not
            // saved here.
            foreach (ICyToolChain toolchain in m_family.SupportedToolchains)
            {
                if (toolchain.IsGeneric)
                    CyToolchainMgr.SetGenericToolchainBinDir(toolchain.Guid, null);
                else
                    m_family.DefaultToolChain = toolchain;
            }

            UpdateControlValuesFromSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The header table docked at the top holds the default drop-down; m_tableLayout below has
        /// a percent column for labels and text boxes and an auto-sized column for browse buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.m_tableLayout = new TableLayoutPanel();
            this.m_toolTip = new ToolTip(this.components);
            this.m_errorProvider = new ErrorProvider(this.components);
            this.m_toolchainDropDown = new ComboBox();
            this.label1 = new Label();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            ((ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayout
            // 
            this.m_tableLayout.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.m_tableLayout.ColumnCount = 2;
            this.m_tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.m_tableLayout.ColumnStyles.Add(new ColumnStyle());
            this.m_tableLayout.Location = new Point(0, 34);
            this.m_tableLayout.Margin = new Padding(4);
            this.m_tableLayout.Name = "m_tableLayout";
            this.m_tableLayout.RowCount = 1;
            this.m_tableLayout.RowStyles.Add(new RowStyle());
            this.m_tableLayout.Size = new Size(667, 458);
            this.m_tableLayout.TabIndex = 1;
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // m_toolchainDropDown
            // 
            this.m_toolchainDropDown.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.m_toolchainDropDown.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_toolchainDropDown.FormattingEnabled = true;
            this.m_toolchainDropDown.Location = new Point(136, 6);
            this.m_toolchainDropDown.Name = "m_toolchainDropDown";
            this.m_toolchainDropDown.Size = new Size(528, 24);
            this.m_toolchainDropDown.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(127, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Default Toolchain: ";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.m_toolchainDropDown, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Top;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(667, 37);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // CyToolchainPropertyEditor
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_tableLayout);
            this.Margin = new Padding(4);
            this.Name = "CyToolchainPropertyEditor";
            this.Size = new Size(667, 492);
            ((ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
