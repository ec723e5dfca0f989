// A stand-in for the Actipro library's SyntaxEditor.Addons.CSharp language, written from this
// program's callers: C# highlighting (keywords, comments, strings, numbers, preprocessor lines)
// with outlining of braces, multi-line comments and #region blocks.
using System.Drawing;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace ActiproSoftware.SyntaxEditor.Addons.CSharp
{
    public class CSharpSyntaxLanguage : DynamicOutliningSyntaxLanguage
    {
        private const string Keywords = "abstract as base bool break byte case catch char checked class const continue decimal default delegate do double else enum event explicit extern false finally fixed float for foreach goto if implicit in int interface internal is lock long namespace new null object operator out override params private protected public readonly ref return sbyte sealed short sizeof stackalloc static string struct switch this throw true try typeof uint ulong unchecked unsafe ushort using var virtual void volatile while get set value yield partial where";

        public CSharpSyntaxLanguage() : base("C#", false)
        {
            var comment = DefineStyle("CommentStyle", "Comment", Color.Green, false);
            var keyword = DefineStyle("ReservedWordStyle", "Reserved Word", Color.Blue, false);
            var str = DefineStyle("StringStyle", "String", Color.Maroon, false);
            var number = DefineStyle("NumberStyle", "Number", Color.Purple, false);
            var pre = DefineStyle("PreProcessorKeywordStyle", "Preprocessor", Color.Blue, false);
            var root = DefineState("DefaultState", null);
            var block = DefineState("MultiLineCommentState", comment);
            block.StartScopes.Add(Group(this, "MultiLineCommentStartToken", comment, @"/\*", null));
            block.EndScopes.Add(Group(this, "MultiLineCommentEndToken", comment, @"\*/", null));
            root.ChildStates.Add(block);
            root.PatternGroups.Add(Group(this, "CommentToken", comment, @"//[^\n]*", null));
            root.PatternGroups.Add(Group(this, "PreProcessorRegionStartToken", pre, @"\#region[^\n]*", null));
            root.PatternGroups.Add(Group(this, "PreProcessorRegionEndToken", pre, @"\#endregion[^\n]*", null));
            root.PatternGroups.Add(Group(this, "PreProcessorToken", pre, @"\#[a-z]+", null));
            root.PatternGroups.Add(Group(this, "StringToken", str, @"@""(?:[^""]|"""")*""|""(?:[^""\\\n]|\\.)*""|'(?:[^'\\\n]|\\.)*'", null));
            root.PatternGroups.Add(Group(this, "ReservedWordToken", keyword, @"(?:" + Keywords.Replace(' ', '|') + @")", @"\W|\z"));
            root.PatternGroups.Add(Group(this, "IdentifierToken", DefaultHighlightingStyle, @"[A-Za-z_][A-Za-z0-9_]*", null));
            root.PatternGroups.Add(Group(this, "NumberToken", number, @"(?:0x[0-9A-Fa-f]+|\d+(?:\.\d+)?)[fFdDmMuUlL]*", null));
            root.PatternGroups.Add(Group(this, "OpenCurlyBraceToken", DefaultHighlightingStyle, @"\{", null));
            root.PatternGroups.Add(Group(this, "CloseCurlyBraceToken", DefaultHighlightingStyle, @"\}", null));
            LineCommentDelimiter = "//";
        }

        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            switch (tokenStream.Peek()?.Key)
            {
                case "OpenCurlyBraceToken": outliningKey = "CodeBlock"; tokenAction = OutliningNodeAction.Start; break;
                case "CloseCurlyBraceToken": outliningKey = "CodeBlock"; tokenAction = OutliningNodeAction.End; break;
                case "MultiLineCommentStartToken": outliningKey = "MultiLineComment"; tokenAction = OutliningNodeAction.Start; break;
                case "MultiLineCommentEndToken": outliningKey = "MultiLineComment"; tokenAction = OutliningNodeAction.End; break;
                case "PreProcessorRegionStartToken": outliningKey = "Region"; tokenAction = OutliningNodeAction.Start; break;
                case "PreProcessorRegionEndToken": outliningKey = "Region"; tokenAction = OutliningNodeAction.End; break;
            }
        }

        /// <summary>Called after the automatic outlining of a document was rebuilt.</summary>
        protected virtual void OnDocumentAutomaticOutliningComplete(Document document, DocumentModificationEventArgs e) { }

        internal override void OnOutliningComplete(Document document) { OnDocumentAutomaticOutliningComplete(document, null); }
    }
}
