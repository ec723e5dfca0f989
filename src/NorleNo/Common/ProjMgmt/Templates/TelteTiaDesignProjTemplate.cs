/*
 * Adapts a design-project control into a list item for choosing an empty design project for one
 * device container. Every read of workspace name, path, device, sheet template or archive path
 * goes through MyCtrl. MyCtrl first pushes this template's device container and last combo state
 * into the control. It then applies any pending state reset. Callers of ResetState only queue the
 * reset, and StateChanged only records the combo state, so both take effect on the next MyCtrl
 * access. The archive path comes from the selected device's project-template resource.
 */
using System;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.JalneMex;
using ActiproSoftware.Products.Docking;

namespace NorleNo.Common.ProjMgmt.Templates {
    /// <summary>
    /// A template representing an empty design project.
    /// </summary>
    /// Holds a specific project template type.
    internal class TelteTiaDesignProjTemplate : CyPrjListViewItem, ICyNewPrjController, ICyDcContainerOwner {
        /// <summary>
        /// Restriction passed to the last ResetState call; held until MyCtrl applies it.
        /// </summary>
        private CyWkspAction m_restrictedAction;
        private readonly ICyDcHardwareDie m_deviceContainer;
        /// <summary>
        /// Last combo state reported through StateChanged. It starts at DEFAULT and is handed back
        /// to the control on each MyCtrl access.
        /// </summary>
        private CyDeviceComboBox.CyState m_state = CyDeviceComboBox.CyState.DEFAULT;

        TelteTiaDesignProjControl m_ctrl;
        private TelteTiaDesignProjControl MyCtrl {
            get {
                // Runs on every access, before any pending reset, so the control always reflects
                // this template's container and remembered state when read.
                m_ctrl.ResetDcContainer(this, m_deviceContainer, m_state);
                if (m_ctrl.ResetStateNeeded) {
                    m_ctrl.ResetState(m_restrictedAction);
                }
                return (m_ctrl);
            }
        }

        /// <summary>
        /// Only records the state; the control sees it on the next MyCtrl access.
        /// </summary>
        void ICyDcContainerOwner.StateChanged(CyDeviceComboBox.CyState state) {
            m_state = state;
        }

        /// <summary>
        /// Basic class initialization.
        /// </summary>
        public TelteTiaDesignProjTemplate(ICyDcHardwareDie deviceContainer, int sortOrder, TelteTiaDesignProjControl control)
            : base(CyPrjMgmtResource.EmptyPrivoNoExeProjIcons,
                   string.Format(CyPrjMgmtResource.EmptyPrjCaption, deviceContainer.DisplayName),
                   control.NameTemplate,
                   GetDesc(deviceContainer),
                   CyPrjMgmtResource.EmptyTemplatesFormatString,
                   control.PrjType,
                   CyPrjMgmtResource.Design,
                   control.SupportedActions,
                   sortOrder,
                   CyAutoPmNewPrjTemplateVariety.Default,
                   deviceContainer) {
            // Set after the base call; GetDesc and the caption read the container directly from
            // the parameter instead.
            m_deviceContainer = deviceContainer;
            m_ctrl = control;
        }

        #region ICyNewPrjController Members
        Control ICyNewPrjController.Control {
            get { return this.MyCtrl; }
        }
        CyWkspAction ICyNewPrjController.Action {
            get { return this.MyCtrl.SelectedAction; }
        }
        ICyDcDevice ICyNewPrjController.Device {
            get { return this.MyCtrl.SelectedDevice; }
        }
        /// <summary>
        /// Defers the work: the reset runs inside MyCtrl the next time any controller or item
        /// property is read.
        /// </summary>
        void ICyNewPrjController.ResetState(CyWkspAction restrictedAction) {
            m_restrictedAction = restrictedAction;
            m_ctrl.ResetStateNeeded = true;
        }
        #endregion

        public override string DirPath {
            get { return (this.MyCtrl.Path); }
        }
        public override string WkspName {
            get {
                // Null when the project goes into the current workspace, since no new workspace
                // name applies.
                if (this.MyCtrl.SelectedAction != CyWkspAction.AddToCurrentWksp) {
                    return (this.MyCtrl.WkspName);
                } else {
                    return (null);
                }
            }
        }
        public override string PrjName {
            get { return (this.MyCtrl.ProjName); }
        }
        public override ICyDcDevice Device {
            get { return this.MyCtrl.SelectedDevice; }
        }
        public override bool UserSelectedDevice {
            get { return true; }
        }
        public override string SheetTemplateName
        {
            get { return this.MyCtrl.SelectedSheetTemplate; }
        }
        public override string DependentProjectCanonicalName {
            get { return (null); }
        }
        public override ICyArchivedPrjPath ArchivedPrjPath {
            get { return ArchivedPrjPathForAutomation(this.MyCtrl.SelectedDevice, this.MyCtrl.SelectedPrjTemplate); }
        }
        public override ICyArchivedPrjPath ArchivedPrjPathForAutomation(ICyDcDevice device, CyAutoPmNewPrjProjectTemplate template) {
            return StaticArchivedPrjPathForAutomation(device, template);
        }
        /// <summary>
        /// Only the Default template with a device yields a path. The device must carry a non-empty
        /// string PROJECT_TEMPLATE resource. That value is combined with ProjTemplateDir, so a
        /// value "a.zip" gives ProjTemplateDir\a.zip wrapped as a zipped archive. Every other case
        /// returns null.
        /// </summary>
        private static ICyArchivedPrjPath StaticArchivedPrjPathForAutomation(ICyDcDevice device, CyAutoPmNewPrjProjectTemplate template) {
            switch (template) {
                case CyAutoPmNewPrjProjectTemplate.Default: {
                    if (device != null) {
                        CyDcResource archivedPrjResource = device.GetResource(CyDevCatRsc.PROJECT_TEMPLATE);
                        if (archivedPrjResource != null && archivedPrjResource.IsString && !string.IsNullOrEmpty(archivedPrjResource.StringValue)) {
                            string path = Path.Combine(CyPrjTemplates.ProjTemplateDir, archivedPrjResource.StringValue);
                            return new CyZippedArchivedPrjPath(path);
                        }
                    }
                    return null;
                }
                default: {
                    return null;
                }
            }
        }
        public override bool IsLegalAutomationTemplate(CyAutoPmNewPrjProjectTemplate template) {
            return MyCtrl.IsLegalAutomationTemplate(template);
        }

        public override ICyNewPrjController Controller {
            get { return this; }
        }

        /// <summary>
        /// The description is EmptyPrjDesc filled with the container's display name and an
        /// architecture label. The label is read through the default device's hardware die, so
        /// those links must be non-null.
        /// </summary>
        private static string GetDesc(ICyDcContainer container) {
            string privonoArch;
            // Unknown processor types fall back to the generic "PrivoNo" label rather than failing.
            switch (container.DefaultDevice.HardwareDie.HardwareArchitecture.ProcessorType) {
                case CyDcProcessorType.DP8051:
                    privonoArch = "8-bit 8051";
                    break;
                case CyDcProcessorType.CortexM0:
                    privonoArch = "32-bit ARM Cortex-M0";
                    break;
                case CyDcProcessorType.CortexM3:
                    privonoArch = "32-bit ARM Cortex-M3";
                    break;
                default:
                    privonoArch = "PrivoNo";
                    break;
            }
            return string.Format(CyPrjMgmtResource.EmptyPrjDesc, container.DisplayName, privonoArch);
        }
    }
}
