/*
 * Edits the ShowHiddenComponents setting through one check box. The box starts from the stored
 * value, each toggle raises Dirty, and the setting is written and saved only in OnApplyOk.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Framework;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Options page of the component catalog: whether components marked hidden are listed.
    /// </summary>
    public class ValleRixCatalogOptions : UserControl, ICyOptionsControl
    {
        private readonly GarreTecSettings m_settings;
        private readonly CheckBox m_showHidden;

        public event EventHandler Dirty;

        public ValleRixCatalogOptions(GarreTecSettings settings)
        {
            m_settings = settings;
            m_showHidden = new CheckBox
            {
                Text = "Show hidden components in the component catalog",
                AutoSize = true,
                Location = new System.Drawing.Point(8, 8),
                Checked = settings.ShowHiddenComponents,
            };
            // A toggle raises Dirty but leaves the settings untouched, so an unapplied change is
            // lost when the page closes.
            m_showHidden.CheckedChanged += (s, e) => NorleNo.Common.Base.CyBasic.RaiseEvent(Dirty, this, EventArgs.Empty);
            Controls.Add(m_showHidden);
        }

        public Control Control
        {
            // The page hands itself to the host as its control.
            get { return this; }
        }

        public void OnApplyOk()
        {
            m_settings.ShowHiddenComponents = m_showHidden.Checked;
            m_settings.Save();
        }

        public void ResetToDefaults()
        {
            // The stored setting is reset first, then the box is reloaded from it. Nothing is
            // saved here, and the box's CheckedChanged raises Dirty only if the default differs
            // from what was shown.
            m_settings.ResetSetting("ShowHiddenComponents");
            m_showHidden.Checked = m_settings.ShowHiddenComponents;
        }
    }
}
