/*
 * Hosts the EEPROM editor: a panel that fills the display area holds a CyEepromControl bound to
 * the resource model, and a status-bar label shows the selected address. Edits flow from the
 * control's EepromValueChanged event straight into the model's SetEepromData. Model changes flow
 * back through UpdateDataFromModel, which refreshes the control on the UI thread. Navigation
 * requests are mapped to an address in the control, while range, hide and error updates do
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using ActiproSoftware.UIStudio.Bar;
using System.Drawing;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.EEPROM
{
    /// <summary>
    /// Carries a changed run of bytes; StartAddress and EndAddress are absolute and inclusive, and
    /// Values[0] belongs to StartAddress.
    /// </summary>
    class CyEepromEventArgs : EventArgs
    {
        public readonly Byte[] Values;
        public readonly UInt32 StartAddress;
        public readonly UInt32 EndAddress;

        public CyEepromEventArgs(Byte[] values, UInt32 startAddr, UInt32 endAddr)
        {
            Values = values;
            StartAddress = startAddr;
            EndAddress = endAddr;
        }
    }

    /// <summary>
    /// Handles editing the Eeprom resource. 
    /// </summary>
    public class CyEepromEditor : CyResourceEditor<CyEepromModel>
    {
        /// <summary>
        /// Gives the resource name, the image and a creator that builds this editor from the
        /// manager; the creator ignores the framework argument.
        /// </summary>
        public static Tuple<String, Image, CyDwrEditorCreator> SetupInfo
        {
            get
            {
                return new Tuple<string, Image, CyDwrEditorCreator>(ralrilor.EepromName, ralrilor.EepromImage,
                    (dwrMgr, fwk) =>
                    {
                        return new CyEepromEditor(dwrMgr);
                    });
            }
        }

        #region Controls

        private readonly Panel m_pnlDisplay;
        private readonly CyEepromControl m_eepromControl;

        private readonly StatusBarLabelPanel m_rowAddrPanel;

        #endregion


        private CyEepromEditor(ICyResourceEditorMgr dwrMgr)
            : base(dwrMgr, CyResourceType.EEPROM)
        {
            m_pnlDisplay = new Panel { Dock = DockStyle.Fill };

            m_rowAddrPanel = new StatusBarLabelPanel { AutoSize = StatusBarPanelAutoSize.Contents };

            m_eepromControl = new CyEepromControl(ResModel)
                              {
                                  Parent = m_pnlDisplay,
                                  Dock = DockStyle.Fill,
                              };
            // Both handlers are removed in Dispose when it is called from user code.
            m_eepromControl.EepromValueChanged += m_eepromControl_EepromValueChanged;
            m_eepromControl.SelectedRowChanged += m_eepromControl_SelectedRowChanged;
        }

        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                // Unhooked so the control no longer calls back into this editor once it is
                // disposed.
                m_eepromControl.EepromValueChanged -= m_eepromControl_EepromValueChanged;
                m_eepromControl.SelectedRowChanged -= m_eepromControl_SelectedRowChanged;
            }
            base.Dispose(wasUser);
        }

        public override IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels
        {
            get
            {
                yield return m_rowAddrPanel;
            }
        }

        void m_eepromControl_SelectedRowChanged(object sender, EventArgs e)
        {
            UpdateStatusPanels();
        }

        private void UpdateStatusPanels()
        {
            Int64 selectedAddr = m_eepromControl.SelectedAddress;
            // A value of -1 means no row is selected and clears the label; otherwise the address
            // shows as at least four hex digits, so 26 shows Addr: 0x001A.
            m_rowAddrPanel.Text = selectedAddr != -1
                                      ? "Addr: 0x" + selectedAddr.ToString("X4")
                                      : String.Empty;
        }

        void m_eepromControl_EepromValueChanged(object sender, CyEepromEventArgs e)
        {
            // Each edit is passed to the model as soon as the control raises it, rewriting the
            // stored image.
            ResModel.SetEepromData(e.StartAddress, e.EndAddress, e.Values);
        }

        public override Control DisplayControl
        {
            get { return m_pnlDisplay; }
        }

        public override Image ResourceImage
        {
            get { return ralrilor.EepromImage; }
        }

        public override String HelpTopic
        {
            get { return @"GDE/EEPROM_Editor.htm"; }
        }

        public override void GoToLocs(IList<CyDocLoc> locations)
        {
            // Only the last location is used; its FileLoc must parse as a decimal address, and
            // anything else is ignored.
            String fileLoc = locations[locations.Count - 1].FileLoc;

            UInt32 addr;
            if (UInt32.TryParse(fileLoc, out addr))
            {
                m_eepromControl.GoTo(addr);
            }
        }

        public override void GoToLocRange(CyDocLoc begin, CyDocLoc end)
        {
            // no-op
        }

        public override void ShowLocs(IList<CyDocLoc> locations)
        {
            // Showing locations means navigating to the same address.
            GoToLocs(locations);
        }

        public override void HideLocs(IList<CyDocLoc> locations)
        {
            // no-op
        }

        public override void CommitChanges()
        {
            // Pushes any edit still pending in the control into the model.
            if (m_eepromControl != null)
            {
                m_eepromControl.CommitChanges();
            }
        }

        public override bool ContainsUncommitedChanges
        {
            get
            {
                // Reports false when there is no control.
                return m_eepromControl != null && m_eepromControl.ContainsUncommitedChanges;
            }
        }

        /// <summary>Edit > Undo / Redo take no document step while a cell is typed in (ContainsUncommitedChanges
        /// tells only of text left once the cell is closed).</summary>
        public override bool IsUndoRedoValid
        {
            get { return m_eepromControl == null || !m_eepromControl.IsCurrentCellBeingChanged; }
        }

        protected override void UpdateDataFromModel()
        {
            CyApp clientForm = CyApp.GetCurrentApp();
            // Model updates may arrive on another thread, but the control must be touched on the
            // UI thread.
            if (clientForm.InvokeRequired)
            {
                IAsyncResult asyncResult = clientForm.BeginInvoke(new MethodInvoker(_updateDataFromModel));
                // EndInvoke blocks until the refresh has run, so the control is up to date when
                // this method returns.
                clientForm.EndInvoke(asyncResult);
                return;
            }

            _updateDataFromModel();
        }

        void _updateDataFromModel()
        {
            if (m_eepromControl != null)
            {
                // Hands the model to the control to redisplay its data.
                m_eepromControl.Update(ResModel);
            }
        }

        protected override void UpdateErrorsFromModel()
        {
            // no-op
        }
    }
}
