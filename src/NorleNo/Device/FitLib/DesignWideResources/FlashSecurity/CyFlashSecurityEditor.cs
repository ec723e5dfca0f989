/*
 * Hosts the flash-row protection grid as an editor that fills its window, and adds two status bar
 * panels for the selected row's number and byte address. Level edits raised by the grid are
 * written into the model over an inclusive row range, and selection changes refresh the status
 * panels. Model refreshes are moved onto the application's UI thread before the grid is updated.
 * Navigation jumps to the row number parsed from the last location given.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
{
    public class CyFlashSecurityEditor : CyResourceEditor<CyFlashSecurityModel>
    {
        /// <summary>
        /// The grid must exist before UpdateEditable runs, since SetEditable writes to it; because
        /// UpdateEditable is virtual, an override runs here before any derived constructor body.
        /// </summary>
        public CyFlashSecurityEditor(ICyResourceEditorMgr dwrMgr)
            : base(dwrMgr, CyResourceType.FlashSecurity)
        {
            m_rowNumPanel = new StatusBarLabelPanel();
            m_rowNumPanel.AutoSize = StatusBarPanelAutoSize.Contents;

            m_rowAddrPanel = new StatusBarLabelPanel();
            m_rowAddrPanel.AutoSize = StatusBarPanelAutoSize.Contents;

            m_flashControl = new CyFlashSecurityControl(ResModel);
            m_flashControl.Dock = DockStyle.Fill;
            m_flashControl.ProtectionLevelChanged += new System.EventHandler<CyFlashSecurityEventArgs>(m_control_ProtectionLevelChanged);
            m_flashControl.SelectedRowChanged += new System.EventHandler(m_flashControl_SelectedRowChanged);

            UpdateEditable(dwrMgr);
        }

        public override IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels
        {
            get
            {
                yield return m_rowNumPanel;
                yield return m_rowAddrPanel;
            }
        }


        #region StatusPanel

        private void m_flashControl_SelectedRowChanged(object sender, System.EventArgs e)
        {
            UpdateStatusPanels();
        }

        private void UpdateStatusPanels()
        {
            // A row number of -1 means no selection, and both panels are blanked.
            long rowNum = m_flashControl.SelectedRowNum;
            if (rowNum != -1)
            {
                m_rowNumPanel.Text = "Row " + rowNum;
                uint rowSize = DWRMgr.SelectedDevice.DeviceParams.FlashRowSizeBytes;
                // The byte address is the row number times the device's row size; for example, row
                // 5 with 256-byte rows gives 1280, shown as Addr 0x0500, and X4 only sets a
                // minimum of four hex digits.
                long rowAddr = rowNum * rowSize;
                m_rowAddrPanel.Text = "Addr 0x" + rowAddr.ToString("X4");
            }
            else
            {
                m_rowNumPanel.Text = string.Empty;
                m_rowAddrPanel.Text = string.Empty;
            }
        }
        
        #endregion

        void m_control_ProtectionLevelChanged(object sender, CyFlashSecurityEventArgs e)
        {
            // Both row numbers are inclusive, and the model writes every row from start to end.
            ResModel.SetProtectionLevel(e.StartRowNum, e.EndRowNum, e.Level);
        }

        public override Control DisplayControl
        {
            get { return m_flashControl; }
        }

        public override Image ResourceImage
        {
            get { return ralrilor.FlashSecurityImage; }
        }
        
        public override string HelpTopic
        {
            get { return "GDE/Flash_Security.htm"; }
        }

        #region CyIDocLocAdapter Implementation        

        public override void GoToLocs(IList<CyDocLoc> locations)
        {
            // Only the last location is used, so the list must not be empty; its FileLoc must
            // parse as an integer row number, otherwise nothing happens.
            string lastFileLoc = locations[locations.Count - 1].FileLoc;
            int rowNumber;
            if (int.TryParse(lastFileLoc, out rowNumber))
            {
                m_flashControl.GoTo(rowNumber);
            }
        }
        public override void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        { }
        public override void ShowLocs(IList<CyDocLoc> locations)
        {
            GoToLocs(locations);
        }
        public override void HideLocs(IList<CyDocLoc> locations)
        { }

        #endregion

        public override void CommitChanges()
        {
            if (m_flashControl != null)
                m_flashControl.CommitChanges();
        }

        public override bool ContainsUncommitedChanges
        {
            get
            {
                return ((m_flashControl != null) && m_flashControl.ContainsUncommitedChanges);
            }
        }

        protected override void UpdateDataFromModel()
        {
            CyApp currApp = CyApp.GetCurrentApp();
            if (currApp.InvokeRequired)
            {
                // BeginInvoke queues this same method on the UI thread and EndInvoke blocks until
                // it finishes, so callers on other threads still see the grid updated on return;
                // the queued call takes the else branch.
                var asyncResult = currApp.BeginInvoke(new MethodInvoker(UpdateDataFromModel));
                currApp.EndInvoke(asyncResult);
            }
            else
            {
                if (ResModel != null)
                    UpdateEditable(ResModel.DWRMgr);
                _updateDataFromModel();
            }
        }

        /// <summary>
        /// Called from the constructor and on every model refresh; derived editors can override it
        /// to lock the grid with a reason.
        /// </summary>
        protected virtual void UpdateEditable(ICyResourceMgr dwrMgr)
        {
            // By default, just set the control to be editable                               
            SetEditable(true, string.Empty);
        }

        protected void SetEditable(bool editable, string reason)
        {
            m_flashControl.SetEditable(editable, reason);
        }

        private void _updateDataFromModel()
        {
            if (m_flashControl != null)
                m_flashControl.Update(ResModel);
        }

        protected override void UpdateErrorsFromModel()
        {
            if (m_flashControl != null)
                m_flashControl.UpdateErrors(ResModel);
        }


        #region Internal Data

        #region UI Controls

        private ActiproSoftware.UIStudio.Bar.StatusBarLabelPanel m_rowNumPanel;

        private ActiproSoftware.UIStudio.Bar.StatusBarLabelPanel m_rowAddrPanel;

        private CyFlashSecurityControl m_flashControl;

        #endregion

        #endregion
    }   //end class CyFlashSecurityEditor
}   //end namespace NorleNo.Device.FitLib.DesignWideResources.FlashSecurity
