/*
 * Sets up collapsible regions from token keys and their case-corrected text. The reserved words
 * begin and module open, and end and endmodule close, regions under one shared key. The directives
 * `ifdef, `ifndef and `celldefine pair with `endif and `endcelldefine under a second key, and
 * multi-line comment start and end tokens form a third. Collapsed text is then chosen from the
 * kind of token that opened each node.
 */
using NorleNo.Common.Base;
using System;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Editors
{
    class CyVlogDynamicOutliningLanguage : CyDynamicOutliningLanguage
    {
        public CyVlogDynamicOutliningLanguage() : base() { }

        public override void GetTokenOutliningAction(ActiproSoftware.SyntaxEditor.TokenStream tokenStream, ref string outliningKey, ref ActiproSoftware.SyntaxEditor.OutliningNodeAction tokenAction)
        {
            IToken token = tokenStream.Peek();

            // Tokens with other keys, and reserved words outside the listed ones, leave
            // outliningKey and tokenAction unchanged.
            switch (token.Key)
            {
                case "ReservedWordToken":
                    // String.Equals here is an ordinal, case-sensitive test, so only these exact
                    // spellings of the case-corrected text match.
                    if (token.AutoCaseCorrectText.Equals("begin")
                        || token.AutoCaseCorrectText.Equals("module"))
                    {
                        // begin and module share a key with end and endmodule, so any of the
                        // closing words can end a region opened by either opening word.
                        outliningKey = "ReservedWordRegion";
                        tokenAction = OutliningNodeAction.Start;
                    }
                    else if (token.AutoCaseCorrectText.Equals("end")
                        || token.AutoCaseCorrectText.Equals("endmodule"))
                    {
                        outliningKey = "ReservedWordRegion";
                        tokenAction = OutliningNodeAction.End;
                    }
                    break;

                case "ReservedWordToken2":
                    // `elsif opens no region of its own, so the single `endif closes the whole block.
                    // Nesting of these directives therefore rests on how the outlining base pairs
                    // Start and End for the same key.
                    if (token.AutoCaseCorrectText.Equals("`ifdef")
                        || token.AutoCaseCorrectText.Equals("`ifndef")
                        || token.AutoCaseCorrectText.Equals("`celldefine"))
                    {
                        outliningKey = "ReservedWord2Region";
                        tokenAction = OutliningNodeAction.Start;
                    }
                    else if (token.AutoCaseCorrectText.Equals("`endif")
                        || token.AutoCaseCorrectText.Equals("`endcelldefine"))
                    {
                        outliningKey = "ReservedWord2Region";
                         tokenAction = OutliningNodeAction.End;
                    }
                    break;

                // Comment markers use a key of their own, separate from both reserved-word keys.
                case "MultiLineCommentStartToken":
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.Start;
                    break;
                case "MultiLineCommentEndToken":
                    outliningKey = "MultiLineRegion";
                    tokenAction = OutliningNodeAction.End;
                    break;
            }

        }

        public override void SetOutliningNodeCollapsedText(ActiproSoftware.SyntaxEditor.OutliningNode node)
        {
            TokenCollection tokens = node.Document.Tokens;
            int tokenIndex = tokens.IndexOf(node.StartOffset);
            // Regions opened by ReservedWordToken, which are the begin and module regions, get no
            // collapsed text from this method.
            switch (tokens[tokenIndex].Key)
            {
                case "ReservedWordToken2":
                        node.CollapsedText = "...";
                        break;
                case "MultiLineCommentStartToken":
                        node.CollapsedText = "/* ... */";
                        break;                
            }
        }
    }
}
