/*
 * Adds member-list completion to a single-line syntax editor. Key presses and text changes open,
 * filter or close the IntelliPrompt member list, and only while that list holds items. Ctrl+Space
 * and typing decide when the list shows. Enter, Tab and Escape are caught in ProcessCmdKey before
 * the form handles them, and Up and Down become input keys while the list is open so they can move
 * through it.
 */
using System;
using ActiproSoftware.SyntaxEditor;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    public class CyIntelliPromptEditor : CySingleLineSyntaxEditor
    {
        public CyIntelliPromptEditor()
        {
            this.MinimumDisplayLineHeight = 0;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Nothing happens with an empty member list, so Ctrl+Space then acts as a plain key.
            if (this.IntelliPrompt.MemberList.Count > 0)
            {
                if (e.KeyData == (Keys.Control | Keys.Space))
                {
                    TextRange word = this.SelectedView.GetCurrentWordTextRange();
                    // With a partly typed word, the word's start offset and length are passed to
                    // CompleteWord; with the caret on no word, the whole list is shown instead.
                    if (word.Length > 0)
                        this.IntelliPrompt.MemberList.CompleteWord(word.StartOffset, word.Length);
                    else
                        this.IntelliPrompt.MemberList.Show();
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (this.IntelliPrompt.MemberList.Count > 0)
            {
                // The list is shown over the current word only when some item could still extend
                // that word; otherwise it is closed so it does not linger over text that matches
                // nothing.
                if (this.MemberListItemStartsWith(this.SelectedView.GetCurrentWordText()))
                {
                    TextRange word = this.SelectedView.GetCurrentWordTextRange();
                    this.IntelliPrompt.MemberList.Show(word.StartOffset, word.Length);
                }
                else
                    this.IntelliPrompt.MemberList.Abort();
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Returns true if any item starts with text, ignoring case, and is strictly longer than
        /// it. For items "Name" and "Number", "n" gives true. "Name" gives false: "Name" is not
        /// longer and "Number" does not start with it. Empty text also gives false.
        /// </summary>
        private bool MemberListItemStartsWith(string text)
        {
            if (text.Length > 0)
            {
                foreach (IntelliPromptMemberListItem m in this.IntelliPrompt.MemberList)
                {
                    if (m.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase) &&
                        (m.Text.Length > text.Length))
                        return true;
                }
            }

            return false;
        }

        protected override void OnLeave(EventArgs e)
        {
            if (this.IntelliPrompt != null)
                this.IntelliPrompt.MemberList.Abort();
            base.OnLeave(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Down:
                case Keys.Up:
                    // Up and Down count as input keys only while the list is visible, so they
                    // reach the control for list movement and otherwise keep their usual handling.
                    return (this.IntelliPrompt.MemberList.Visible);
            }

            return base.IsInputKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Modifier bits are masked off, so Shift+Tab or Ctrl+Enter take the same branches as
            // plain Tab or Enter.
            Keys key = keyData & Keys.KeyCode;

            switch (key)
            {
                case Keys.Enter:
                    // Completion needs a real selected item; with only a virtual selection the key
                    // falls through to normal handling.
                    if ((this.IntelliPrompt.MemberList.Visible) && !this.IntelliPrompt.MemberList.IsSelectionVirtual)
                    {
                        this.IntelliPrompt.MemberList.Complete();
                        // Returning true consumes the key, so a dialog's AcceptButton or tab-order
                        // move does not also react to it.
                        return true;
                    }
                    break;

                case Keys.Tab:
                    if ((this.IntelliPrompt.MemberList.Visible) && !this.IntelliPrompt.MemberList.IsSelectionVirtual)
                    {
                        this.IntelliPrompt.MemberList.Complete();
                        return true;
                    }
                    break;

                case Keys.Escape:
                    if (this.IntelliPrompt.MemberList.Visible)
                    {
                        this.IntelliPrompt.MemberList.Abort();
                        // Consuming Escape here closes only the list, not a dialog whose
                        // CancelButton would otherwise fire.
                        return true;
                    }
                    break;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
