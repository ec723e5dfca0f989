/*
 * Dialog that lets the user pick a target for generated Verilog: either a generic device, or a
 * family, then a series, then a device drawn from the device catalog. The constructor fills the
 * family list, and the three event handlers cascade: each choice refills and enables the next
 * combo box, and clearing a choice resets and disables the ones below it. Each list starts with
 * the NONE_SELECTED placeholder. GetVerilogFilePath reads the final selections, maps them to
 * nested folders under a block path, finds or creates those project folders, and returns the
 * deepest one. If creating a folder fails, CleanUpBlock removes the folders and directories that
 * this call made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;



namespace NorleNo.Gde.Symbol
{
    public class CyGenerateVerilogDialog : CyDialog
    {
        /// <summary>
        /// Blank placeholder at the head of every combo list. The handlers detect it by reference,
        /// so it must be this same constant instance. GetVerilogFilePath detects it by its text
        /// instead.
        /// </summary>
        private const string NONE_SELECTED = "";
        /// <summary>
        /// Device catalog taken from the application plugin. It stays null when no plugin is found,
        /// and then the family list holds only the placeholder.
        /// </summary>
        private ICyDcCatalog m_catalog;
        /// <summary>
        /// Component manager given to the constructor. It supplies the destination name shown in
        /// the dialog, is searched for the block component, and is passed to cleanup.
        /// </summary>
        private ICyComponentManager m_project;

        private IContainer components;
        private Label m_itemLable;
        private TextBox m_itemTextBox;
        private Label label1;
        private TextBox m_destTextBox;
        private GroupBox groupBox1;
        private CheckBox m_genericDeviceCheckBox;
        private ComboBox m_seriesComboBox;
        private Label m_seriesLabel;
        private ComboBox m_familyComboBox;
        private Label m_familyLabel;
        private Label m_deviceLabel;
        private ComboBox m_deviceComboBox;
        private CyCancelButton cyCancelButton1;
        private CyButton cyButton1;
        
        /// <summary>
        /// verilogFileName is only displayed here. bm is kept and used for folder lookup later.
        /// </summary>
        public CyGenerateVerilogDialog(string verilogFileName, ICyComponentManager bm)
        {
            InitializeComponent();

            this.AddHelp("understanding_norleno/framework/Generate_Verilog.htm");

            m_genericDeviceCheckBox.Checked = true;
            m_itemTextBox.Text = verilogFileName;
            m_destTextBox.Text = bm.DisplayName;
            m_project = bm;
            m_familyComboBox.Items.Add(NONE_SELECTED);

            CyDcPlugin plugin = CyDcPlugin.GetAppPlugin();
            if (plugin != null)
            {
                // Get the local part catalog
                m_catalog = plugin.DeviceCatalog;
                // Only families that report valid devices are offered.
                foreach (ICyDcMarketingFamily item in m_catalog.MarketingFamilies)
                {
                    if (item.HasValidDevices)
                        m_familyComboBox.Items.Add(item);
                }
            }

            // Starts with the blank family entry selected.
            m_familyComboBox.SelectedItem = NONE_SELECTED;
            // Handlers are attached after the initial values are set, so those assignments do not
            // run them. SelectionChangeCommitted fires only for user choices, not for SelectedItem
            // assignments in code, which is why each handler resets the lower boxes itself.
            m_genericDeviceCheckBox.CheckedChanged += new EventHandler(m_genericDeviceCheckBox_CheckedChanged);
            m_familyComboBox.SelectionChangeCommitted += new EventHandler(m_familyComboBox_SelectionChangeCommitted);
            m_seriesComboBox.SelectionChangeCommitted += new EventHandler(m_seriesComboBox_SelectionChangeCommitted);
        }

        /// <summary>
        /// Checking the box clears all three selections and disables every family, series and
        /// device control. Unchecking it enables only the family controls; series and device are
        /// enabled later by the cascade handlers.
        /// </summary>
        private void m_genericDeviceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (m_genericDeviceCheckBox.Checked)
            {
                m_familyComboBox.SelectedItem = NONE_SELECTED;
                m_seriesComboBox.SelectedItem = NONE_SELECTED;
                m_deviceComboBox.SelectedItem = NONE_SELECTED;
                m_familyLabel.Enabled = false;
                m_familyComboBox.Enabled = false;
                m_deviceLabel.Enabled = false;
                m_deviceComboBox.Enabled = false;
                m_seriesLabel.Enabled = false;
                m_seriesComboBox.Enabled = false;
                return;
            }

            m_familyLabel.Enabled = true;
            m_familyComboBox.Enabled = true;
        }

        /// <summary>
        /// When a real family is chosen, the series and device lists are emptied and the series
        /// list is rebuilt. When the placeholder is chosen, series and device are reset to blank
        /// and disabled.
        /// </summary>
        private void m_familyComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!Object.ReferenceEquals(m_familyComboBox.SelectedItem, NONE_SELECTED))
            {
                m_seriesComboBox.Items.Clear();
                m_deviceComboBox.Items.Clear();
                m_seriesComboBox.Enabled = true;
                m_seriesLabel.Enabled = true;
                // Also skips rebuilding when the chosen item's text is empty.
                if (!String.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString()))
                {
                    // If admin, then do not filter the series by userCustomization attribute.
                    Boolean isAdmin = CyApp.Current.IsFeatureCfgSet(CyAppFeatureCfg.ADMIN);

                    // Read right after the series list was cleared. The placeholder is selected
                    // unless this value is non-null and still found in the rebuilt list.
                    Object oldSeriesSelection = m_seriesComboBox.SelectedItem;
                    ICyDcMarketingFamily currentFamily = m_familyComboBox.SelectedItem as ICyDcMarketingFamily;
                    // Fill series list with corresponded values
                    m_seriesComboBox.Items.Add(NONE_SELECTED);
                    foreach (ICyDcMarketingSeries item in currentFamily.MarketingSeries)
                    {
                        if (item.HasValidDevices)
                        {
                            // A series is listed only if it has valid devices and either allows
                            // user customization or the admin feature is set.
                            if (item.AllowUserCustomization || isAdmin)
                            {
                                m_seriesComboBox.Items.Add(item);
                            }
                        }
                    }
                    if (oldSeriesSelection == null || !m_seriesComboBox.Items.Contains(oldSeriesSelection))
                    {
                        m_seriesComboBox.SelectedItem = NONE_SELECTED;
                    }
                    else
                    {
                        m_seriesComboBox.SelectedItem = oldSeriesSelection;
                    }
                }
            }
            else
            {
                m_seriesComboBox.SelectedItem = NONE_SELECTED;
                m_deviceComboBox.SelectedItem = NONE_SELECTED;
                m_seriesComboBox.Enabled = false;
                m_seriesLabel.Enabled = false;
                m_deviceComboBox.Enabled = false;
                m_deviceLabel.Enabled = false;
            }
        }

        /// <summary>
        /// Mirrors the family handler one level down. Every device the series returns is listed,
        /// with no filtering, after the placeholder.
        /// </summary>
        private void m_seriesComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (!Object.ReferenceEquals(m_seriesComboBox.SelectedItem, NONE_SELECTED))
            {
                m_deviceComboBox.Items.Clear();
                m_deviceComboBox.Enabled = true;
                m_deviceLabel.Enabled = true;
                if (!String.IsNullOrEmpty(m_seriesComboBox.SelectedItem.ToString()))
                {
                    Object oldDeviceSelection = m_deviceComboBox.SelectedItem;
                    m_deviceComboBox.Items.Clear();
                    ICyDcMarketingSeries currentSeries = m_seriesComboBox.SelectedItem as ICyDcMarketingSeries;

                    // Series choosed, therefore fill device comboBox with relevant stuff
                    IEnumerable<ICyDcDevice> devices = currentSeries.GetDevices();
                    m_deviceComboBox.Items.Add(NONE_SELECTED);
                    foreach (ICyDcDevice part in devices)
                        m_deviceComboBox.Items.Add(part);
                    if (oldDeviceSelection == null || !m_deviceComboBox.Items.Contains(oldDeviceSelection))
                    {
                        m_deviceComboBox.SelectedItem = NONE_SELECTED;
                    }
                    else
                    {
                        m_deviceComboBox.SelectedItem = oldDeviceSelection;
                    }
                }
            }
            else
            {
                m_deviceComboBox.SelectedItem = NONE_SELECTED;
                m_deviceComboBox.Enabled = false;
                m_deviceLabel.Enabled = false;
            }
        }

        /// <summary>
        /// Returns the project container for the Verilog file: the device or series folder if one
        /// applies, else the family folder, else the block component for a generic target. Each
        /// find-or-create step overwrites container, so the deepest folder handled wins.
        /// </summary>
        public CyPrjMgmtBaseContainer GetVerilogFilePath(string blockPath)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyErr err = null;
            CyPrjMgmtComponent block;
            CyPrjMgmtPhyFolder deviceFolder = null;
            CyPrjMgmtPhyFolder seriesFolder = null;
            CyPrjMgmtPhyFolder familyFolder = null;
            CyPrjMgmtBaseContainer container;
            Boolean blockDirCreated = false;
            Boolean familyDirCreated = false;
            Boolean seriesDirCreated = false;
            Boolean deviceDirCreated = false;
            // Null for a generic target or a blank family; otherwise blockPath joined with the
            // family's LegacyName. For example, Blk with LegacyName F1 gives Blk\F1.
            String familyDir = (m_genericDeviceCheckBox.Checked || m_familyComboBox.SelectedItem == null
                        || (String.IsNullOrEmpty(m_familyComboBox.SelectedItem.ToString()))
                        || NONE_SELECTED.Equals(m_familyComboBox.SelectedItem.ToString())) ? null
                        : System.IO.Path.Combine(blockPath, (m_familyComboBox.SelectedItem as ICyDcMarketingFamily).LegacyName);
            // Set only when family and series are chosen and no device is, so this and deviceDir
            // are never both set. Example: series S2 with a blank device gives Blk\F1\S2.
            String seriesDir = (familyDir == null) || m_seriesComboBox.SelectedItem == null
                        || NONE_SELECTED.Equals(m_seriesComboBox.SelectedItem.ToString())
                        || (String.IsNullOrEmpty(m_seriesComboBox.SelectedItem.ToString()))
                        || ((m_deviceComboBox.SelectedItem != null)  
                             && (!NONE_SELECTED.Equals(m_deviceComboBox.SelectedItem.ToString()))
                             && (!(String.IsNullOrEmpty(m_deviceComboBox.SelectedItem.ToString())))) ? null
                        : System.IO.Path.Combine(familyDir, m_seriesComboBox.SelectedItem.ToString());
            // A device folder sits directly under the family folder, not under the series.
            // Example: device D3 gives Blk\F1\D3, while seriesDir stays null.
            String deviceDir = (familyDir == null) || m_deviceComboBox.SelectedItem == null
                        || NONE_SELECTED.Equals(m_deviceComboBox.SelectedItem.ToString())
                        || (String.IsNullOrEmpty(m_deviceComboBox.SelectedItem.ToString())) ? null
                        : System.IO.Path.Combine(familyDir, m_deviceComboBox.SelectedItem.ToString());

            ICyComponentManager blockManager = m_project;
            // These flags record which directories did not exist before this call, so that cleanup
            // deletes only those.
            if ((!String.IsNullOrEmpty(blockPath)) && (!System.IO.Directory.Exists(blockPath)))
            {
                blockDirCreated = true;
            }

            if ((!String.IsNullOrEmpty(familyDir)) && (!System.IO.Directory.Exists(familyDir)))
            {
                familyDirCreated = true;
            }

            if ((!String.IsNullOrEmpty(seriesDir)) && (!System.IO.Directory.Exists(seriesDir)))
            {
                seriesDirCreated = true;
            }

            if ((!String.IsNullOrEmpty(deviceDir)) && (!System.IO.Directory.Exists(deviceDir)))
            {
                deviceDirCreated = true;
            }

            // The block is looked up first. The family folder is searched within it and, if
            // missing, created under it.
            container = block = m_project.FindItemByCanonicalName<CyPrjMgmtComponent>(CyAbsPath.Convert(blockPath).Value, false);

            // Ok create folders if needed.
            Boolean hasFolderProblems = false;
            
            if (!String.IsNullOrEmpty(familyDir))
            {
                container = familyFolder = block.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(familyDir).Value, true);
                if (container == null)
                {
                    container = familyFolder = block.CreatePhyFolder(familyDir, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, familyDir, err.Message);
                        hasFolderProblems = true;
                    }
                }
            }

            // Series and device folders are created as children of the family folder, so both are
            // skipped when no family folder was obtained.
            if (!String.IsNullOrEmpty(seriesDir) && (familyFolder != null))
            {
                container = seriesFolder = block.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(seriesDir).Value, true);
                if (container == null)
                {
                    container = seriesFolder = familyFolder.CreatePhyFolder(seriesDir, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, seriesDir, err.Message);
                        hasFolderProblems = true;
                    }
                }
            }

            if (!String.IsNullOrEmpty(deviceDir) && (familyFolder != null))
            {
                container = deviceFolder = block.FindItemByCanonicalName<CyPrjMgmtPhyFolder>(CyAbsPath.Convert(deviceDir).Value, true);
                if (container == null)
                {
                    container = deviceFolder = familyFolder.CreatePhyFolder(deviceDir, out err);
                    if (err.IsNotOk)
                    {
                        prj.CannotAdd(app.MessageManager, deviceDir, err.Message);
                        hasFolderProblems = true;
                    }
                }
            }

            // After a failure, everything this call created is undone. The method still returns
            // container as last assigned.
            if (hasFolderProblems)
            {
                CleanUpBlock(
                    deviceDirCreated,
                    seriesDirCreated,
                    familyDirCreated,
                    blockDirCreated,
                    deviceDir,
                    seriesDir,
                    familyDir,
                    blockPath,
                    deviceFolder,
                    seriesFolder,
                    familyFolder,
                    block,
                    blockManager);
            }
            return container;
        }

        /// <summary>
        /// Undoes folder creation from the innermost level outward: device, series, family, then
        /// block. For each level whose created flag is set, it detaches the project item from its
        /// parent when both objects are known, then deletes the directory.
        /// </summary>
        private void CleanUpBlock(Boolean deviceFolderCreated, Boolean seriesFolderCreated, Boolean familyFolderCreated, Boolean blockFolderCreated,
            String devicePath, String seriesPath, String familyPath, String blockPath, CyPrjMgmtPhyFolder deviceFolder, CyPrjMgmtPhyFolder seriesFolder,
            CyPrjMgmtPhyFolder familyFolder, CyPrjMgmtComponent block, ICyComponentManager blockManager)
        {
            if (deviceFolderCreated)
            {
                if ((familyFolder != null) && (deviceFolder != null))
                {
                    familyFolder.RemoveItem(deviceFolder);
                }
                CyDirectory.Delete(devicePath);
            }

            if (seriesFolderCreated)
            {
                if ((familyFolder != null) && (seriesFolder != null))
                {
                    familyFolder.RemoveItem(seriesFolder);
                }
                CyDirectory.Delete(seriesPath);
            }

            if (familyFolderCreated)
            {
                if ((block != null) && (familyFolder != null))
                {
                    block.RemoveItem(familyFolder);
                }
                CyDirectory.Delete(familyPath);
            }

            if (blockFolderCreated)
            {
                if ((blockManager != null) && (block != null))
                {
                    blockManager.RemoveComponent(block);
                }
                CyDirectory.Delete(blockPath);
            }
            // Clears the project's modified flag so that the rolled-back changes do not leave it
            // marked as changed.
            CyPrjMgmtProject project = blockManager as CyPrjMgmtProject;
            project.pvt_SetModFlag = false;
        }

        /// <summary>
        /// Disposes designer components along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The three combo boxes use DropDownList, so only listed items can be
        /// chosen, and they start disabled with the generic box checked. Generate and Cancel return
        /// OK and Cancel, and they are also the form's Enter and Escape buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_itemLable = new Label();
            this.m_itemTextBox = new TextBox();
            this.label1 = new Label();
            this.m_destTextBox = new TextBox();
            this.groupBox1 = new GroupBox();
            this.m_deviceComboBox = new ComboBox();
            this.m_deviceLabel = new Label();
            this.m_seriesComboBox = new ComboBox();
            this.m_seriesLabel = new Label();
            this.m_familyComboBox = new ComboBox();
            this.m_familyLabel = new Label();
            this.m_genericDeviceCheckBox = new CheckBox();
            this.cyCancelButton1 = new CyCancelButton();
            this.cyButton1 = new CyButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_itemLable
            // 
            this.m_itemLable.AutoSize = true;
            this.m_itemLable.Location = new Point(12, 27);
            this.m_itemLable.Name = "m_itemLable";
            this.m_itemLable.Size = new Size(75, 17);
            this.m_itemLable.TabIndex = 9;
            this.m_itemLable.Text = "Item Name";
            // 
            // m_itemTextBox
            // 
            this.m_itemTextBox.Location = new Point(102, 24);
            this.m_itemTextBox.Name = "m_itemTextBox";
            this.m_itemTextBox.ReadOnly = true;
            this.m_itemTextBox.Size = new Size(286, 22);
            this.m_itemTextBox.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 54);
            this.label1.Name = "label1";
            this.label1.Size = new Size(79, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "Destination";
            // 
            // m_destTextBox
            // 
            this.m_destTextBox.Location = new Point(102, 54);
            this.m_destTextBox.Name = "m_destTextBox";
            this.m_destTextBox.ReadOnly = true;
            this.m_destTextBox.Size = new Size(286, 22);
            this.m_destTextBox.TabIndex = 1;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_deviceComboBox);
            this.groupBox1.Controls.Add(this.m_deviceLabel);
            this.groupBox1.Controls.Add(this.m_seriesComboBox);
            this.groupBox1.Controls.Add(this.m_seriesLabel);
            this.groupBox1.Controls.Add(this.m_familyComboBox);
            this.groupBox1.Controls.Add(this.m_familyLabel);
            this.groupBox1.Controls.Add(this.m_genericDeviceCheckBox);
            this.groupBox1.Location = new Point(15, 93);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(373, 153);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Target";
            // 
            // m_deviceComboBox
            // 
            this.m_deviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_deviceComboBox.Enabled = false;
            this.m_deviceComboBox.FormattingEnabled = true;
            this.m_deviceComboBox.Location = new Point(109, 123);
            this.m_deviceComboBox.Name = "m_deviceComboBox";
            this.m_deviceComboBox.Size = new Size(258, 24);
            this.m_deviceComboBox.TabIndex = 3;
            // 
            // m_deviceLabel
            // 
            this.m_deviceLabel.AutoSize = true;
            this.m_deviceLabel.Enabled = false;
            this.m_deviceLabel.Location = new Point(25, 123);
            this.m_deviceLabel.Name = "m_deviceLabel";
            this.m_deviceLabel.Size = new Size(55, 17);
            this.m_deviceLabel.TabIndex = 4;
            this.m_deviceLabel.Text = "Device:";
            // 
            // m_seriesComboBox
            // 
            this.m_seriesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_seriesComboBox.Enabled = false;
            this.m_seriesComboBox.FormattingEnabled = true;
            this.m_seriesComboBox.Location = new Point(109, 94);
            this.m_seriesComboBox.Name = "m_familyComboBox";
            this.m_seriesComboBox.Size = new Size(258, 24);
            this.m_seriesComboBox.TabIndex = 2;
            // 
            // m_seriesLabel
            // 
            this.m_seriesLabel.AutoSize = true;
            this.m_seriesLabel.Enabled = false;
            this.m_seriesLabel.Location = new Point(25, 94);
            this.m_seriesLabel.Name = "m_familyLabel";
            this.m_seriesLabel.Size = new Size(52, 17);
            this.m_seriesLabel.TabIndex = 5;
            this.m_seriesLabel.Text = "Series:";
            // 
            // m_familyComboBox
            // 
            this.m_familyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_familyComboBox.Enabled = false;
            this.m_familyComboBox.FormattingEnabled = true;
            this.m_familyComboBox.Location = new Point(109, 64);
            this.m_familyComboBox.Name = "m_archicomboBox";
            this.m_familyComboBox.Size = new Size(258, 24);
            this.m_familyComboBox.TabIndex = 1;
            // 
            // m_familyLabel
            // 
            this.m_familyLabel.AutoSize = true;
            this.m_familyLabel.Enabled = false;
            this.m_familyLabel.Location = new Point(25, 67);
            this.m_familyLabel.Name = "m_archiLable";
            this.m_familyLabel.Size = new Size(88, 17);
            this.m_familyLabel.TabIndex = 6;
            this.m_familyLabel.Text = "Family:";
            // 
            // m_genericDeviceCheckBox
            // 
            this.m_genericDeviceCheckBox.AutoSize = true;
            this.m_genericDeviceCheckBox.Checked = true;
            this.m_genericDeviceCheckBox.CheckState = CheckState.Checked;
            this.m_genericDeviceCheckBox.Location = new Point(21, 32);
            this.m_genericDeviceCheckBox.Name = "m_genericDeviceCheckBox";
            this.m_genericDeviceCheckBox.Size = new Size(127, 21);
            this.m_genericDeviceCheckBox.TabIndex = 0;
            this.m_genericDeviceCheckBox.Text = "Generic Device";
            this.m_genericDeviceCheckBox.UseVisualStyleBackColor = true;
            // 
            // cyCancelButton1
            // 
            this.cyCancelButton1.AutoSize = true;
            this.cyCancelButton1.CausesValidation = false;
            this.cyCancelButton1.DialogResult = DialogResult.Cancel;
            this.cyCancelButton1.FlatStyle = FlatStyle.System;
            this.cyCancelButton1.Location = new Point(291, 268);
            this.cyCancelButton1.Name = "cyCancelButton1";
            this.cyCancelButton1.Size = new Size(100, 28);
            this.cyCancelButton1.TabIndex = 6;
            this.cyCancelButton1.Text = "Cancel";
            this.cyCancelButton1.UseVisualStyleBackColor = true;
            // 
            // cyButton1
            // 
            this.cyButton1.AutoSize = true;
            this.cyButton1.DialogResult = DialogResult.OK;
            this.cyButton1.FlatStyle = FlatStyle.System;
            this.cyButton1.Location = new Point(179, 268);
            this.cyButton1.Name = "cyButton1";
            this.cyButton1.Size = new Size(100, 28);
            this.cyButton1.TabIndex = 5;
            this.cyButton1.Text = "Generate";
            this.cyButton1.UseVisualStyleBackColor = true;
            // 
            // CyGenerateVerilogDialog
            // 
            this.AcceptButton = this.cyButton1;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cyCancelButton1;
            this.ClientSize = new Size(403, 308);
            this.Controls.Add(this.cyButton1);
            this.Controls.Add(this.cyCancelButton1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.m_destTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_itemTextBox);
            this.Controls.Add(this.m_itemLable);
            this.MinimumSize = new Size(320, 240);
            this.Name = "CyGenerateVerilogDialog";
            this.Text = "Generate Verilog";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
