using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    /// <summary>
    /// A UI element intended for use with <see cref="CyDefaultOptionsPage"/>.
    /// Serves as a simple default for the UI control associated with 
    /// collections of <see cref="CyApplicationSettingsBase"/> (typically in a custom section).
    /// Individual UI controls should derive from this class for simple implementation of the
    /// <see cref="CyAppBaseService.IOptionsControl"/> interface.
    /// </summary>
    public abstract class CyDefaultOptionsControl : UserControl, ICyOptionsControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CyDefaultOptionsControl"/> class.
        /// </summary>
        protected CyDefaultOptionsControl()
            : this(null)
        {
        }

        /// <summary>
        /// Guards only subscription changes to Dirty.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Initializes a new instance of the <see cref="CyDefaultOptionsControl" /> class.
        /// NOTE: kind of defeats the whole singleton pattern, but allows us to send in
        ///       the settings
        /// </summary>
        /// <param name="settings">The settings instance to get and save values from.</param>
        protected CyDefaultOptionsControl(CyApplicationSettingsBase settings)
        {
            // Settings may be null, as with the parameterless constructor. In that case OnApplyOk
            // saves nothing.
            InitializeComponent();

            m_settings = settings;
        }

        #endregion

        #region Fields

        private CyApplicationSettingsBase m_settings;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the settings associated with this control.
        /// </summary>
        protected CyApplicationSettingsBase Settings
        {
            get { return m_settings; }
        }

        #endregion

        #region ICyOptionsControl

        /// <summary>
        /// Backing delegate for the Dirty accessors below. It is raised only through OnDirty.
        /// </summary>
        private event EventHandler m_dirty;
        /// <summary>
        /// Event that's fired to notify the option page that the data in the control has changed.
        /// </summary>
        public event EventHandler Dirty
        {
            // Add and remove are serialized on m_lock, so concurrent subscriptions cannot lose a
            // handler.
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
        /// Return the control to be displayed on the options page.
        /// </summary>
        public Control Control
        {
            // The control itself is what the options page shows.
            get { return this; }
        }

        /// <summary>
        /// Invoked by the containing <see cref="CyDefaultOptionsPage"/> to notify
        /// the control that the user has pressed the OK button in the options dialog.
        /// </summary>
        public virtual void OnApplyOk()
        {
            if (m_settings != null)
                m_settings.Save();
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Fires the Dirty event to the options page.
        /// </summary>
        protected virtual void OnDirty()
        {
            // Derived controls call this when one of their values changes, so the page is notified
            // through Dirty.
            m_dirty.RaiseEvent(this, EventArgs.Empty);
        }

        #endregion

        #region ICyOptionsControl Members

        /// <summary>
        /// Called by the options page when the specific item page has been selected.
        /// </summary>
        public abstract void ResetToDefaults();

        #endregion

        /// <summary>
        /// Disposes the designer components before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Designer-generated. Font scaling against an 8x16 base lets the 440x370 layout grow with
        /// the system font.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // CyDefaultOptionsControl
            // 
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "cydefaultoptionscontrol";
            this.Size = new System.Drawing.Size(440, 370);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
