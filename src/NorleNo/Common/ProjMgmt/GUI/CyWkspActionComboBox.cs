/*
 * A drop-down list of workspace actions that keeps its own SelectedAction. It raises
 * SelectedActionChanged when the list moves to a different item, or whenever code sets the
 * property. SelectedTemplateChangedUpdate rebuilds the items from the template's supported actions
 * and tries to keep the previous choice. A ReadOnly flag forces the box disabled while remembering
 * the Enabled value callers asked for, and restores that value when ReadOnly is cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyWkspActionComboBox : ComboBox
    {
        #region Event Args

        public class CyWkspActionChangedEventArgs : EventArgs
        {
            private CyWkspAction m_action;
            public CyWkspAction Action
            {
                get
                {
                    return m_action;
                }
            }

            public CyWkspActionChangedEventArgs(CyWkspAction action)
            {
                m_action = action;
            }
        }

        #endregion

        private readonly Object m_lock = new Object();

        /// <summary>
        /// The last Enabled value requested from outside; it comes back when ReadOnly turns off.
        /// </summary>
        private bool m_enabledCache;
        /// <summary>
        /// True while this class changes Enabled itself, so OnEnabledChanged does not record that
        /// change as the caller's wish.
        /// </summary>
        private bool m_internallySettingEnabled;
        private bool m_readOnly;
        /// <summary>
        /// The preferred selection after a rebuild when the previous item is no longer offered.
        /// </summary>
        private static readonly CyWkspAction m_defaultAction = CyWkspAction.AddToCurrentWksp;

        public bool ReadOnly
        {
            get
            {
                return m_readOnly;
            }
            set
            {
                m_readOnly = value;
                m_internallySettingEnabled = true;
                // Example: an enabled box set to ReadOnly becomes disabled, with the cache still
                // true. Clearing ReadOnly then re-enables it.
                if (m_readOnly)
                {
                    Enabled = false;
                }
                else
                {
                    Enabled = m_enabledCache;
                }
                m_internallySettingEnabled = false;
            }
        }

        private CyWkspAction m_selectedAction;
        private event EventHandler<CyWkspActionChangedEventArgs> m_selectedActionChanged;
        public event EventHandler<CyWkspActionChangedEventArgs> SelectedActionChanged
        {
            add
            {
                lock (m_lock)
                {
                    m_selectedActionChanged += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_selectedActionChanged -= value;
                }
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            // Only a real change of item updates the stored action and raises
            // SelectedActionChanged once.
            if (SelectedAction != SelectedItem)
            {
                // Stored before raising, so handlers that read SelectedAction see the new value.
                m_selectedAction = (CyWkspAction)SelectedItem;
                OnSelectedActionChanged(new CyWkspActionChangedEventArgs(SelectedAction));
            }

            base.OnSelectedIndexChanged(e);
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Standard Event Handling Syntax")]
        protected virtual void OnSelectedActionChanged(CyWkspActionChangedEventArgs e)
        {
            CyBasic.RaiseEvent(m_selectedActionChanged, this, e, m_lock);
        }

        public CyWkspAction SelectedAction
        {
            get
            {
                return m_selectedAction;
            }
            set
            {
                m_selectedAction = value;
                // Raised on every set, even with an unchanged value, and the list's SelectedItem
                // is not touched.
                OnSelectedActionChanged(new CyWkspActionChangedEventArgs(m_selectedAction));
            }
        }

        public CyWkspActionComboBox()
        {
            m_enabledCache = Enabled;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        private void SwapOutItems(IEnumerable<CyWkspAction> newActions)
        {
            // Captured before Items.Clear drops the selection.
            CyWkspAction selectedItem = (CyWkspAction)SelectedItem;
            Items.Clear();

            foreach (CyWkspAction action in newActions)
            {
                Items.Add(action);
            }

            // Selection after a rebuild: the previous item if still offered, else m_defaultAction
            // if offered, else the first item. An empty list leaves nothing selected. Each
            // assignment passes through OnSelectedIndexChanged.
            if (selectedItem != null && Items.Contains(selectedItem))
            {
                SelectedItem = selectedItem;
            }
            else if (Items.Contains(m_defaultAction))
            {
                SelectedItem = m_defaultAction;
            }
            else if (Items.Count > 0)
            {
                SelectedItem = Items[0];
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            if (!m_internallySettingEnabled)
            {
                m_enabledCache = Enabled;
            }

            base.OnEnabledChanged(e);

            // After the base raises EnabledChanged, a ReadOnly box is forced back to disabled. The
            // flag keeps this forced change, and the nested OnEnabledChanged it triggers, out of
            // m_enabledCache.
            m_internallySettingEnabled = true;

            if (ReadOnly)
            {
                Enabled = false;
            }

            m_internallySettingEnabled = false;
        }

        public void SelectedTemplateChangedUpdate(ICyPrjListViewItem selectedTemplate, CyPrjMgmtWrkspc currentWksp)
        {
            CyVector<CyWkspAction> actions = new CyVector<CyWkspAction>(selectedTemplate.SupportedActions);

            // Without a current workspace, AddToCurrentWksp is not offered.
            if (currentWksp == null)
            {
                actions.Remove(CyWkspAction.AddToCurrentWksp);
            }

            SwapOutItems(actions);
        }
    }
}
