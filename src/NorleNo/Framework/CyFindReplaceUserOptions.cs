using System;
using System.Windows.Forms;
using NorleNo.Framework.Properties;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public partial class CyFindReplaceUserOptions : UserControl, ICyOptionsControl
    {
        #region Members
        /// <summary>
        /// Guards both the Dirty add/remove accessors and the raise in OnDirty, so subscribing and
        /// raising share one lock.
        /// </summary>
        private readonly object m_lock = new object();
        #endregion
        #region Constructors

        public CyFindReplaceUserOptions(CyFindReplaceSettings settings)
        {
            InitializeComponent();

            m_loading = false;
            m_settings = settings;
            this.Disposed += new EventHandler(this.CyFindReplaceUserOptions_Disposed);
            // Attached after InitializeComponent, so the designer's initial Checked values never
            // raise Dirty.
            this.m_displayInfoCheckbox.CheckedChanged += new EventHandler(this.StateChanged);
            this.m_populateTextCheckBox.CheckedChanged += new EventHandler(this.StateChanged);

        }

        #endregion
        #region event handler

        private event EventHandler m_dirty;

        /// <summary>
        /// Raised when a control indicates that the containing page has become dirty.
        /// </summary>
        /// <remarks>The event handlers for this event must not assume that they will be the same as those
        /// for the CyOptionsDialog class, thread safety must be considered.</remarks>
        public event EventHandler Dirty
        {
            add
            {
                lock (m_lock)
                {
                    this.m_dirty += value;
                }
            }

            remove
            {
                lock (m_lock)
                {
                    this.m_dirty -= value;
                }
            }
        }
        #endregion
        #region Fields
        CyFindReplaceSettings m_settings;
        bool m_loading;
        #endregion
        #region Methods

        protected override void OnLoad(EventArgs e)
        {
            // Controls are filled from settings before base.OnLoad, so Load subscribers already
            // see the stored values.
            UpdateControlValuesFromSettings();

            base.OnLoad(e);
        }


        void UpdateControlValuesFromSettings()
        {
            // Writing Checked below fires CheckedChanged; this flag makes StateChanged ignore
            // those programmatic changes.
            m_loading = true;

            this.m_displayInfoCheckbox.Checked = m_settings.DisplayFindInfo;
            this.m_populateTextCheckBox.Checked = m_settings.PopulateFindWhat;
        

            m_loading = false;
        }

        private void CyFindReplaceUserOptions_Disposed
            (object sender, EventArgs e)
        {
            // Removal works with a fresh delegate because delegates compare equal by target and
            // method.
            this.m_displayInfoCheckbox.CheckedChanged -= new EventHandler(this.StateChanged);
            this.m_populateTextCheckBox.CheckedChanged -= new EventHandler(this.StateChanged);

            // Also detaches itself, so the control keeps no handlers pointing back at it after
            // disposal.
            this.Disposed -= new EventHandler (this.CyFindReplaceUserOptions_Disposed);
        }

        protected virtual void OnDirty(EventArgs e)
        {
            CyBasic.RaiseEvent(m_dirty, this, e, m_lock);
        }

        private void StateChanged(object sender, EventArgs e)
        {
            // If the settings are being loaded, or an internal change is occurring, suppress the event.
            if (!m_loading)
            {
                OnDirty(e);
            }
        }


        #endregion
        #region Implementation of ICyOptionsControl

        /// <summary>
        /// Return the actual control object.
        /// </summary>
        public Control Control
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Applies any pending changes when the page's Apply or OK button is clicked.
        /// </summary>
        public void OnApplyOk()
        {
            //Commit view values to the settings object.
            m_settings.DisplayFindInfo = m_displayInfoCheckbox.Checked;
            // Both values are written before the single Save, so one save persists the whole page.
            m_settings.PopulateFindWhat = m_populateTextCheckBox.Checked;

            // This commits the settings to the file.
            m_settings.Save();
        }

        /// <summary>
        /// This method has been added as a required component of the ICyOptionsControl
        /// interface.  Specifically, the CyOptionsDialog form will call this method
        /// if the user clicks the Restore Defaults button while this page is active.
        /// Whenever this event is encountered, the settings associated with this
        /// control's user interface are restored to their default values in
        /// order to reset the page.
        /// </summary>
        public void ResetToDefaults()
        {
            // The default settings are restored and the user interface
            // values are updated with the new default values.
            m_settings.ResetSetting(new string[] { "DisplayFindInfo", "PopulateFindWhat" });
            // Reloading under m_loading means restoring defaults does not by itself mark the page
            // dirty.
            UpdateControlValuesFromSettings();
        }


        #endregion

    }
}
