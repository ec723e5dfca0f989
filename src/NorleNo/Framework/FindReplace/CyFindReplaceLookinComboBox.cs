using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Framework.Properties;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
    /// <summary>
    /// Find Replace look for combo box control, Used in find replace control in
    /// both simple and complex mode.
    /// </summary>
    class CyFindReplaceLookinComboBox: ComboBox
    {
        /// <summary>
        /// store the handler of the Find Replace mgr in current active designer
        /// </summary>
        private CyFindReplaceMgr m_frMgr;
        /// <summary>
        /// store the combobox state, simple or complex
        /// </summary>
        private bool m_historyEnabled;

        /// <summary>
        /// the parent of this combobox, which is the find replace control
        /// </summary>
        private ICyFindReplaceControl m_parent;

        /// <summary>
        /// Creates the look-in combobox. The style is set later through
        /// SetBasicStyle or SetComplexStyle.
        /// </summary>
        public CyFindReplaceLookinComboBox()
            : base()
        {
        }

        /// <summary>
        /// A ICyFindReplaceControl window hold this combobox.
        /// </summary>
        public ICyFindReplaceControl FRParent
        {
            set { m_parent = value; }
        }

        /// <summary>
        /// In simple mode, the look-in combobox cannot be edit by user. The 
        /// content is fixed. The user only can seleted a candidate from the 
        /// combobox
        /// </summary>
        public void SetBasicStyle()
        {
            m_historyEnabled = false;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// In complex mode, the combobox is combination of the combobox and the textbox.
        /// User can enter the search path directly.
        /// </summary>
        public void SetComplexStyle()
        {
            m_historyEnabled = true;
            DropDownStyle = ComboBoxStyle.DropDown;
        }

        /// <summary>
        /// Feed the Find Replace manager to this combobox
        /// </summary>
        /// <param name="mgr">the find replace mgr of the active designer</param>
        public void SetFRManager(CyFindReplaceMgr mgr)
        {
            m_frMgr = mgr;
            // when the Find replace mgr state change, a Dirty event is fired.
            m_frMgr.Dirty += new EventHandler(m_frMgr_Dirty);
        }

        /// <summary>
        /// Query all modules from the find replace manager and update the combobox. If the
        /// history state is on, query the history modules from saved setting.
        /// </summary>
        /// <param name="state">the current state of the find replace control</param>
        public void QueryModules(CyAutoFwkFindReplaceState state)
        {
            // in simple mode, the combobox is pure combobox
            if (!m_historyEnabled)
            {
                // query available modules 
                CyVector<string> moduleNames = new CyVector<string>(m_frMgr.ValidModuleNames(state));
                // if any module found
                if (moduleNames.Count != 0)
                {
                    // Simple mode rebuilds the list only when the valid module names differ from
                    // the current items, so an unchanged set keeps the user's selection and avoids
                    // clearing the box on every focus or Dirty event.
                    bool match = true;
                    foreach (string name in moduleNames)
                    {
                        if (!Items.Contains(name))
                        {
                            match = false;
                        }
                    }

                    // The count check catches items that are no longer valid; the membership loop
                    // alone would pass when the new names are a subset of the old items.
                    if (moduleNames.Count != Items.Count)
                    {
                        match = false;
                    }

                    // if no new module found, don't update the combobox
                    if (match)
                    {
                        // Even when nothing changed, an empty selection is filled with the first
                        // item so the drop-down list never shows a blank entry while items exist.
                        if (Items.Count > 0 && SelectedItem == null)
                        {
                            SelectedIndex = 0;
                        }
                        return;
                    }
                }

                {
                    // Text is read before Items.Clear, because clearing a DropDownList drops the
                    // selection and the previous name would be lost.
                    string previous = Text;
                    // Reached both when the names changed and when no valid module exists; with
                    // zero names the box ends up empty and nothing is selected.
                    Items.Clear();
                    Items.AddRange(moduleNames.ToArray());
                    // try to keep the original seletion
                    if (Items.Contains(previous))
                    {
                        SelectedItem = previous;
                    }
                    else if (Items.Count > 0)
                    {
                        SelectedIndex = 0;
                    }

                }
            }
            else // history mode is on, the combobox is combined with textbox
            {
                // query history modules
                CyVector<string> history = new CyVector<string>();
                // The saved history may be null before the first save, so an empty vector is used
                // in that case.
                if (CyApp.AquireSettings<CyFindReplaceSettings>().LookInHistory != null)
                {
                    history = new CyVector<string>(CyApp.AquireSettings<CyFindReplaceSettings>().LookInHistory);
                }

                // query all modules including invalid modules
                CyVector<string> allNames = new CyVector<string>(m_frMgr.AllModuleNames);

                // query valid modules
                CyVector<string> moduleNames = new CyVector<string>(m_frMgr.ValidModuleNames(state));
                
                {
                    // In history mode the typed or selected text is recorded as a search path;
                    // empty text is never added to the history.
                    string orgText = Text;
                    if (!string.IsNullOrEmpty(orgText))
                    {
                        // check the current search path contained in history modules or not
                        if (history.Contains(orgText))
                        {
                            // if contained, moved the current search path to history top
                            history.RemoveValue(orgText);
                            // A path already in the history moves to the top instead of being
                            // added twice, so the history holds no duplicates of it.
                            history.Insert(0, orgText);
                        }
                        else if (!allNames.Contains(orgText))
                        {
                            // if not contained, add the current search path to history top
                            history.Insert(0, orgText);
                        }
                    }

                    // save the history
                    CyApp.AquireSettings<CyFindReplaceSettings>().LookInHistory = history;

                    // add valid modules and history modules
                    moduleNames.AddRange(history);

                    Items.Clear();
                    Items.AddRange(moduleNames.ToArray());

                    // try to keep the original selection
                    if (Items.Contains(orgText))
                    {
                        // Returning leaves the text the user typed in the editable box untouched
                        // instead of forcing a selection.
                        return;
                    }
                    else if (Items.Count > 0)
                    {
                        SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the list whenever the manager reports a state change; FRParent must be set
        /// before the manager fires Dirty.
        /// </summary>
        void m_frMgr_Dirty(object sender, EventArgs e)
        {
            QueryModules(m_parent.CurrentUIState);
        }

        /// <summary>
        /// The list is refreshed each time the box gains focus, before the base handler raises
        /// Enter.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            QueryModules(m_parent.CurrentUIState);
            base.OnEnter(e);
        }
    }
}
