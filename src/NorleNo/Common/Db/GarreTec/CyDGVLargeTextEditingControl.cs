using System;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The one-line text editor of table cells that offer completion: it tells derived controls
    /// when it gets the focus, so they can fill and open the member list.
    /// </summary>
    public class CyDGVLargeTextEditingControl : CySingleLineSyntaxEditorWithIntellisence
    {
        public CyDGVLargeTextEditingControl()
        {
            FitHeightToFont();
        }

        /// <summary>
        /// One line high, as a text box is: the cell keeps the editor's own height.
        /// </summary>
        private void FitHeightToFont()
        {
            Height = Font.Height + 2 * SystemInformation.BorderSize.Height;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitHeightToFont();
        }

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
