using System;
using System.Windows.Forms;

using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt.Templates
{
    /// <summary>
    /// Presents one starter project template for a single fixed device in the new-project list and
    /// acts as its own new-project controller. The path, workspace name, project name and chosen
    /// action are read from a shared options control through MyCtrl, which first applies any
    /// pending reset. The device is always the default one supplied at construction. Automation is
    /// declined: IsLegalAutomationTemplate returns false and the automation path getter throws.
    /// ArchivedPrjPath builds the copy source from the example project and, when the starter
    /// document setting is off, names that document as the file to remove afterwards.
    /// </summary>
    class TelteTiaStarterProjTemplate : CyPrjListViewItem, ICyNewPrjController
    {
        #region Data

        private TelteTiaStarterProjControl m_ctrl;
        private CyWkspAction m_restrictedAction;
        private readonly CyExampleProject m_exProj;
        private readonly ICyDcDevice m_defaultDevice;

        #endregion

        #region Constructor

        public TelteTiaStarterProjTemplate(CyExampleProject exProj, ICyDcDevice device, int sortOrder,
                    TelteTiaStarterProjControl control)
            : base(CyPrjMgmtResource.StarterPrjIcon, exProj.PrjName,
                control.NameTemplate, exProj.PrjShortDescription,
                string.Format(CyPrjMgmtResource.StarterTemplatesFormatString, device.HardwareDie),
                control.PrjType, CyPrjMgmtResource.Design, control.SupportedActions, sortOrder, 
                   CyAutoPmNewPrjTemplateVariety.StarterTemplate, device.HardwareDie)
        {
            m_exProj = exProj;
            m_defaultDevice = device;
            m_ctrl = control;
        }

        #endregion

        #region Work Horse Property Overrides

        public override string DirPath
        {
            get { return MyCtrl.Path; }
        }

        public override string WkspName
        {
            get 
            {
                // When the project is added to the current workspace, no new workspace name
                // applies, so null is returned.
                return (CyWkspAction.AddToCurrentWksp != MyCtrl.SelectedAction) ?
                    MyCtrl.WkspName : null;
            }
        }

        public override string PrjName
        {
            get { return MyCtrl.ProjName; }
        }

        public override ICyDcDevice Device
        {
            get { return m_defaultDevice; }
        }

        /// <summary>
        /// The device is fixed to the template's default, so it is never reported as user-chosen.
        /// </summary>
        public override bool UserSelectedDevice
        {
            get { return false; }
        }

        public override string SheetTemplateName
        {
            get { return null; }
        }

        public override string DependentProjectCanonicalName 
        {
            get { return null; }
        }

        public override ICyArchivedPrjPath ArchivedPrjPath
        {
            get
            {
                // With IncludeStarterDoc off, the example's start document is passed on for
                // deletion after copying; with it on, null keeps it.
                string prjFileToDelete = (CyApp.AquireSettings<CyPrjMgmtSettings>().IncludeStarterDoc) ?
                    null : m_exProj.PrjStartDoc;
                return new CyNewProjectPrjPath(m_exProj, prjFileToDelete);
            }
        }

        public override ICyArchivedPrjPath ArchivedPrjPathForAutomation(
            ICyDcDevice device, CyAutoPmNewPrjProjectTemplate template)
        {
            // Automation is already refused through IsLegalAutomationTemplate returning false;
            // this throws NotSupportedException if it is called anyway.
            throw new NotSupportedException();
        }

        public override bool IsLegalAutomationTemplate(CyAutoPmNewPrjProjectTemplate template)
        {
            return false;
        }

        #endregion

        #region ICyNewPrjController

        public override ICyNewPrjController Controller
        {
            get { return this; }
        }

        #endregion

        /// <summary>
        /// The control is reset lazily here: ResetState only records the restricted action and sets
        /// a flag, and the first access through this property performs the reset with that action.
        /// Reading m_ctrl directly skips any pending reset.
        /// </summary>
        private TelteTiaStarterProjControl MyCtrl
        {
            get
            {
                if (m_ctrl.ResetStateNeeded) { m_ctrl.ResetState(m_restrictedAction); }
                return m_ctrl;
            }
        }

        #region ICyNewPrjController Members

        Control ICyNewPrjController.Control
        {
            get { return MyCtrl; }
        }

        CyWkspAction ICyNewPrjController.Action
        {
            get { return MyCtrl.SelectedAction; }
        }

        ICyDcDevice ICyNewPrjController.Device
        {
            get { return m_defaultDevice; }
        }

        void ICyNewPrjController.ResetState(CyWkspAction restrictedAction)
        {
            m_restrictedAction = restrictedAction;
            // m_ctrl is used directly rather than MyCtrl so that setting the flag does not itself
            // trigger a reset; the reset runs on the next MyCtrl access.
            m_ctrl.ResetStateNeeded = true;
        }

        #endregion
    }
}
