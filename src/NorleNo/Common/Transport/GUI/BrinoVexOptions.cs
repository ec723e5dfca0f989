using System;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport.GUI {
    /// <summary>
    /// Provides a base for options UIs to inherit from so that they
    /// can be used for different transport layers.
    /// </summary>
    public class BrinoVexOptions : UserControl {
        /// <summary>
        /// Backing delegate for OnOptionsChanged. Add and remove take
        /// BrinoVexUtils.TransportLock, so subscribers attached from different threads do not
        /// lose each other's updates.
        /// </summary>
        private EventHandler m_onOptionsChanged;

        public event EventHandler OnOptionsChanged {
            add { lock(BrinoVexUtils.TransportLock) m_onOptionsChanged += value; }
            remove { lock(BrinoVexUtils.TransportLock) m_onOptionsChanged -= value; }
        }

        /// <summary>
        /// Protected so that only derived option panels can be created.
        /// </summary>
        protected BrinoVexOptions() {
        }

        /// <summary>
        /// Call to override the settings in the transport with the settings saved in the UI
        /// </summary>
        public virtual void SaveSettings() { }

        /// <summary>
        /// Returns a value indicating whether the options are valid for connecting.
        /// For example, a TCPIP option control would return False if no IP address were selected.
        /// </summary>
        public virtual bool ValidSettings { get { return false; } }

        /// <summary>
        ///Raises the Option Changed Event. 
        /// </summary>
        protected void DoOptionsChanged() {
            CyBasic.RaiseEvent(m_onOptionsChanged, this, EventArgs.Empty);
        }

        /// <summary>
        /// Every item must be a CyComboItem&lt;T&gt; or the foreach cast throws. On no match the
        /// current selection is left unchanged.
        /// </summary>
        protected static bool SelectIfContains<T>(ComboBox combo, T value) {
            foreach (CyComboItem<T> item in combo.Items) {
                T Item = item.Item;
                if (Item.Equals(value)) {
                    combo.SelectedItem = item;
                    return true;
                }
            }
 
            return false;
        }
    }
}
