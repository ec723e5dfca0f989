/*
 * A workspace-name box that follows the project-name box assigned as TextController, copying its
 * text on each change until the user types. It stops copying while read-only or while the action
 * is AddToCurrentWksp. Choosing AddToCurrentWksp saves the current text, shows the workspace's
 * DisplayName and locks the box. The first switch to another action restores the saved text and
 * unlocks it. Both update methods then refresh a default name through UpdateName.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyWorkspaceNameTextBox : CyValidatingUserEnteredTextTrackedTextBox
    {
        /// <summary>
        /// Separate from the base class's private flag. The controller handler checks it before
        /// overwriting m_cachedText.
        /// </summary>
        private bool m_internallySettingText;
        /// <summary>
        /// Text saved while AddToCurrentWksp shows the workspace name, and restored on leaving it.
        /// </summary>
        private string m_cachedText = String.Empty;
        private bool m_prevActionAddToCurrent;

        private CyProjectNameTextBox m_textController;
        public CyProjectNameTextBox TextController
        {
            get
            {
                return m_textController;
            }
            set
            {
                if (m_textController != null)
                {
                    // Removing a freshly created delegate works because delegate removal matches
                    // on target and method. The same holds in Dispose.
                    m_textController.TextChanged -= new EventHandler(m_textController_TextChanged);
                }

                m_textController = value;

                if (m_textController != null)
                {
                    m_textController.TextChanged += new EventHandler(m_textController_TextChanged);
                }
            }
        }

        private void m_textController_TextChanged(object sender, EventArgs e)
        {
            if (!UserEnteredText)
            {
                // ReadOnly here is the TextBox property, which the AddToCurrentWksp branch below
                // sets.
                if (!ReadOnly && m_currentAction != CyWkspAction.AddToCurrentWksp)
                {
                    InternallySetText(TextController.Text);
                }

                if (!m_internallySettingText)
                {
                    m_cachedText = TextController.Text;
                }
            }
        }

        private CyWkspAction m_currentAction;

        public void ActionChangedUpdate(CyWkspAction action, CyPrjMgmtWrkspc currentWksp, string templateName,
            string location)
        {
            m_currentAction = action;
            if (action == CyWkspAction.AddToCurrentWksp)
            {
                m_internallySettingText = true;

                // Saved before the workspace name replaces the visible text. currentWksp must be
                // non-null for this action.
                m_cachedText = Text;
                InternallySetText(currentWksp.DisplayName);
                ReadOnly = true;

                m_prevActionAddToCurrent = true;
                m_internallySettingText = false;
            }
            else if (m_prevActionAddToCurrent)
            {
                // Runs only on the first change away from AddToCurrentWksp, so switching among
                // other actions never restores a stale cache.
                m_internallySettingText = true;

                InternallySetText(m_cachedText);
                // Cleared once restored, so a later restore cannot bring back old text.
                m_cachedText = String.Empty;
                ReadOnly = false;

                m_prevActionAddToCurrent = false;

                m_internallySettingText = false;
            }

            UpdateName(action, templateName, location);
        }

        public void LocationChangedUpdate(CyWkspAction action, string templateName, string location)
        {
            UpdateName(action, templateName, location);
        }

        private void UpdateName(CyWkspAction action, string templateName, string location)
        {
            // Skipped when the user has typed, when the current workspace is shown, or before a
            // controller is attached.
            if (!UserEnteredText && action != CyWkspAction.AddToCurrentWksp && TextController != null)
            {
                m_internallySettingText = true;

                if (action == CyWkspAction.AddToNewWksp)
                {
                    // With AddToNewWksp the workspace takes the project's name. Other actions get
                    // a default built with CyPrjType.ZZZ and the flag true.
                    InternallySetText(TextController.Text);
                }
                else
                {
                    InternallySetText(CyPrjMgr.GetDefaultProjectName(templateName, CyPrjType.ZZZ, location, true,
                                                                      action));
                }

                m_internallySettingText = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (TextController != null)
                {
                    TextController.TextChanged -= new EventHandler(m_textController_TextChanged);
                }
            }

            base.Dispose(disposing);
        }

        protected override bool IsTextValid(out CyErr err)
        {
            // Same name rule as the project box: a valid file name with no environment variable.
            return CyProjectNameTextBox.IsValidPrjMgmtItemAndFileName(Text, out err);
        }
    }
}
