using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Transport;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Common.Db.DeviceDb;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The Attach Debug Form
    /// </summary>
    partial class CyAttachDebugForm : CyDialog
    {
        /// <summary>
        /// Passed unchanged to OpenFileDialog.Filter, so it must follow that property's
        /// "description|pattern" syntax or browsing throws.
        /// </summary>
        private string m_validExtensions = String.Empty;

        private ZalroVioHardwareMgr m_hwMgr;
        private CyStsMsgMgr m_msgMgr;

        #region Properties

        #region DebugFile

        /// <summary>
        /// The name of the debug file when attach the target
        /// </summary>
        public string DebugFile
        {
            get { return m_txtDebug.Text; }
            set { m_txtDebug.Text = value; }
        }

        #endregion

        #region HaltExecution

        /// <summary>
        /// Should the target be halted after attach
        /// </summary>
        public bool HaltExecution
        {
            get { return m_chkHalt.Checked; }
            set { m_chkHalt.Checked = value; }
        }

        #endregion

        #region ValidExtensions

        /// <summary>
        /// The valid extensions for finding a debug program file
        /// </summary>
        public string ValidExtensions
        {
            get { return m_validExtensions; }
            set { m_validExtensions = value; }
        }

        #endregion

        #region SelectedTarget

        /// <summary>
        /// The selected target
        /// </summary>
        public ICySupportedTarget SelectedTarget
        {
            // Null when no row is selected. Every row is added with an ICySupportedTarget as its
            // Tag, so the cast holds.
            get
            {
                CyTableViewRow sel = m_tblTargets.Selection.SelectedItem;
                if (sel == null) return null;
                return (ICySupportedTarget)sel.Tag;
            }
            // A value not found in the table, including null, leaves row null and clears the
            // selection.
            set
            {
                CyTableViewRow row = null;
                // Compare objects - not display name since same target may appear in multiple channels ...
                foreach (CyTableViewRow r in m_tblTargets.Rows)
                {
                    if (r.Tag == value)
                    {
                        row = r;
                        break;
                    }
                }

                m_tblTargets.Selection.SelectedItem = row;
            }
        }

        #endregion

        #endregion


        #region Constructor

        /// <summary>
        /// Constructor 
        /// </summary>
        public CyAttachDebugForm(ZalroVioHardwareMgr hwMgr, CyStsMsgMgr msgMgr)
        {
            InitializeComponent();

            AddHelp("Debugger/Attach_to_Target.htm");

            // Create the table view
            CreateTableView();

            CreateControl();

            m_hwMgr = hwMgr;
            m_msgMgr = msgMgr;

            // m_tblTargets is created in CreateTableView, not in InitializeComponent, so this
            // subscription must follow that call.
            m_tblTargets.Selection.SelectionChanged += Selection_SelectionChanged;

            // What was the last saved value - default it
            HaltExecution = CyApp.AquireSettings<GarneZaSettings>().HaltOnAttach;
        }

        #endregion


        /// <summary>
        /// Add a row to the target table and returns it
        /// </summary>
        /// <param name="name">The name to use for the first cell</param>
        /// <param name="imageIndex">The image index for the row</param>
        /// <param name="tag">The object tag for the row</param>
        CyTableViewRow AddRow(string name, int imageIndex, IBrinoVexTarget tag)
        {
            // imageIndex refers to the table's own image list. The only image CreateTableView adds
            // is at index 0.
            CyTableViewRow row = new CyTableViewRow()
                {
                    ImageIndex = imageIndex,
                    Tag = tag, 
                };
            
            CyTableViewTextCell textCell = new CyTableViewTextCell(false);
            textCell.Text = name;
            textCell.Readonly = true;

            row.Cells.Add(textCell);

            // Unusable targets are still added and can be selected. They are only drawn in gray
            // text.
            if (!(tag is ICyUsableTarget) || (!((ICyUsableTarget) tag).CanUse))
            {
                row.DefaultCellStyle = new CyTableViewStyle()
                {
                    ForeColor = SystemColors.GrayText
                };
            }

            m_tblTargets.Rows.Add(row);

            return row;
        }

        #region UpdateTargetList

        /// <summary>
        /// Update the target list
        /// </summary>
        void UpdateTargetList()
        {
            var targets = new List<ICySupportedTarget>();

            // Captured before the rows are cleared, because the getter reads the selected row.
            var lastSelected = SelectedTarget;

            m_tblTargets.SuspendLayout(); // don't want layouts ....
            m_tblTargets.SuspendBoundsUpdates(); // until the update is fully complete ....

            m_tblTargets.Rows.Clear();

            Cursor = Cursors.WaitCursor;

            // Release all channels
            BrinoVexUtils.UnAcquireChannels(null);

            // Every channel was released above, so each one is acquired afresh here. A channel
            // that cannot be acquired, or whose properties fail to apply, contributes no targets.
            foreach (ICyChannelMgr mgr in m_hwMgr.ChannelManagers)
            {
                foreach (IBrinoVexChannel chan in mgr.Channels)
                {
                    if (chan.AcquireChannel().IsOk)
                    {
                        if (!chan.ApplyAllProperties().IsOk)
                        {
                            // not a target?
                            continue;
                        }

                        bool movedOn;
                        chan.EnumerateDevices(true, out movedOn);

                        foreach (IBrinoVexTarget target in chan.Targets)
                        {
                            // Simulation channels are never listed. With no project open or no
                            // device selected, every supported hardware target is kept; otherwise
                            // only targets with some ID match are kept.
                            if (!target.Channel.ChannelMgr.IsSimulation && target is ICySupportedTarget)
                            {
                                ICyDcDevice selectedDevice = m_hwMgr.SelectedDevice;
                                // Select targets that match selected device
                                if (GarneZaPlugin.GetAppPlugin().ProjectData == null || selectedDevice == null || 
                                    CySelectDebugTargetForm.IsMatch(selectedDevice, target) != CyIdMatchType.NoMatch)
                                {
                                    targets.Add((ICySupportedTarget)target);
                                }
                            }
                        }
                    }
                }
            }

            foreach (ICySupportedTarget target in targets)
            {
                // Row text is "channel > target", so the same target name on two channels stays
                // distinguishable.
                AddRow(target.Channel.Name + " > " + target.DisplayName, 0, target);

                // Should the selection be restored?
                if (lastSelected != null && 
                    ReferenceEquals(target.Channel,lastSelected.Channel) &&
                    target.DisplayName == lastSelected.DisplayName)
                {
                    // Restoring matches on the same channel object and the same display name, not
                    // on the target object itself. If several rows match, the last one wins.
                    SelectedTarget = target;
                }
            }

            // This fires SelectionChanged if current value is null
            if (m_tblTargets.Selection.SelectedItem == null && m_tblTargets.Rows.Count > 0)
            {
                // With no restored match, the first row is selected. An empty list leaves nothing
                // selected.
                m_tblTargets.Selection.SelectedItem = m_tblTargets.Rows[0];
            }

            // Resumed in reverse order of suspension, after the selection is final.
            m_tblTargets.ResumeBoundsUpdates();
            m_tblTargets.ResumeLayout();
            // An empty list raises no SelectionChanged: OK follows the selection here too.
            Selection_SelectionChanged(this, null);

            Cursor = Cursors.Default;
        }

        #endregion

        #region CreateTableView

        /// <summary>
        /// Creates the target table inside m_pnlTargets. It loads the single debug-target image at
        /// index 0, which AddRow uses.
        /// </summary>
        private void CreateTableView()
        {
            // Instantiate the table
            m_tblTargets = new CyTableView<CyTableViewRowSelector>() { Dock = DockStyle.Fill };
            m_tblTargets.Name = "m_tblTargets";
            m_tblTargets.TabIndex = 25;

            // Set up single column that grows as necessary
            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.AutoSizeAllCells;
            m_tblTargets.Columns.Add(column);
            m_tblTargets.ColumnHeadersVisible = false;
            m_tblTargets.RowHeadersVisible = false;
            m_tblTargets.BackColor = SystemColors.Window;
            m_tblTargets.ShowRootLine = false;
            m_tblTargets.LineStyle = DashStyle.Solid;
            m_tblTargets.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;

            m_pnlTargets.Controls.Add(m_tblTargets);

            // Create image list
            m_imgList = new ImageList()
            {
                ColorDepth = ColorDepth.Depth32Bit,
            };
            m_imgList.Images.AddStrip(BrinoVexImage.DebugTarget.ImageList);

            var image = m_imgList.Images[BrinoVexImage.DebugTarget.Index];
            m_tblTargets.Images.AddImage(image);
        }

        #endregion

        #region PerformDispose

        /// <summary>
        /// Performs the user code portion of the Dispose
        /// </summary>
        private void PerformDispose()
        {
            // The table and image list are created outside the designer's components container, so
            // they are disposed here.
            if (m_tblTargets != null) m_tblTargets.Dispose();
            if (m_imgList != null) m_imgList.Dispose();
        }

        #endregion

        #region Selection_SelectionChanged

        /// <summary>
        /// The SelectionChanged event handler.  
        /// </summary>
        void Selection_SelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
        {
            // OK is enabled only while a row is selected.
            m_btnOk.Enabled = m_tblTargets.Selection != null && m_tblTargets.Selection.SelectedItem != null;
        }

        #endregion

        void CyAttachDebugForm_Shown(object sender, EventArgs e)
        {
            // UpdateTargetList calls SelectedTarget after building the list of targets.  
            // CyAttachDebug.ReviewMetadata also calls SelectedTarget, without first updating
            // the target list.  Thus SelectedTarget doesn't do anything if the target hasn't 
            // been added to the list  The properties here are set every time Show is called, so 
            // the calls have been move from the constructor into Shown.
            UpdateTargetList();

            // Select the target currently chosen in the hardware manager
            if (m_hwMgr.SelectedTarget != null)
            {
                // Runs after the list rebuild so the setter can find the row. Matching is by
                // reference.
                SelectedTarget = m_hwMgr.SelectedTarget;
            }
        }

        /// <summary>
        /// Keeps the channel of the chosen target (on OK the selected row, which m_btnOk_Click then
        /// selects, else the hardware manager's) acquired and releases every other channel. This
        /// runs after OnFormClosed has saved the halt setting.
        /// </summary>
        void CyAttachDebugForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            ICySupportedTarget keep = DialogResult == DialogResult.OK ? SelectedTarget : m_hwMgr.SelectedTarget;
            IBrinoVexChannel chan = keep == null ? null : keep.Channel;

            // Release all channels except for the selected one ...
            BrinoVexUtils.UnAcquireChannels(chan);
        }

        #region m_btnBrowse_Click

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            // Open File dialog box, so the user can select which project to attach to.
            using (OpenFileDialog openFileDlg = new OpenFileDialog())
            {
                openFileDlg.FilterIndex = 255;
                openFileDlg.FileName = String.Empty;
                openFileDlg.RestoreDirectory = true;
                openFileDlg.Filter = m_validExtensions;
                DialogResult result = openFileDlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    m_txtDebug.Text = openFileDlg.FileName;
                }
            }
        }

        #endregion

        #region m_btnOk_Click

        private void m_btnOk_Click(object sender, EventArgs e)
        {
            ICySupportedTarget target = null;
            // SelectTarget is called only when the chosen row differs by reference from the
            // hardware manager's current target. A failure is reported through the message
            // manager.
            if (m_tblTargets.Selection != null &&
                m_tblTargets.Selection.SelectedItem != null)
            {
                target = (ICySupportedTarget)m_tblTargets.Selection.SelectedItem.Tag;
                
                if ( !ReferenceEquals(target, m_hwMgr.SelectedTarget))
                {
                    CyErr err = m_hwMgr.SelectTarget(target);
                    if (err.IsOk)
                    {
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                    else
                    {
                        dbg.UnableToChangeTarget(m_msgMgr, err.Message);
                    }
                }
            }
        }
        #endregion

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Saved on every close, OK or Cancel, so the next dialog opens with the last checkbox
            // state.
            CyApp.AquireSettings<GarneZaSettings>().HaltOnAttach = HaltExecution;

            base.OnFormClosed(e);
        }

        #region OnRefreshButtonClick

        private void OnRefreshButtonClick(object sender, EventArgs e)
        {
            UpdateTargetList();
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                PerformDispose();
            }

            if (disposing && (components != null))
            {
                m_tblTargets.Selection.SelectionChanged -= Selection_SelectionChanged;
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
