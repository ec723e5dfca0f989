/*
 * Collects a workspace name and location for creating an empty workspace in the new-workspace
 * flow. It remembers the last selected template and, whenever the template changes or the location
 * entry reports a valid text change, passes that template, the location text and the fixed
 * CreateEmptyWksp action to the name box's update methods. CreateAutoInfo later packages the
 * entered name, location and the given template's icon caption.
 */
using System;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyEmptyWkspControl : UserControl, ICyNewPrjController
    {
        public CyEmptyWkspControl()
        {
            InitializeComponent();

            // Dispose removes this same subscription.
            m_locationEntry.TextChangedAndIsValid += this.m_locationEntry_TextChangedAndIsValid;
        }

        #region Events

        private void m_locationEntry_TextChangedAndIsValid(object sender, EventArgs e)
        {
            // m_selectedTemplate is still null here until SelectedTemplateChanged has been called.
            m_wkspNameTextBox.LocationChangedUpdate(m_selectedTemplate, m_locationEntry.Text, this.Action, null);
        }

        #endregion

        #region ICyNewPrjController Members

        public Control Control
        {
            get { return this; }
        }

        public CyPrjMgmtWrkspc CurrentWksp
        {
            get
            {
                // The getter always returns null and the setter discards its value.
                return null;
            }
            set
            {
            }
        }

        public CyWkspAction Action
        {
            get
            {
                return CyWkspAction.CreateEmptyWksp;
            }
        }

        public CyAutoPmNewPrjWksInfo CreateAutoInfo(WellaTo fwk, ICyPrjListViewItem template)
        {
            // Uses the template argument, not m_selectedTemplate; a null template throws here.
            CyAutoPmNewWksInfo autoInfo = new CyAutoPmNewWksInfo(m_wkspNameTextBox.Text, m_locationEntry.Text, template.IconCaption);
            return autoInfo;
        }

        public ICyNewPrjWksVerify CreateVerifyObj()
        {
            return new CyNewWksVerify();
        }

        public void OnClosed()
        {
            //not used
        }

        public void SelectedTemplateChanged(ICyPrjListViewItem template)
        {
            // Stored first so later location changes reuse this template.
            m_selectedTemplate = template;

            m_wkspNameTextBox.SelectedTemplateChangedUpdate(m_selectedTemplate, m_locationEntry.Text, this.Action, null);
        }

        public void SetReadOnlyAction(CyWkspAction action)
        {
            // not used for this page
        }

        #endregion

        //##################################################################
        //## Member Variables
        //##################################################################
        private ICyPrjListViewItem m_selectedTemplate = null;

    }
}
