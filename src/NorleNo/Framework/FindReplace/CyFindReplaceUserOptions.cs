/*
 * An options page that shows two find-and-replace settings as check boxes, raises Dirty when
 * either box changes, and writes the boxes back to the settings and saves them in OnApplyOk. The
 * constructor fills the boxes before attaching handlers, so that first fill raises no Dirty. The
 * refill in OnLoad runs with the handlers attached.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using NorleNo.Common.Base;


namespace NorleNo.Framework.FindReplace
{
    public partial class CyFindReplaceUserOptions : UserControl, ICyOptionsControl
    {
        #region Members

        private readonly CyFindReplaceSettings m_settings;

        /// <summary>
        /// Backing delegate for the Dirty event; its explicit add and remove accessors write to
        /// this field.
        /// </summary>
        private EventHandler m_dirty;
        #endregion

        public CyFindReplaceUserOptions( CyFindReplaceSettings settings )
        {
            InitializeComponent();

            m_settings = settings;

            UpdateControlValuesFromSettings();

            m_displayInfoCheckbox.CheckedChanged += StateChanged;
            m_populateTextCheckBox.CheckedChanged += StateChanged;
        }

        /// <summary>
        /// Called from Dispose in the designer part, and only when components is not null, to
        /// detach the check box handlers.
        /// </summary>
        private void PerformDispose()
        {
            m_displayInfoCheckbox.CheckedChanged -= StateChanged;
            m_populateTextCheckBox.CheckedChanged -= StateChanged;
        }

        protected override void OnLoad( EventArgs e )
        {

            UpdateControlValuesFromSettings();
            base.OnLoad( e );
        }

        private void UpdateControlValuesFromSettings()
        {
             m_displayInfoCheckbox.Checked = m_settings.ShowInfoMessages;
             m_populateTextCheckBox.Checked = m_settings.PopulateFindWhat;
        }

        protected virtual void OnDirty(EventArgs e)
        {
            CyBasic.RaiseEvent(m_dirty, this, e);
        }

        private void StateChanged( object sender, EventArgs e )
        {
            OnDirty( e );
        }


        #region ICyOptionsControl Members

        public event EventHandler Dirty
        {
            add
            {
                m_dirty += value;
            }

            remove
            {
                m_dirty -= value;
            }
        }

        public Control Control
        {
            get { return this; }
        }

        public void OnApplyOk()
        {
            // Asserts in debug builds that the page is visible; the saved values come from the
            // boxes, not from the settings object.
            Debug.Assert(Visible);

            m_settings.ShowInfoMessages = m_displayInfoCheckbox.Checked;
            m_settings.PopulateFindWhat = m_populateTextCheckBox.Checked;

            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // Only these two settings' defaults are shown in the boxes; the settings keep their
            // current values, saved back because ResetSetting drops them from the file. Nothing
            // is changed until OnApplyOk.
            bool showInfoMessages = m_settings.ShowInfoMessages;
            bool populateFindWhat = m_settings.PopulateFindWhat;
            // Example: if ShowInfoMessages holds false and its default is true, the box shows
            // true, while the setting is put back to false and saved until the user applies.
            m_settings.ResetSetting( "ShowInfoMessages", "PopulateFindWhat" );
            UpdateControlValuesFromSettings();
            m_settings.ShowInfoMessages = showInfoMessages;
            m_settings.PopulateFindWhat = populateFindWhat;
            m_settings.Save();
        }

        #endregion
    }
}
