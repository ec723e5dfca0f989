/*
 * Builds a "Radix" submenu with one item per radix and keeps its check marks in step with a shared
 * radix preference. Choosing an item writes the preference and re-checks the items. A
 * PropertyChanged event for the radix property also re-checks them, so changes made elsewhere show
 * here. Dispose removes the subscription made in the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// "Radix" context menu entry of the debug windows: one checked item per radix, bound to the
    /// window's radix preference, which it sets when an item is chosen and follows when it
    /// changes elsewhere.
    /// </summary>
    public class CyRadixMenu : ToolStripMenuItem
    {
        private static readonly CyAutoDbgRadix[] RADIXES =
            { CyAutoDbgRadix.HEX, CyAutoDbgRadix.DECIMAL, CyAutoDbgRadix.OCTAL, CyAutoDbgRadix.BINARY };

        private readonly ICyRadixPreference m_preference;

        public CyRadixMenu(ICyRadixPreference preference)
            : base(zalrovioviewmsg.variable_menu_radix)
        {
            m_preference = preference;
            foreach (CyAutoDbgRadix radix in RADIXES)
            {
                // The label keeps the first letter and lowercases the rest, so HEX becomes "Hex"
                // and DECIMAL becomes "Decimal".
                ToolStripMenuItem item = new ToolStripMenuItem(radix.ToString().Substring(0, 1) + radix.ToString().Substring(1).ToLowerInvariant());
                // The Tag holds the radix itself, so Item_Click and UpdateChecks read it back
                // without parsing the label.
                item.Tag = radix;
                item.Click += Item_Click;
                DropDownItems.Add(item);
            }
            m_preference.PropertyChanged += Preference_PropertyChanged;
            UpdateChecks();
        }

        private void Item_Click(object sender, EventArgs e)
        {
            m_preference.DefaultRadix = (CyAutoDbgRadix)((ToolStripMenuItem)sender).Tag;
            // Checks are refreshed here as well, not only through the property event.
            UpdateChecks();
        }

        private void Preference_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == m_preference.DefaultRadixName)
            {
                UpdateChecks();
            }
        }

        private void UpdateChecks()
        {
            foreach (ToolStripMenuItem item in DropDownItems)
            {
                // Exactly one item ends up checked when the preference holds one of the four
                // listed radixes; otherwise none is checked.
                item.Checked = (CyAutoDbgRadix)item.Tag == m_preference.DefaultRadix;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the preference from keeping a reference to this disposed
                // menu.
                m_preference.PropertyChanged -= Preference_PropertyChanged;
            }
            base.Dispose(disposing);
        }
    }
}
