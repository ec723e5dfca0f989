/*
 * Sets up a syntax editor as a plain text editor by turning off lexical and semantic parsing,
 * outlining, word wrap, content dividers and line modification marks when it is built.
 */
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
    public class CyBasicSyntaxEditor : CySyntaxEditor
    {
        public CyBasicSyntaxEditor()
            : base()
        {
            this.Document.LexicalParsingEnabled = false;
            this.Document.SemanticParsingEnabled = false;
            this.Document.Outlining.Mode = OutliningMode.None;
            this.WordWrap = WordWrapType.None;
            this.ContentDividersVisible = false;
            this.Document.LineModificationMarkingEnabled = false;
        }
    }
}
