/*
 * An options page that shows document-manager settings in check boxes, a numeric spinner and a
 * text box, and writes them back to a settings object passed in by the caller. The constructor
 * wires each control's change event to StateChanged, which raises Dirty through OnDirty. When the
 * page loads, UpdateControlValuesFromSettings fills the controls with m_loading set, so that
 * filling is not reported as a user edit. OnApplyOk copies the controls into the settings and
 * saves. ResetToDefaults reverts the named settings and refills the controls. Dispose unhooks the
 * handlers.
 */
using NorleNo.Common.Base;
using NorleNo.Framework.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// Options page for document settings; it writes them only on OnApplyOk and raises Dirty when a
    /// control changes outside a load.
    /// </summary>
    public class CyDocumentOptions : UserControl, ICyOptionsControl
    {
        /// <summary>
        /// Add and remove are locked so handler lists stay consistent if subscribed from several
        /// threads.
        /// </summary>
        public event EventHandler Dirty
        {
            add
            {
                lock (m_lock)
                {
                    m_dirty += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_dirty -= value;
                }
            }
        }

        /// <summary>
        /// Backing delegate for Dirty. It is changed only inside the locked accessors and is handed
        /// to CyBasic.RaiseEvent by OnDirty.
        /// </summary>
        private event EventHandler m_dirty;

        /// <summary>
        /// Used only by the Dirty add and remove accessors.
        /// </summary>
        private readonly Object m_lock = new object();

        /// <summary>
        /// Stays false until the page is first shown, so OnApplyOk leaves settings alone if the
        /// user never opened this page.
        /// </summary>
        private bool m_loaded;

        /// <summary>
        /// Held by reference, so OnApplyOk and ResetToDefaults change the caller's settings object
        /// in place.
        /// </summary>
        private CyDocumentManagerSettings m_settings;

        /// <summary>
        /// True only while UpdateControlValuesFromSettings runs. OnDirty reads it to tell
        /// programmatic updates from user edits.
        /// </summary>
        private bool m_loading;

        public CyDocumentOptions(CyDocumentManagerSettings setting)
        {
            // Must come first, because every control set up below is created here.
            InitializeComponent();
            this.m_loading = false;
            this.m_settings = setting;
            m_numDisplayedNumericUpDown.Minimum = 0;
            // The recent-files count is capped at CyRecentlyUsedList.Max, so the saved value never
            // exceeds what the list keeps.
            m_numDisplayedNumericUpDown.Maximum = CyRecentlyUsedList.Max;

            m_detectFileChange.CheckedChanged += StateChanged;
            m_autoLoad.CheckedChanged += StateChanged;
            // TextChanged fires on typed edits as well as arrow-button changes, so typing a number
            // marks the page dirty before the spinner commits its value.
            m_numDisplayedNumericUpDown.TextChanged += StateChanged;
            m_showStartPageCheckBox.CheckedChanged += StateChanged;
            m_extnTextBox.TextChanged += StateChanged;
            m_rightClickCB.CheckedChanged += StateChanged;
            
            // Auto-load can only be toggled while change detection is checked; its checked state
            // is still saved as is.
            m_autoLoad.DataBindings.Add(new Binding("Enabled", m_detectFileChange, "Checked"));
        }

        /// <summary>
        /// Removes exactly the handlers added in the constructor; keep the two lists in step.
        /// </summary>
        private void PerformDispose()
        {
            m_detectFileChange.CheckedChanged -= StateChanged;
            m_autoLoad.CheckedChanged -= StateChanged;
            m_numDisplayedNumericUpDown.TextChanged -= StateChanged;
            m_showStartPageCheckBox.CheckedChanged -= StateChanged;
            m_extnTextBox.TextChanged -= StateChanged;
            m_rightClickCB.CheckedChanged -= StateChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Set before the controls are filled, so any later OnApplyOk writes the control values
            // back.
            m_loaded = true;
            this.UpdateControlValuesFromSettings();
            // Runs after filling, so Load subscribers see controls that already hold the stored
            // values.
            base.OnLoad(e);
            
        }

        private void UpdateControlValuesFromSettings()
        {
            // Set around programmatic control updates so StateChanged does not report them as user
            // edits.
            m_loading = true;
            m_detectFileChange.Checked = m_settings.ReloadFiles;
            // Setting Checked still works when the binding has disabled this box, so the stored
            // value shows even while change detection is off.
            m_autoLoad.Checked = m_settings.AutoReloadFiles;
            // NumericUpDown.Value throws ArgumentOutOfRangeException when the stored count lies
            // outside 0 to CyRecentlyUsedList.Max.
            m_numDisplayedNumericUpDown.Value = m_settings.NumRecentFiles;
            m_showStartPageCheckBox.Checked = m_settings.ShowStartPageAtStartup;

            // Shows the stored comma-separated string unchanged. OnApplyOk trims the entries again
            // when writing back.
            m_extnTextBox.Text = m_settings.ExternalFileExtns_v2;
            m_rightClickCB.Checked = m_settings.RightClickSelectPage;
            m_loading = false;
        }

        protected virtual void OnDirty(EventArgs e)
        {
            // Suppressed while loading, so filling controls from settings never marks the page
            // dirty.
            if (!m_loading)
            {
                // Passes on the EventArgs from the control's own change event rather than a new
                // instance.
                CyBasic.RaiseEvent(m_dirty, this, e);
            }
        }

        private void StateChanged(Object sender, EventArgs e)
        {
            OnDirty(e);
        }

        #region ICyOptionsControl Members

        public Control Control
        {
            get
            {
                // The page is its own hosted control, so the options host embeds this instance
                // directly.
                return this;
            }
        }

        public void OnApplyOk()
        {
            if (m_loaded)
            {
                m_settings.ReloadFiles = m_detectFileChange.Checked;
                // Saved even when the box is disabled, so a hidden auto-load choice persists.
                m_settings.AutoReloadFiles = m_autoLoad.Checked;
                // NumericUpDown yields a decimal; rounding converts it to the integer setting.
                m_settings.NumRecentFiles = (int)Math.Round(m_numDisplayedNumericUpDown.Value);
                m_settings.ShowStartPageAtStartup = m_showStartPageCheckBox.Checked;
                // Always forced back to true on apply because this page has no control for it.
                m_settings.ShowAutoPageAtStartup = true;
                m_settings.RightClickSelectPage = m_rightClickCB.Checked;

                List<string> extnsLst = new List<string>();
                // Each entry is trimmed, so " .pdf, .htm" is stored as ".pdf,.htm"; empty entries
                // are kept.
                foreach (string extn in m_extnTextBox.Text.Split(','))
                {
                    extnsLst.Add(extn.Trim());
                }

                m_settings.ExternalFileExtns_v2 = String.Join(",", extnsLst.ToArray());
                // Save commits every value held by m_settings, not only the fields assigned above.
                m_settings.Save();
            }
        }

        /// <summary>
        /// Restores defaults for every setting this page owns plus OpenDocsWithCDM, then refreshes
        /// the controls without raising Dirty.
        /// </summary>
        public void ResetToDefaults()
        {
            // Nothing is saved here. The reverted values persist only if Save is called later, for
            // example by OnApplyOk.
            m_settings.ResetSetting(
                CyDocumentManagerSettings.ReloadFilesName,
                CyDocumentManagerSettings.AutoReloadFilesName,
                CyDocumentManagerSettings.NumRecentFilesName,
                CyDocumentManagerSettings.ShowStartPageAtStartupName,
                CyDocumentManagerSettings.ShowAutoPageAtStartupName,
                CyDocumentManagerSettings.ExternalFileExtensions_v2,
                CyDocumentManagerSettings.RightClickSelectPageName,
                CyDocumentManagerSettings.OpenDocsWithCDMName);
            UpdateControlValuesFromSettings();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are removed only on explicit disposal, because the finalizer path must
                // not touch other managed objects.
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: the two labelled inputs sit in a two-column table below a 2-pixel group
        /// box that serves as a divider line, while the check boxes are placed directly on the
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_detectFileChange = new System.Windows.Forms.CheckBox();
            this.m_autoLoad = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_showStartPageCheckBox = new System.Windows.Forms.CheckBox();
            this.m_extnTextBox = new System.Windows.Forms.TextBox();
            this.m_rightClickCB = new System.Windows.Forms.CheckBox();
            this.m_numDisplayedNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.m_numDisplayedNumericUpDown)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_detectFileChange
            // 
            this.m_detectFileChange.AutoSize = true;
            this.m_detectFileChange.Location = new System.Drawing.Point(9, 9);
            this.m_detectFileChange.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_detectFileChange.Name = "m_detectFileChange";
            this.m_detectFileChange.Size = new System.Drawing.Size(379, 21);
            this.m_detectFileChange.TabIndex = 0;
            this.m_detectFileChange.Text = "Detect when files are changed outside this environment";
            this.m_detectFileChange.UseVisualStyleBackColor = true;
            // 
            // m_autoLoad
            // 
            this.m_autoLoad.AutoSize = true;
            this.m_autoLoad.Location = new System.Drawing.Point(29, 36);
            this.m_autoLoad.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_autoLoad.Name = "m_autoLoad";
            this.m_autoLoad.Size = new System.Drawing.Size(206, 21);
            this.m_autoLoad.TabIndex = 1;
            this.m_autoLoad.Text = "Auto-load changes, if saved";
            this.m_autoLoad.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 4);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "Number of recent files:";
            // 
            // m_showStartPageCheckBox
            // 
            this.m_showStartPageCheckBox.AutoSize = true;
            this.m_showStartPageCheckBox.Location = new System.Drawing.Point(9, 63);
            this.m_showStartPageCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_showStartPageCheckBox.Name = "m_showStartPageCheckBox";
            this.m_showStartPageCheckBox.Size = new System.Drawing.Size(199, 21);
            this.m_showStartPageCheckBox.TabIndex = 2;
            this.m_showStartPageCheckBox.Text = "Show Start Page at startup";
            this.m_showStartPageCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_extnTextBox
            // 
            this.m_extnTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.m_extnTextBox.Location = new System.Drawing.Point(165, 28);
            this.m_extnTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_extnTextBox.Name = "m_extnTextBox";
            this.m_extnTextBox.Size = new System.Drawing.Size(280, 22);
            this.m_extnTextBox.TabIndex = 3;
            // 
            // m_rightClickCB
            // 
            this.m_rightClickCB.AutoSize = true;
            this.m_rightClickCB.Location = new System.Drawing.Point(9, 90);
            this.m_rightClickCB.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_rightClickCB.Name = "m_rightClickCB";
            this.m_rightClickCB.Size = new System.Drawing.Size(217, 21);
            this.m_rightClickCB.TabIndex = 3;
            this.m_rightClickCB.Text = "Select editor tab on right-click";
            this.m_rightClickCB.UseVisualStyleBackColor = true;
            // 
            // m_numDisplayedNumericUpDown
            // 
            this.m_numDisplayedNumericUpDown.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.m_numDisplayedNumericUpDown.Location = new System.Drawing.Point(165, 2);
            this.m_numDisplayedNumericUpDown.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.m_numDisplayedNumericUpDown.Name = "m_numDisplayedNumericUpDown";
            this.m_numDisplayedNumericUpDown.Size = new System.Drawing.Size(61, 22);
            this.m_numDisplayedNumericUpDown.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(156, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "External file extensions:";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Location = new System.Drawing.Point(1, 141);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.groupBox2.Size = new System.Drawing.Size(443, 2);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_extnTextBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.m_numDisplayedNumericUpDown, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 147);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(448, 230);
            this.tableLayoutPanel1.TabIndex = 6;
            // 
            // CyDocumentOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.m_rightClickCB);
            this.Controls.Add(this.m_showStartPageCheckBox);
            this.Controls.Add(this.m_autoLoad);
            this.Controls.Add(this.m_detectFileChange);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "CyDocumentOptions";
            this.Size = new System.Drawing.Size(440, 409);
            ((System.ComponentModel.ISupportInitialize)(this.m_numDisplayedNumericUpDown)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox m_detectFileChange;
        private System.Windows.Forms.CheckBox m_autoLoad;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox m_showStartPageCheckBox;
        private System.Windows.Forms.TextBox m_extnTextBox;
        private System.Windows.Forms.CheckBox m_rightClickCB;
        private System.Windows.Forms.NumericUpDown m_numDisplayedNumericUpDown;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

    }
}
