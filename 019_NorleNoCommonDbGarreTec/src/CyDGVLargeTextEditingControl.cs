using System;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The one-line text editor of table cells that offer completion: it tells derived controls
    /// when it gets the focus, so they can fill and open the member list.
    /// </summary>
    public class CyDGVLargeTextEditingControl : CySingleLineSyntaxEditorWithIntellisence
    {
        /// <summary>
        /// Whether the completion list is open.
        /// </summary>
        public bool IntellisenceListVisible
        {
            get { return IntelliPrompt.MemberList.Visible; }
        }

        public void SelectAll()
        {
            SelectedView.Selection.SelectAll();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            OnTextControlGotFocus(e);
        }

        /// <summary>
        /// Called when the editor gets the focus.
        /// </summary>
        protected virtual void OnTextControlGotFocus(EventArgs e)
        {
        }
    }
}
