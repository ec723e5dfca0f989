using System;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>The program's code and text editor control.</summary>
    public class CySyntaxEditor : SyntaxEditor
    {
        public CySyntaxEditor()
        {
        }

        /// <summary>
        /// The text of a line numbered from 1, as margin indicators number lines. A line past the
        /// end gives an empty range at the end of the document.
        /// </summary>
        public TextRange GetTextRange(int lineNumber)
        {
            int index = lineNumber - 1;
            if (index < 0 || index >= Document.Lines.Count)
            {
                return new TextRange(Document.Length);
            }
            return Document.Lines[index].TextRange;
        }
    }

    /// <summary>
    /// A one-line editor, used like a text box: no wrapping or dividers, and Enter and Tab go to
    /// the dialog instead of the text.
    /// </summary>
    public class CySingleLineSyntaxEditor : CySyntaxEditor
    {
        public CySingleLineSyntaxEditor()
        {
            Document.Multiline = false;
            WordWrap = WordWrapType.None;
            ContentDividersVisible = false;
            MinimumDisplayLineHeight = 0;
        }

        /// <summary>The least height of a line in pixels; 0 lets the font decide.</summary>
        public int MinimumDisplayLineHeight { get; set; }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Enter:
                case Keys.Tab:
                    return IntelliPrompt.MemberList.Visible;
            }
            return base.IsInputKey(keyData);
        }
    }

    /// <summary>A one-line editor that offers the items of MemberListData while typing.</summary>
    public class CySingleLineSyntaxEditorWithIntellisence : CyIntelliPromptEditor
    {
        /// <summary>Opens the list of items at the word being typed.</summary>
        public void ShowIntelliPrompt()
        {
            if (IntelliPrompt.MemberList.Count > 0)
            {
                IntelliPrompt.MemberList.Show();
            }
        }

        public IntelliPromptMemberListItem[] MemberListData
        {
            get
            {
                IntelliPromptMemberListItem[] items = new IntelliPromptMemberListItem[IntelliPrompt.MemberList.Count];
                for (int i = 0; i < items.Length; i++) items[i] = IntelliPrompt.MemberList[i];
                return items;
            }
            set
            {
                IntelliPrompt.MemberList.Clear();
                if (value != null) IntelliPrompt.MemberList.AddRange(value);
            }
        }
    }
}
