/*
 * Adapts a library-project control into a list item for creating an empty library project.
 * Settings are read from the control through MyCtrl, which first applies any reset queued by
 * ResetState. A library project has no device and no archived project. Automation templates are
 * rejected, and the dependent project comes from the control's selected project.
 */
using System;
using System.Windows.Forms;
using System.IO;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.JalneMex;
using Microsoft.Win32;

namespace NorleNo.Common.ProjMgmt.Templates {
    /// <summary>
    /// A template representing an empty library project.
    /// </summary>
    /// Holds a specific project template type.
    internal class TelteTiaLibProjTemplate : CyPrjListViewItem, ICyNewPrjController {
        /// <summary>
        /// Restriction from the last ResetState call, applied lazily by MyCtrl.
        /// </summary>
        private CyWkspAction m_restrictedAction;
        TelteTiaLibProjControl m_ctrl;
        private TelteTiaLibProjControl MyCtrl {
            get {
                // No device container to refresh here, so only the pending reset is applied.
                if (m_ctrl.ResetStateNeeded) {
                    m_ctrl.ResetState(m_restrictedAction);
                }
                return (m_ctrl);
            }
        }

        /// <summary>
        /// Basic class initialization.
        /// </summary>
        public TelteTiaLibProjTemplate(TelteTiaLibProjControl control)
            : base(CyPrjMgmtResource.PrivoNoLibPrjIcons, CyPrjMgmtResource.PrivoNoLibPrjIconCaption,
                   control.NameTemplate, CyPrjMgmtResource.PrivoNoLibPrjDesc, control.PrjType, CyPrjMgmtResource.Other,
                   control.SupportedActions, 1, CyAutoPmNewPrjTemplateVariety.Library) {
                       // Stored after the base constructor has already read the control's name
                       // template, project type and supported actions.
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
            get { return null; }
        }
        /// <summary>
        /// Only queues the reset; it runs on the next read through MyCtrl.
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
                // Null when adding to the current workspace, as no new workspace is named.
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
            get { return (null); }
        }
        public override bool UserSelectedDevice {
            get { return (false); }
        }
        public override ICyArchivedPrjPath ArchivedPrjPath {
            get { return (null); }
        }
        public override string SheetTemplateName {
            get { return (null); }
        }
        public override ICyArchivedPrjPath ArchivedPrjPathForAutomation(ICyDcDevice device,
                                                                                  CyAutoPmNewPrjProjectTemplate template) {
            // Automation cannot create this project type. IsLegalAutomationTemplate returns false
            // for every template accordingly.
            throw (new NotSupportedException());
        }
        public override bool IsLegalAutomationTemplate(CyAutoPmNewPrjProjectTemplate template) {
            return (false);
        }
        public override string DependentProjectCanonicalName {
            get {
                // With no project selected in the control, there is no dependency and null is
                // returned.
                if (this.MyCtrl.SelectedProject == null) {
                    return (null);
                } else {
                    return (this.MyCtrl.SelectedProject.CanonicalName);
                }
            }
        }

        public override ICyNewPrjController Controller {
            get { return this; }
        }
    }
}
